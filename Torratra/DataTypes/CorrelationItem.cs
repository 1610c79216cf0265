using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Torratra.DataTypes
{
    /// <summary>
    /// A library spectrum that matched a sample spectrum (or a component of its mixture), as the instrument sends it.
    /// </summary>
    /// <remarks>
    /// Not a <see cref="SpectrumItem" />: the workspace tells the two apart with <c>as SpectrumItem</c> and
    /// <c>as CorrelationItem</c>.
    /// </remarks>
    public class CorrelationItem
    {
        public CorrelationItem()
        {
            // Both lists start empty rather than null, so a new item can be filled with Add at
            // once.
            Intensities = new List<float>();
            DisplayIntensities = new List<float>();
        }

        /// <summary>
        /// Gets or sets the sample spectrum this item matched.
        /// </summary>
        [JsonIgnore]
        public SpectrumItem Parent { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the name of the library the spectrum comes from.
        /// </summary>
        public string SourceLibrary { get; set; }

        /// <summary>
        /// ToSpectrumItem fills this from a stored result's score.
        /// </summary>
        public float MatchScore { get; set; }

        public string Comment { get; set; }

        public double IntTime { get; set; }

        public string SerialNum { get; set; }

        public DateTime AcquireDateTime { get; set; }

        public int FirstWavenumber { get; set; }

        public List<float> Intensities { get; set; }

        /// <summary>
        /// Gets the number of intensities. It always follows <see cref="Intensities" />: a value set here (by JSON or
        /// an initializer) is not kept.
        /// </summary>
        public int IntensitiesCount
        {
            // Null Intensities count as 0, so reading the count never throws.
            get { return Intensities?.Count ?? 0; }
            set { }
        }

        /// <summary>
        /// Gets or sets the intensities as shown; empty when the chart shows <see cref="Intensities" />.
        /// </summary>
        public List<float> DisplayIntensities { get; set; }

        public bool Calibrated { get; set; }

        public bool Baselined { get; set; }

        public bool Referencing { get; set; }

        public bool AutoInt { get; set; }

        public int Wavelength { get; set; }

        public string FirmwareVersion { get; set; }

        public string Path { get; set; }

        public bool IsChecked { get; set; }

        public bool Local { get; set; }

        public bool Protected { get; set; }
    }
}
