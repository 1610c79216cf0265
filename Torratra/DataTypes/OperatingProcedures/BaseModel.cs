using Newtonsoft.Json;

namespace Torratra.DataTypes.OperatingProcedures
{
    /// <summary>
    /// Numerous Options available for identification and quality.
    /// IdentificationModel, VerificationModel
    /// IQTests
    /// </summary>
    public class BaseModel
    {
        /// <summary>
        /// Only code in this assembly can set ModelType. Pearson sets it in its constructor.
        /// </summary>
        public ModelType ModelType { get; internal set; }

        public string Name { get; set; }
    }
}
