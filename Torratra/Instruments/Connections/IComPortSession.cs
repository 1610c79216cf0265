/*
 * Defines a session to a device over a named COM port. It is opened with InitSession, carries text
 * commands, and is closed with CloseSession or CleanSession. It reports USB disconnection and
 * packet transfer progress.
 */
using System;
using System.IO.Ports;
using System.Threading.Tasks;
using Torratra.Common;
using Torratra.DataTypes;

namespace Torratra.Instruments.Connections
{
    public interface IComPortSession : IDisposable
    {


        event EventHandler<EventArgs> UsbDisconnected;
        ThreadedEvent<TypedEventArgs<Tuple<int, int, int>>> PacketTransferStatus { get; }
        bool IsValid { get; }
        bool UseSha1 { get; set; }

        bool UseOldEncoding { get; set; }
        TimeSpan QuickTimeout { get; }
        TimeSpan FileTimeout { get; }

        /// <summary>
        /// The outcome comes back as the returned ERR while the device's reply arrives through the
        /// out parameter. The defaults give a terminated response, a read length of zero and no
        /// timeout extension.
        /// </summary>
        ERR SendCommandGetResponse(ERR errorIn, string command, out string response, ResponseType responseType = ResponseType.Terminated, int readExactly = 0, int timeoutExtention = 0);

        Task<ERR> InitSession(ERR errorIn, string comPort);
        Task<ERR> CleanSession(ERR errorIn, bool deviceConnected = true);

        void ClearBuffer();

        /// <summary>
        /// Synchronous counterparts of the Task-based InitSession and CleanSession, without the
        /// incoming ERR.
        /// </summary>
        ERR InitSession(string comPort);
        ERR CloseSession();

        
        /// <summary>
        /// Overloads are told apart by parameters: the string form reads a text reply, and the
        /// length form reads a fixed-size data reply.
        /// </summary>
        StringResponse SendCommand(string command, TimeSpan timeout);

        DataResponse SendCommand(string command, int length, TimeSpan timeout);

        DataResponse SendPacket(string command, int packet, TimeSpan timeout);

        DataResponse SendAck(int length, TimeSpan timeout);

        StringResponse StandardTerminated(string command, TimeSpan timeout);
        IntegerResponse StandardInteger(string command, TimeSpan timeout);

        StringResponse SendBytes(byte[] firmwareByteArray);
        /// <summary>
        /// Adds a packet number to the plain byte upload, as SendPacket does for commands.
        /// </summary>
        StringResponse SendBytes(int packet, byte[] firmwareByteArray);

        bool Ping();
    }
}
