/*
 * Wraps one model choice. Each typed constructor sets either Pearson or RatioMethod and nulls the
 * other, and the JSON constructor leaves both null. The setters do not enforce that only one is
 * set.
 */
using Newtonsoft.Json;

namespace Torratra.DataTypes.OperatingProcedures
{
    [JsonObject(MemberSerialization.OptOut)]
    public class Model
    {
        [JsonConstructor]
        public Model()
        {
            Pearson = null;
            RatioMethod = null;
        }

        public Model(Pearson pearson)
        {
            Pearson = pearson;
            RatioMethod = null;
        }

        public Model(RatioMethod ratioMethod)
        {
            RatioMethod = ratioMethod;
            Pearson = null;
        }

        public Pearson Pearson { get; set; }

        public RatioMethod RatioMethod { get; set; }
    }
}
