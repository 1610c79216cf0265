using System;
using System.Collections.Generic;

namespace Torratra.DataTypes.Sample
{
    /// <summary>
    /// One result of a sample: a library match (Pearson), a mixture component, or a P-value result.
    /// </summary>
    public class SampleResult
    {
        public ResultType ResultType { get; set; }

        /// <summary>
        /// For the first result that is not a P-value, this is what the sample lists show as the
        /// library match.
        /// </summary>
        public string Name { get; set; }

        public string SourceLibraryName { get; set; }

        public Guid SourceLibraryGuid { get; set; }

        public Guid OriginalSampleGuid { get; set; }

        /// <summary>
        /// Gets or sets the CAS registry number of the matched substance.
        /// </summary>
        public string Cas { get; set; }

        public float ResultScore { get; set; }

        public string ResultDetails { get; set; }

        public int FirstWavenumber { get; set; }

        public int IntensitiesCount { get; set; }

        public List<float> Intensities { get; set; }
    }
}
