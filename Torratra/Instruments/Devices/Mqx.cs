/*
 * Drives a spectrometer over a serial command session by sending text commands that end in a
 * carriage return and keeping settings and replies in the object between calls.
 * InitiateAcquisition caches the caller's settings and pushes them to the device one command at a
 * time. StartAcquisition then sets the shutter and starts the scan. DownloadSpectrum reads the
 * sample and reference replies, decodes them into intensity lists and stores one spectrum item in
 * LastDownloadedSpectraList. Each step takes and returns an ERR, and most steps return at once
 * when it already holds an error, so the first failure stops the commands after it. Many interface
 * members only report FunctionNotSupported.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Torratra.DataTypes;
using Torratra.Helpers;
using Torratra.Instruments.Connections;

namespace Torratra.Instruments.Devices
{
    /// <summary>
    /// Implements IOs and IAcquisition. The settings given to InitiateAcquisition are cached in
    /// private properties because StartAcquisition, Read and CreateSpectrumItem take only an ERR
    /// and read those settings back from here.
    /// </summary>
    internal class Mqx : DeviceBase, IOs, IAcquisition
    {
        /// <summary>
        /// Every device command goes through this session. SendCommandGetResponse returns the
        /// updated ERR and passes the device's reply back through an out parameter.
        /// </summary>
        private readonly IComPortSession _session;
        /// <summary>
        /// Pulls values out of device replies: the integration time chosen in auto mode in
        /// StartAcquisition, and the calibration date in LastCalibrationDate.
        /// </summary>
        private readonly RxValidate _rxValidate;
        /// <summary>
        /// A fixed culture, so numbers formatted into commands always use "." as the decimal
        /// separator, whatever the host locale. For example, 0.5 is sent as "int_time set 0.5" and
        /// not as "0,5".
        /// </summary>
        private readonly CultureInfo _culture;

        /// <summary>
        /// Passes null as the first base argument and keeps only the session. Both lists start
        /// empty, so CreateSpectrumItem can call Clear on LastDownloadedSpectraList without a null
        /// check.
        /// </summary>
        public Mqx(IComPortSession session) : base(null, session)
        {
            _session = session;
            _rxValidate = new RxValidate();
            LastParsedData = new List<float>();
            LastDownloadedSpectraList = new List<SpectrumItem>();
            _culture = new CultureInfo("en-Us");
        }

        #region Mqx Unsupported properties

        public List<int> Laserpwrs { get; set; }
        public string AutoAcquisitionWaitTime { get; set; }
        public string SpectraDownloadFilePath { get; set; }
        public List<string> CurrentUserLibraryContents { get; set; }
        public string MqxFirmwareFilePath { get; set; }
        public string VcommFirmwareFilePath { get; set; }
        public Version MqxFoxCreekFirmwareVersion { get; set; }
        public Version VcommNorthForkFirmwareVersion { get; set; }
        public Version KernelFirmwareVersion { get; set; }
        /// <summary>
        /// Sets no error code, unlike most unsupported operations below. The ERR comes back
        /// unchanged and CombinedLogFiles is not filled.
        /// </summary>
        public async Task<ERR> DownloadLogFiles(ERR err)
        {
            // Mqx Does Not Support This Function
            await Task.Run(() => { });
            return err;
        }
        public System.Text.StringBuilder CombinedLogFiles { get; set; }
        /// <summary>
        /// The awaited empty task only keeps the method asynchronous. The result carries
        /// FunctionNotSupported, and the error is also logged.
        /// </summary>
        public async Task<ERR> EnableDisableWysriLibrary(ERR err, EnableDisable enableDisable, string libraryName)
        {
            // Mqx Does Not Support This Function
            await Task.Run(() => { });
            err.SetError(ErrorCodeEnum.FunctionNotSupported, "Mqx Cannot Enable/Disable Wysri Libraries");
            err.LogError();
            return err;
        }
        /// <summary>
        /// Returns err untouched and leaves StjLibraryVersion as it was.
        /// </summary>
        public async Task<ERR> GetStjLibraryVersion(ERR err)
        {
            await Task.Run(() => { });
            return err;
        }
        public string StjLibraryVersion { get; set; }

        #endregion

        #region Mqx unique properties

        public RasterType RasterType { get; set; }
        public int FirstWavenumber { get; set; }
        public string SerialNumber { get; set; }
        public int Wavelength { get; set; }

        #endregion

        #region Mqx unpublic properties
        /// <summary>
        /// Raw sample reply from Read, with its last five characters removed. ParseIntensities
        /// decodes it. Read, ReadReference and DownloadSpectrum set it to null when they are
        /// entered with an error, so stale data from an earlier run is not parsed.
        /// </summary>
        private string LastReadData { get; set; }
        /// <summary>
        /// Result of the latest ParseIntensities call. Each call overwrites it, and it is null when
        /// the decoded values average to zero.
        /// </summary>
        private List<float> LastParsedData { get; set; }
        /// <summary>
        /// Holds only the most recent spectrum, because CreateSpectrumItem clears the list before
        /// adding to it.
        /// </summary>
        public List<SpectrumItem> LastDownloadedSpectraList { get; set; }
        /// <summary>
        /// These acquisition settings are written at the top of InitiateAcquisition and read later
        /// by StartAcquisition, SetIntegrationTime and CreateSpectrumItem.
        /// </summary>
        private bool Polarize { get; set; }
        private bool Referencing { get; set; }
        private bool Calibrated { get; set; }
        private bool Baselined { get; set; }
        private int Averages { get; set; }
        /// <summary>
        /// Per-scan integration time in seconds, multiplied by 1000 to get millisecond timeouts. In
        /// auto mode StartAcquisition replaces it with the value the device reports.
        /// </summary>
        private double IntegrationTime { get; set; }
        private bool AutoIntegration { get; set; }
        private double MaxAutoIntegrationTime { get; set; }
        private int LaserPower { get; set; }
        /// <summary>
        /// Calibration date text taken from the "cal date" reply. CreateSpectrumItem converts it to
        /// a DateTime.
        /// </summary>
        private string LastCalDate { get; set; }
        #endregion

        #region Public Mqx functions

        #region Firmware Functions
        /// <summary>
        /// Sends nothing and reports no error.
        /// </summary>
        public async Task<ERR> UpdateDeviceFirmware(ERR err)
        {
            await Task.Run(() => { });

            return err;
        }
        #endregion

        #region Public Acquisition Methods
        /// <summary>
        /// Initiate acquisition api command for Morpheus-Raman instrument.
        /// </summary>
        /// <param name="laserPower"></param>
        /// <param name="rasterPower"></param>
        /// <param name="referencing"></param>
        /// <param name="calibrated"></param>
        /// <param name="baselined"></param>
        /// <param name="autoIntegration"></param>
        /// <param name="averages"></param>
        /// <param name="methodNumber"></param>
        /// <param name="integrationTime"></param>
        /// <param name="maxAutoIntegrationTime"></param>
        /// <param name="polarize"></param>
        /// <returns></returns>
        public async Task<ERR> InitiateAcquisition(ERR err, int laserPower, string rasterPower, bool referencing, bool calibrated, bool baselined, bool autoIntegration, int averages, int methodNumber, double integrationTime, double maxAutoIntegrationTime, bool polarize)
        {
            // Returning early when err already holds an error is the pattern every step follows.
            // Because of it, a failure anywhere in the sequence skips all the device commands
            // after it.
            if (err.IsAnError)
                return err;

            // The settings are cached before any command is sent. Later calls therefore see the
            // requested values even if one of the commands below fails.
            Polarize = polarize;
            Referencing = referencing;
            Calibrated = calibrated;
            Baselined = baselined;
            Averages = averages;
            IntegrationTime = integrationTime;
            AutoIntegration = autoIntegration;
            LaserPower = laserPower;
            MaxAutoIntegrationTime = maxAutoIntegrationTime;
           
            // Set Interlock Status
            err = await InterlockStatus(err);

            // Turn the Morpheus laser power on
            err = await LaserPowerOn(err);

            // Close the shutter when no laser power is requested
            if (!ReferenceFirst && LaserPower == 0)
            {
                // Runs only when ReferenceFirst, which comes from the base class, is off and the
                // laser power is 0. StartAcquisition also closes the shutter whenever LaserPower
                // is 0.
                err = await ShutterClose(err);
            }

            // Set raster power on or off	
            switch (rasterPower)
            {
                // The match is exact and case-sensitive. Any other value, including null, sends no
                // raster command and leaves the device's raster state as it was.
                case "On":
                    err = await RasterOn(err);
                    break;
                case "Off":
                    err = await RasterOff(err);
                    break;
            }

            // Set Referencing.  Turn off referencing if reference checkbox is false
            if (referencing)
            {
                // Each flag is sent both ways. A setting left on by an earlier run is therefore
                // switched off when the flag is false.
                err = await ReferencingOn(err);
            }
            else
            {
                err = await ReferencingOff(err);
            }

            // Set Calibration
            if (calibrated)
            {
                err = await CalibrationOn(err);
            }
            else
            {
                err = await CalibrationOff(err);
            }

            // Set Baselining  
            if (baselined)
            {
                err = await BaseliningOn(err);
            }
            else
            {
                err = await BaseliningOff(err);
            }

            // Set Auto Integration
            if (autoIntegration)
            {
                err = await AutoIntegrationOn(err);
            }
            else
            {
                err = await AutoIntegratinoOff(err);
            }

            // Update how many averages to take each spectrum
            err = await SetAverages(err, averages);
            // Update integration time
            err = await SetIntegrationTime(err, integrationTime);
            // Update maximum allowed integration time value
            err = await SetMaxAutoIntegrationTime(err, maxAutoIntegrationTime);
            // Update last calibration value
            err = await LastCalibrationDate(err);
            // Averages is set on the device before the integration time. SetIntegrationTime
            // multiplies by the cached Averages, which was assigned at the top of this method.
            return err;
        }
        public ShutterType ShutterType { get; set; }
        public RasterPower Raster { get; set; }
        #endregion

        #region Public Morpheus Raman Specific Functions

        /// <summary>
        /// Terminate Acquisition for Morpheus-Raman
        /// </summary>
        /// <returns></returns>
        public async Task<ERR> TerminateAcquisition(ERR err)
        {
            // Only switches the raster off; the laser and the shutter are left as they are.
            if (err.IsAnError)
                return err;

            // Turn off the Raster Power on the device	
            err = await RasterOff(err);

            return err;
        }

        /// <summary>
        /// Start the acquistion and set the laser shutter
        /// </summary>
        /// <returns></returns>
        public async Task<ERR> StartAcquisition(ERR err, bool matching)
        {
            // Exceptions are logged into a new ERR rather than into err. The returned err keeps
            // whatever state it had before the exception.
            try
            {
                // The shutter must be set before "start" is sent, because the acquisition begins
                // with that command.
                if (err.IsAnError)
                    return err;

                // At this point, we can start the acquisition
                // Open shutter only if laser power is other than 0.	
                if (LaserPower == 0)
                    err = await ShutterClose(err);
                else if (Polarize)
                    err = await ShutterSet(err, LaserPower, true);
                else
                    err = await ShutterSet(err, LaserPower, false);

                // Runs the blocking start command off the caller's thread. The command returns
                // only when the scan completes or the timeout runs out.
                await Task.Run(() =>
                {
                    // Start the device spectrum acquisition. Specify the timeout as the total integration time plus 25 extra seconds.
                    var intTime = (int)Math.Ceiling(IntegrationTime * 1000);
                    if (Referencing)
                        intTime *= 2;
                    // Worked example: IntegrationTime 1.5 gives Ceiling(1500) = 1500 ms.
                    // Referencing doubles this to 3000, Averages of 4 makes 12000, and the 25000
                    // ms margin gives a timeout of 37000 ms.
                    var timeOut = (intTime * Averages) + 25000; // Add 25 seconds just to make sure
                    err = _session.SendCommandGetResponse(err, "start\r", out var response, ResponseType.Regex, 0, timeOut);

                    // Get the acquired integration time
                    if (AutoIntegration)
                    {
                        float floatResult;
                        // In auto mode the cached time is replaced by the value parsed from the
                        // start reply. Read's timeout and the spectrum item's IntTime then use the
                        // time the device chose.
                        _rxValidate.RxParseFloat(response, 2, 6, out floatResult);
                        IntegrationTime = floatResult;
                    }
                });
            }
            catch (Exception ex)
            {
                new ERR(false).LogException(ex);
            }

            return err;
        }

        #region Spectrum Reads
        /// <summary>
        /// Download spectrum for Mqx. Used by the TorratraDevice class
        /// </summary>
        /// <returns></returns>
        public async Task<ERR> DownloadSpectrum(ERR err)
        {
            // With an error already present, both buffers are cleared so that CreateSpectrumItem
            // cannot later build a spectrum from an earlier acquisition's data.
            if (err.IsAnError)
            {
                LastReadData = null;
                LastParsedData = null;
                return err;
            }

            // The order matters: Read fills LastReadData and ReadReference fills LastReadReference
            // before CreateSpectrumItem parses both. When Referencing is off but ReferenceFirst is
            // set, a reference left over from an earlier ReadReference can still be used.
            try
            {
                // Perform a read of the sample spectrum during an acquisition
                err = await Read(err);
                // Read reference spectrum if reference is ON
                if (Referencing)
                    err = await ReadReference(err);
                // Create a spectrum item from the spectrum found
                err = await CreateSpectrumItem(err);
            }
            catch (Exception ex)
            {
                err.LogException(ex);
            }

            return err;
        }

        /// <summary>
        /// Read method for the MqxDevice class
        /// </summary>
        /// <returns></returns>
        public async Task<ERR> Read(ERR err)
        {
            if (err.IsAnError)
            {
                LastReadData = null;
                LastParsedData = null;
                return err;
            }

            try
            {
                // The wait for the reply is bounded by a timeout derived from the cached
                // IntegrationTime.
                await Task.Run(() =>
                        {
                            err = _session.SendCommandGetResponse(err, "read\r", out var response,
                                ResponseType.Regex, 0, (int)IntegrationTime * 1000);
                            // The last five characters of the reply are removed. For example, a
                            // 2053-character reply leaves 2048 characters, which decode to 1024
                            // intensities. A null reply, or one of five characters or fewer, sets
                            // ReadError and leaves LastReadData as it was.
                            if (response != null && response.Length > 5)
                                LastReadData = response.Remove(response.Length - 5);
                            else
                                err.SetError(ErrorCodeEnum.ReadError);
                        });
            }
            catch (Exception ex)
            {
                err.LogException(ex);
            }

            return err;
        }

        /// <summary>
        /// Read Reference method for the MqxDevice class
        /// </summary>
        /// <returns></returns>
        public async Task<ERR> ReadReference(ERR err)
        {
            if (err.IsAnError)
            {
                LastReadData = null;
                LastParsedData = null;
                return err;
            }
            try
            {
                // Unlike Read, this passes no timeout arguments to the session.
                await Task.Run(() =>
                {
                    err = _session.SendCommandGetResponse(err, "read reference\r", out var response, ResponseType.Regex);
                    // A reply of exactly five characters is accepted and leaves an empty
                    // reference. CreateSpectrumItem's ReferenceFirst check then treats it as no
                    // reference.
                    if (response != null && response.Length >= 5)
                        LastReadReference = response.Remove(response.Length - 5);
                    else
                        err.SetError(ErrorCodeEnum.ReadError);
                });
            }
            catch (Exception ex)
            {
                err.LogException(ex);
            }

            return err;
        }

        /// <summary>
        /// Reference reply with its last five characters removed. It is parsed separately from the
        /// sample reply.
        /// </summary>
        public string LastReadReference { get; set; }
        #endregion


        #endregion

        #region Public monitor functions

        public async Task<ERR> InterlockStatus(ERR err)
        {
            if (err.IsAnError) return err;
            try
            {
                await Task.Run(() =>
                {
                    // With no session the check is skipped and err is returned unchanged.
                    if (_session == null) return;
                    err = _session.SendCommandGetResponse(err, "status magsw\r", out var response, ResponseType.Regex);
                    // TerminalExecutionResponse keeps the raw reply of the most recent command;
                    // every command method in this class overwrites it.
                    TerminalExecutionResponse = response;
                    // On a failed send the reply is still stored, but it is not inspected.
                    if (err.IsAnError) return;

                    // A reply containing "UNSAFE" (case-sensitive) sets InterlockFailure. During
                    // InitiateAcquisition this makes every later step return without sending its
                    // command, so the laser is never switched on.
                    if (response.Contains("UNSAFE"))
                        err.SetError(ErrorCodeEnum.InterlockFailure);
                });
            }
            catch (Exception ex)
            {
                new ERR(false).LogException(ex);
            }

            return err;
        }

        /// <summary>
        /// Update integration time.
        /// </summary>
        /// <param name="integrationTime"></param>
        /// <returns></returns>
        public async Task<ERR> SetIntegrationTime(ERR err, double integrationTime)
        {
            if (err.IsAnError)
                return err;
            try
            {
                // The value sent is the total for all averages. For example, 0.5 s with 4 averages
                // sends "int_time set 2", while the cached IntegrationTime stays at 0.5.
                if (Averages > 1)
                    integrationTime *= Averages;
                await Task.Run(() =>
                {
                    var command = string.Format(_culture, "int_time set {0}\r", integrationTime);
                    err = _session.SendCommandGetResponse(err, command, out var response, ResponseType.Regex);
                    TerminalExecutionResponse = response;
                });
            }
            catch (Exception ex)
            {
                new ERR(false).LogException(ex);
            }

            return err;
        }
        /// <summary>
        /// The maximum is sent exactly as given and is not scaled by Averages.
        /// </summary>
        public async Task<ERR> SetMaxAutoIntegrationTime(ERR err, double integrationTime)
        {
            if (err.IsAnError)
                return err;
            try
            {
                await Task.Run(() =>
                {
                    var command = string.Format(_culture, "int_time max {0}\r", integrationTime);
                    err = _session.SendCommandGetResponse(err, command, out var response, ResponseType.Regex);
                    TerminalExecutionResponse = response;
                });
            }
            catch (Exception ex)
            {
                new ERR(false).LogException(ex);
            }

            return err;
        }

        /// <summary>
        /// Unlike the other command methods, this sends its command even when err already holds an
        /// error.
        /// </summary>
        public async Task<ERR> LaserPowerOff(ERR err)
        {
            try
            {
                await Task.Run(() =>
                    {
                        // Called without the ResponseType argument that LaserPowerOn passes.
                        err = _session.SendCommandGetResponse(err, "laserpwr off\r", out var response);
                        TerminalExecutionResponse = response;
                    });
            }
            catch (Exception ex)
            {
                new ERR(false).LogException(ex);
            }
            return err;
        }

        public async Task<ERR> LaserPowerOn(ERR err)
        {
            if (err.IsAnError)
                return err;
            try
            {
                await Task.Run(() =>
               {
                   err = _session.SendCommandGetResponse(err, "laserpwr on\r", out var response, ResponseType.Regex);
                   TerminalExecutionResponse = response;
               });
            }
            catch (Exception ex)
            {
                new ERR(false).LogException(ex);
            }

            return err;
        }

        /// <summary>
        /// Opens the shutter at a given power level. When polarizer is true and the shutter or
        /// raster type supports it, it opens with polarization.
        /// </summary>
        public async Task<ERR> ShutterSet(ERR err, int power, bool polarizer)
        {
            if (err.IsAnError)
                return err;
            try
            {
                await Task.Run(() =>
                {
                    string TerminalRes;
                    // The power is appended as an integer; for example, 75 gives "shutter 75\r".
                    string cmdString = "shutter " + power + "\r";
                    err = _session.SendCommandGetResponse(err, cmdString, out TerminalRes);
                    // The second command is sent only for the two polarizing shutter types or a
                    // Maximize raster. It chooses "shutter polarize" or "shutter open" from the
                    // flag.
                    if (ShutterType == ShutterType.ThreeWayPolarize ||
                        ShutterType == ShutterType.StatesPolarize ||
                        RasterType == RasterType.Maximize)
                        err = polarizer
                            ? _session.SendCommandGetResponse(err, "shutter polarize\r", out TerminalRes)
                            : _session.SendCommandGetResponse(err, "shutter open\r", out TerminalRes);

                    // Only the reply of the last command sent is kept.
                    TerminalExecutionResponse = TerminalRes;
                });
            }
            catch (Exception ex)
            {
                new ERR(false).LogException(ex);
            }
            return err;
        }

        public async Task<ERR> ShutterClose(ERR err)
        {
            // For ShutterType ThreeWayPolarize the shutter must be returned to the closed position to prevent detector saturation
            if (err.IsAnError)
                return err;
            try
            {
                await Task.Run(() =>
                {
                    err = _session.SendCommandGetResponse(err, "shutter close\r", out var response);
                    TerminalExecutionResponse = response;
                });
            }
            catch (Exception ex)
            {
                new ERR(false).LogException(ex);
            }

            return err;
        }

        /// <summary>
        /// Virtual, so a derived class can change how the raster is switched on.
        /// InitiateAcquisition and TerminateAcquisition call it through this method.
        /// </summary>
        public virtual async Task<ERR> RasterOn(ERR err)
        {
            if (err.IsAnError)
                return err;
            try
            {
                await Task.Run(() =>
                {
                    err = _session.SendCommandGetResponse(err, "raster on\r", out var response);
                    TerminalExecutionResponse = response;
                });
            }
            catch (Exception ex)
            {
                new ERR(false).LogException(ex);
            }

            return err;
        }

        public async Task<ERR> CalibrationOn(ERR err)
        {
            if (err.IsAnError)
                return err;
            try
            {
                await Task.Run(() =>
                {
                    err = _session.SendCommandGetResponse(err, "cal on\r", out var response);
                    TerminalExecutionResponse = response;
                });
            }
            catch (Exception ex)
            {
                new ERR(false).LogException(ex);
            }

            return err;
        }

        public async Task<ERR> CalibrationOff(ERR err)
        {
            if (err.IsAnError)
                return err;
            try
            {
                await Task.Run(() =>
                {
                    err = _session.SendCommandGetResponse(err, "cal off\r", out var response);
                    TerminalExecutionResponse = response;
                });
            }
            catch (Exception ex)
            {
                new ERR(false).LogException(ex);
            }

            return err;
        }

        public async Task<ERR> BaseliningOn(ERR err)
        {
            if (err.IsAnError)
                return err;
            try
            {
                await Task.Run(() =>
                {
                    err = _session.SendCommandGetResponse(err, "baselining on\r", out var response);
                    TerminalExecutionResponse = response;
                });
            }
            catch (Exception ex)
            {
                new ERR(false).LogException(ex);
            }

            return err;
        }

        public async Task<ERR> BaseliningOff(ERR err)
        {
            if (err.IsAnError)
                return err;
            try
            {
                await Task.Run(() =>
                {
                    err = _session.SendCommandGetResponse(err, "baselining off\r", out var response);
                    TerminalExecutionResponse = response;
                });
            }
            catch (Exception ex)
            {
                new ERR(false).LogException(ex);
            }

            return err;
        }

        public async Task<ERR> AutoIntegrationOn(ERR err)
        {
            if (err.IsAnError)
                return err;
            try
            {
                await Task.Run(() =>
                {
                    err = _session.SendCommandGetResponse(err, "int_time auto on\r", out var response);
                    TerminalExecutionResponse = response;
                });
            }
            catch (Exception ex)
            {
                new ERR(false).LogException(ex);
            }

            return err;
        }

        public async Task<ERR> AutoIntegratinoOff(ERR err)
        {
            if (err.IsAnError)
                return err;
            try
            {
                await Task.Run(() =>
                {
                    err = _session.SendCommandGetResponse(err, "int_time auto off\r", out var response);
                    TerminalExecutionResponse = response;
                });
            }
            catch (Exception ex)
            {
                new ERR(false).LogException(ex);
            }

            return err;
        }

        public async Task<ERR> SetAverages(ERR err, int averages)
        {
            if (err.IsAnError)
                return err;
            try
            {
                await Task.Run(() =>
                {
                    // The count is appended as an integer; for example, 4 gives "averages 4\r".
                    err = _session.SendCommandGetResponse(err, "averages " + averages + "\r", out var response);
                    TerminalExecutionResponse = response;
                });
            }
            catch (Exception ex)
            {
                new ERR(false).LogException(ex);
            }

            return err;
        }

        public virtual async Task<ERR> RasterOff(ERR err)
        {
            if (err.IsAnError)
                return err;
            try
            {
                await Task.Run(() =>
                {
                    err = _session.SendCommandGetResponse(err, "raster off\r", out var response);
                    TerminalExecutionResponse = response;
                });
            }
            catch (Exception ex)
            {
                new ERR(false).LogException(ex);
            }

            return err;
        }

        public async Task<ERR> ReferencingOn(ERR err)
        {
            if (err.IsAnError)
                return err;
            try
            {
                await Task.Run(() =>
                {
                    err = _session.SendCommandGetResponse(err, "referencing on\r", out var response);
                    TerminalExecutionResponse = response;
                });
            }
            catch (Exception ex)
            {
                new ERR(false).LogException(ex);
            }

            return err;
        }

        public async Task<ERR> ReferencingOff(ERR err)
        {
            if (err.IsAnError)
                return err;
            try
            {
                await Task.Run(() =>
                {
                    err = _session.SendCommandGetResponse(err, "referencing off\r", out var response);
                    TerminalExecutionResponse = response;
                });
            }
            catch (Exception ex)
            {
                new ERR(false).LogException(ex);
            }

            return err;
        }

        public async Task<ERR> LastCalibrationDate(ERR err)
        {
            if (err.IsAnError)
                return err;
            try
            {
                await Task.Run(() =>
                {
                    err = _session.SendCommandGetResponse(err, "cal date\r", out var response, ResponseType.Regex);
                    TerminalExecutionResponse = response;
                    // LastCalDate changes only when the validator extracts a substring from the
                    // reply. Otherwise the previous date text stays.
                    if (_rxValidate.RxSubstring(response, 2, 5, out var dt, true))
                        LastCalDate = dt;
                });
            }
            catch (Exception ex)
            {
                new ERR(false).LogException(ex);
            }
            return err;
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Decodes a reply string into 16-bit intensities and leaves the result in LastParsedData
        /// instead of returning it.
        /// </summary>
        private async Task<ERR> ParseIntensities(ERR err, string response)
        {
            // A null or empty reply, or an error already present, sets NoDataToParse and returns
            // without touching LastParsedData. The previous parse result then remains.
            if (err.IsAnError || string.IsNullOrEmpty(response))
            {
                err.SetError(ErrorCodeEnum.NoDataToParse);
                return err;
            }

            var outIntensities = new List<float>();
            try
            {
                await Task.Run(() =>
                {
                    // build spectrum intensity array
                    var numSamples = response.Length / 2;

                    for (var cnt = 0; cnt < numSamples; cnt++)
                    {
                        var intensity = response[2 * cnt] << 8;
                        intensity += response[2 * cnt + 1];
                        outIntensities.Add(intensity);
                    }

                    // Check for 0 array
                    if (outIntensities.Count == 0 || Math.Abs(outIntensities.Average()) < 0.000001)
                        outIntensities = null;
                });
            }
            catch (Exception ex)
            {
                new ERR(false).LogException(ex);
            }
            finally
            {
                // Assigned in finally, so an exception still leaves LastParsedData holding
                // whatever was decoded up to that point.
                LastParsedData = outIntensities;
            }
            return err;
        }

        private async Task<ERR> CreateSpectrumItem(ERR err)
        {
            if (err.IsAnError)
                return err;

            // MqxFoxCreekFirmwareVersion must be set before this runs. Convert.ToDateTime returns
            // DateTime.MinValue for a null LastCalDate and throws on text it cannot parse;
            // DownloadSpectrum's catch logs such exceptions.
            var tempItem = new SpectrumItem
            {
                AcquireDateTime = DateTime.Now,
                AutoInt = AutoIntegration,
                Averages = Averages,
                Baselined = Baselined,
                Referencing = Referencing || (ReferenceFirst && !string.IsNullOrEmpty(LastReadReference)),
                Calibrated = Calibrated,
                FirmwareVersion = MqxFoxCreekFirmwareVersion.ToString(),
                IntTime = IntegrationTime,
                LaserPwr = LaserPower,
                Wavelength = Wavelength,
                LastCalDateTime = Convert.ToDateTime(LastCalDate),
                LaserPwrLevel = LaserPower
            };
            tempItem.SerialNum = SerialNumber;
            // The first wavenumber is reported only for calibrated data; uncalibrated spectra get
            // 0.
            tempItem.FirstWavenumber = Calibrated ? FirstWavenumber : 0;
            err = await ParseIntensities(err, LastReadData);
            // The sample intensities are captured before the reference is parsed, because that
            // second parse replaces LastParsedData.
            tempItem.Intensities = LastParsedData;
            if (tempItem.Referencing)
            {
                err = await ParseIntensities(err, LastReadReference);
                // With ReferenceFirst, the reference is subtracted from each sample point in
                // place; for example, 1200 − 200 = 1000. The loop runs over the reference's point
                // count.
                tempItem.RefIntensities = LastParsedData;

                // Modify the sample values if reference first is set
                if (ReferenceFirst)
                    for (var i = 0; i < LastParsedData.Count; i++)
                        tempItem.Intensities[i] -= tempItem.RefIntensities[i];
            }
            // Clear comes before Add, so the list holds exactly one item after a successful build.
            LastDownloadedSpectraList.Clear();
            LastDownloadedSpectraList.Add(tempItem);
            return err;
        }

        /// <summary>
        /// Reports FunctionNotSupported without touching the device. The overload below does the
        /// same.
        /// </summary>
        public async Task<ERR> UpdateLinuxMqxFirmware(ERR err, byte[] mqxByteArray, byte[] vcommByteArray)
        {
            // Mqx Does Not Support This Function
            // The function is set to update the Device.Config File in Linux only
            await Task.Run(() => { });
            err.SetError(ErrorCodeEnum.FunctionNotSupported, "Mqx Cannot Update This Version of Firmware");
            err.LogError();
            return err;
        }
        public async Task<ERR> UpdateLinuxMqxFirmware(ERR err, List<Tuple<string, byte[]>> files)
        {
            // Mqx Does Not Support This Function
            // The function is set to update the Device.Config File in Linux only
            await Task.Run(() => { });
            err.SetError(ErrorCodeEnum.FunctionNotSupported, "Mqx Cannot Update This Version of Firmware");
            err.LogError();
            return err;
        }
        /// <summary>
        /// This method and the ones after it through EnableDisableStjLibrary send nothing to the
        /// device. Each one sets FunctionNotSupported with its own message and logs it.
        /// </summary>
        public async Task<ERR> UploadAccessFile(ERR err, byte[] byteArray)
        {
            await Task.Run(() => { });
            err.SetError(ErrorCodeEnum.FunctionNotSupported, "Mqx Cannot Upload Access File");
            err.LogError();
            return err;
        }
        public async Task<ERR> UploadFullStjLibrary(ERR err, byte[] byteArray, uint checkSum, int count)
        {
            await Task.Run(() => { });
            err.SetError(ErrorCodeEnum.FunctionNotSupported, "Mqx Cannot Upload Stj Components");
            err.LogError();
            return err;
        }
        public async Task<ERR> UploadStjMetaData(ERR err, byte[] byteArray, uint checkSum, int count)
        {
            await Task.Run(() => { });
            err.SetError(ErrorCodeEnum.FunctionNotSupported, "Mqx Cannot Upload Stj Components");
            err.LogError();
            return err;
        }
        public async Task<ERR> UploadStjNames(ERR err, byte[] byteArray, uint checkSum, int count)
        {
            await Task.Run(() => { });
            err.SetError(ErrorCodeEnum.FunctionNotSupported, "Mqx Cannot Upload Stj Components");
            err.LogError();
            return err;
        }
        public async Task<ERR> UploadUserLibrarySpectra(ERR err, byte[] byteArray, string libraryName, string spectraName)
        {
            await Task.Run(() => { });
            err.SetError(ErrorCodeEnum.FunctionNotSupported, "Mqx Cannot Upload User Components");
            err.LogError();
            return err;
        }
        public async Task<ERR> RenameLibrary(ERR err, string oldLibraryName, string newLibraryName)
        {
            await Task.Run(() => { });
            err.SetError(ErrorCodeEnum.FunctionNotSupported, "Mqx Cannot Rename Components");
            err.LogError();
            return err;
        }
        public async Task<ERR> DeleteLibrary(ERR err, string libraryName, SpectrometerType type)
        {
            await Task.Run(() => { });
            err.SetError(ErrorCodeEnum.FunctionNotSupported, "Mqx Cannot Delete Components");
            err.LogError();
            return err;
        }
        public async Task<ERR> ListUserLibraries(ERR err)
        {
            await Task.Run(() => { });
            err.SetError(ErrorCodeEnum.FunctionNotSupported, "Mqx Cannot List User Components");
            err.LogError();
            return err;
        }
        public async Task<ERR> ListStjLibraries(ERR err)
        {
            await Task.Run(() => { });
            err.SetError(ErrorCodeEnum.FunctionNotSupported, "Mqx Cannot List Stj Components");
            err.LogError();
            return err;
        }
        public async Task<ERR> ListUserLibraryContents(ERR err, string libraryName)
        {
            await Task.Run(() => { });
            err.SetError(ErrorCodeEnum.FunctionNotSupported, "Mqx Cannot List User Component Contents");
            err.LogError();
            return err;
        }
        public async Task<ERR> ListLibraryMatches(ERR err)
        {
            await Task.Run(() => { });
            err.SetError(ErrorCodeEnum.FunctionNotSupported, "Mqx Cannot Match");
            err.LogError();
            return err;
        }
        public async Task<ERR> EnableDisableUserLibrary(ERR err, EnableDisable enableDisable, string libraryName)
        {
            await Task.Run(() => { });
            err.SetError(ErrorCodeEnum.FunctionNotSupported, "Mqx Cannot Enable User Components");
            err.LogError();
            return err;
        }
        public async Task<ERR> EnableDisableStjLibrary(ERR err, EnableDisable enableDisable, string libraryName)
        {
            await Task.Run(() => { });
            err.SetError(ErrorCodeEnum.FunctionNotSupported, "Mqx Cannot Enable Stj Components");
            err.LogError();
            return err;
        }

        /// <summary>
        /// Hands the not-supported code and message to the base class's Unsupported helper and
        /// returns that task directly, without awaiting it.
        /// </summary>
        public Task<ERR> StartOpAcquisition(ERR err, bool matching, Guid OpId)
        {
            return Unsupported(err, ErrorCodeEnum.FunctionNotSupported, "Mqx Cannot Run Operating Procedures");
        }

        public Task<ERR> UploadLinuxPackage(ERR err, byte[] byteArray, string fileName)
        {
            return Unsupported(err, ErrorCodeEnum.FunctionNotSupported, "Mqx Cannot Upload Linux Packages");
        }

        public Task<ERR> FirmwareUpdate(ERR err, string scriptFileName)
        {
            return Unsupported(err, ErrorCodeEnum.FunctionNotSupported, "Mqx Cannot Run Firmware Update Scripts");
        }

        public Task<ERR> RebootDevice(ERR err)
        {
            return Unsupported(err, ErrorCodeEnum.FunctionNotSupported, "Mqx Cannot Reboot");
        }

        public Task<ERR> UploadEncryptedLibrary(ERR err, IEnumerable<string> filePathList)
        {
            return Unsupported(err, ErrorCodeEnum.FunctionNotSupported, "Mqx Cannot Upload Encrypted Libraries");
        }

        public Task<ERR> ListWysriLibraries(ERR err)
        {
            return Unsupported(err, ErrorCodeEnum.FunctionNotSupported, "Mqx Cannot List Wysri Libraries");
        }

        #endregion

        /// <summary>
        /// A synchronous raster-off that starts from a new ERR and discards the reply. It leaves
        /// TerminalExecutionResponse unchanged and does not go through the virtual RasterOff, so an
        /// override of RasterOff has no effect here.
        /// </summary>
        public ERR RaserOff()
        {
            var err = _session.SendCommandGetResponse(new ERR(false), "raster off\r", out _);
            return err;
        }
        #endregion
    }
}
