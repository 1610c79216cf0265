/*
 * Holds the ERR and raw reply text shared by response types. Both are set once by the constructor
 * and are read-only outside the class.
 */
using Torratra.DataTypes;

namespace Torratra.Instruments.Connections
{
    public abstract class ResponseBase
    {
        protected ResponseBase(ERR error, string raw)
        {
            Error = error;
            Raw = raw;
        }

        public ERR Error { get; private set; }
        public string Raw { get; private set; }

    }
}
