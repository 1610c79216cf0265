using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Newtonsoft.Json;

namespace Torratra.DataTypes
{
    /// <summary>
    /// A spectrum as the instrument sends it (JSON) and as the spectra workspace shows it; the grids that show it see
    /// its <see cref="MatchScore" /> change.
    /// </summary>
    public class SpectrumItem : INotifyPropertyChanged
    {
        private float _matchScore;

        /// <summary>
        /// Intensities, DisplayIntensities, Correlations and Mixtures start empty so they can be
        /// filled at once; RefIntensities and CalParameters stay null until set.
        /// </summary>
        public SpectrumItem()
        {
            Intensities = new List<float>();
            DisplayIntensities = new List<float>();
            Correlations = new List<CorrelationItem>();
            Mixtures = new List<CorrelationItem>();
        }

        /// <summary>
        /// Only Id and Parent are set; everything else keeps the defaults of the parameterless
        /// constructor.
        /// </summary>
        public SpectrumItem(int id, SpectrumGroup parent) : this()
        {
            Id = id;
            Parent = parent;
        }

        /// <summary>
        /// The lists get new copies, so adding to or removing from them leaves the source alone.
        /// The CorrelationItem objects in them, Parent, OperatingProcedure, Tip and Validation are
        /// the same objects as in the source. Handlers of PropertyChanged are not copied.
        /// </summary>
        public SpectrumItem(SpectrumItem item) : this()
        {
            Id = item.Id;
            Parent = item.Parent;
            Name = item.Name;
            Username = item.Username;
            SampleId = item.SampleId;
            IntTime = item.IntTime;
            SerialNum = item.SerialNum;
            AcquireDateTime = item.AcquireDateTime;
            Comment = item.Comment;
            ITemp = item.ITemp;
            LdTemp = item.LdTemp;
            PcbTemp = item.PcbTemp;
            FirstWavenumber = item.FirstWavenumber;
            ResolutionFactor = item.ResolutionFactor;
            // CopyOf keeps a null list null instead of making it empty.
            Intensities = CopyOf(item.Intensities);
            DisplayIntensities = CopyOf(item.DisplayIntensities);
            RefIntensities = CopyOf(item.RefIntensities);
            Calibrated = item.Calibrated;
            CalParameters = CopyOf(item.CalParameters);
            AutoInt = item.AutoInt;
            Referencing = item.Referencing;
            Baselined = item.Baselined;
            GaussSigma = item.GaussSigma;
            GaussThreshold = item.GaussThreshold;
            LaserPwr = item.LaserPwr;
            LaserPwrLevel = item.LaserPwrLevel;
            Wavelength = item.Wavelength;
            Averages = item.Averages;
            Bins = item.Bins;
            LastCalDateTime = item.LastCalDateTime;
            SourceLibrary = item.SourceLibrary;
            FirmwareVersion = item.FirmwareVersion;
            MqxFoxCreekFirmwareVersion = item.MqxFoxCreekFirmwareVersion;
            VcommNorthForkFirmwareVersion = item.VcommNorthForkFirmwareVersion;
            WagonHoundFirmwareVersion = item.WagonHoundFirmwareVersion;
            OSFirmwareVersion = item.OSFirmwareVersion;
            CasId = item.CasId;
            Batch = item.Batch;
            LotId = item.LotId;
            Container = item.Container;
            Path = item.Path;
            // Set through the property, so PropertyChanged is raised, but the new item has no
            // handlers yet.
            MatchScore = item.MatchScore;
            Correlations = CopyOf(item.Correlations);
            Mixtures = CopyOf(item.Mixtures);
            OperatingProcedure = item.OperatingProcedure;
            Tip = item.Tip;
            Validation = item.Validation;
            IsChecked = item.IsChecked;
            Local = item.Local;
            Protected = item.Protected;
        }

        /// <summary>
        /// Gets or sets the position of the spectrum in its group.
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Not written to or read from JSON; after reading a spectrum, Parent is null until the
        /// caller sets it.
        /// </summary>
        [JsonIgnore]
        public SpectrumGroup Parent { get; set; }

        public string Name { get; set; }

        public string Username { get; set; }

        /// <summary>
        /// Gets or sets the sample GUID as text.
        /// </summary>
        public string SampleId { get; set; }

        /// <summary>
        /// Gets or sets the integration time in seconds.
        /// </summary>
        public double IntTime { get; set; }

        public string SerialNum { get; set; }

        public DateTime AcquireDateTime { get; set; }

        public string Comment { get; set; }

        /// <summary>
        /// Gets or sets the imager temperature.
        /// </summary>
        public float ITemp { get; set; }

        /// <summary>
        /// Gets or sets the laser diode temperature.
        /// </summary>
        public float LdTemp { get; set; }

        public float PcbTemp { get; set; }

        public int FirstWavenumber { get; set; }

        public int ResolutionFactor { get; set; }

        public List<float> Intensities { get; set; }

        /// <summary>
        /// Gets the number of intensities. It always follows <see cref="Intensities" />: a value set here (by JSON or
        /// an initializer) is not kept.
        /// </summary>
        public int IntensitiesCount
        {
            // Zero when Intensities is null.
            get { return Intensities?.Count ?? 0; }
            set { }
        }

        /// <summary>
        /// Gets or sets the intensities as shown; empty when the chart shows <see cref="Intensities" />.
        /// </summary>
        public List<float> DisplayIntensities { get; set; }

        public List<float> RefIntensities { get; set; }

        public bool Calibrated { get; set; }

        public List<double> CalParameters { get; set; }

        public bool AutoInt { get; set; }

        public bool Referencing { get; set; }

        public bool Baselined { get; set; }

        public double GaussSigma { get; set; }

        public double GaussThreshold { get; set; }

        public int LaserPwr { get; set; }

        /// <summary>
        /// Gets or sets the laser power level; -1 when the instrument did not report it.
        /// </summary>
        public int LaserPwrLevel { get; set; }

        public int Wavelength { get; set; }

        public int Averages { get; set; }

        public int Bins { get; set; }

        public DateTime LastCalDateTime { get; set; }

        public string SourceLibrary { get; set; }

        public string FirmwareVersion { get; set; }

        public string MqxFoxCreekFirmwareVersion { get; set; }

        public string VcommNorthForkFirmwareVersion { get; set; }

        public string WagonHoundFirmwareVersion { get; set; }

        public string OSFirmwareVersion { get; set; }

        public string CasId { get; set; }

        /// <summary>
        /// The JSON name is BatchId, so renaming the property leaves the JSON format unchanged but
        /// changing this name does not.
        /// </summary>
        [JsonProperty("BatchId")]
        public string Batch { get; set; }

        public string LotId { get; set; }

        public string Container { get; set; }

        /// <summary>
        /// Gets or sets the file the spectrum was loaded from or saved to.
        /// </summary>
        public string Path { get; set; }

        public float MatchScore
        {
            get { return _matchScore; }
            set
            {
                // The event is raised on every set, even when the value is the same; no other
                // property raises it.
                _matchScore = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(MatchScore)));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Gets or sets the library matches (Pearson correlation) the instrument found.
        /// </summary>
        public List<CorrelationItem> Correlations { get; set; }

        /// <summary>
        /// Gets or sets the mixture analysis components the instrument found.
        /// </summary>
        public List<CorrelationItem> Mixtures { get; set; }

        /// <summary>
        /// Gets or sets the operating procedure the spectrum was taken with; null for a plain acquisition.
        /// </summary>
        public OperatingProcedureReference OperatingProcedure { get; set; }

        /// <summary>
        /// Gets or sets the smart tip that was on the instrument; null when none.
        /// </summary>
        public TipReference Tip { get; set; }

        /// <summary>
        /// Gets or sets the P-value verification result; null when none was run.
        /// </summary>
        public ValidationResult Validation { get; set; }

        public bool IsChecked { get; set; }

        public bool Local { get; set; }

        public bool Protected { get; set; }

        /// <summary>
        /// Replaces the intensities with the given values.
        /// </summary>
        public void CopyDoubles(double[] values)
        {
            // Each double is narrowed to float, so digits beyond float precision are lost. A new
            // list replaces the old one, so a reference held to the earlier list keeps the earlier
            // values, while IntensitiesCount follows the new list. A null array throws
            // ArgumentNullException.
            Intensities = values.Select(x => (float)x).ToList();
        }

        /// <summary>
        /// Returns the spectrum's own list, not a copy, so changes made through it change the
        /// spectrum.
        /// </summary>
        public static implicit operator List<float>(SpectrumItem item)
        {
            return item.Intensities;
        }

        /// <summary>
        /// Makes a new list on each call; widening float to double is exact.
        /// </summary>
        public static implicit operator List<double>(SpectrumItem item)
        {
            return item.Intensities.Select(x => (double)x).ToList();
        }

        public static implicit operator double[](SpectrumItem item)
        {
            return item.Intensities.Select(x => (double)x).ToArray();
        }

        /// <summary>
        /// Explicit because only the intensities carry over: Id is 0, Parent is null and the other
        /// fields keep their defaults.
        /// </summary>
        public static explicit operator SpectrumItem(List<double> intensities)
        {
            return new SpectrumItem { Intensities = intensities.Select(x => (float)x).ToList() };
        }

        private static List<T> CopyOf<T>(List<T> values)
        {
            // The copy is shallow: its elements are the same objects, which matters for reference
            // types such as CorrelationItem.
            return values == null ? null : new List<T>(values);
        }

        public class OperatingProcedureReference
        {
            public string Guid { get; set; }

            public string Name { get; set; }

            public int Version { get; set; }
        }

        public class TipReference
        {
            /// <summary>
            /// Gets or sets the tip code (see <see cref="AttachmentTipTypes" />).
            /// </summary>
            public int Type { get; set; }

            public string VelvivelSerialNumber { get; set; }
        }

        public class ValidationResult
        {
            /// <summary>
            /// Gets or sets the name of the training set.
            /// </summary>
            public string Name { get; set; }

            public string SampleName { get; set; }

            /// <summary>
            /// Gets or sets the GUID of the training set.
            /// </summary>
            public Guid Guid { get; set; }

            public int Version { get; set; }

            public bool Passed { get; set; }

            public double ConfidenceInterval { get; set; }

            public double PValue { get; set; }
        }
    }
}
