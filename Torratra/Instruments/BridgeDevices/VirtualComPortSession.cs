using System;
using Torratra.Instruments.Connections;

namespace Torratra.Instruments.BridgeDevices
{
    /// <summary>
    /// The session with a benchtop spectrometer on its virtual COM port (USB CDC), over the program's serial port.
    /// </summary>
    public class VirtualComPortSession : CommunicationSessionBase
    {
        private readonly string _comPort;
        private readonly PInvokePort _port;

        /// <summary>
        /// A session on the port of that name (COM7, say); <see cref="InitializeSession" /> opens it.
        /// </summary>
        public VirtualComPortSession(string comPort)
        {
            _comPort = comPort;
            _port = new PInvokePort
            {
                // a spectrum read comes as bytes in the reply text
                UseOldEncoding = true
            };
            // Starts at the port's quick timeout, 2 s.
            Timeout = _port.QuickTimeout;
        }

        public override TimeSpan Timeout { get; set; }

        public override event EventHandler<EventArgs> ConnectionLost
        {
            add { _port.UsbDisconnected += value; }
            remove { _port.UsbDisconnected -= value; }
        }

        public override bool IsConnected
        {
            // True while a port handle is open. It does not ask the device; Ping does.
            get { return _port.IsValid; }
        }

        public override bool InitializeSession()
        {
            return !_port.InitSession(_comPort).IsAnError;
        }

        public override bool CloseSession()
        {
            return !_port.CloseSession().IsAnError;
        }

        public override void ClearBuffer()
        {
            _port.ClearBuffer();
        }

        public override bool Ping()
        {
            return _port.Ping();
        }

        public override StringResponse SendCommandReturnString(string command, TimeSpan timeout)
        {
            // StandardTerminated adds the carriage return itself and strips the leading line break
            // and the prompt. The data form below needs CarriageReturn added here.
            return _port.StandardTerminated(command, timeout);
        }

        public override DataResponse SendCommandReturnData(string command, int expectedLength, TimeSpan timeout)
        {
            return _port.SendCommand(command + CarriageReturn, expectedLength, timeout);
        }

        public override IntegerResponse SendCommandReturnInteger(string command, TimeSpan timeout)
        {
            // The number is parsed from a terminated reply; a NAK in its place becomes
            // FileNotFoundOnDevice.
            return _port.StandardInteger(command, timeout);
        }

        public override void Dispose()
        {
            // Disposing closes the port handle through CloseSession.
            _port.Dispose();
        }
    }
}
