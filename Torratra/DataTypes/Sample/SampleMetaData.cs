using System.Collections.Generic;

namespace Torratra.DataTypes.Sample
{
    /// <summary>
    /// What the user and the operating procedure tell about a sample.
    /// </summary>
    public class SampleMetaData
    {
        /// <summary>
        /// All members start null; nothing in this class fills them.
        /// </summary>
        public string Comment { get; set; }

        public string CasId { get; set; }

        public string LotId { get; set; }

        public string BatchId { get; set; }

        public string Container { get; set; }

        public string SourceLibraryName { get; set; }

        /// <summary>
        /// Gets or sets the file the sample was saved to.
        /// </summary>
        public string SaveLocation { get; set; }

        public List<float> ReferenceIntensities { get; set; }
    }
}
