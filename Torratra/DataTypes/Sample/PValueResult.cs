using System;

namespace Torratra.DataTypes.Sample
{
    /// <summary>
    /// The result of a P-value verification of a sample against a training set.
    /// </summary>
    public class PValueResult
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

        /// <summary>
        /// Read by SampleAdapter.PredictionMatch for the sample lists.
        /// </summary>
        public bool Passed { get; set; }

        public double ConfidenceInterval { get; set; }

        public double PValue { get; set; }
    }
}
