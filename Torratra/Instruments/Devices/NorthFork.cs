/*
 * Drives a connected instrument through one command session: it builds text commands, sends them,
 * and turns the replies into errors, strings or byte data. The areas covered are sync-area
 * transfers, factory EEPROM handling, file uploads and downloads, packet transfers, calibration
 * and smart-tip status. Every call goes through the IComPortSession given to the constructor. Most
 * methods send a terminated command and return its ERR. Downloads first ask for an integer with
 * StandardInteger and pass it to SendAck, while uploads send a header command before SendBytes.
 * Several downloads call themselves again with a raised attempt counter and give up with
 * ExhaustedAttempts past a fixed limit; GetSmartTip is the only method that writes the SmartTip
 * property.
 */
using System;
using System.Linq;
using Torratra.Common;
using Torratra.DataTypes;
using Torratra.Instruments.Connections;
using DeviceFactoryInformation = Torratra.DataTypes.DeviceFactoryInformation;
using System.IO;
using System.Text;
using System.Threading.Tasks;
#pragma warning disable 1591

namespace Torratra.Instruments.Devices
{
    public class NorthFork
    {
        /// <summary>
        /// Category name passed to SystemLogger when a retry limit is exceeded or an upload fails.
        /// </summary>
        private const string _logger = "Torratra.Instruments.Devices.NorthFork";
        /// <summary>
        /// Every command and transfer in this class goes through this one session.
        /// </summary>
        private readonly IComPortSession _session;
        /// <summary>
        /// Set only by GetSmartTip; a failed status query leaves the previous value in place.
        /// </summary>
        public SmartTip SmartTip { get; private set; }
        /// <summary>
        /// Five-second timeout (days, hours, minutes, seconds) used for the data phase of
        /// downloads, the self-test and packet transfers.
        /// </summary>
        private TimeSpan _fileTimeout = new TimeSpan(0, 0, 0, 5);

        public NorthFork(IComPortSession session)
        {
            _session = session;
        }

        /// <summary>
        /// Writes a file into the device's sync area in two phases: a header naming the file and
        /// its byte count, then the raw bytes. The extension is .lrm for LicensedRegisters and
        /// .json for every other type, Records included. Example: Records, name "a" and 10 bytes
        /// sends "sync records add a.json 10".
        /// </summary>
        public ERR SyncAdd(SyncCommandType syncCommand, string name, byte[] byteArray)
        {
            var fileExtension = ".json";
            if (syncCommand == SyncCommandType.LicensedRegisters)
            {
                fileExtension = ".lrm";
            }

            var response = _session.StandardTerminated(string.Format(
                    string.Format("sync {0} add {1}{2} {3}", syncCommand.ToString().ToLower(), name, fileExtension,
                        byteArray.Length)), _session.QuickTimeout);
            // The bytes go out only after the device accepts the header; otherwise the header's
            // error is returned and nothing more is sent.
            if (!response.Error.IsAnError)
            {
                response = _session.SendBytes(byteArray);
            }

            return response.Error;
        }

        public ERR SyncAdd(SyncCommandType syncCommand, string name, string json)
        {
            // Encodes as UTF-8, so the byte count in the header matches what SendBytes transmits.
            var byteArray = Encoding.UTF8.GetBytes(json);
            return SyncAdd(syncCommand, name, byteArray);
        }

        /// <summary>
        /// Pulls the sync file for a type: "sync &lt;type&gt; get" yields an integer that is handed
        /// to SendAck, and the received bytes are decoded as UTF-8. Only PacketMissing and
        /// InvalidLenght are retried, by calling itself with attempt raised by one. Starting from
        /// 0, that allows six transfers (attempts 0 to 5) before the seventh call returns
        /// ExhaustedAttempts.
        /// </summary>
        public StringResponse SyncGet(SyncCommandType syncCommand, int attempt = 0)
        {
            var response = new StringResponse(new ERR(false), string.Empty);

            // The limit is checked before any command, so the call that exceeds it sends nothing
            // to the device.
            if (attempt > 5)
            {
                var message = string.Format("Too many sync download attempts [{0}]", "fileName");
                response.Error.SetError(ErrorCodeEnum.ExhaustedAttempts, message);
            }
            else
            {
                var info = _session.StandardInteger(string.Format("sync {0} get", syncCommand.ToString().ToLower()), _session.QuickTimeout);

                if (!info.Error.IsAnError)
                {
                    var fileData = _session.SendAck(info.Response, _fileTimeout);

                    if (fileData.Error.IsAnError)
                    {
                        response = new StringResponse(fileData.Error, string.Empty);

                        if (response.Error.IsAnError)
                        {
                            if (response.Error.ErrorCode == ErrorCodeEnum.PacketMissing ||
                                response.Error.ErrorCode == ErrorCodeEnum.InvalidLenght)
                            {
                                attempt += 1;
                                response = SyncGet(syncCommand, attempt);
                            }
                            else
                            {
                                response = new StringResponse(response.Error, string.Empty);
                            }
                        }

                    }
                    else
                    {
                        // response is still the initial non-error object here, so only its text is
                        // replaced.
                        response.Response = Encoding.UTF8.GetString(fileData.Data);
                    }
                }
                else
                {
                    response = new StringResponse(info.Error, string.Empty);
                }
            }
            return response;
        }

        /// <summary>
        /// Uses the same retry scheme as the unnamed overload, but for one named file, and returns
        /// the raw bytes. The caller's directory and extension are dropped and replaced by the
        /// type's own: .rmn for Records, .lrm for LicensedRegisters, .json otherwise. Example:
        /// "logs/day.txt" with Records requests "day.rmn".
        /// </summary>
        public DataResponse SyncGet(SyncCommandType syncCommand, string fileName, int attempt = 0)
        {
            var extension = ".json";
            fileName = Path.GetFileNameWithoutExtension(fileName);

            if (syncCommand == SyncCommandType.Records)
            {
                extension = ".rmn";
            }
            else if (syncCommand == SyncCommandType.LicensedRegisters)
            {
                extension = ".lrm";
            }

            var response = new DataResponse(new ERR(false), string.Empty);

            if (attempt > 5)
            {
                var message = string.Format("Too many sync download attempts [{0}]", "fileName");
                response.Error.SetError(ErrorCodeEnum.ExhaustedAttempts, message);
                // Unlike the unnamed overload, exhaustion is also logged here.
                SystemLogger.Error(_logger, message);
            }
            else
            {
                var info = _session.StandardInteger(string.Format("sync {0} get {1}{2}", syncCommand.ToString().ToLower(),
                    fileName, extension), _session.QuickTimeout);
                if (!info.Error.IsAnError)
                {
                    // SendAck's DataResponse becomes the result directly, so on success the caller
                    // gets its Data as received.
                    response = _session.SendAck(info.Response, _fileTimeout);
                    if (response.Error.IsAnError)
                    {
                        if (response.Error.ErrorCode == ErrorCodeEnum.PacketMissing ||
                            response.Error.ErrorCode == ErrorCodeEnum.InvalidLenght)
                        {
                            attempt += 1;
                            response = SyncGet(syncCommand, fileName, attempt);
                        }
                        else
                        {
                            response = new DataResponse(response.Error, string.Empty);
                        }
                    }
                }
                else
                {
                    response = new DataResponse(info.Error, string.Empty);
                }
            }
            return response;
        }

        public StringResponse ScanBarcode()
        {
            // Uses the session's FileTimeout rather than QuickTimeout; the reply text is returned
            // as is.
            return _session.StandardTerminated("barcode json", _session.FileTimeout);
        }

        public StringResponse SetCalTime(int hours)
        {
            // Example: 24 sends "cal timer 24".
            return _session.StandardTerminated(string.Format("cal timer {0}", hours), _session.QuickTimeout);
        }
        
        /// <summary>
        /// Strips any directory and extension from the name and adds the same type extension as the
        /// named SyncGet. It then delegates with the lower-cased type name. Example: Records and
        /// "x.json" sends "sync records del x.rmn".
        /// </summary>
        public ERR SyncDelete(SyncCommandType syncCommand, string fileName)
        {
            var extension = ".json";
            fileName = Path.GetFileNameWithoutExtension(fileName);

            if (syncCommand == SyncCommandType.Records)
            {
                extension = ".rmn";
            }
            else if (syncCommand == SyncCommandType.LicensedRegisters)
            {
                extension = ".lrm";
            }

            fileName = string.Format("{0}{1}", fileName, extension);
            return SyncDelete(syncCommand.ToString().ToLower(), fileName);
        }


        /// <summary>
        /// Requests a tar of a sync area through SendPacket with a 20-second timeout (hours,
        /// minutes, seconds). Unlike SyncGet, every error is retried, not just packet or length
        /// faults. Starting from 0, that gives six sends before ExhaustedAttempts is returned and
        /// logged.
        /// </summary>
        public DataResponse SyncTar(SyncCommandType syncCommand, int packetSize, int attempt = 0)
        {
            var response = new DataResponse(new ERR(false), string.Empty);
            if (attempt > 5)
            {
                var msg = string.Format("Too many sync download attempts [{0}]", "fileName");
                response.Error.SetError(ErrorCodeEnum.ExhaustedAttempts, msg);
                SystemLogger.Error(_logger, msg);
            }
            else
            {
                var fileTimeout = new TimeSpan(0, 0, 20);
                response = _session.SendPacket(string.Format("sync {0} tar {1}", syncCommand.ToString().ToLower(), packetSize), packetSize, fileTimeout);
                if (response.Error.IsAnError)
                {
                    attempt += 1;
                    response = SyncTar(syncCommand, packetSize, attempt);
                }
            }
            return response;
        }

        /// <summary>
        /// Sends the name exactly as given, with no extension added; the typed overload builds the
        /// full name before calling this.
        /// </summary>
        public ERR SyncDelete(string command, string fileName)
        {
            var response = _session.StandardTerminated(string.Format(
                string.Format("sync {0} del {1}", command, fileName)), _session.QuickTimeout);

            

            return response.Error;
        }

        /// <summary>
        /// true sends "sync flush get" and false sends "sync flush add"; only the ERR is returned.
        /// </summary>
        public ERR SyncFlush(bool isGet)
        {
            var response = _session.StandardTerminated(
                string.Format("sync flush {0}", (isGet ? "get" : "add")), _session.QuickTimeout);
            return response.Error;
        }

        /// <summary>
        /// Clear out the factory directory
        /// </summary>
        /// <returns></returns>
        public async Task<ERR> FactoryClear()
        {
            // The method has no await, so the command runs synchronously on the caller's thread
            // and the returned task is already complete.
            var response = _session.StandardTerminated("factory clear", _session.QuickTimeout);
            return response.Error;
        }

        internal ERR FactorySave()
        {
            // The same command is also sent by FactoryStore after the EEPROM JSON has been
            // uploaded.
            var response = _session.StandardTerminated("factory save", _session.QuickTimeout);
            return response.Error;
        }


        /// <summary>
        /// Download factory eeprom onto device 
        /// </summary>
        /// <returns></returns>
        public async Task<ERR> FactoryEeprom()
        {
            var response = _session.StandardTerminated("factory eeprom", _session.QuickTimeout);
            return response.Error;
        }

        /// <summary>
        /// Upload inventory from device
        /// </summary>
        /// <returns></returns>
        public ERR FactoryUpload()
        {
            // Only the command's ERR is returned; any reply text is discarded.
            var response = _session.StandardTerminated("factory upload", _session.QuickTimeout);
            return response.Error;
        }

        /// <summary>
        /// Destroy eeprom on device
        /// </summary>
        /// <returns></returns>
        internal ERR FactoryRestore()
        {

            var response = _session.StandardTerminated("factory restore", _session.QuickTimeout);
            // Only IsAnError is cleared, so this method reports success whatever the device
            // replied.
            response.Error.IsAnError = false;
            return response.Error;

        }

        /// <summary>
        /// Download factory eeprom and return contents
        /// </summary>
        /// <returns></returns>
        public async Task<DeviceFactoryInformation.DeviceEeprom> FactoryGet()
        {
            // Success of "factory get" is judged by an empty reply text, not by its ERR. Any reply
            // text skips the download, and the method then returns null.
            var response = _session.StandardTerminated("factory get", _session.QuickTimeout);
            DeviceFactoryInformation.DeviceEeprom deviceEeprom = null;
            if (response.Response.IsNullOrEmpty())
            {
                //response all ok - get eeprom data.
                var dRep = DownloadFile("/torratra/depot/eeprom.json", 3);
                if (!dRep.Error.IsAnError)
                {

                    // A failed download leaves the result null; an exception from deserializing
                    // reaches the caller.
                    deviceEeprom = JsonTools.Deserialize<DeviceFactoryInformation.DeviceEeprom>(Encoding.UTF8.GetString(dRep.Data));
                }
            }
            return deviceEeprom;
        }

        /// <summary>
        /// Follows the same sequence as FactoryGet but returns the raw JSON text. It returns an
        /// empty string when the reply is non-empty or the download fails.
        /// </summary>
        public string FactoryGetString()
        {
            var eepromConfig = String.Empty;
            var response = _session.StandardTerminated("factory get", _session.QuickTimeout);
            if (response.Response.IsNullOrEmpty())
            {
                //response all ok - get eeprom data.
                var dRep = DownloadFile("/torratra/depot/eeprom.json", 3);
                if (!dRep.Error.IsAnError)
                {
                    eepromConfig = Encoding.UTF8.GetString(dRep.Data);
                }
            }
            return eepromConfig;
        }

        /// <summary>
        /// Put eeprom onto device
        /// </summary>
        /// <returns></returns>
        internal async Task<ERR> FactoryStore(ERR err, string eepromConfiguration)
        {
            // Uploads to the fixed depot path that FactoryGet reads back. The wrapper skips the
            // upload and returns err unchanged if it already holds an error.
            err = await UploadFile(err, Encoding.UTF8.GetBytes(eepromConfiguration),@"/torratra/depot/eeprom.json");
            if (!err.IsAnError)
            {
                // "factory save" runs only after a successful upload; its error replaces err,
                // while on success the upload's result is kept.
                var response = _session.StandardTerminated("factory save", _session.QuickTimeout);

                if (response.Error.IsAnError)
                {
                    err = response.Error;
                }
            }
            return err;
        }

        /// <summary>
        /// Restore runs only when the store succeeded. Because FactoryRestore clears its error
        /// flag, an error from this method can come only from the upload or the save.
        /// </summary>
        public async Task<ERR> UploadRestoreEeprom(string eepromConfiguration)
        {
            ERR err = new ERR(false);
            err = await FactoryStore(err, eepromConfiguration);
            if (!err.IsAnError)
            {
                err = FactoryRestore();
            }
            return err;
        }

        /// <summary>
        /// Fetches self-test output like a sync file: the "selftest" query, made with FileTimeout,
        /// yields an integer for SendAck, and the bytes are decoded as UTF-8. There is no retry;
        /// any error is returned with empty text.
        /// </summary>
        public StringResponse SelfTest()
        {
            var response = new StringResponse(new ERR(false), string.Empty);

            var info = _session.StandardInteger("selftest", _session.FileTimeout);
            if (!info.Error.IsAnError)
            {
                var fileData = _session.SendAck(info.Response, _fileTimeout);

                if (fileData.Error.IsAnError)
                {
                    response = new StringResponse(fileData.Error, string.Empty);
                }
                else
                {
                    response.Response = Encoding.UTF8.GetString(fileData.Data);
                }
            }
            else
            {
                response = new StringResponse(info.Error, string.Empty);
            }
            return response;
        }

        /// <summary>
        /// A reply containing "ONE_WIRE NOT SUPPORTED" or "ONE_WIRE NOT DETECTED" gives a default
        /// SmartTip; any other reply is parsed line by line. The session's ERR is returned either
        /// way.
        /// </summary>
        public async Task<ERR> GetSmartTip()
        {
            var response = _session.StandardTerminated("status one_wire", _session.QuickTimeout);
            ERR err = response.Error;
            if (!response.Error.IsAnError)
            {
                if (response.Response.Contains("ONE_WIRE NOT SUPPORTED") ||
                    response.Response.Contains("ONE_WIRE NOT DETECTED"))
                {
                    SmartTip = new SmartTip();
                }
                else
                {
                    // Splitting on CR and LF separately leaves an empty entry for each CRLF pair.
                    // Those entries are dropped next, so indexes count only lines with text.
                    var reponseList = response.Response.Split(new[] { '\r', '\n' }).ToList();
                    var resList = reponseList.Where(i => !String.IsNullOrEmpty(i)).ToList();
                    // Pads to exactly nine entries with " : ", whose value part trims to an empty
                    // string. Example: six lines gain three pads, so entries 6 to 8 give empty
                    // fields. With more than nine lines the count is negative and
                    // Enumerable.Repeat throws.
                    resList = resList.Concat(Enumerable.Repeat(" : ", 9 - resList.Count()).ToList()).ToList();
                    // Takes the text between the first and second colon of entries 5, 2, 3, 4, 6,
                    // 7 and 8, in that argument order. Entries 0 and 1 are not used, and a used
                    // line without a colon makes the [1] index throw.
                    SmartTip = new SmartTip(resList[5].Split(':').ToList()[1].Trim(),
                                        resList[2].Split(':').ToList()[1].Trim(), resList[3].Split(':').ToList()[1].Trim(),
                                        resList[4].Split(':').ToList()[1].Trim(), resList[6].Split(':').ToList()[1].Trim(),
                                        resList[7].Split(':').ToList()[1].Trim(), resList[8].Split(':').ToList()[1].Trim());
                }
            }
            return err;

        }

        public async Task<ERR> SetYAxisCalibration(bool on)
        {
            // Task.Run moves the blocking session call onto a thread-pool thread; true sends "cal
            // yaxis on" and false sends "cal yaxis off".
            return await Task.Run(() =>
                 _session.StandardTerminated(string.Format("cal yaxis {0}", (on ? "on" : "off")),
                                                 _session.QuickTimeout).Error);
        }

        public ERR TuneYAxisCalibration()
        {
            // Uses FileTimeout rather than QuickTimeout, as does the save variant below.
            var result = _session.StandardTerminated("ycal calibrate", _session.FileTimeout);

            return result.Error;
        }

        public ERR TuneYAxisCalibrationSave()
        {
            var result = _session.StandardTerminated("ycal calibrate save", _session.FileTimeout);

            return result.Error;
        }

        /// <summary>
        /// Sends a bare carriage return; it returns true only when there is no error and the reply
        /// is non-empty.
        /// </summary>
        public bool DeviceResponsive()
        {
            string response;
            var error = _session.SendCommandGetResponse(new ERR(false), "\r", out response, ResponseType.TERMINATOR, 0, 0);
            if (!error.IsAnError && !response.IsNullOrEmpty())
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Fetches a device file by path: "downloadsha1 &lt;path&gt;" yields an integer that is
        /// passed to SendAck. The limit is attempt &gt; 3, so a caller starting at 0 gets four
        /// transfers. Only PacketMissing and InvalidLenght are retried, and exhaustion is logged as
        /// fatal.
        /// </summary>
        internal DataResponse DownloadFile(string fileName, int attempt)
        {
            var response = new DataResponse(new ERR(false), string.Empty);

            if (attempt > 3)
            {
                var msg = string.Format("Too many download attempts [{0}]", fileName);
                response.Error.SetError(ErrorCodeEnum.ExhaustedAttempts, msg);
                SystemLogger.Fatal(_logger, msg);
            }
            else
            {
                var info = _session.StandardInteger(string.Format("downloadsha1 {0}", fileName), _session.QuickTimeout);
                if (!info.Error.IsAnError)
                {
                    response = _session.SendAck(info.Response, _fileTimeout);
                    if (response.Error.IsAnError)
                    {
                        if (response.Error.ErrorCode == ErrorCodeEnum.PacketMissing || response.Error.ErrorCode == ErrorCodeEnum.InvalidLenght)
                        {
                            attempt += 1;
                            response = DownloadFile(fileName, attempt);
                        }
                        else
                        {
                            response = new DataResponse(response.Error, string.Empty);
                        }
                    }
                }
                else
                {
                    response = new DataResponse(info.Error, string.Empty);
                }
            }

            return response;
        }

        /// <summary>
        /// Lets FactoryStore chain on a prior result: a non-error err runs the synchronous upload,
        /// and an error is passed back unchanged.
        /// </summary>
        private async Task<ERR> UploadFile(ERR err, byte[] byteArray, string filePath)
        {
            if (!err.IsAnError)
            {
                err = UploadFile(byteArray, filePath);
            }
            return err;
        }

        /// <summary>
        /// Runs "software transfer on", then "uploadsha1 &lt;path&gt; &lt;byte count&gt;", then the
        /// raw bytes, then "software transfer off". Each step runs only if the previous one
        /// succeeded, so a failure skips every later step, including the closing transfer-off
        /// command. The first error is logged as fatal and returned.
        /// </summary>
        internal ERR UploadFile(byte[] byteArray, string filePath)
        {
            var response = _session.StandardTerminated("software transfer on", _session.QuickTimeout);

            if (!response.Error.IsAnError)
            {
                response = _session.StandardTerminated(
                    string.Format("{0} {1} {2}", "uploadsha1", filePath, byteArray.Count()), _session.QuickTimeout);

                if (!response.Error.IsAnError)
                {
                    response = _session.SendBytes(byteArray);

                    if (!response.Error.IsAnError)
                    {
                        response = _session.StandardTerminated("software transfer off", _session.QuickTimeout);
                    }
                }
            }

            if (response.Error.IsAnError)
            {
                SystemLogger.Fatal(_logger, string.Format("Could not upload file [{0}]", filePath));
            }
            return response.Error;
        }

        /// <summary>
        /// Reads the whole local file into memory and uploads it under the device's license
        /// directory with the same file name. File.ReadAllBytes throws if the file cannot be read.
        /// </summary>
        internal ERR UploadLicensedLrmFile(string filePath)
        {
            var byteArray = File.ReadAllBytes(filePath);
            var fileName = Path.GetFileName(filePath);
            return UploadFile(byteArray, String.Format(@"/torratra/libraries/license/{0}", fileName));
        }

        /// <summary>
        /// The command text keeps the given packet size, while SendPacket gets it capped at 500.
        /// Example: 1024 sends "downloadpacket 1024 &lt;name&gt;" with SendPacket size 500, while
        /// 200 uses 200 for both.
        /// </summary>
        public DataResponse DownloadFilePacket(string filename, int packetSize)
        {
            int retrySize = 500;
            if (packetSize < 500)
            {
                retrySize = packetSize;
            }
            return _session.SendPacket(string.Format("downloadpacket {0} {1}", packetSize, filename), retrySize, _fileTimeout);
        }


        /// <summary>
        /// Caps the size at 500 in the same way (800 becomes 500, 300 stays 300) and starts the
        /// retry loop at attempt 0.
        /// </summary>
        public DataResponse PacketCommand(string command, int packetSize)
        {
            int retrySize = 500;
            if (packetSize < 500)
            {
                retrySize = packetSize;
            }
            return PacketCommand(command, retrySize, 0);
        }

        /// <summary>
        /// Sends through SendPacket up to ten times (attempts 0 to 9), pinging the session after
        /// each failure before the next try. The eleventh call returns ExhaustedAttempts without
        /// sending. Any error is retried, and nothing is logged.
        /// </summary>
        private DataResponse PacketCommand(string command, int packetSize, int attempt)
        {
            var response = new DataResponse(new ERR(false), string.Empty);

            if (attempt < 10)
            {
                response = _session.SendPacket(command, packetSize, _fileTimeout);
                if (response.Error.IsAnError)
                {
                    _session.Ping();
                    // attempt += 1 raises the local value and passes the new one, so the next call
                    // sees attempt plus one.
                    response = PacketCommand(command, packetSize, attempt += 1);
                }
            }
            else
            {
                response.Error.SetError(ErrorCodeEnum.ExhaustedAttempts, string.Format("Packet command with too many retries [{0}]", command));
            }
            return response;
        }

       
        /// <summary>
        /// Sends "uploadpacket &lt;size&gt; &lt;name&gt; &lt;count&gt;" and, if that is accepted,
        /// sends the bytes through SendBytes with the same packet size. A failure at either step is
        /// logged as fatal and returned.
        /// </summary>
        public ERR UploadFilePacket(byte[] byteArray, string filename, int packetSize)
        {
            var response = _session.StandardTerminated(string.Format("uploadpacket {0} {1} {2}", packetSize, filename, byteArray.Count()), _session.QuickTimeout);
            if (!response.Error.IsAnError)
            {
                response = _session.SendBytes(packetSize, byteArray);
            }

            if (response.Error.IsAnError)
            {
                SystemLogger.Fatal(_logger, string.Format("Could not upload packet file [{0}]", filename));
            }

            return response.Error;

        }

        public ERR StoreYAxisCalibrationRatios()
        {

            // TimeSpan(0, 0, 5, 0) is days, hours, minutes and seconds, so this command may run
            // for five minutes before timing out.
            var response = _session.StandardTerminated("ycal ta golden", new TimeSpan(0, 0, 5, 0));
            return response.Error;

        }

        /// <summary>
        /// Returns the reply text on success, or an empty string on any error, so an error looks
        /// the same as an empty reply.
        /// </summary>
        public string GetYCalFactoryRatios()
        {
            string ratios = "";
            var response = _session.StandardTerminated("ycal ratios", _session.QuickTimeout);
            if (!response.Error.IsAnError)
            {
                ratios = response.Response;
            }
            return ratios;
        }

    }
}
