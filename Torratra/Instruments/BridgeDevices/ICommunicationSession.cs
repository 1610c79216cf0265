using System;
using Torratra.Common;
using Torratra.DataTypes;

namespace Torratra.Instruments.BridgeDevices
{
    /// <summary>
    /// This interface establishes a way to communicate with a USB com port.
    /// </summary>
    public interface ICommunicationSession : IDisposable
    {
        event EventHandler<EventArgs> ConnectionLost;

        /// <summary>
        /// True when USB COM port is connected and ready for use.
        /// </summary>
        bool IsConnected { get; }

        /// <summary>
        /// Default limit that callers pass to the send methods when a command has no timeout of its
        /// own.
        /// </summary>
        TimeSpan Timeout { get; set; }

        /// <summary>
        /// Initializes the USB COM port by opening the stream to the device.
        /// </summary>
        /// <returns> True if initialized, within timeout</returns>

        bool InitializeSession();

        /// <summary>
        /// Cleans up session created by InitSession.

        /// </summary>



        bool CloseSession();
        void ClearBuffer();

        bool Ping();

        /// <summary>
        /// Every send takes its own timeout, so a slow command can be given more time without
        /// changing Timeout for the rest.
        /// </summary>
        Connections.StringResponse SendCommandReturnString(string command, TimeSpan timeout);
        Connections.DataResponse SendCommandReturnData(string command, int expectedLength, TimeSpan timeout);
        Connections.IntegerResponse SendCommandReturnInteger(string command, TimeSpan timeout);
    }

    


}
