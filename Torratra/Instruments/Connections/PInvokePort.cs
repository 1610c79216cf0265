/*
 * Drives a Windows serial port directly through kernel32 calls. InitSession opens the port
 * exclusively by CreateFile, writes the line settings into a DCB and installs read and write
 * timeouts. Every exchange then runs SetTimeout, Write and Read in that order. Text commands read
 * until the line goes quiet or the reply ends in '>'. Downloads either read one fixed-size block
 * with a SHA-1 or checksum trailer, or pull packets under a y/r/n handshake. Uploads mirror these
 * two forms. The handle, the shared COMMTIMEOUTS struct and the download counters are instance
 * state, so calls must not overlap on one instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.IO;
using Torratra.Common;
using Torratra.DataTypes;

namespace Torratra.Instruments.Connections
{
    public class PInvokePort : ComPortBase
    {
        private const string _logger = "Torratra.Instruments.Connections.PInvokePort";
        /// <summary>
        /// Holds the byte value of '&gt;', the prompt character. Read compares the last byte of a
        /// text reply with it to decide whether to read once more.
        /// </summary>
        private readonly byte _lastChar = BitConverter.GetBytes('>')[0];

        #region members

        /// <summary>
        /// Zero means no port is open. InitSession, CloseSession and failures reset it to zero, and
        /// CheckValid tests for exactly that.
        /// </summary>
        private IntPtr _portHandle;
        /// <summary>
        /// SetTimeout compares each requested timeout with this value; Configure sets it to zero.
        /// </summary>
        private TimeSpan _lastTimeout;

        /// <summary>
        /// Timeout block handed to SetCommTimeouts. SetTimeout rewrites only
        /// ReadTotalTimeoutConstant, so the other fields keep the values set by Configure.
        /// </summary>
        private COMMTIMEOUTS _timeouts;

        #region members

        /// <summary>
        /// Outcome counters for the fixed-length SendCommand: successful downloads, size mismatches
        /// and checksum failures.
        /// </summary>
        private int _succeeded;
        private int _length;
        private int _checkSum;

        #endregion

        #endregion

        #region native port calls

        /// <summary>
        /// On failure Win32 returns INVALID_HANDLE_VALUE (-1) rather than zero, which is why
        /// InitSession tests for both values.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern IntPtr CreateFile(String
            fileName,
            [MarshalAs(UnmanagedType.U4)] FileAccess fileAccess,
            [MarshalAs(UnmanagedType.U4)] FileShare fileShare,
            IntPtr securityAttributes,
            [MarshalAs(UnmanagedType.U4)] FileMode creationDisposition,
            int flags,
            IntPtr template);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool CloseHandle(IntPtr hObject);

        [DllImport("kernel32.dll")]
        private static extern bool GetCommState(IntPtr hFile, ref DCB lpDCB);

        [DllImport("kernel32.dll")]
        private static extern bool SetCommState(IntPtr hFile, [In] ref DCB lpDCB);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool SetCommTimeouts(IntPtr hFile, ref COMMTIMEOUTS lpCommTimeouts);

        /// <summary>
        /// The overlapped argument is zero, so each call blocks until data or the COMMTIMEOUTS
        /// limits end it. A true result with zero bytes means the timeout passed without data.
        /// </summary>
        [DllImport("kernel32.dll")]
        private static extern bool ReadFile(IntPtr hFile, byte[] lpBuffer, int nNumberOfBytesToRead, out int
            lpNumberOfBytesRead, int lpOverlapped);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool WriteFile(IntPtr hFile, Byte[] lpBuffer, int nNumberOfBytesToWrite, out int
            lpNumberOfBytesWritten, int lpOverlapped);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool PurgeComm(IntPtr hFile, int dwFlags);

        #region native types

        /// <summary>
        /// Managed layout of the Win32 DCB. The one- and two-bit flags live packed in Flags and are
        /// exposed as properties through the two Bits helpers.
        /// </summary>
        private struct DCB
        {
            public int DCBlength;
            public uint BaudRate;
            public uint Flags;
            public ushort wReserved;
            public ushort XonLim;
            public ushort XoffLim;
            public byte ByteSize;
            public byte Parity;
            public byte StopBits;
            public sbyte XonChar;
            public sbyte XoffChar;
            public sbyte ErrorChar;
            public sbyte EofChar;
            public sbyte EvtChar;
            public ushort wReserved1;
            public uint fBinary { get { return Bits(0, 1); } set { Bits(0, 1, value); } }
            public uint fParity { get { return Bits(1, 1); } set { Bits(1, 1, value); } }
            public uint fOutxCtsFlow { get { return Bits(2, 1); } set { Bits(2, 1, value); } }
            public uint fOutxDsrFlow { get { return Bits(3, 1); } set { Bits(3, 1, value); } }
            public uint fDtrControl { get { return Bits(4, 2); } set { Bits(4, 2, value); } }
            public uint fDsrSensitivity { get { return Bits(6, 1); } set { Bits(6, 1, value); } }
            public uint fTXContinueOnXoff { get { return Bits(7, 1); } set { Bits(7, 1, value); } }
            public uint fOutX { get { return Bits(8, 1); } set { Bits(8, 1, value); } }
            public uint fInX { get { return Bits(9, 1); } set { Bits(9, 1, value); } }
            public uint fErrorChar { get { return Bits(10, 1); } set { Bits(10, 1, value); } }
            public uint fNull { get { return Bits(11, 1); } set { Bits(11, 1, value); } }
            public uint fRtsControl { get { return Bits(12, 2); } set { Bits(12, 2, value); } }
            public uint fAbortOnError { get { return Bits(14, 1); } set { Bits(14, 1, value); } }
            /// <summary>
            /// Extracts width bits starting at shift; for example, fDtrControl reads (Flags
            /// &gt;&gt; 4) &amp; 3.
            /// </summary>
            private uint Bits(int shift, int width) { return (Flags >> shift) & ((1u << width) - 1); }
            /// <summary>
            /// Clears the field, then ORs in the shifted value under the same mask, so an oversized
            /// value cannot spill into neighbouring flags. For fRtsControl the mask is 3 &lt;&lt;
            /// 12 = 0x3000, and setting 1 leaves 0x1000 in that field.
            /// </summary>
            private void Bits(int shift, int width, uint value) { var mask = ((1u << width) - 1) << shift; Flags = (Flags & ~mask) | ((value << shift) & mask); }
        }

        /// <summary>
        /// All values are milliseconds. A ReadFile call ends after ReadIntervalTimeout of silence
        /// between bytes, or after multiplier × bytes + constant in total, whichever comes first.
        /// </summary>
        private struct COMMTIMEOUTS
        {
            public uint ReadIntervalTimeout;
            public uint ReadTotalTimeoutMultiplier;
            public uint ReadTotalTimeoutConstant;
            public uint WriteTotalTimeoutMultiplier;
            public uint WriteTotalTimeoutConstant;
        }

        #endregion native tyes

        #endregion native port calls

        #region constructors

        /// <summary>
        /// Leaves the port closed, so InitSession must succeed before any send.
        /// </summary>
        public PInvokePort()
        {
            Configure();
        }

        /// <summary>
        /// Opens the port at once. Success shows afterwards as a non-empty ComName or CheckValid
        /// returning true.
        /// </summary>
        public PInvokePort(string comPort)
        {
            Configure();
            InitSession(comPort);
        }

        #endregion constructors

        #region functions

        /// <summary>
        /// Resets to the closed state and installs the default timeouts. Reads end after 5 ms of
        /// line silence or 1000 ms in total. Writes get 100 ms per byte plus 600000 ms, which is
        /// the 10-minute TimeSpan in milliseconds. Both constructors call this first.
        /// </summary>
        public void Configure()
        {
            _lastTimeout = new TimeSpan(0);
            _portHandle = IntPtr.Zero;

            var timeout = new TimeSpan(0, 0, 10, 0);
            _timeouts= new COMMTIMEOUTS
            {
                ReadIntervalTimeout = 5,
                ReadTotalTimeoutMultiplier = 0,
                ReadTotalTimeoutConstant = 1000,
                WriteTotalTimeoutMultiplier = 100,
                WriteTotalTimeoutConstant = Convert.ToUInt32(timeout.TotalMilliseconds)
            };

        }

        public override void ClearBuffer()
        {
            // ReadFile also calls this when a fixed-length read stalls, so any bytes still
            // arriving at that moment are dropped.
            PurgeComm(_portHandle, 0x0001 | 0x0002 | 0x0004 | 0x0008);  // Abort and clear the read and write buffers
        }

        /// <summary>
        /// A non-zero handle counts as open. This test is enough because InitSession stores zero in
        /// place of -1.
        /// </summary>
        protected override bool CheckValid()
        {
            return _portHandle != IntPtr.Zero;
        }

        /// <summary>
        /// Clears the handle and name, then opens the port with FileShare.None so no other handle
        /// can share it. It then reads the current DCB, changes the line settings, writes the DCB
        /// back and applies QuickTimeout. Each failing step leaves a CommunicationPortErros error,
        /// and an exception also resets the handle.
        /// </summary>
        public override ERR InitSession(string comPort)
        {
            var err = new ERR();
            try
            {
                _portHandle = IntPtr.Zero;
                ComName = string.Empty;
                // The \\.\ prefix addresses the port in the Win32 device namespace, a form that
                // works for port numbers above COM9 as well.
                _portHandle = CreateFile(String.Format(@"\\.\{0}", comPort),
                    FileAccess.ReadWrite, FileShare.None,
                    IntPtr.Zero, FileMode.Open, 0, IntPtr.Zero);

                if (_portHandle == IntPtr.Zero || _portHandle == new IntPtr(-1))
                {
                    _portHandle = IntPtr.Zero;
                    err.SetError(ErrorCodeEnum.CommunicationPortErros, string.Format("Could not open {0}", comPort));
                }
                else
                {

                    var dcb = new DCB();
                    if (GetCommState(_portHandle, ref dcb))
                    {
                        // Sets 256000 baud, 8 data bits, no parity and one stop bit, with DTR and
                        // RTS held on. fAbortOnError 0 keeps reads and writes running after line
                        // errors.
                        dcb.BaudRate = 256000;
                        dcb.ByteSize = 8;
                        dcb.fBinary = 1; //Must be TRUE;
                        dcb.fDtrControl = 1; //DTR_CONTROL_ENABLE
                        dcb.fRtsControl = 1; //RTS_CONTROL_ENABLE
                        dcb.fAbortOnError = 0;
                        dcb.fTXContinueOnXoff = 0;
                        dcb.fParity = 0;
                        dcb.StopBits = 0; // 0,1,2 = 1, 1.5, 2

                        if (SetCommState(_portHandle, ref dcb))
                        {
                            // err becomes the result of applying QuickTimeout, and ComName is
                            // recorded whichever way that goes.
                            err=SetTimeout(QuickTimeout);
                            ComName = comPort;
                        }
                        else
                        {
                            err.SetError(ErrorCodeEnum.CommunicationPortErros, "Could not configure port");
                        }
                    }
                    else
                    {
                        err.SetError(ErrorCodeEnum.CommunicationPortErros, "Could not get state");
                    }
                }
            }
            catch (Exception e)
            {
                SystemLogger.Exception(_logger, "InitSession", e);
                err.SetError(ErrorCodeEnum.CommunicationPortErros, String.Format(@"Could not open {0}", comPort));
                _portHandle = IntPtr.Zero;
                ComName = string.Empty;
            }

            return err;
        }
        /// <summary>
        /// Returns a fresh ERR in every case. The finally block clears the handle and name even if
        /// CloseHandle throws, so a second call does nothing.
        /// </summary>
        public override ERR CloseSession()
        {
            try
            {
                if (_portHandle != IntPtr.Zero)
                {
                    CloseHandle(_portHandle);
                }
            }
            catch (Exception e)
            {
                SystemLogger.Exception(_logger, "Exception CLosing Session", e);
            }
            finally
            {
                _portHandle = IntPtr.Zero;
                ComName = string.Empty;
            }

            return new ERR();
        }

        /// <summary>
        /// Stops at the first error among SetTimeout, Write and Read and returns it with empty
        /// text. On success the reply text is passed as the raw argument, so it lands in Raw;
        /// Response is left empty by the StringResponse constructor.
        /// </summary>
        public override StringResponse SendCommand(string command, TimeSpan timeout)
        {

            var response = new StringResponse(SetTimeout(timeout), string.Empty);

            if (!response.Error.IsAnError)
            {
                var err = Write(command);

                if (err.IsAnError)
                {
                    response = new StringResponse(err, string.Empty);
                }
                else
                {
                    var data = Read();

                    if (data.Item2.IsAnError)
                    {
                        response = new StringResponse(data.Item2, string.Empty);
                    }
                    else
                    {
                        response = new StringResponse(new ERR(), data.Item1);
                    }
                }
            }

            return response;
        }

        /// <summary>
        /// Fixed-length download: the reply must hold exactly expectedLength = length + (UseSha1 ?
        /// 41 : 4) + 5 bytes. For example, length 1000 with SHA-1 gives 1046. Any other count sets
        /// a Dump error. A full read is checked by IsValidDownLoad, and only then are the first
        /// length bytes returned as Data.
        /// </summary>
        public override DataResponse SendCommand(string command, int length, TimeSpan timeout)
        {

            var response = new DataResponse(SetTimeout(timeout), String.Empty);

            if (!response.Error.IsAnError)
            {
                var now = DateTime.Now;

                var err = Write(command);

                if (err.IsAnError)
                {
                    response = new DataResponse(err, String.Empty);
                }
                else
                {
                    // The SHA-1 trailer is 40 hex characters that IsValidDownLoad compares, plus
                    // one more byte.
                    var expectedData = UseSha1 ? 41 : 4;
                    var expectedLength = length + expectedData + 5;

                    var data = Read(expectedLength, true);

                    if (data.Item3.IsAnError)
                    {
                        response = new DataResponse(data.Item3, string.Empty);
                    }
                    else if (data.Item2 != expectedLength)
                    {
                        var msg = string.Format("Wrong data size expected [{0}] recieved [{1}]", expectedLength, data.Item2);
                        response.Error.SetError(ErrorCodeEnum.Dump, msg);
                        SystemLogger.Fatal(_logger, msg);
                        _length++;
                    }
                    else
                    {
                        var output = data.Item1.Take(length).ToArray();
                        if (IsValidDownLoad(data.Item1, length))
                        {
                            response.Data = output;
                            _succeeded++;
                        }
                        else
                        {
                            var msg = "Bad Checksum";
                            response.Error.SetError(ErrorCodeEnum.DataDownloadError, msg);
                            SystemLogger.Fatal(_logger, msg);
                            _checkSum++;
                        }
                    }
                }

                var diff = DateTime.Now - now;

            }
            return response;
        }
        /// <summary>
        /// Packetized download. The command is first answered with the total length as an integer.
        /// Each loop pass then writes "y" to request the next packet or "r" to request a resend of
        /// the last one. The device answers with up to packet data bytes followed by a 41-byte
        /// SHA-1 trailer. Verified packets are appended in order, and a final "y" acknowledges a
        /// clean transfer before Data is set.
        /// </summary>
        public override DataResponse SendPacket(string command, int packet, TimeSpan timeout)
        {
            var response = new DataResponse(SetTimeout(timeout), String.Empty);

            if (!response.Error.IsAnError)
            {
                var now = DateTime.Now;
                var intResponse = StandardInteger(command, timeout);

                if (intResponse.Error.IsAnError)
                    response = new DataResponse(intResponse.Error, string.Empty);
                else
                {

                    // With a total of zero the loop still runs once: it reads a 41-byte
                    // trailer-only packet, and currentLength 0 < 0 ends the loop.
                    var totalLength = intResponse.Response;

                    var currentLength = 0;
                    var output = new List<byte>();
                    var keepGoing = true;

                    var success = true;

                    // Counts consecutive failed attempts and returns to zero whenever a packet
                    // verifies and "y" is sent.
                    var resends = 0;

                    var packetCount = 0;

                    while (keepGoing)
                    {

                        packetCount++;

                        string ready ;
                        if (success)
                        {
                            ready = "y";
                            resends = 0;
                        }
                        else
                        {
                            ready = "r";
                            resends++;

                            // Hash mismatches add 1 per resend, so the pass after eleven straight
                            // failures aborts. A short read adds 5 more, so two short reads in a
                            // row abort on the third pass: resends goes 0→5, then 6→11, then 12.
                            // "n" tells the device to stop.
                            if (resends > 10)
                            {
                                Write("n");
                                response.Error.SetError(ErrorCodeEnum.CommunicationTimeout, "Too many resends");
                                break;
                            }

                        }

                        // Reports progress before each request, using the count of passes so far
                        // and the bytes already verified.
                        RaisePacketTransferStatus(packetCount, currentLength, totalLength);

                        Write(ready);

                        // The next packet size is the smaller of the bytes still owed and packet.
                        // For example, 10000 total with packet 4096 requests 4096, 4096 and then
                        // 1808 data bytes, meaning reads of 4137, 4137 and 1849.
                        var chunk = totalLength - currentLength;
                        var desiredBytes = chunk < packet ? chunk : packet;

                        //room for the sha-1 and its terminator
                        desiredBytes += 41;


                        var data = Read(desiredBytes, true);

                        if (data.Item3.IsAnError)
                        {
                            response = new DataResponse(data.Item3, string.Empty);
                            success = false;
                        }
                        else
                        {

                            //break apart data and sha-1
                            var dataArray = data.Item1;

                            // This is meaningful only when the full desiredBytes arrived, which is
                            // checked just below.
                            var actualSize = data.Item2 - 41;

                            if (data.Item2 == desiredBytes)
                            {

                                var realData = dataArray.Take(actualSize).ToArray();


                                var sha1 = Sha1Key.GetHash(realData);
                                // The 40 ASCII characters after the data are the hex SHA-1. The
                                // comparison ignores case, and the final terminator byte is not
                                // checked.
                                var aSha1 = Encoding.ASCII.GetString(dataArray.Skip(actualSize).Take(40).ToArray());

                                if (sha1.Equals(aSha1, StringComparison.OrdinalIgnoreCase))
                                {
                                    currentLength += actualSize;
                                    // Verified data advances the count, and the loop continues
                                    // only while bytes remain.
                                    keepGoing = currentLength < totalLength;
                                    success = true;
                                    output.AddRange(realData);
                                }
                                else
                                {
                                    success = false;
                                }
                            }
                            else
                            {
                                success = false;
                                // A wrong-sized packet weighs five ordinary resends on top of the
                                // one added when "r" is sent.
                                resends += 5;
                            }

                        }

                    }

                    // Any early exit leaves currentLength short of the total, which marks the
                    // download incomplete.
                    if (currentLength != totalLength)
                    {
                        response.Error.SetError(ErrorCodeEnum.DataDownloadError, "Incomplete data sent");
                    }

                    if (!response.Error.IsAnError)
                    {
                        Write("y");
                        response.Data = output.ToArray();
                    }
                }
                var diff = DateTime.Now - now;

            }

            return response;
        }

        /// <summary>
        /// Checks the trailer after the first length bytes. In SHA-1 mode it compares the hex hash
        /// of those bytes with the next 40 ASCII characters, ignoring case. Otherwise it compares
        /// GetCheckSum of the received buffer with CaluculateCheckSum of the trimmed data.
        /// </summary>
        private bool IsValidDownLoad(byte[] data, int length)
        {
            var sucess = false;

            var trimmedData = data.Take(length).ToArray();

            if (UseSha1)
            {
                var sha1 = Sha1Key.GetHash(trimmedData);
                var aSha1 = Encoding.ASCII.GetString(data.Skip(length).Take(40).ToArray());

                sucess = sha1.Equals(aSha1, StringComparison.OrdinalIgnoreCase);
            }
            else
            {
                sucess = GetCheckSum(data, length) == CaluculateCheckSum(trimmedData);
            }

            return sucess;
        }


        /// <summary>
        /// Single-shot upload. It appends a trailer: either lower-case hex SHA-1 plus a zero byte,
        /// or the checksum bytes in BitConverter's machine byte order. It then writes the buffer in
        /// 7600-byte chunks with 10 ms pauses and polls for a reply. For example, 20000 bytes with
        /// SHA-1 become 20041 bytes, sent as 7600, 7600 and 4841.
        /// </summary>
        public override StringResponse SendBytes(byte[] firmwareByteArray)
        {
            var err = new ERR();
            var returnString = string.Empty;

            var byteArray = new List<byte>(firmwareByteArray);
            if (UseSha1)
            {
                byteArray.AddRange(Encoding.UTF8.GetBytes(Sha1Key.GetHash(byteArray.ToArray()).ToLower()));
                byteArray.Add(0);
            }
            else
            {
                var checksum = CaluculateCheckSum(firmwareByteArray);
                byteArray.AddRange(BitConverter.GetBytes(checksum));
            }

            var currentSize = 0;

            var now = DateTime.Now;

            while (currentSize < byteArray.Count)
            {
                var chunkData = byteArray.Skip(currentSize).Take(7600).ToArray();
                err = Write(chunkData);

                if (err.IsAnError)
                {
                    break;
                }

                currentSize += chunkData.Length;
                System.Threading.Thread.Sleep(10);
            }

            var diff = DateTime.Now - now;


            if (!err.IsAnError)
            {

                // Polls every 750 ms until a read returns text or 10 reads have been made. The ERR
                // and text of the last read are returned after CheckNack sees them.
                var wait = true;
                var counter = 0;

                while (wait)
                {
                    System.Threading.Thread.Sleep(750);
                    var responses = Read();
                    err = responses.Item2;
                    returnString = responses.Item1;

                    counter++;
                    wait = string.IsNullOrEmpty(returnString) && counter < 10;
                }

                CheckNack(err, returnString, "SendBytes");

            }

            return new StringResponse(err, returnString);
        }
        /// <summary>
        /// Packetized upload. Each packet holds up to packet bytes plus the SHA-1 trailer from
        /// BuildPacket. The device replies with one byte: 'y' advances to the next packet, 'r'
        /// resends the same packet, and anything else cancels the transfer.
        /// </summary>
        public override StringResponse SendBytes(int packet, byte[] firmwareByteArray)
        {
            var err = new ERR();
            var returnString = string.Empty;

            var byteArray = new List<byte>(firmwareByteArray);
            var currentSize = 0;

            var now = DateTime.Now;

            byte[] toSend = null;
            var chunkData = new byte[] { };

            var keepGoing = true;
            var sucess = true;

            while (keepGoing)
            {


                // After an 'r', chunkData and toSend are reused unchanged, so the same bytes go
                // out again. currentSize advances only on 'y'.
                if (sucess)
                {
                    chunkData = byteArray.Skip(currentSize).Take(packet).ToArray();
                    toSend = BuildPacket(chunkData);
                }



                err = Write(toSend);
                if (err.IsAnError)
                {
                    returnString = string.Empty;
                    keepGoing = false;
                }
                else
                {
                    var retryCount = 0;

                    var responsePending = true;

                    while (responsePending)
                    {
                        // Up to 10 single-byte reads may come back empty before the transfer is
                        // cancelled with DataPutError.
                        var response = Read(1, true);

                        if (response.Item2 != 1)
                        {
                            retryCount++;
                            responsePending = retryCount < 10;
                            if (!responsePending)
                            {
                                err.SetError(ErrorCodeEnum.DataPutError, "Data transfer cancled");
                                keepGoing = false;
                            }
                        }
                        else
                        {
                            switch (Encoding.UTF8.GetString(response.Item1).ToLower())
                            {
                                //if the instrument says it is ready continue
                                case "y":
                                    currentSize += chunkData.Length;
                                    // With an empty input, the first packet carries only the
                                    // trailer, and after 'y' the test 0 < 0 ends the loop.
                                    keepGoing = currentSize < byteArray.Count;
                                    sucess = true;
                                    break;
                                //if the instrument says to resend, re-build packet and send again
                                case "r":
                                    keepGoing = true;
                                    sucess = false;
                                    break;
                                //if the instrument says to abort, abort
                                default:
                                    err.SetError(ErrorCodeEnum.DataPutError, "Data transfer cancled");
                                    keepGoing = false;
                                    break;
                            }

                            responsePending = false;
                        }

                    }
                }
            }

            var diff = DateTime.Now - now;

            return new StringResponse(err, returnString);
        }

        /// <summary>
        /// Packet layout is the data, then 40 lower-case hex SHA-1 characters, then a zero byte.
        /// For example, 4096 data bytes yield a 4137-byte packet, matching the 41-byte trailer that
        /// SendPacket expects on downloads.
        /// </summary>
        private byte[] BuildPacket(byte[] data)
        {
            var packet = new List<byte>(data);
            packet.AddRange(Encoding.UTF8.GetBytes(Sha1Key.GetHash(data).ToLower()));
            packet.Add(0);

            return packet.ToArray();
        }

        /// <summary>
        /// Sends a bare carriage return under QuickTimeout. Reachability is judged only by the
        /// absence of an ERR from the write and read, not by what the reply contains.
        /// </summary>
        public override bool Ping()
        {
            var response = SendCommand("\r", QuickTimeout);
            return !response.Error.IsAnError;
        }

        #region Write / Read

        /// <summary>
        /// Changes only ReadTotalTimeoutConstant, setting it to the timeout plus 1000 ms; for
        /// example, a 2 s timeout gives 3000 ms per ReadFile. Nothing is applied, and no error is
        /// returned, while the port is not valid or when the timeout equals _lastTimeout.
        /// </summary>
        private ERR SetTimeout(TimeSpan timeout)
        {
            var err = new ERR();
            try
            {
                // if its already set don't do anything;
                if (IsValid)
                {
                    if (_lastTimeout != timeout)
                    {
                        _timeouts.ReadTotalTimeoutConstant = Convert.ToUInt32(timeout.TotalMilliseconds) + 1000;
                        if (!SetCommTimeouts(_portHandle, ref _timeouts))
                        {
                            err.SetError(ErrorCodeEnum.CommunicationCouldNotSetTimeout, "Could not set timeouts");
                        }
                    }
                }
            }
            catch (Exception e)
            {
                SystemLogger.Exception(_logger, "SetTimeout", e);
                err.SetError(ErrorCodeEnum.CommunicationCouldNotSetTimeout, "Could not set timeouts");
            }

            return err;
        }


        
        /// <summary>
        /// Encodes as UTF-8, so handshake commands such as "y", "r" and "\r" each become a single
        /// byte.
        /// </summary>
        public ERR Write(string data)
        {

            return Write(Encoding.UTF8.GetBytes(data));
        }

        /// <summary>
        /// Runs a synchronous write bounded by the write timeouts. A false WriteFile result or an
        /// exception becomes a "Write Failed" error.
        /// </summary>
        public ERR Write(byte[] data)
        {
            var err = new ERR();
            try
            {
                int bytesWritten;

                if (!WriteFile(_portHandle, data, data.Length, out bytesWritten, 0))
                {
                    err.SetError(ErrorCodeEnum.CommunicationCouldNotSetTimeout, "Write Failed");
                }
            }

            catch (Exception e)
            {
                SystemLogger.Exception(_logger, "Write", e);
                err.SetError(ErrorCodeEnum.CommunicationCouldNotSetTimeout, "Write Failed");
            }

            return err;
        }

        /// <summary>
        /// Reads a text reply with no fixed size: up to 100000 bytes, plus the follow-up read when
        /// the reply does not end in '&gt;'. UseOldEncoding maps each byte to the char with the
        /// same code 0–255; otherwise the bytes are decoded as UTF-8. On error the text is empty.
        /// </summary>
        private Tuple<string, ERR> Read()
        {
            var data = Read(100000, false);
            var returnString = string.Empty;

            if (!data.Item3.IsAnError)
            {

                if (UseOldEncoding)
                {
                    var str = new StringBuilder();
                    foreach (var c in data.Item1.Take(data.Item2))
                    {
                        str.Append((char)c);
                    }
                    returnString = str.ToString();
                }
                else
                {
                    returnString = Encoding.UTF8.GetString(data.Item1, 0, data.Item2);
                }


            }

            return new Tuple<string, ERR>(returnString, data.Item3);
        }

        /// <summary>
        /// Returns the buffer (sized to length), the count of bytes actually received and the ERR.
        /// In fixed-length mode it keeps reading until length bytes arrive. In text mode it makes
        /// at most one extra read when the reply lacks the '&gt;' ending.
        /// </summary>
        private Tuple<byte[], int, ERR> Read(int length, bool readLength)
        {
            var err = new ERR();

            byte[] data = null;

            var bytesRead = 0;

            try
            {
                data = new byte[length];

                if (!ReadFile(_portHandle, data, data.Length, out bytesRead, 0))
                {
                    err.SetError(ErrorCodeEnum.CommunicationTimeout, "Read Failed");
                }

                // Makes one retry after 20 ms when the first read returns nothing, covering a
                // reply that has not started yet.
                if (bytesRead == 0)
                {
                    System.Threading.Thread.Sleep(20);
                    if (!ReadFile(_portHandle, data, data.Length, out bytesRead, 0))
                    {
                        err.SetError(ErrorCodeEnum.CommunicationTimeout, "Read Failed");
                    }
                }

                if (readLength && bytesRead < length)
                {
                    var bytesLeftToRead = bytesRead;

                    //timeout after x amount of time
                    var sucessfulCheckCount = 0;
                    var zeroCount = 0;

                    // The 10 ms request makes each following ReadFile wait at most 1010 ms in
                    // total.
                    SetTimeout(new TimeSpan(0, 0, 0, 0, 10));

                    // Stops when the buffer is full, after 10 successful reads, or after two empty
                    // reads in a row. The success count restarts when data follows an empty read.
                    // For example, needing 1000 bytes after getting 600, reads of 300, 0 and 100
                    // fill the buffer.
                    while (bytesLeftToRead < length && sucessfulCheckCount < 10 && zeroCount < 2)
                    {
                        var chunk = new byte[length - bytesLeftToRead];
                        int chunkData;

                        if (ReadFile(_portHandle, chunk, chunk.Length, out chunkData, 0))
                        {
                            if (chunkData != 0)
                            {
                                for (var i = 0; i < chunkData; i++)
                                {
                                    data[bytesLeftToRead + i] = chunk[i];
                                }
                                bytesLeftToRead += chunkData;
                                if (zeroCount > 0)
                                {
                                    sucessfulCheckCount = 0;
                                }
                                zeroCount = 0;
                            }
                            else
                            {
                                System.Threading.Thread.Sleep(10);
                                ClearBuffer();
                                zeroCount++;
                            }
                            sucessfulCheckCount++;
                        }
                        else
                        {
                            err.SetError(ErrorCodeEnum.CommunicationTimeout, "Read Failed");
                            break;
                        }
                    }

                    // From here bytesRead counts everything received, including the first read.
                    bytesRead = bytesLeftToRead;

                    if (bytesRead < length)
                    {
                        // A short result purges the port, so leftover bytes of this reply do not
                        // reach the next read.
                        ClearBuffer();
                    }
                }
                else if (!readLength && bytesRead > 0 && data[bytesRead - 1] != _lastChar)
                {
                    // Text mode only: when the last received byte is not '>', one more read of up
                    // to 1000 bytes is appended right after the bytes already held.
                    var missed = new byte[1000];
                    var missedInt = 0;

                    if (ReadFile(_portHandle, missed, missed.Length, out missedInt, 0))
                    {
                        for (var i = 0; i < missedInt; i++)
                        {
                            data[bytesRead + i] = missed[i];
                        }
                        bytesRead += missedInt;
                    }
                    else
                    {
                        err.SetError(ErrorCodeEnum.CommunicationTimeout, "Read Failed");
                    }
                }
            }
            catch (Exception e)
            {
                SystemLogger.Exception(_logger, "Read", e);
                err.SetError(ErrorCodeEnum.CommunicationTimeout, "Read Failed");
            }

            return new Tuple<byte[], int, ERR>(data, bytesRead, err);
        }

        #endregion Write / Read

        #endregion functions
    }
}
