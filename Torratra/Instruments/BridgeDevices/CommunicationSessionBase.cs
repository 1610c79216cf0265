/*
 * Defines the abstract contract for an instrument session. It covers opening and closing, liveness
 * checks through IsConnected, Ping and the ConnectionLost event, and buffer clearing. It also
 * declares three command calls, each with its own timeout, that return a text reply, a
 * fixed-length data block or an integer. Derived classes supply all of the behaviour; the base
 * contributes only the protocol characters shared by session code.
 */
using System;
using System.IO.Ports;
using System.Management;
using System.Threading;
using Torratra.Common;
using Torratra.DataTypes;
using Torratra.Instruments.Connections;

namespace Torratra.Instruments.BridgeDevices
{
    public abstract class CommunicationSessionBase : ICommunicationSession
    {

        private const string Logger = "Torratra.Instruments.BridgeDevices.CommunicationSessionBase";

        /// <summary>
        /// A complete reply ends with a blank line followed by the '&gt;' prompt character.
        /// </summary>
        internal const string StandardTermination = "\r\n\r\n>";

        /// <summary>
        /// These are the ASCII NAK (21) and ACK (6) control characters.
        /// </summary>
        internal static readonly Char Nack = Convert.ToChar(21);
        internal static readonly Char Ack = Convert.ToChar(6);
        internal const string CarriageReturn = "\r";

        public abstract TimeSpan Timeout { get; set; }

        public abstract void Dispose();

        /*
         * 
         * COMMUNICATION
         * 
         */


        public abstract event EventHandler<EventArgs> ConnectionLost;

        public abstract bool IsConnected { get; }

        public abstract bool InitializeSession();

        public abstract bool CloseSession();

        public abstract void ClearBuffer();

        public abstract bool Ping();

        public abstract StringResponse SendCommandReturnString(string command, TimeSpan timeout);

        public abstract DataResponse SendCommandReturnData(string command, int expectedLength, TimeSpan timeout);

        public abstract IntegerResponse SendCommandReturnInteger(string command, TimeSpan timeout);


        protected CommunicationSessionBase()
        {
        }

    }
}
