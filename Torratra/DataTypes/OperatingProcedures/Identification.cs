/*
 * Identification settings: a similarity threshold of 0.85 by default, and a list of library
 * references as GuidVersion entries that starts empty rather than null.
 */
using System.Collections.Generic;
using System.Linq.Expressions;
using Newtonsoft.Json;
using Torratra.Common;

namespace Torratra.DataTypes.OperatingProcedures
{
    [JsonObject(MemberSerialization.OptOut)]
    public class Identification
    {
        [JsonConstructor]
        public Identification()
        {
            Threshold = 0.85;
            Libraries = new List<GuidVersion>();
        }

        public double Threshold { get; set; }

        public List<GuidVersion> Libraries { get; set; }
    }
}
