using System;
using System.Collections.Generic;

namespace Torratra.DataTypes.Sample
{
    /// <summary>
    /// The results of a sample without their spectra, kept in the sample's database row for searching and reports.
    /// </summary>
    public class SampleResults
    {
        public PValueResult PValueResult { get; set; }

        public List<SampleResultBrief> Results { get; set; }
    }

    /// <summary>
    /// Holds SampleResult's members without OriginalSampleGuid, FirstWavenumber, IntensitiesCount
    /// and Intensities.
    /// </summary>
    public class SampleResultBrief
    {
        public ResultType ResultType { get; set; }

        public string Name { get; set; }

        public string SourceLibraryName { get; set; }

        public Guid SourceLibraryGuid { get; set; }

        public string Cas { get; set; }

        public float ResultScore { get; set; }

        public string ResultDetails { get; set; }
    }
}
