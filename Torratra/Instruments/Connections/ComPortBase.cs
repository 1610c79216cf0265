using System;
using System.Text;
using System.Threading.Tasks;
using Torratra.Common;
using Torratra.DataTypes;

namespace Torratra.Instruments.Connections
{
    /// <summary>
    /// The serial session with an instrument. The derived port moves the bytes (write a command and read the reply,
    /// read a counted block, packets); this base frames them into the replies the device classes use.
    /// </summary>
    /// <remarks>
    /// A command is text ended by a carriage return. The device answers with a line break, the text of the answer and
    /// its prompt <c>\r\n\r\n&gt;</c>; a binary read of an MQX device is its bytes followed by the prompt. A NAK (21) in
    /// an answer is the device refusing the command. A file comes after the device has given its length: the host
    /// sends an ACK and the device sends the bytes, their SHA-1 (40 hex characters and a NUL) or their 4-byte sum, and
    /// the prompt.
    /// </remarks>
    public abstract class ComPortBase : IComPortSession
    {
        #region Fields & Const

        private const string _logger = "Torratra.Instruments.Connections.ComPortBase";

        /// <summary>
        /// The prompt that ends every reply.
        /// </summary>
        protected const string Prompt = "\r\n\r\n>";

        private const string LineBreak = "\r\n";
        private const char Ack = (char)6;
        private const char Nack = (char)ControlCharacters.NacK;

        #endregion Fields & Const

        #region Constructors

        protected ComPortBase()
        {
            ComName = string.Empty;
            // QuickTimeout is 2 s and FileTimeout is 30 s. Every send turns its timeout into a
            // read timeout 1000 ms longer.
            QuickTimeout = new TimeSpan(0, 0, 0, 2);
            FileTimeout = new TimeSpan(0, 0, 0, 30);
            PacketTransferStatus = new ThreadedEvent<TypedEventArgs<Tuple<int, int, int>>>();
        }

        #endregion Constructors

        #region Properties

        // Raised by nothing yet: the ports do not watch the USB bus.
#pragma warning disable 67
        public event EventHandler<EventArgs> UsbDisconnected;
#pragma warning restore 67

        /// <summary>
        /// Raised while a file moves in packets: the packet number, the bytes done and the bytes in all.
        /// </summary>
        public ThreadedEvent<TypedEventArgs<Tuple<int, int, int>>> PacketTransferStatus { get; private set; }

        /// <summary>
        /// The port the session is open on; empty when it is not open.
        /// </summary>
        public string ComName { get; protected set; }

        public bool IsValid
        {
            get { return CheckValid(); }
        }

        /// <summary>
        /// Whether files are checked with SHA-1 (else with the 4-byte sum of their bytes).
        /// </summary>
        public bool UseSha1 { get; set; }

        /// <summary>
        /// Whether each byte of a reply is one character (else replies are UTF-8). Binary replies need it.
        /// </summary>
        public bool UseOldEncoding { get; set; }

        public TimeSpan QuickTimeout { get; protected set; }

        public TimeSpan FileTimeout { get; protected set; }

        #endregion Properties

        #region The port

        public abstract void ClearBuffer();

        protected abstract bool CheckValid();

        public abstract ERR InitSession(string comPort);

        public abstract ERR CloseSession();

        /// <summary>
        /// Write the command and read what comes back, as it comes (<see cref="ResponseBase.Raw" />).
        /// </summary>
        public abstract StringResponse SendCommand(string command, TimeSpan timeout);

        /// <summary>
        /// Write the command and read a block of that length with its check and the prompt.
        /// </summary>
        public abstract DataResponse SendCommand(string command, int length, TimeSpan timeout);

        public abstract DataResponse SendPacket(string command, int packet, TimeSpan timeout);

        public abstract StringResponse SendBytes(byte[] firmwareByteArray);

        public abstract StringResponse SendBytes(int packet, byte[] firmwareByteArray);

        public abstract bool Ping();

        #endregion The port

        #region Methods

        /// <summary>
        /// Send a command (with its carriage return) and hand back the reply as the device sent it. The reply is read
        /// within the quick timeout plus the extension (ms). A terminated reply must end with the prompt; a raw reply,
        /// and the reply of a command that wants none, is taken as it comes; a specified length is read as a counted
        /// block. The text of the reply is the caller's to judge.
        /// </summary>
        public ERR SendCommandGetResponse(ERR errorIn, string command, out string response,
            ResponseType responseType = ResponseType.Terminated, int readExactly = 0, int timeoutExtention = 0)
        {
            response = string.Empty;
            // An error passed in is handed back unchanged and nothing is sent, so several calls
            // can share one ERR and stop at the first failure.
            if (errorIn.IsAnError)
            {
                return errorIn;
            }

            // For example, an extension of 500 gives 2.5 s.
            var timeout = QuickTimeout + TimeSpan.FromMilliseconds(timeoutExtention);
            // The counted block comes back without its check and prompt. The response stays empty
            // when the port returned no data.
            if (responseType == ResponseType.SpecifiedLength)
            {
                var data = SendCommand(command, readExactly, timeout);
                if (data.Data != null)
                {
                    response = Decode(data.Data);
                }

                return data.Error;
            }

            var reply = SendCommand(command, timeout);
            response = reply.Raw ?? string.Empty;
            var err = reply.Error;
            // Raw and None replies are accepted without the prompt. For any other type, a reply
            // without it is reported as a timeout on the reply's own ERR.
            if (!err.IsAnError && responseType != ResponseType.Raw && responseType != ResponseType.None &&
                !response.EndsWith(Prompt, StringComparison.Ordinal))
            {
                err.SetError(ErrorCodeEnum.CommunicationTimeout, string.Format("No prompt after [{0}]", command.Trim()));
                SystemLogger.Warn(_logger, err.ErrorMessage);
            }

            return err;
        }

        public async Task<ERR> InitSession(ERR errorIn, string comPort)
        {
            if (!errorIn.IsAnError)
            {
                // The blocking open runs on the thread pool, and its result replaces errorIn.
                await Task.Run(() => { errorIn = InitSession(comPort); });
            }

            return errorIn;
        }

        /// <summary>
        /// End the session: throw away what the device still has in the port when it is there, and close the port.
        /// </summary>
        public async Task<ERR> CleanSession(ERR errorIn, bool deviceConnected = true)
        {
            if (!errorIn.IsAnError)
            {
                await Task.Run(() =>
                {
                    // The purge runs only while a handle is open. When errorIn already holds an
                    // error, nothing runs here and the port is not closed.
                    if (deviceConnected && IsValid)
                    {
                        ClearBuffer();
                    }

                    errorIn = CloseSession();
                });
            }

            return errorIn;
        }

        /// <summary>
        /// Ask for the file the device has announced (ACK) and read its bytes, their check and the prompt.
        /// </summary>
        /// <param name="length">The length the device announced</param>
        /// <param name="timeout">The time the bytes may take</param>
        public DataResponse SendAck(int length, TimeSpan timeout)
        {
            // The ACK goes out as a single character with no carriage return.
            var response = SendCommand(Ack.ToString(), length, timeout);
            if (response.Error.IsAnError)
            {
                var err = new ERR();
                // A bad check becomes FileDownloadCheckSum and a wrong byte count becomes
                // FileDownloadCount. The rebuilt response carries no data. Other errors pass
                // through unchanged.
                switch (response.Error.ErrorCode)
                {
                    case ErrorCodeEnum.DataDownloadError:
                        err.SetError(ErrorCodeEnum.FileDownloadCheckSum, response.Error.ErrorMessage);
                        response = new DataResponse(err, response.Raw);
                        break;
                    case ErrorCodeEnum.Dump:
                        err.SetError(ErrorCodeEnum.FileDownloadCount, response.Error.ErrorMessage);
                        response = new DataResponse(err, response.Raw);
                        break;
                }
            }

            return response;
        }

        /// <summary>
        /// Send a command (without its carriage return) and take the text of the reply, without the line break before
        /// it and the prompt after it. A refusal (a reply that starts with NAK) is an error.
        /// </summary>
        public StringResponse StandardTerminated(string command, TimeSpan timeout)
        {
            var reply = SendCommand(command + "\r", timeout);
            var raw = reply.Raw ?? string.Empty;
            var response = new StringResponse(reply.Error, raw);
            if (!reply.Error.IsAnError)
            {
                if (!raw.EndsWith(Prompt, StringComparison.Ordinal))
                {
                    response.Error.SetError(ErrorCodeEnum.CommunicationTimeout, string.Format("No prompt after [{0}]", command));
                    SystemLogger.Warn(_logger, response.Error.ErrorMessage);
                }
                else
                {
                    // The leading line break is dropped only if the reply can hold it and the
                    // prompt. For example, "\r\nOK\r\n\r\n>" (9 characters) gives "OK", while a
                    // bare prompt gives an empty text.
                    var start = raw.StartsWith(LineBreak, StringComparison.Ordinal) && raw.Length >= LineBreak.Length + Prompt.Length
                        ? LineBreak.Length
                        : 0;
                    response.Response = raw.Substring(start, raw.Length - Prompt.Length - start);
                    // Only a text that starts with NAK is checked. CheckNack marks it
                    // CommandResponseFailed.
                    if (response.Response.StartsWith(Nack.ToString(), StringComparison.Ordinal))
                    {
                        CheckNack(response.Error, response.Response, command);
                    }
                }
            }

            return response;
        }

        /// <summary>
        /// Send a command (without its carriage return) whose reply is a number. A refusal (NAK) in place of the number
        /// means that what was asked for is not on the device.
        /// </summary>
        public IntegerResponse StandardInteger(string command, TimeSpan timeout)
        {
            var reply = StandardTerminated(command, timeout);
            // Raw keeps the whole reply, prompt included. Response stays 0 unless a number is
            // parsed.
            var response = new IntegerResponse(reply.Error, reply.Raw);
            if (reply.Error.IsAnError)
            {
                // StandardTerminated has already marked the NAK as an error; this keeps its
                // message but changes the code.
                if (reply.Response.StartsWith(Nack.ToString(), StringComparison.Ordinal))
                {
                    response.Error.SetError(ErrorCodeEnum.FileNotFoundOnDevice, reply.Error.ErrorMessage);
                }
            }
            else
            {
                int value;
                // Surrounding whitespace is allowed, so " 1024 " gives 1024. Text that is not a
                // number, or is too big for an int, fails as INVALID_RESPONSE.
                if (int.TryParse(reply.Response.Trim(), out value))
                {
                    response.Response = value;
                }
                else
                {
                    response.Error.SetError(ErrorCodeEnum.INVALID_RESPONSE, string.Format("[{0}] gave no number", command));
                    SystemLogger.Warn(_logger, response.Error.ErrorMessage);
                }
            }

            return response;
        }

        protected void RaisePacketTransferStatus(int packetCount, int currentLength, int totalLength)
        {
            PacketTransferStatus.Raise(new TypedEventArgs<Tuple<int, int, int>>(
                new Tuple<int, int, int>(packetCount, currentLength, totalLength)));
        }

        /// <summary>
        /// Mark the error when the device refused (NAK in its reply).
        /// </summary>
        protected void CheckNack(ERR err, string response, string context)
        {
            // A NAK anywhere in the text counts, not only at the start. The logged message has the
            // NAK removed.
            if (!string.IsNullOrEmpty(response) && response.IndexOf(Nack) >= 0)
            {
                var message = string.Format("{0} refused: {1}", context, response.Replace(Nack.ToString(), string.Empty).Trim());
                err.SetError(ErrorCodeEnum.CommandResponseFailed, message);
                SystemLogger.Warn(_logger, message);
            }
        }

        protected static uint GetCheckSum(byte[] data, int dataLength)
        {
            return DataTools.GetCheckSum(data, dataLength);
        }

        protected static uint CaluculateCheckSum(byte[] data)
        {
            return DataTools.CaluculateCheckSum(data);
        }

        /// <summary>
        /// With the old encoding each byte becomes the character of the same code (0 to 255), so
        /// binary bytes survive. UTF-8 would turn invalid sequences into U+FFFD.
        /// </summary>
        private string Decode(byte[] data)
        {
            if (!UseOldEncoding)
            {
                return Encoding.UTF8.GetString(data);
            }

            var text = new StringBuilder(data.Length);
            foreach (var b in data)
            {
                text.Append((char)b);
            }

            return text.ToString();
        }

        /// <summary>
        /// Disposing only closes the session; the close result is not returned.
        /// </summary>
        public void Dispose()
        {
            CloseSession();
        }

        #endregion Methods
    }
}
