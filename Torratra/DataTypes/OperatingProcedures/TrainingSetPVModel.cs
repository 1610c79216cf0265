/*
 * Holds a named, versioned training set model with its sample name and the model itself as a JSON
 * string. JsonVersion starts at 1, and Id at Guid.Empty because nothing assigns it. JsonModel is
 * written and read through RawJsonConverter instead of Newtonsoft's default string handling.
 */
using Newtonsoft.Json;
using Torratra.Common;
using Torratra.DataTypes.Enums;
using Torratra.DataTypes.OperatingProcedures;
using Torratra.DataTypes.Signatures;

namespace Torratra.DataTypes.OperatingProcedures
{
       /// <summary>
    /// RawLogysisPV,
    /// RawQualis (deprecated)
    /// </summary>
    
    [JsonObject(MemberSerialization.OptOut)]
    public class TrainingSetPVModel
    {
        public TrainingSetPVModel()
        {
            JsonVersion = 1;
        }

        public string Name { get; set; }

        public int JsonVersion { get; set; }

        public System.Guid Id { get; set; }

        public int Version { get; set; }

        public string TrainingSetSampleName { get; set; }

        [JsonConverter(typeof(RawJsonConverter))]
        public string JsonModel { get; set; }
    }
}
