/*
 * Verification settings naming a training set by Guid, version and name, plus a sample name. The
 * confidence interval defaults to 0.05, and the Guid starts as Guid.Empty.
 */
using Newtonsoft.Json;
using System;

namespace Torratra.DataTypes.OperatingProcedures
{
    [JsonObject(MemberSerialization.OptOut)]
    public class Verification
    {
        [JsonConstructor]
        public Verification()
        {
            ConfidenceInterval = 0.05;
        }

        public string TrainingSetName { get; set; }

        public string SampleName { get; set; }

        public double ConfidenceInterval { get; set; }

        public Guid TrainingSet { get; set; }

        public int Version { get; set; }
    }
}
