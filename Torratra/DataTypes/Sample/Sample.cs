using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Torratra.DataTypes.OperatingProcedures;
using Torratra.DataTypes.Signatures;

namespace Torratra.DataTypes.Sample
{
    /// <summary>
    /// A saved sample: a spectrum with the operating procedure, instrument and results it was taken with. It is
    /// stored as JSON.
    /// </summary>
    public class Sample
    {
        public Sample()
        {
            // A deserialized sample keeps the JsonVersion stored with it; only new samples get
            // 1.0.
            JsonVersion = "1.0";
            // Results must stay non-null, because SampleAdapter.LibraryMatch reads it without a
            // check.
            Results = new List<SampleResult>();
            LevelOneSignatures = new List<BaseSignature>();
            LevelTwoSignatures = new List<BaseSignature>();
        }

        public string JsonVersion { get; set; }

        public Guid SampleId { get; set; }

        public string Name { get; set; }

        public int Version { get; set; }

        /// <summary>
        /// Gets or sets the name of the user logged on to the instrument.
        /// </summary>
        public string Username { get; set; }

        public int FirstWavenumber { get; set; }

        public int ResolutionFactor { get; set; }

        public int IntensitiesCount { get; set; }

        public List<float> Intensities { get; set; }

        public Guid OperatingProcedureGuid { get; set; }

        public OperatingProcedure OperatingProcedure { get; set; }

        public SmartTipInfo SmartTip { get; set; }

        public SampleSpectrometerData SampleSpectrometerData { get; set; }

        public SampleMetaData SampleMetaData { get; set; }

        public VersionData SampleVersionData { get; set; }

        /// <summary>
        /// Not set by the constructor. SampleAdapter.DateTime reads Created from it, so a sample
        /// shown in the lists needs it.
        /// </summary>
        public ComplianceMetaData ComplianceMetaData { get; set; }

        public List<SampleResult> Results { get; set; }

        /// <summary>
        /// Gets or sets the P-value verification result; null when none was run.
        /// </summary>
        public PValueResult PValueResult { get; set; }

        public List<BaseSignature> LevelOneSignatures { get; set; }

        public List<BaseSignature> LevelTwoSignatures { get; set; }

        /// <summary>
        /// Gets or sets the highest signature level, set for reports. It is not part of the stored sample.
        /// </summary>
        [JsonIgnore]
        public int SignatureLevel { get; set; }
    }
}
