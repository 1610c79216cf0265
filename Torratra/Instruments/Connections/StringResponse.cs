using Torratra.DataTypes;

namespace Torratra.Instruments.Connections
{
    public class StringResponse : ResponseBase
    {

        public string Response { get; internal set; }

        /// <summary>
        /// Useful for building a response that is a string
        /// </summary>
        /// <param name="error">The ERR.</param>
        /// <param name="raw">The raw.</param>
        public StringResponse(ERR error, string raw)
            : base(error, raw)
        {
            // Starts empty rather than null, so Response can be read even when no parsed value has
            // been assigned.
            Response = string.Empty;
        }


    }
}
