/*
 * Adds a byte payload to the base error-and-raw-text response.
 */
namespace Torratra.Instruments.Connections
{
    public class DataResponse : ResponseBase
    {
        public DataResponse(Torratra.DataTypes.ERR error, string raw) : base(error, raw) { }

        /// <summary>
        /// Stays null until code within this assembly assigns it.
        /// </summary>
        public byte[] Data { get; internal set; }
    }
}
