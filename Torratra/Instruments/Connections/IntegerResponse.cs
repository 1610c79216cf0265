using Torratra.DataTypes;

namespace Torratra.Instruments.Connections
{
    public class IntegerResponse : ResponseBase
    {

        public int Response { get; internal set; }

        /// <summary>
        /// Useful for building a response that is a number
        /// </summary>
        /// <param name="error">The ERR.</param>
        /// <param name="raw">The raw.</param>
        public IntegerResponse(ERR error, string raw)
            : base(error, raw)
        {
            // Response stays 0 unless a number was parsed, so check Error before trusting a 0.
            Response = 0;
        }


    }
}
