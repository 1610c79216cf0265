/*
 * Drives a Linux-based spectrometer over a serial command session: it configures and runs
 * acquisitions, downloads the resulting spectra and log files, manages spectral libraries and
 * access files, and uploads firmware and packages. Public async methods mostly take an incoming
 * ERR, do nothing when it already holds an error, and otherwise run a synchronous private or
 * public counterpart inside Task.Run, so callers can chain steps and the first failure flows
 * through the rest. Acquisition settings are cached in DeviceState and only resent when a value
 * changes or IsDirty is set. Uploads and downloads go through UploadFile and DownloadFile, which
 * add retry limits on top of the session calls.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Torratra.Common;
using Torratra.DataTypes;
using Torratra.DataTypes.UserSettings;
using Torratra.Helpers;
using Torratra.Instruments.Connections;
using Torratra.Instruments.Controller;
using Newtonsoft.Json;
using MahApps.Metro.Controls.Dialogs;

// ReSharper disable CompareOfFloatsByEqualityOperator
namespace Torratra.Instruments.Devices
{
    /// <summary>
    /// Device class for the Linux command set; it implements the OS, acquisition and
    /// firmware-settings interfaces by turning each request into text commands sent through the
    /// Session inherited from DeviceBase.
    /// </summary>
    public class Linux : DeviceBase, IOs, IAcquisition, IFirmwareSettings
    {
        /// <summary>
        /// Source name passed to every SystemLogger call in this class so log entries can be traced
        /// back here.
        /// </summary>
        private const string _logger = "Torratra.Instruments.Devices.Linux";
        /// <summary>
        /// Holds the DRS and profiler switches read by StartAcquisition, InitiateAcquisition and
        /// ConfigureDrs; the second constructor replaces the default instance with the caller's
        /// settings.
        /// </summary>
        public SpecializedDevicesSettings _specializedDevicesSettings;
        /// <summary>
        /// Validator used to check and trim raw directory listings and rename replies before they
        /// are split into lists.
        /// </summary>
        protected IRxValidate _rxValidate;
        /// <summary>
        /// Fixed en-US culture used when formatting doubles into commands, so a value such as 0.5
        /// is always sent as "0.5" and never with a comma decimal separator.
        /// </summary>
        private readonly CultureInfo _culture;
        /// <summary>
        /// Raw reply from the last ListStjDirectory call, stored even when that call reports an
        /// error.
        /// </summary>
        private string _stjListing;
        /// <summary>
        /// Reply text captured by A5Version after a successful a5version command.
        /// </summary>
        private string _a5Version;
        /// <summary>
        /// Last reply to the "software" command; the async SoftwareStatus returns this value even
        /// when the command failed, so it can be stale or null.
        /// </summary>
        private string _softwareMode;
        /// <summary>
        /// A DrsSettings instance created in the constructor; acquisition code reads DRS values
        /// from _specializedDevicesSettings instead.
        /// </summary>
        private readonly DrsSettings _drsState;
        /// <summary>
        /// Retry budget for DownloadFile and DownloadSpectrum; both stop once the attempt counter
        /// exceeds it, so with 5 and a start of 0 there are at most six tries (attempts 0 to 5).
        /// </summary>
        private readonly int _maxFileDownloadAttempt = 5;

        /// <summary>
        /// Creates the device with default specialized settings, an empty DeviceState cache and DRS
        /// flagged off; UseSha1 is copied from the session here, so later changes on the session
        /// are not seen by UploadFile or DownloadFile.
        /// </summary>
        public Linux(UserSettings settings, IComPortSession session)
            : base(settings, session)
        {
            _rxValidate = new RxValidate();
            DeviceState = new DeviceState();
            _drsState = new DrsSettings();
            _culture = new CultureInfo("en-Us");
            _specializedDevicesSettings = new SpecializedDevicesSettings();
            IsDrs = false;
            // Read once at construction; selects the uploadsha1/downloadsha1 command variants
            // instead of upload/download.
            UseSha1 = session.UseSha1;
            var sc = new SpectrometerController(this);
        }

        /// <summary>
        /// Chains to the first constructor, then swaps in the caller's specialized settings so DRS
        /// and profiler choices come from outside.
        /// </summary>
        public Linux(UserSettings settings, SpecializedDevicesSettings specializedDevicesSettings,
            IComPortSession session) :
            this(settings, session)
        {
            _specializedDevicesSettings = specializedDevicesSettings;
        }

        #region IAcqusition
        /// <summary>
        /// Cache of the last values sent to the device; each XxxSet method compares against it to
        /// skip unchanged settings.
        /// </summary>
        public DeviceState DeviceState { get; set; }
        public string AutoAcquisitionWaitTime { get; set; }
        public string SpectraDownloadFilePath { get; set; }
        public List<SpectrumItem> LastDownloadedSpectraList { get; set; }
        public List<string> RecentAcquisitionList { get; set; }
        public List<string> CurrentUserLibraryContents { get; set; }
        /// <summary>
        /// Paths of embedded firmware resources; UpdateDeviceFirmware loads whichever of these are
        /// non-empty and uploads them to fixed locations on the device.
        /// </summary>
        public string MqxFirmwareFilePath { get; set; }
        public string VcommFirmwareFilePath { get; set; }
        /// <summary>
        /// Firmware versions used to gate behaviour: InterlockStatus and UploadEncryptedLibrary
        /// compare MqxFoxCreekFirmwareVersion, and UploadEncryptedLibrary rejects uploads when
        /// VcommNorthForkFirmwareVersion is below 0.35.
        /// </summary>
        public Version MqxFoxCreekFirmwareVersion { get; set; }
        public Version VcommNorthForkFirmwareVersion { get; set; }
        public string FoxCreekFirmwareFilePath { get; set; }
        public string NorthForkFirmwareFilePath { get; set; }
        public string WagonHoundFirmwareFilePath { get; set; }
        public Version FoxCreekFirmwareVersion { get; set; }
        public Version NorthForkFirmwareVersion { get; set; }
        public Version WagonHoundFirmwareVersion { get; set; }
        public Version KernelFirmwareVersion { get; set; }
        /// <summary>
        /// Scratch buffer filled by EmbeddedResourceToByteArray and consumed immediately by the
        /// next upload; each load overwrites the previous contents.
        /// </summary>
        private byte[] EmbeddedResource { get; set; }
        /// <summary>
        /// Text accumulated by the log download methods; DownloadLogFiles(bool) and
        /// DownloadNorthForkLogFiles reset it, while the NorthFork error and Crank methods only
        /// append to it.
        /// </summary>
        public StringBuilder CombinedLogFiles { get; set; }
        public RasterType RasterType { get; set; }
        public int FirstWavenumber { get; set; }
        public string SerialNumber { get; set; }
        public int Wavelength { get; set; }
        public List<int> Laserpwrs { get; set; }
        public double IntegrationTime { get; set; }
        public string StjLibraryVersion { get; set; }
        /// <summary>
        /// Set false in the constructor; when true, InitiateAcquisition also sends the DRS
        /// configuration commands.
        /// </summary>
        public bool IsDrs { get; set; }
        /// <summary>
        /// When true, file transfers use the uploadsha1 and downloadsha1 commands.
        /// </summary>
        public bool UseSha1 { get; set; }
        public ShutterType ShutterType { get; set; }
        /// <summary>
        /// Async wrapper: runs the interlock check on a worker thread only when the incoming err is
        /// clear, otherwise returns that err unchanged.
        /// </summary>
        public async Task<ERR> InterlockStatus(ERR err)
        {
            if (!err.IsAnError)
            {
                await Task.Run(() =>
                {
                    err = InterlockStatus();
                });
            }

            return err;
        }

        /// <summary>
        /// Refreshes _softwareMode from the device and returns it; the status command's own ERR is
        /// not returned, so a failure shows only as an unchanged or null mode string.
        /// </summary>
        public async Task<string> SoftwareStatus(ERR err)
        {
            if (!err.IsAnError)
            {
                await Task.Run(() =>
                {
                    err = SoftwareStatus();
                });
            }

            return _softwareMode;
        }

        /// <summary>
        /// Pushes all acquisition settings to the device before a start; polarize is accepted here
        /// but not passed on to the private InitiateAcquisition.
        /// </summary>
        public async Task<ERR> InitiateAcquisition(ERR err, int laserPower, string rasterPower, bool referencing,
            bool calibrated,
            bool baselined,
            bool autoIntegration, int averages, int methodNumber, double integrationTime, double maxAutoIntegrationTime,
            bool polarize)
        {
            // Work is skipped entirely when err already holds an error, so a failed earlier step
            // prevents any setting from being changed.
            if (!err.IsAnError)
            {
                await Task.Run(() =>
                {
                    err = InitiateAcquisition(laserPower, rasterPower, referencing, calibrated, baselined,
                        autoIntegration, averages, methodNumber, integrationTime, maxAutoIntegrationTime);
                });
            }

            return err;
        }

        /// <summary>
        /// Starts a measurement and waits for the device to report the spectrum file path, which is
        /// stored in SpectraDownloadFilePath for DownloadSpectrum to fetch. The incoming err is not
        /// consulted; the timeout is built up from integration time, model, DRS, profiler and
        /// matching settings before the command runs.
        /// </summary>
        public async Task<ERR> StartAcquisition(ERR err, bool matching)
        {
            var retval = new ERR(false);
            // Cleared first so a failed start never leaves an older file path behind for
            // DownloadSpectrum.
            SpectraDownloadFilePath = string.Empty;
            // Base timeout in milliseconds: 25 s plus the integration time; for example
            // IntegrationTime 2.5 gives 25000 + 2500 = 27500.
            var timeExtension = 25000 + (int) (IntegrationTime * 1000);
            // Exact, case-sensitive comparison against the model reply; only that string adds
            // another 15 s, so the example becomes 42500.
            if (string.Equals(ModelName.Response, "Mira M-2"))
            {
                timeExtension += 15000;
            }

            var startCommand = "start";
            // DRS adds IntegrationTime × 10 × NumberSamples × 2.3 ms; for DRS integration 10 and 5
            // samples that is 10 × 10 × 5 × 2.3 = 1150 ms.
            if (_specializedDevicesSettings.DrsSettings.IsOn)
            {
                timeExtension +=
                    Convert.ToInt32(_specializedDevicesSettings.DrsSettings.IntegrationTime * 10 *
                                    _specializedDevicesSettings.DrsSettings.NumberSamples * 2.3);
            }

            // The profiler scaling runs after the model and DRS additions, so those extras are
            // multiplied too. Example from 27500: minus 25000 gives 2500, ReferenceEvery doubles
            // it to 5000, 3 averages make 15000, and adding 25000 back gives 40000.
            if (_specializedDevicesSettings.ProfilerSettings.IsOn)
            {
                timeExtension -= 25000;
                if (_specializedDevicesSettings.ProfilerSettings.CurrentExperiment.ReferenceEvery)
                {
                    timeExtension *= 2;
                }

                timeExtension *= _specializedDevicesSettings.ProfilerSettings.CurrentExperiment.Averages;
                timeExtension += 25000;
            }

            // Matching asks the device how many library entries exist and extends the timeout for
            // them; if that query fails the error is returned and no start command is sent.
            if (matching)
            {
                var response = Session.StandardInteger("lib count", QuickTimeout);
                if (!response.Error.IsAnError)
                {
                    // Adds (count × 2 + whole seconds of integration) seconds; with 40 entries and
                    // IntegrationTime 2.5 the cast truncates to 2, giving (80 + 2) × 1000 = 82000
                    // ms.
                    timeExtension += (response.Response * 2 + (int)IntegrationTime) * 1000;
                    // The command text, including its double space, is sent exactly as written.
                    startCommand = "start  match";
                    }
                else
                {
                    retval = response.Error;
                }
            }

            if (!retval.IsAnError)
            {
                // Both acquisition paths block on the serial reply, so they run on a worker thread
                // for the whole timeout.
                await Task.Run(() =>
                {
                    // IsNewStateCommands picks the command dialect: the old path switches the
                    // laser itself, the new path does not.
                    retval = IsNewStateCommands
                        ? NewAcquisition(startCommand, timeExtension)
                        : OldAcquisition(startCommand, timeExtension);
                });
            }

            return retval;
        }

        /// <summary>
        /// Operation-based start: sends "sample" with the operation Guid and a 120 s base timeout
        /// plus integration time (and 15 s more for the same model string); the stored file path is
        /// set exactly as in StartAcquisition.
        /// </summary>
        public async Task<ERR> StartOpAcquisition(ERR err, bool matching, Guid OpId)
        {
            var retval = new ERR(false);
            SpectraDownloadFilePath = string.Empty;
            // Example: IntegrationTime 1.0 gives 120000 + 1000 = 121000 ms, or 136000 ms for the
            // extra-time model.
            var timeExtension = 120000 + (int) (IntegrationTime * 1000);
            if (string.Equals(ModelName.Response, "Mira M-2"))
            {
                timeExtension += 15000;
            }

            // Guid.ToString() with no format argument yields the hyphenated 36-character form.
            var startCommand = $"sample {OpId.ToString()}";
            if (!retval.IsAnError)
            {
                var start = DateTime.Now;
                await Task.Run(() =>
                {
                    retval = IsNewStateCommands
                        ? NewAcquisition(startCommand, timeExtension)
                        : OldAcquisition(startCommand, timeExtension);
                });
            }

            return retval;
        }

        /// <summary>
        /// Old-style sequence: interlock check, raster, laser on, start, then TerminateAcquisition
        /// to switch the laser off and raster off. Each step runs only if the previous one
        /// succeeded, so a failed interlock never turns the laser on.
        /// </summary>
        private ERR OldAcquisition(string startCommand, int timeExtension)
        {
            var retval = InterlockStatus();
            if (!retval.IsAnError)
            {
                // Raster uses the flag computed in InitiateAcquisition; a raster failure stops the
                // sequence before the laser is switched on.
                retval = Raster(DeviceState.Rastor);
                if (!retval.IsAnError)
                {
                    // The laser is switched on only for a positive configured power; a power of 0
                    // starts the acquisition dark.
                    if (DeviceState.LaserPower > 0)
                    {
                        retval = LaserPower(true);
                    }

                    if (!retval.IsAnError)
                    {
                        SpectraDownloadFilePath = string.Empty;
                        // Blocks for up to timeExtension milliseconds; the terminated reply text
                        // is the path of the spectrum file on the device.
                        var response = Session.StandardTerminated(startCommand,
                            new TimeSpan(0, 0, 0, 0, timeExtension));
                        if (!response.Error.IsAnError)
                        {
                            SpectraDownloadFilePath = response.Response;
                            // Runs only after a successful start, so after a failed start the
                            // laser and raster are left as they were.
                            retval = TerminateAcquisition();
                        }
                        else
                        {
                            retval = response.Error;
                            }
                    }
                }
            }

            return retval;
        }

        /// <summary>
        /// New-style sequence: interlock check, raster setting, then the start command; unlike the
        /// old path it sends no laser commands and does not call TerminateAcquisition.
        /// </summary>
        private ERR NewAcquisition(string startCommand, int timeExtension)
        {
            var retval = InterlockStatus();
            if (!retval.IsAnError)
            {
                // The raster result is discarded, so a raster failure does not stop the
                // acquisition here.
                Raster(DeviceState.Rastor);
                SpectraDownloadFilePath = string.Empty;
                // Reply text on success is the spectrum file path later used by DownloadSpectrum.
                var response = Session.StandardTerminated(startCommand, new TimeSpan(0, 0, 0, 0, timeExtension));
                if (!response.Error.IsAnError)
                {
                    SpectraDownloadFilePath = response.Response;
                }
                else
                {
                    retval = response.Error;
                }
            }

            return retval;
        }

        /// <summary>
        /// Async wrapper for switching the laser off and, unless Continuous is set, the raster off.
        /// </summary>
        public virtual async Task<ERR> TerminateAcquisition(ERR err)
        {
            if (!err.IsAnError)
            {
                await Task.Run(() =>
                {
                    err = TerminateAcquisition();
                });
            }

            return err;
        }

        /// <summary>
        /// Laser is switched off first; the raster is turned off only if that succeeded and the
        /// device is not in continuous mode, so continuous runs keep rastering between
        /// measurements.
        /// </summary>
        private ERR TerminateAcquisition()
        {
            var retval = LaserPower(false);
            if (!retval.IsAnError && !Continuous)
            {
                retval = Raster(false);
            }

            return retval;
        }

        /// <summary>
        /// Queries the safety interlock and turns an UNSAFE or FALSE reply into InterlockUnSafe;
        /// any other reply text counts as safe.
        /// </summary>
        private ERR InterlockStatus()
        {
            StringResponse response = null;
            // Firmware at or above 5.0.29 on a NorthFork-type model uses "status ready"; every
            // other combination, including a null ModelName, falls back to "status magsw".
            if (MqxFoxCreekFirmwareVersion >= new Version(5, 0, 29) && ModelName?.Response.GetSpectrometerType() == SpectrometerType.NorthFork)
            {
                response = Session.StandardTerminated("status ready", QuickTimeout);
            }
            else
            {
                response = Session.StandardTerminated("status magsw", QuickTimeout);
            }

            var retval = response.Error;
            if (!retval.IsAnError)
            {
                // Substring checks on the whole reply, so either word anywhere in the text marks
                // the interlock as unsafe.
                if (response.Response.Contains("UNSAFE") || response.Response.Contains("FALSE"))
                {
                    retval.SetError(ErrorCodeEnum.InterlockUnSafe);
                }
            }

            return retval;
        }

        /// <summary>
        /// Stores the reply to "software" in _softwareMode only on success, leaving the previous
        /// value otherwise.
        /// </summary>
        private ERR SoftwareStatus()
        {
            var response = Session.StandardTerminated("software", QuickTimeout);
            var retval = response.Error;
            if (!retval.IsAnError)
            {
                _softwareMode = response.Response;
            }

            return retval;
        }

        /// <summary>
        /// Switches the laser on unconditionally; unlike most wrappers it ignores the state of the
        /// incoming err and replaces it with the command result.
        /// </summary>
        public async Task<ERR> LaserPowerOn(ERR err)
        {
            await Task.Run(() =>
            {
                err = LaserPower(true);
            });
            return err;
        }

        public virtual async Task<ERR> LaserPowerOff(ERR err)
        {
            await Task.Run(() =>
            {
                err = LaserPower(false);
            });
            return err;
        }

        /// <summary>
        /// Sends "laserpwr on" or "laserpwr off"; this on/off switch is separate from the numeric
        /// power set by LaserPowerSet.
        /// </summary>
        private ERR LaserPower(bool on)
        {
            return SimpleCommand($"laserpwr {(on ? "on" : "off")}");
        }

        public ERR RaserOff()
        {
            return Raster(false);
        }

        /// <summary>
        /// Chooses "raster config on/off" for the new command set and "raster on/off" for the old
        /// one.
        /// </summary>
        protected ERR Raster(bool on)
        {
            return SimpleCommand(IsNewStateCommands ? $"raster config {(on ? "on" : "off")}" : $"raster {(on ? "on" : "off")}");
        }

        /// <summary>
        /// Sends acquisition settings in a fixed order (method, optional DRS, laser power,
        /// referencing, calibration, baselining, auto integration, integration time, averages) and
        /// stops at the first failure. Only when every step succeeds are IntegrationTime updated
        /// and IsDirty cleared, so a partial failure keeps IsDirty and forces a full resend next
        /// time.
        /// </summary>
        private ERR InitiateAcquisition(int laserPower, string rasterPower, bool referencing, bool calibrated,
            bool baselined,
            bool autoIntegration, int averages, int methodNumber, double integrationTime, double maxAutoIntegrationTime)
        {
            // A change of auto-integration marks the whole cache dirty, which makes every
            // following XxxSet resend its value even if unchanged.
            DeviceState.IsDirty = DeviceState.IsDirty || DeviceState.AutoIntegration != autoIntegration;
            // Raster is on only when the setting text begins with "On" (case-sensitive) and DRS is
            // off; "Off" or "on" both yield false.
            DeviceState.Rastor = rasterPower.StartsWith("On") && !_specializedDevicesSettings.DrsSettings.IsOn;
            // With DRS on and a positive laser power the DRS method number replaces the requested
            // method; with laser power 0 the requested method is used even if DRS is on.
            var retval = MethodSet(_specializedDevicesSettings.DrsSettings.IsOn && laserPower > 0
                ? (int) MethodType.DRS_INT
                : methodNumber);
            if (!retval.IsAnError)
            {
                // IsDrs controls whether DRS commands are sent at all; DrsSettings.IsOn then
                // decides between "drs on" with its parameters and "drs off".
                if (IsDrs)
                {
                    retval = ConfigureDrs();
                }

                if (!retval.IsAnError)
                {
                    retval = LaserPowerSet(laserPower);
                    if (!retval.IsAnError)
                    {
                        retval = ReferencingSet(referencing);
                        if (!retval.IsAnError)
                        {
                            retval = CalibrationSet(calibrated);
                            if (!retval.IsAnError)
                            {
                                retval = BaseliningSet(baselined);
                                if (!retval.IsAnError)
                                {
                                    retval = AutoIntegrationSet(autoIntegration);
                                    if (!retval.IsAnError)
                                    {
                                        // maxAutoIntegrationTime is not sent in this sequence;
                                        // MaxAutoIntegrationTimeSet exists separately.
                                        retval = IntegrationTimeSet(integrationTime);
                                        if (!retval.IsAnError)
                                        {
                                            retval = AveragesChange(averages);
                                            if (!retval.IsAnError)
                                            {
                                                // Recorded only after the full sequence succeeded;
                                                // StartAcquisition uses this value to size its
                                                // timeout.
                                                IntegrationTime = integrationTime;
                                                DeviceState.IsDirty = false;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return retval;
        }

        /// <summary>
        /// Sends the numeric laser power only when it differs from the cache or the cache is dirty,
        /// and updates the cache only after the device accepts it.
        /// </summary>
        private ERR LaserPowerSet(int laserPower)
        {
            var retval = new ERR(false);
            // DeviceState.LaserPower also gates the laser-on step in OldAcquisition.
            if (DeviceState.LaserPower != laserPower || DeviceState.IsDirty)
            {
                retval = SimpleCommand(IsNewStateCommands ? $"laserpwr config {laserPower}" : $"laserpwr {laserPower}");
                if (!retval.IsAnError)
                {
                    DeviceState.LaserPower = laserPower;
                }
            }

            return retval;
        }

        /// <summary>
        /// Async variant that always sends "method N" through the base helper without consulting
        /// DeviceState; exceptions are logged and the err is returned as it stood.
        /// </summary>
        protected async Task<ERR> MethodSet(ERR err, int methodNumber)
        {
            try
            {
                (err, _) = await BaseSendCommandGetStdTerminatedResponse(err, $"method {methodNumber}");
            }
            catch (Exception exception)
            {
                SystemLogger.Exception(_logger, "MethodSet", exception);
            }

            return err;
        }

        /// <summary>
        /// Cached method change: sends "method N" only when N differs or the cache is dirty, and
        /// records N after success.
        /// </summary>
        private ERR MethodSet(int methodNumber)
        {
            var retval = new ERR(false);
            if (DeviceState.Method != methodNumber || DeviceState.IsDirty)
            {
                retval = SimpleCommand($"method {methodNumber}");
                if (!retval.IsAnError)
                {
                    DeviceState.Method = methodNumber;
                }
            }

            return retval;
        }

        /// <summary>
        /// Same cache pattern as the other setters: skip when unchanged and clean, update the cache
        /// only on success.
        /// </summary>
        private ERR ReferencingSet(bool referencing)
        {
            var retval = new ERR(false);
            if (DeviceState.Referencing != referencing || DeviceState.IsDirty)
            {
                retval = SimpleCommand($"referencing {(referencing ? "on" : "off")}");
                if (!retval.IsAnError)
                {
                    DeviceState.Referencing = referencing;
                }
            }

            return retval;
        }

        private ERR CalibrationSet(bool calibrated)
        {
            var retval = new ERR(false);
            if (DeviceState.Calibrated != calibrated || DeviceState.IsDirty)
            {
                retval = SimpleCommand($"cal {(calibrated ? "on" : "off")}");
                if (!retval.IsAnError)
                {
                    DeviceState.Calibrated = calibrated;
                }
            }

            return retval;
        }

        private ERR BaseliningSet(bool baselining)
        {
            var retval = new ERR(false);
            if (DeviceState.Baselining != baselining || DeviceState.IsDirty)
            {
                retval = SimpleCommand($"baselining {(baselining ? "on" : "off")}");
                if (!retval.IsAnError)
                {
                    DeviceState.Baselining = baselining;
                }
            }

            return retval;
        }

        private ERR AutoIntegrationSet(bool autoIntegration)
        {
            var retval = new ERR(false);
            if (DeviceState.AutoIntegration != autoIntegration || DeviceState.IsDirty)
            {
                // The command text contains a double space before on/off and is sent as written.
                retval = SimpleCommand($"int_time auto  {(autoIntegration ? "on" : "off")}");
                if (!retval.IsAnError)
                {
                    DeviceState.AutoIntegration = autoIntegration;
                }
            }

            return retval;
        }

        /// <summary>
        /// Internal so other classes in the assembly can change averages alone; follows the same
        /// skip-if-unchanged cache rule.
        /// </summary>
        internal ERR AveragesChange(int averages)
        {
            var retval = new ERR(false);
            if (DeviceState.Averages != averages || DeviceState.IsDirty)
            {
                retval = SimpleCommand($"averages  {averages}");
                if (!retval.IsAnError)
                {
                    DeviceState.Averages = averages;
                }
            }

            return retval;
        }

        /// <summary>
        /// Compares doubles with exact equality, so 1.0 and 1.0000001 count as different and cause
        /// a resend.
        /// </summary>
        private ERR IntegrationTimeSet(double integrationTime)
        {
            var retval = new ERR(false);
            if (DeviceState.IntegrationTime != integrationTime || DeviceState.IsDirty)
            {
                // Formatted with the en-US culture: 0.25 becomes "int_time  0.25" regardless of
                // the machine's regional settings.
                retval = SimpleCommand(string.Format(_culture, "int_time  {0}", integrationTime));
                if (!retval.IsAnError)
                {
                    DeviceState.IntegrationTime = integrationTime;
                }
            }

            return retval;
        }

        /// <summary>
        /// Same cache rule for the auto-integration ceiling; InitiateAcquisition does not call it.
        /// </summary>
        private ERR MaxAutoIntegrationTimeSet(double integrationTime)
        {
            var retval = new ERR(false);
            if (DeviceState.MaxAutoIntegrationTime != integrationTime || DeviceState.IsDirty)
            {
                retval = SimpleCommand(string.Format(_culture, "int_time max {0}", integrationTime));
                if (!retval.IsAnError)
                {
                    DeviceState.MaxAutoIntegrationTime = integrationTime;
                }
            }

            return retval;
        }

        /// <summary>
        /// Sends "drs on" or "drs off"; when on, follows with mode, samples, integration time and
        /// threshold, each only if the previous succeeded.
        /// </summary>
        private ERR ConfigureDrs()
        {
            var retval = new ERR(false);
            // The on/off result is kept in a separate variable; retval carries only the errors
            // from the parameter commands.
            var response = DrsConfigure(_specializedDevicesSettings.DrsSettings.IsOn);
            if (!response.IsAnError)
            {
                // When DRS is off the parameter commands are skipped, so the device keeps whatever
                // parameters it had.
                if (_specializedDevicesSettings.DrsSettings.IsOn)
                {
                    retval = DrsMode(_specializedDevicesSettings.DrsSettings.IsSolidMode);
                    if (!retval.IsAnError)
                    {
                        retval = DrsSamples(_specializedDevicesSettings.DrsSettings.NumberSamples);
                        if (!retval.IsAnError)
                        {
                            retval = DrsIntegrationTime(_specializedDevicesSettings.DrsSettings.IntegrationTime);
                            if (!retval.IsAnError)
                            {
                                retval = DrsThreshold(_specializedDevicesSettings.DrsSettings.Threshold);
                            }
                            }
                    }
                }
            }

            return retval;
        }

        /// <summary>
        /// Builds "drs on" or "drs off".
        /// </summary>
        private ERR DrsConfigure(bool isOn)
        {
            return SimpleCommand($"drs {(isOn ? "on" : "off")}");
        }

        private ERR DrsSamples(int number)
        {
            return SimpleCommand($"drs samples {number}");
        }

        private ERR DrsIntegrationTime(double time)
        {
            return SimpleCommand(string.Format(_culture, "drs int_time {0}", time));
        }

        private ERR DrsThreshold(double threshold)
        {
            return SimpleCommand(string.Format(_culture, "drs threshold {0}", threshold));
        }

        /// <summary>
        /// Solid mode is sent as "1", otherwise "0".
        /// </summary>
        private ERR DrsMode(bool isSolid)
        {
            return SimpleCommand($"drs mode {(isSolid ? "1" : "0")}");
        }

        #endregion

        #region IOs

        /// <summary>
        /// Async wrapper; returns a fresh ERR, so an incoming error is not propagated even though
        /// it skips the work.
        /// </summary>
        public async Task<ERR> ListWysriLibraries(ERR err)
        {
            var retval = new ERR(false);
            if (!err.IsAnError)
            {
                    await Task.Run(() => { retval = ListWysriLibraries(); });
            }

            return retval;
        }

        /// <summary>
        /// Lists WYSRI libraries with a five-minute timeout and splits them into enabled and
        /// disabled names via ParseLibList.
        /// </summary>
        public ERR ListWysriLibraries()
        {
            var retval = new ERR(false);
            var response = Session.SendCommand("lib list wysri\r", new TimeSpan(0, 5, 0));
            // The shared lists are replaced before the reply is checked, so after a failed listing
            // both are empty rather than holding the previous results.
            EnabledLibraryList = new List<string>();
            DisabledLibraryList = new List<string>();
            if (!response.Error.IsAnError)
            {
                // Uses the raw reply, not a terminated one, because every line is parsed.
                ParseLibList(response.Raw, EnabledLibraryList, DisabledLibraryList, retval);
            }
            else
            {
                retval.SetError(ErrorCodeEnum.CouldNotListWysriLibraries);
                SystemLogger.Fatal(_logger, "Could not list torratra libraries");
                retval.LogError();
            }

            return retval;
        }

        /// <summary>
        /// Collects device logs into CombinedLogFiles on a worker thread; NorthFork devices use
        /// three log families, others the VCOMM log set.
        /// </summary>
        public async Task<ERR> DownloadLogFiles(ERR err)
        {
            if (!err.IsAnError)
            {
                await Task.Run(() =>
                {
                    // The NorthFork log download must run first: it resets CombinedLogFiles, and
                    // the error and Crank downloads only append to it.
                    if (IsNorthFork)
                    {
                        var temp = DownloadNorthForkLogFiles(true);
                        if (temp.IsAnError)
                        {
                            err.SetError(ErrorCodeEnum.CouldNotDownloadFirmwareFile, "Could not download NorthFork log files");
                        }

                        // Each family is attempted even after an earlier one failed; the error
                        // code is set by each failure, so the last failing family's message
                        // remains.
                        temp = DownloadNorthForkErrorLogFiles(true);
                        if (temp.IsAnError)
                        {
                            err.SetError(ErrorCodeEnum.CouldNotDownloadFirmwareFile, "Could not download NorthForkError log files");
                        }
                        // Crank logs are appended after the NorthFork and NorthForkError text.
                        temp = DownloadCrankSoftLogFiles(true);
                        if (temp.IsAnError)
                        {
                            err.SetError(ErrorCodeEnum.CouldNotDownloadFirmwareFile, "Could not download Crank log files");
                        }
                    }
                    else
                    {
                        // An empty combined text means no VCOMM log file could be downloaded.
                        if (string.IsNullOrEmpty(DownloadLogFiles(true)))
                        {
                            err.SetError(ErrorCodeEnum.CouldNotDownloadFirmwareFile, "Could not download log files");
                        }
                    }
                });
            }

            return err;
        }

        /// <summary>
        /// Async wrapper returning a fresh ERR; an incoming error skips the listing without being
        /// passed back.
        /// </summary>
        public async Task<ERR> ListStjLibraries(ERR err)
        {
            var retval = new ERR(false);
            if (!err.IsAnError)
            {
                await Task.Run(() =>
                {
                    retval = ListStjLibraries();
                });
            }

            return retval;
        }

        /// <summary>
        /// Same flow as ListWysriLibraries for the STJ library set, writing into the same shared
        /// enabled and disabled lists.
        /// </summary>
        public ERR ListStjLibraries()
        {
            var retval = new ERR(false);
            var response = Session.SendCommand("lib list stj\r", new TimeSpan(0, 5, 0));
            EnabledLibraryList = new List<string>();
            DisabledLibraryList = new List<string>();
            if (!response.Error.IsAnError)
            {
                ParseLibList(response.Raw, EnabledLibraryList, DisabledLibraryList, retval);
            }
            else
            {
                retval.SetError(ErrorCodeEnum.CouldNotListStjLibraries);
                SystemLogger.Fatal(_logger, "Could not list STJ libraries");
                retval.LogError();
            }

            return retval;
        }

        /// <summary>
        /// Enables or disables an STJ library by name; a "Did not find library" reply triggers one
        /// resend and then an error that is logged and cleaned.
        /// </summary>
        public async Task<ERR> EnableDisableStjLibrary(ERR err, EnableDisable enableDisable, string libraryName)
        {
            if (!err.IsAnError)
            {
                // The enum value is lowered, e.g. Enable gives "lib enable stj name".
                var command = $"lib {enableDisable.ToString().ToLower()} stj {libraryName}\r";
                await Task.Run(() =>
                {
                    try
                    {
                        err = Session.SendCommandGetResponse(err, command, out var termResp,
                            ResponseType.StandardTerminated);
                        // Detection relies on this exact reply text.
                        if (termResp.Contains("Did not find library"))
                        {
                            // The buffer is cleared before the resend so leftover bytes from the
                            // first reply are not read as the second reply.
                            Session.ClearBuffer();
                            err = Session.SendCommandGetResponse(err,
                                $"lib {enableDisable.ToString().ToLower()} stj {libraryName}\r", out termResp,
                                ResponseType.StandardTerminated);
                            // The error is set, logged and then cleaned, so the missing library is
                            // recorded in the log without the command result being changed by it.
                            err.SetError(ErrorCodeEnum.CommandResponseFailed);
                            err.LogError();
                            err.CleanError();
                        }
                    }
                    catch (Exception exception)
                    {
                        var message = $"Command [{command}] failed";
                        err.SetError(ErrorCodeEnum.CommandFailed, message);
                        SystemLogger.Exception(_logger, message, exception);
                    }
                });
            }

            return err;
        }

        /// <summary>
        /// Same as the STJ version for WYSRI libraries, with a generate_crypt command sent
        /// afterwards in every non-exception case.
        /// </summary>
        public async Task<ERR> EnableDisableWysriLibrary(ERR err, EnableDisable enableDisable, string libraryName)
        {
            if (!err.IsAnError)
            {
                var command = $"lib {enableDisable.ToString().ToLower()} wysri {libraryName}\r";
                await Task.Run(() =>
                {
                    try
                    {
                        err = Session.SendCommandGetResponse(err,
                            $"lib {enableDisable.ToString().ToLower()} wysri {libraryName}\r", out var termResp,
                            ResponseType.StandardTerminated);
                        if (termResp.Contains("Did not find library"))
                        {
                            Session.ClearBuffer();
                            err = Session.SendCommandGetResponse(err,
                                $"lib {enableDisable.ToString().ToLower()} wysri {libraryName}\r", out termResp,
                                ResponseType.StandardTerminated);
                            err.SetError(ErrorCodeEnum.CommandResponseFailed);
                            err.LogError();
                            err.CleanError();
                        }

                        // generate_crypt follows every enable or disable, including the not-found
                        // path, and its result becomes the returned err.
                        err = Session.SendCommandGetResponse(err, "generate_crypt\r", out termResp,
                            ResponseType.Raw);
                    }

                    catch (Exception exception)
                    {
                        var message = $"Command [{command}] failed";
                        err.SetError(ErrorCodeEnum.CommandFailed, message);
                        SystemLogger.Exception(_logger, message, exception);
                    }
                });
            }

            return err;
        }

        /// <summary>
        /// Reads the STJ library version as a single digit taken from a fixed position in the
        /// reply.
        /// </summary>
        public async Task<ERR> GetStjLibraryVersion(ERR err)
        {
            if (!err.IsAnError)
            {
                await Task.Run(() =>
                {
                    try
                    {
                        err = Session.SendCommandGetResponse(err, "lib ver stj\r", out var deviceResponse,
                            ResponseType.StandardTerminated);
                        // Takes the one character at index 21; a non-digit leaves ver at 0 so the
                        // version becomes "0", and a reply shorter than 22 characters throws and
                        // is logged without changing err.
                        int.TryParse(deviceResponse.Substring(21, 1), out var ver);
                        StjLibraryVersion = ver.ToString();
                    }
                    catch (Exception exception)
                    {
                        var message = $"Command [{"lib ver stj"}] failed";
                        SystemLogger.Exception(_logger, message, exception);
                    }
                });
            }

            return err;
        }

        /// <summary>
        /// Lists the recent-acquisition directory into RecentAcquisitionList; it runs even when err
        /// is already an error, and then reports ListRecentAcquisitionsFailed.
        /// </summary>
        public async Task<ERR> ListRecentAcquisitions(ERR err)
        {
            await Task.Run(() =>
            {
                var command = "ls /torratra/userspectra/.recent";
                Session.SendCommandGetResponse(err, command, out var response, ResponseType.StandardTerminated);
                // Success is judged by the incoming err and by RxSubstring accepting the reply;
                // the accepted substring replaces response before splitting.
                if (!err.IsAnError && _rxValidate.RxSubstring(response, 0, 5, out response))
                {
                    // Splitting on both CR and LF and dropping empty entries turns "a\r\nb\r\n"
                    // into ["a", "b"].
                    RecentAcquisitionList = response.Split(new[] {'\r', '\n'}).ToList().Where(i => !string.IsNullOrEmpty(i))
                        .ToList();
                }
                else
                {
                    err.SetError(ErrorCodeEnum.ListRecentAcquisitionsFailed);
                    err.LogError();
                }
            });

            return err;
        }

        /// <summary>
        /// Same flow as the other list methods for user libraries, replacing the shared enabled and
        /// disabled lists.
        /// </summary>
        public ERR ListUserLibraries()
        {
            var retval = new ERR(false);
            var response = Session.SendCommand("lib list user\r", new TimeSpan(0, 5, 0));
            EnabledLibraryList = new List<string>();
            DisabledLibraryList = new List<string>();
            if (!response.Error.IsAnError)
            {
                ParseLibList(response.Raw, EnabledLibraryList, DisabledLibraryList, retval);
            }
            else
            {
                retval.SetError(ErrorCodeEnum.CouldNotListUserLibraries);
                SystemLogger.Fatal(_logger, "Could not list user libraries");
                retval.LogError();
            }

            return retval;
        }

        /// <summary>
        /// Parses one library per line. Lines split on tab must have at least three fields; the
        /// first field, minus trailing slashes, is the name. For example "mylib/\t12\t(E)" adds
        /// "mylib" to the enabled list, while a two-field line is ignored.
        /// </summary>
        private void ParseLibList(string response, List<string> enabledLibraryList, List<string> disabledLibraryList,
            ERR error)
        {
            // Splitting on both CR and LF leaves empty strings between "\r\n" pairs, which are
            // removed here.
            var lines = response.Split(new[] {'\r', '\n'}).ToList().Where(i => !string.IsNullOrEmpty(i)).ToList();
            foreach (var line in lines)
            {
                var segmentedLine = line.Split('\t');
                if (segmentedLine.Count() >= 3)
                {
                    var name = segmentedLine[0];
                    name = name.TrimEnd('/');
                    // The "(E)" marker is searched in the whole line, not just a specific field;
                    // any qualifying line without it counts as disabled.
                    if (line.Contains("(E)"))
                    {
                        enabledLibraryList.Add(name);
                    }
                    else
                    {
                        disabledLibraryList.Add(name);
                    }
                }
            }
        }

        /// <summary>
        /// Async wrapper returning a fresh ERR so an incoming error is not passed back.
        /// </summary>
        public async Task<ERR> ListUserLibraries(ERR err)
        {
            var retval = new ERR(false);
            if (!err.IsAnError)
            {
                await Task.Run(() =>
                {
                    retval = ListUserLibraries();
                });
            }

            return retval;
        }

        /// <summary>
        /// Lists a subfolder of the user spectra directory into CurrentUserLibraryContents;
        /// failures use the same error code as ListRecentAcquisitions.
        /// </summary>
        public async Task<ERR> ListUserLibraryContents(ERR err,
            string subPath)
        {
            if (!err.IsAnError)
            {
                await Task.Run(() =>
                {
                    try
                    {
                        // The session's returned ERR is not assigned; the check below relies on
                        // the incoming err and the RxSubstring result.
                        Session.SendCommandGetResponse(err, $"ls /torratra/userspectra/{subPath}\r", out var response,
                            ResponseType.StandardTerminated);
                        // This call passes true as the extra RxSubstring argument, unlike
                        // ListRecentAcquisitions.
                        if (!err.IsAnError && _rxValidate.RxSubstring(response, 0, 5, out response, true))
                        {
                            CurrentUserLibraryContents = response.Split(new[] { '\r', '\n' }).ToList()
                                .Where(i => !string.IsNullOrEmpty(i)).ToList();
                        }
                        else
                        {
                            err.SetError(ErrorCodeEnum.ListRecentAcquisitionsFailed);
                            err.LogError();
                        }
                    }
                    catch (Exception exception)
                    {
                        var message = $"Command [{"ListUserLibraryContents"}] failed";
                        err.SetError(ErrorCodeEnum.CommandFailed, message);
                        SystemLogger.Exception(_logger, message, exception);
                    }
                });
            }

            return err;
        }

        /// <summary>
        /// One-line user library enable/disable through the async SimpleCommand, with no not-found
        /// resend and no generate_crypt.
        /// </summary>
        public async Task<ERR> EnableDisableUserLibrary(ERR err, EnableDisable enableDisable, string libraryName)
        {
            var response = await SimpleCommand(err, $"lib {enableDisable.ToString().ToLower()} user {libraryName}");
            return response;
        }

        /// <summary>
        /// Uploads one spectrum as JSON into an enabled user library, sanitising both names so they
        /// fit the device path.
        /// </summary>
        public async Task<ERR> UploadUserLibrarySpectra(ERR err, byte[] byteArray, string libraryName, string spectraName)
        {
            if (!err.IsAnError)
            {
                // A null payload or empty library name is rejected before any command; spectraName
                // is not checked here.
                if ((byteArray == null) || string.IsNullOrEmpty(libraryName))
                {
                    err.SetError(ErrorCodeEnum.BadArgument, "UploadUserLibrarySpectra bad argument");
                    SystemLogger.Fatal(_logger, "UploadUserLibrarySpectra bad argument");
                }
                else
                {
                    try
                    {
                        // A null spectraName makes Regex.Replace throw, which the catch turns into
                        // CommandFailed.
                        var cleanLibraryName = CleanString(libraryName);
                        var cleanSpectraName = CleanString(spectraName);
                        // Example: library "My Lib" and spectrum "Sample #1" give
                        // /torratra/userspectra/enabled/My_Lib/Sample__1.json.
                        var filePath = $"/torratra/userspectra/enabled/{cleanLibraryName}/{cleanSpectraName}.json";
                        err = await UploadFile(err, byteArray, filePath);
                    }
                    catch (Exception exception)
                    {
                        var message = $"Command [{"UploadUserLibrarySpectra"}] failed";
                        err.SetError(ErrorCodeEnum.CommandFailed, message);
                        SystemLogger.Exception(_logger, message, exception);
                    }
                }
            }       

            return err;
        }

        /// <summary>
        /// Replaces every character other than ASCII letters, digits, space and hyphen with an
        /// underscore, then turns spaces into underscores; "A-b.c d" becomes "A-b_c_d".
        /// </summary>
        private string CleanString(string text)
        {
            // The hyphen is the last character in the class, so it is literal and kept rather than
            // forming a range.
            var rg = new Regex(@"[^a-zA-Z0-9 -]");
            return rg.Replace(text, "_").Replace(" ", "_");
        }

        /// <summary>
        /// Deletes a path under the user spectra directory, rejecting paths with spaces or too few
        /// levels; the type argument is not used.
        /// </summary>
        public async Task<ERR> DeleteLibrary(ERR err, string libraryName, SpectrometerType type)
        {
            if (!err.IsAnError)
            {
                if (string.IsNullOrEmpty(libraryName))
                {
                    err.SetError(ErrorCodeEnum.BadArgument, "DeleteLibrary bad argument");
                    SystemLogger.Fatal(_logger, "DeleteLibrary bad argument");
                }
                else
                {
                    await Task.Run(() =>
                    {
                        try
                        {
                            // On NorthFork devices any name containing ".recent" is cleared with
                            // the dedicated "del recent" command instead of a path.
                            if (IsNorthFork && libraryName.Contains(".recent"))
                            {
                                var command = "del recent\r";
                                Session.SendCommandGetResponse(err, command, out var termResp,
                                    ResponseType.StandardTerminated, 0, 1000);
                            }
                            else
                            {
                                var fullFilePath = $"/torratra/userspectra/{libraryName}";
                                var command = $"del {fullFilePath}";
                                // Paths with spaces are refused. The slash count below then needs
                                // at least five: "del /torratra/userspectra/lib/spec.json" has
                                // four and is refused, while ".../enabled/lib/spec.json" has five
                                // and is sent; names containing ".recent" are exempt from the
                                // count.
                                if (fullFilePath.Contains(" "))
                                {
                                    err.SetError(ErrorCodeEnum.BadFilePath);
                                }
                                else if (command.Count(f => f == '/') < 5 && !command.Contains(".recent"))
                                {
                                    err.SetError(ErrorCodeEnum.BadFilePath);
                                }
                                else
                                {
                                    Session.SendCommandGetResponse(err, $"{command}\r", out var termResp,
                                        ResponseType.StandardTerminated, 0, 1000);
                                }
                            }
                        }

                        catch (Exception exception)
                        {
                            var message = $"Command [{"DeleteLibrary"}] failed";
                            err.SetError(ErrorCodeEnum.CommandFailed, message);
                            SystemLogger.Exception(_logger, message, exception);
                        }
                    });
                }
            }

            return err;
        }

        /// <summary>
        /// Lists the STJ directory on the device and keeps the raw reply in _stjListing.
        /// </summary>
        public async Task<ERR> ListStjDirectory(ERR err)
        {
            if (!err.IsAnError)
            {
                await Task.Run(() =>
                {
                    try
                    {
                        err = Session.SendCommandGetResponse(err, "ls /torratra/stjapan/\r", out var response,
                            ResponseType.StandardTerminated);
                        // Stored before the error check, so a failed listing can leave partial or
                        // empty text here.
                        _stjListing = response;
                        if (err.IsAnError)
                        {
                            err.SetError(ErrorCodeEnum.ListStjDirectoryFailed);
                            err.LogError();
                        }
                    }
                    catch (Exception exception)
                    {
                        var message = $"Command [{"ListStjDirectory"}] failed";
                        err.SetError(ErrorCodeEnum.CommandFailed, message);
                        SystemLogger.Exception(_logger, message, exception);
                    }
                });
            }

            return err;
        }

        /// <summary>
        /// Deletes the STJ library files one by one while leaving access_file.acc in place; each
        /// call receives the err from the previous one.
        /// </summary>
        public async Task<ERR> ClearStjDirectoryKeepAccessFile(ERR err)
        {
            if (!err.IsAnError)
            {
                try
                {
                    (err, _) = await BaseSendCommandGetStdTerminatedResponse(err, "del /torratra/stjapan/RAMFULL.srd", 
                        0);
                    (err, _) = await BaseSendCommandGetStdTerminatedResponse(err, "del /torratra/stjapan/RAMFULL.srt",
                        0);
                    (err, _) = await BaseSendCommandGetStdTerminatedResponse(err, "del /torratra/stjapan/RAMFULL.srx",
                        0);
                    (err, _) = await BaseSendCommandGetStdTerminatedResponse(err, "del /torratra/stjapan/activeIndices",
                        0);
                    (err, _) = await BaseSendCommandGetStdTerminatedResponse(err, "del /torratra/stjapan/stj_library_names.txt",
                        0);
                    (err, _) = await BaseSendCommandGetStdTerminatedResponse(err, "del /torratra/stjapan/userEnableBits",
                        0);
                }
                catch (Exception exception)
                {
                    var message = $"Command [{"ListStjDirectory"}] failed";
                    err.SetError(ErrorCodeEnum.CommandFailed, message);
                    SystemLogger.Exception(_logger, message, exception);
                }
            }

            return err;
        }

        /// <summary>
        /// Synchronous version with a 30 s timeout per delete; the results of the first five
        /// deletes are discarded and only the last one's error is returned.
        /// </summary>
        public ERR ClearStjDirectoryKeepAccessFile()
        {
            var retval = new ERR(false);
            try
            {
                Session.StandardTerminated("del /torratra/stjapan/RAMFULL.srd", new TimeSpan(0, 0, 30));
                Session.StandardTerminated("del /torratra/stjapan/RAMFULL.srt", new TimeSpan(0, 0, 30));
                Session.StandardTerminated("del /torratra/stjapan/RAMFULL.srx", new TimeSpan(0, 0, 30));
                Session.StandardTerminated("del /torratra/stjapan/activeIndices", new TimeSpan(0, 0, 30));
                Session.StandardTerminated("del /torratra/stjapan/stj_library_names.txt", new TimeSpan(0, 0, 30));
                // Only this final delete decides the returned ERR.
                retval = Session.StandardTerminated("del /torratra/stjapan/userEnableBits", new TimeSpan(0, 0, 30)).Error;
            }
            catch (Exception exception)
            {
                var message = $"Command [{"ClearStjDirectoryKeepAccessFile"}] failed";
                retval.SetError(ErrorCodeEnum.CommandFailed, message);
                SystemLogger.Exception(_logger, message, exception);
            }

            return retval;
        }

        /// <summary>
        /// Deletes the WYSRI library files while leaving the access file, chaining err through each
        /// delete.
        /// </summary>
        public async Task<ERR> ClearWysriDirectoryKeepAccessFile(ERR err)
        {
            if (!err.IsAnError)
            {
                try
                {
                    (err, _) = await BaseSendCommandGetStdTerminatedResponse(err, "del /torratra/wysri/torratra_library.srd",
                        0);
                    (err, _) = await BaseSendCommandGetStdTerminatedResponse(err, "del /torratra/wysri/torratra_library.srt",
                        0);
                    (err, _) = await BaseSendCommandGetStdTerminatedResponse(err, "del /torratra/wysri/torratra_library.srx",
                        0);
                    (err, _) = await BaseSendCommandGetStdTerminatedResponse(err, "del /torratra/wysri/activeIndices",
                        0);
                    (err, _) = await BaseSendCommandGetStdTerminatedResponse(err, "del /torratra/wysri/stj_library_names.txt",
                        0);
                    (err, _) = await BaseSendCommandGetStdTerminatedResponse(err, "del /torratra/wysri/userEnableBits",
                        0);
                }
                catch (Exception exception)
                {
                    var message = $"Command [{"ListStjDirectory"}] failed";
                    err.SetError(ErrorCodeEnum.CommandFailed, message);
                    SystemLogger.Exception(_logger, message, exception);
                }
            }

            return err;
        }

        /// <summary>
        /// Synchronous WYSRI clear with 30 s per delete; like the STJ version only the last
        /// delete's error is returned.
        /// </summary>
        public ERR ClearWysriDirectoryKeepAccessFile()
        {
            var retval = new ERR(false);
            try
            {
                Session.StandardTerminated("del /torratra/wysri/RAMFULL.srd", new TimeSpan(0, 0, 30));
                Session.StandardTerminated("del /torratra/wysri/RAMFULL.srt", new TimeSpan(0, 0, 30));
                Session.StandardTerminated("del /torratra/wysri/RAMFULL.srx", new TimeSpan(0, 0, 30));
                Session.StandardTerminated("del /torratra/wysri/activeIndices", new TimeSpan(0, 0, 30));
                Session.StandardTerminated("del /torratra/wysri/stj_library_names.txt", new TimeSpan(0, 0, 30));
                retval = Session.StandardTerminated("del /torratra/wysri/userEnableBits", new TimeSpan(0, 0, 30)).Error;
            }
            catch (Exception exception)
            {
                var message = $"Command [{"ClearWysriDirectoryKeepAccessFile"}] failed";
                retval.SetError(ErrorCodeEnum.CommandFailed, message);
                SystemLogger.Exception(_logger, message, exception);
            }

            return retval;
        }

        /// <summary>
        /// Runs "a5version" and keeps the reply text on success; a failure is replaced by
        /// A5VersionFailed and logged.
        /// </summary>
        public async Task<ERR> A5Version(ERR err)
        {
            if (!err.IsAnError)
            {
                await Task.Run(() =>
                {
                    try
                    {
                        err = SimpleCommand("a5version");
                        if (err.IsAnError)
                        {
                            err.SetError(ErrorCodeEnum.A5VersionFailed);
                            err.LogError();
                        }
                        else
                        {
                            // TerminalExecutionResponse is read right after SimpleCommand to
                            // capture that command's reply.
                            _a5Version = TerminalExecutionResponse;
                        }
                    }
                    catch (Exception exception)
                    {
                        var message = $"Command [{"a5version"}] failed";
                        err.SetError(ErrorCodeEnum.CommandFailed, message);
                        SystemLogger.Exception(_logger, message, exception);
                    }
                });
            }

            return err;
        }

        /// <summary>
        /// Downloads and parses the spectrum at SpectraDownloadFilePath, then clears the path so
        /// the same file is not fetched twice.
        /// </summary>
        public async Task<ERR> DownloadSpectrum(ERR err)
        {
            if (!err.IsAnError)
            {
                await Task.Run(() =>
                {
                    err = DownloadSpectrum(0);
                    // Cleared whether or not the download succeeded, so a retry needs a new
                    // acquisition.
                    SpectraDownloadFilePath = null;
                    return err;
                });
            }

            return err;
        }

        /// <summary>
        /// Async wrapper around the synchronous retrying UploadFile; skipped when err already holds
        /// an error.
        /// </summary>
        private async Task<ERR> UploadFile(ERR err, byte[] byteArray, string filePath)
        {
            if (!err.IsAnError)
            {
                await Task.Run(() =>
                {
                    err = UploadFile(byteArray, filePath);
                    return err;
                });
            }

            return err;
        }

        /// <summary>
        /// Installs an access file whose second byte selects the STJ (0xa0) or WYSRI (0xb0)
        /// directory. Old index files are removed, the file is uploaded, and generate_crypt is run;
        /// a NAK reply causes a restore of the previous file, and if that restore is refused the
        /// uploaded access file is deleted.
        /// </summary>
        public async Task<ERR> UploadAccessFile(ERR err, byte[] byteArray)
        {
            if (!err.IsAnError)
            {
                if (byteArray == null)
                {
                    err.SetError(ErrorCodeEnum.BadArgument, "Bad Argument UploadAccessFile");
                    SystemLogger.Fatal(_logger, "Bad Arguements UploadAccessFile");
                }
                else
                {
                    try
                    {
                        string response = string.Empty;
                        string filePath = null;
                        // A payload shorter than two bytes throws here and is reported as
                        // CommandFailed by the catch.
                        switch (byteArray[1])
                        {
                            // Each value of byte 1 selects the directory whose activeIndices,
                            // userEnableBits and RAMFULL.srx are deleted before the upload.
                            case 0xa0:
                                await Task.Run(() =>
                                {
                                    err = Session.SendCommandGetResponse(err, "del /torratra/stjapan/activeIndices\r",
                                        out response,
                                        ResponseType.Raw, 0);
                                    err = Session.SendCommandGetResponse(err, "del /torratra/stjapan/userEnableBits\r",
                                        out response,
                                        ResponseType.Raw, 0);
                                    err = Session.SendCommandGetResponse(err, "del /torratra/stjapan/RAMFULL.srx\r",
                                        out response,
                                        ResponseType.StandardTerminated, 0);
                                });
                                filePath = "/torratra/stjapan/access_file.acc";
                                break;
                            case 0xb0:
                                await Task.Run(() =>
                                {
                                    err = Session.SendCommandGetResponse(err, "del /torratra/wysri/activeIndices\r",
                                        out response,
                                        ResponseType.Raw, 0);
                                    err = Session.SendCommandGetResponse(err, "del /torratra/wysri/userEnableBits\r",
                                        out response,
                                        ResponseType.Raw, 0);
                                    err = Session.SendCommandGetResponse(err, "del /torratra/wysri/RAMFULL.srx\r", out response,
                                        ResponseType.StandardTerminated, 0);
                                });
                                filePath = "/torratra/wysri/access_file.acc";
                                break;
                            // Any other value returns without uploading and without setting an
                            // error.
                            default:
                                return err;
                        }

                        // Upload is skipped by the async UploadFile when an earlier delete left
                        // err as an error.
                        err = await UploadFile(err, byteArray, filePath);
                        // generate_crypt gets a 10000 timeout argument; its reply decides whether
                        // the new access file was accepted.
                        await Task.Run(() =>
                        {
                            err = Session.SendCommandGetResponse(err, "generate_crypt\r", out response,
                                ResponseType.StandardTerminated, 0, 10000);
                        });
                        // A NAK control character anywhere in the reply counts as rejection.
                        if (response.Contains(((char) ControlCharacters.NacK)))
                        {
                            var errorMessage = response;
                            await Task.Run(() =>
                            {
                                err = Session.SendCommandGetResponse(err, $"restore {filePath}\r", out response,
                                    ResponseType.StandardTerminated, 0);
                            });
                            // Restore accepted: the user is told the upload failed, crypt is
                            // regenerated for the restored file, and the method returns without
                            // deleting anything.
                            if (!response.Contains(((char) ControlCharacters.NacK)))
                            {
                                //Show Dialog
                                MetroDialogSettings mySettings = new MetroDialogSettings
                                {
                                    AnimateShow = true
                                };
                                // Called outside Task.Run, on the caller's context, using the
                                // application's main window cast to MetroWindow as the dialog
                                // owner.
                                await DialogManager.ShowMessageAsync(
                                    System.Windows.Application.Current.MainWindow as MahApps.Metro.Controls.MetroWindow,
                                    "Access File Upload Failed",
                                    $"Error Message: {errorMessage}\nIf available, the previous access file was restored.",
                                    MessageDialogStyle.Affirmative, mySettings);
                                await Task.Run(() =>
                                {
                                    err = Session.SendCommandGetResponse(err, "generate_crypt\r", out response,
                                        ResponseType.StandardTerminated, 0, 10000);
                                });
                                return err;
                            }

                            // Reached only when the restore was also refused; the uploaded access
                            // file is then deleted from the selected directory.
                            switch (byteArray[1])
                            {
                                case 0xa0:
                                    await Task.Run(() =>
                                    {
                                        err = Session.SendCommandGetResponse(err, "del /torratra/stjapan/access_file.acc\r",
                                            out response,
                                            ResponseType.StandardTerminated, 0);
                                    });
                                    break;
                                case 0xb0:
                                    await Task.Run(() =>
                                    {
                                        err = Session.SendCommandGetResponse(err, "del /torratra/wysri/access_file.acc\r",
                                            out response,
                                            ResponseType.StandardTerminated, 0);
                                    });
                                    break;
                            }
                        }
                    }
                    catch (Exception exception)
                    {
                        var message = $"Command [{"UploadFile"}] failed";
                        err.SetError(ErrorCodeEnum.CommandFailed, message);
                        SystemLogger.Exception(_logger, message, exception);
                    }
                }
            }          

            return err;
        }

        /// <summary>
        /// Synchronous counterpart of the async access-file upload with the same delete, upload,
        /// generate_crypt and restore steps, but without the dialog or a second generate_crypt; it
        /// deletes the access file only when the restore reply contains NAK.
        /// </summary>
        public ERR UploadAccessFile(byte[] byteArray)
        {
            var retval = new ERR(false);
            if (byteArray == null)
            {
                retval.SetError(ErrorCodeEnum.BadArgument, "Bad Argument UploadAccessFile");
                SystemLogger.Fatal(_logger, "Bad Arguements UploadAccessFile");
            }
            else
            {
                try
                {
                    string filePath = null;
                    var response = string.Empty;
                    // Same directory choice by byte 1; an unrecognised value returns a clear ERR
                    // without uploading.
                    switch (byteArray[1])
                    {
                        case 0xa0:
                            retval = Session.SendCommandGetResponse(retval, "del /torratra/stjapan/activeIndices\r",
                                out response,
                                ResponseType.Raw, 0);
                            retval = Session.SendCommandGetResponse(retval, "del /torratra/stjapan/userEnableBits\r",
                                out response,
                                ResponseType.Raw, 0);
                            retval = Session.SendCommandGetResponse(retval, "del /torratra/stjapan/RAMFULL.srx\r", out response,
                                ResponseType.StandardTerminated, 0);
                            filePath = "/torratra/stjapan/access_file.acc";
                            break;
                        case 0xb0:
                            retval = Session.SendCommandGetResponse(retval, "del /torratra/wysri/activeIndices\r",
                                out response,
                                ResponseType.Raw, 0);
                            retval = Session.SendCommandGetResponse(retval, "del /torratra/wysri/userEnableBits\r",
                                out response,
                                ResponseType.Raw, 0);
                            retval = Session.SendCommandGetResponse(retval, "del /torratra/wysri/RAMFULL.srx\r", out response,
                                ResponseType.StandardTerminated, 0);
                            filePath = "/torratra/wysri/access_file.acc";
                            break;
                        default:
                            return retval;
                    }

                    // The upload result is overwritten by the generate_crypt result on the next
                    // line, which receives it as its incoming ERR.
                    retval = UploadFile(byteArray, filePath);
                    retval = Session.SendCommandGetResponse(retval, "generate_crypt\r", out response,
                        ResponseType.StandardTerminated, 0, 10000);
                    // First NAK check: the new access file was rejected, so the previous one is
                    // restored.
                    if (response.Contains(((char) ControlCharacters.NacK)))
                    {
                        retval = Session.SendCommandGetResponse(retval, $"restore {filePath}\r", out response,
                            ResponseType.StandardTerminated, 0);
                        // Second NAK check: the restore failed too, so the uploaded access file is
                        // removed.
                        if (response.Contains(((char) ControlCharacters.NacK)))
                        {
                            switch (byteArray[1])
                            {
                                case 0xa0:
                                    retval = Session.SendCommandGetResponse(retval, "del /torratra/stjapan/access_file.acc\r",
                                        out response,
                                        ResponseType.StandardTerminated, 0);
                                    break;
                                case 0xb0:
                                    retval = Session.SendCommandGetResponse(retval, "del /torratra/wysri/access_file.acc\r",
                                        out response,
                                        ResponseType.StandardTerminated, 0);
                                    break;
                            }
                        }
                    }
                }
                catch (Exception exception)
                {
                    var message = $"Command [{"UploadFile"}] failed";
                    retval.SetError(ErrorCodeEnum.CommandFailed, message);
                    SystemLogger.Exception(_logger, message, exception);
                }
            }

            return retval;
        }

        /// <summary>
        /// Uploads encrypted library files read from disk. The file extension and byte 1 pick the
        /// destination, the target directory is cleared once before the first file that sets a
        /// location, and generate_crypt runs after all files. Example: x.srd (0xa1), x.srt (0xa2),
        /// names.txt in that order clear the STJ directory once and write RAMFULL.srd, RAMFULL.srt
        /// and stj_library_names.txt.
        /// </summary>
        public async Task<ERR> UploadEncryptedLibrary(ERR err, IEnumerable<string> filePathList)
        {
            if (!err.IsAnError)
            {
                // Location carries over between loop iterations, which is what lets a later .txt
                // file know which directory the earlier .srd or .srt went to.
                var location = 0;
                //0 = null
                //1 = stj
                //2 = wysri
                try
                {
                    // Firmware older than 0.35 rejects the whole upload before any file is read.
                    if (VcommNorthForkFirmwareVersion < new Version(0, 35))
                    {
                        err.SetError(ErrorCodeEnum.UploadEncryptedLibraryFailed);
                        return err;
                    }

                    // Ensures the directory is cleared only once per call, before the first upload
                    // to it.
                    var directoryDeleted = false;
                    foreach (var filePath in filePathList)
                    {
                        var byteArray = DataTools.ExtractBytesFromFile(filePath);
                        var extension = Path.GetExtension(filePath);
                        var file = string.Empty;
                        switch (extension)
                        {
                            case ".srd":
                                // On non-NorthFork devices a .srd whose first byte is 3 is refused
                                // when the FoxCreek firmware is older than 2.20.
                                if (!IsNorthFork && byteArray[0] == 3 && MqxFoxCreekFirmwareVersion < new Version(2, 20))
                                {
                                    SystemLogger.Warn(_logger, "UploadEncryptedLibrary_.srd");
                                    err.SetError(ErrorCodeEnum.UploadEncryptedLibraryFailed);
                                    return err;
                                }

                                // 0xa1 routes to the STJ directory and 0xb1 to the WYSRI
                                // directory; other values leave file empty and location unchanged.
                                switch (byteArray[1])
                                {
                                    case 0xa1:
                                        location = 1;
                                        file = "/torratra/stjapan/RAMFULL.srd";
                                        break;
                                    case 0xb1:
                                        location = 2;
                                        file = "/torratra/wysri/torratra_library.srd";
                                        break;
                                }

                                break;
                            case ".srt":
                                // The .srt check is the inverse of the .srd refusal condition;
                                // only when it holds is byte 1 read (0xa2 for STJ, 0xb2 for
                                // WYSRI).
                                if (IsNorthFork || byteArray[0] != 3 || MqxFoxCreekFirmwareVersion >= new Version(2, 20))
                                {
                                    switch (byteArray[1])
                                    {
                                        case 0xa2:
                                            location = 1;
                                            file = "/torratra/stjapan/RAMFULL.srt";
                                            break;
                                        case 0xb2:
                                            location = 2;
                                            file = "/torratra/wysri/torratra_library.srt";
                                            break;
                                    }
                                }
                                else
                                {
                                    SystemLogger.Warn(_logger, "UploadEncryptedLibrary_.srt");
                                    err.SetError(ErrorCodeEnum.UploadEncryptedLibraryFailed);
                                    return err;
                                }

                                break;
                            // A names file has no routing byte and takes its directory from the
                            // location set by an earlier .srd or .srt.
                            case ".txt":
                                switch (location)
                                {
                                    // A .txt before any .srd or .srt is rejected with BadArgument.
                                    case 0:
                                        SystemLogger.Warn(_logger, "UploadEncryptedLibrary_.txt");
                                        err.SetError(ErrorCodeEnum.BadArgument);
                                        return err;
                                    case 1:
                                        file = "/torratra/stjapan/stj_library_names.txt";
                                        break;
                                    case 2:
                                        file = "/torratra/wysri/wysri_library_names.txt";
                                        break;
                                }

                                break;
                        }

                        // Clears once per call, choosing the STJ or WYSRI clear according to the
                        // first location seen.
                        if (!directoryDeleted && location == 1)
                        {
                            err = await ClearStjDirectoryKeepAccessFile(err);
                            directoryDeleted = true;
                        }
                        else if (!directoryDeleted && location == 2)
                        {
                            err = await ClearWysriDirectoryKeepAccessFile(err);
                            directoryDeleted = true;
                        }

                        // Each upload receives the chained err, so after one failure later files
                        // are skipped by the async UploadFile.
                        err = await UploadFile(err, byteArray, file);
                    }

                    (err, _) = await BaseSendCommandGetStdTerminatedResponse(err, "generate_crypt", 10000);
                }
                catch (Exception exception)
                {
                    var message = $"Command [{"UploadEncryptedLibrary"}] failed";
                    err.SetError(ErrorCodeEnum.CommandFailed, message);
                    SystemLogger.Exception(_logger, message, exception);
                }
            }

            return err;
        }

        /// <summary>
        /// Synchronous variant taking names and bytes in memory; it has no firmware-version checks
        /// and no .txt handling, clears only when the location is STJ, and returns at the first
        /// failed upload. generate_crypt runs with a 30 s timeout after all files succeed.
        /// </summary>
        public ERR UploadEncryptedLibrary(IEnumerable<Tuple<string, byte[]>> filePathList)
        {
            var retval = new ERR(false);
            var location = 0;
            //0 = null
            //1 = stj
            //2 = wysri
            try
            {
                var directoryDeleted = false;
                var count = 0;
                // Item1 is used only for its extension; Item2 is the payload and supplies the
                // routing byte.
                foreach (var pathByte in filePathList)
                {
                    var byteArray = pathByte.Item2;
                    var extension = Path.GetExtension(pathByte.Item1);
                    var file = string.Empty;
                    switch (extension)
                    {
                        case ".srd":
                            switch (byteArray[1])
                            {
                                case 0xa1:
                                    location = 1;
                                    file = "/torratra/stjapan/RAMFULL.srd";
                                    break;
                                case 0xb1:
                                    location = 2;
                                    file = "/torratra/wysri/torratra_library.srd";
                                    break;
                            }

                            break;
                        case ".srt":
                            switch (byteArray[1])
                            {
                                case 0xa2:
                                    location = 1;
                                    file = "/torratra/stjapan/RAMFULL.srt";
                                    break;
                                case 0xb2:
                                    location = 2;
                                    file = "/torratra/wysri/torratra_library.srt";
                                    break;
                            }

                            break;
                    }

                    // The clear result is overwritten by the upload below, so a failed clear does
                    // not stop the upload.
                    if (!directoryDeleted && location == 1)
                    {
                        retval = ClearStjDirectoryKeepAccessFile();
                        directoryDeleted = true;
                    }

                    // Returns immediately on failure, so generate_crypt runs only when every file
                    // uploaded.
                    retval = UploadFile(byteArray, file);
                    if (retval.IsAnError)
                    {
                        return retval;
                    }

                    count++;
                }

                // Only this command's result is returned after a fully successful loop.
                retval = Session.StandardTerminated("generate_crypt", new TimeSpan(0, 0, 30)).Error;
            }
            catch (Exception exception)
            {
                var message = $"Command [{"UploadEncryptedLibrary"}] failed";
                retval.SetError(ErrorCodeEnum.CommandFailed, message);
                SystemLogger.Exception(_logger, message, exception);
            }

            return retval;
        }

        /// <summary>
        /// Async reboot; skipped when err is already an error.
        /// </summary>
        public async Task<ERR> RebootDevice(ERR err)
        {
            if (!err.IsAnError)
            {
                await Task.Run(() =>
                {
                    err = RebootDevice();
                });
            }

            return err;
        }

        /// <summary>
        /// Uploads the Vybrid and VCOMM images to the boot partition and reboots, pausing 500 ms
        /// between steps; each step receives the chained err, so a failed upload skips the rest.
        /// </summary>
        public async Task<ERR> UpdateLinuxMqxFirmware(ERR err, byte[] mqxByteArray, byte[] vcommByteArray)
        {
            if (!err.IsAnError)
            {
                try
                {
                    //Upload Vybrid.bin
                    err = await UploadFile(err, mqxByteArray, "/media/mmcblk0p1/TorraTra_Vybrid.bin");
                    // Thread.Sleep blocks the calling thread for the pause even inside this async
                    // method.
                    Thread.Sleep(500);
                    err = await UploadFile(err, vcommByteArray, "/media/mmcblk0p1/VCOMM_ProcessorCPP");
                    Thread.Sleep(500);
                    err = await RebootDevice(err);
                }
                catch (Exception exception)
                {
                    var message = $"Command [{"UpdateLinuxMqxFirmware"}] failed";
                    err.SetError(ErrorCodeEnum.CommandFailed, message);
                    SystemLogger.Exception(_logger, message, exception);
                }
            }

            return err;
        }

        /// <summary>
        /// Installs firmware from named files after switching the device into software transfer
        /// mode. NorthFork devices take NorthFork, foxcreek and WagonHound images into the depot;
        /// other devices take Vybrid and VCOMM images on the boot partition. A reboot follows in
        /// both cases.
        /// </summary>
        public async Task<ERR> UpdateLinuxMqxFirmware(ERR err, List<Tuple<string,byte[]>> files)
        {
            if (!err.IsAnError)
            {
                var message = $"Command [{"UpdateLinuxMqxFirmware"}] failed";
                try
                {
                    // The transfer-mode result is not checked; uploads proceed regardless.
                    SoftwareTransfer(true);
                    // Name matching is a case-insensitive substring test; a part is uploaded only
                    // when exactly one file name matches, so two files containing "NorthFork"
                    // upload neither.
                    if (IsNorthFork)
                    {
                        await Task.Run(() =>
                        {
                            // Example: files "NorthFork_1.2" and "foxcreek.bin" upload both of
                            // those parts and skip WagonHound.
                            if (files.Where(n => n.Item1.IndexOf("NorthFork", StringComparison.OrdinalIgnoreCase) >= 0).Count() == 1)
                            {
                                err = UpdateNorthForkFirmware(files.Where(n => n.Item1.IndexOf("NorthFork", StringComparison.OrdinalIgnoreCase) >= 0)
                                                 .FirstOrDefault().Item2);
                                SystemLogger.Info(_logger, "Uploaded NorthFork");
                            }

                            // FoxCreek and WagonHound run only if the previous part did not fail;
                            // the NorthFork step does not look at the incoming err.
                            if (!err.IsAnError && files.Where(n => n.Item1.IndexOf("foxcreek", StringComparison.OrdinalIgnoreCase) >= 0).Count() == 1)
                            {
                                err = UpdateFoxCreekFirmware(files.Where(n => n.Item1.IndexOf("foxcreek", StringComparison.OrdinalIgnoreCase) >= 0)
                                    .FirstOrDefault().Item2);
                                SystemLogger.Info(_logger, "Uploaded FoxCreek");
                            }

                            if (!err.IsAnError && files.Where(n => n.Item1.IndexOf("WagonHound", StringComparison.OrdinalIgnoreCase) >= 0).Count() == 1)
                            {
                                err = UpdateWagonHoundFirmware(files.Where(n => n.Item1.IndexOf("WagonHound", StringComparison.OrdinalIgnoreCase) >= 0)
                                    .FirstOrDefault().Item2);
                                SystemLogger.Info(_logger, "Uploaded WagonHound");
                            }
                        });
                        // Reboot takes the chained err, so it is skipped after a failed upload.
                        err = await RebootDevice(err);
                    }
                    else
                    {
                        // For non-NorthFork devices the two uploads do not depend on each other's
                        // presence: a list with only a VCOMM file uploads just that file.
                        if (files.Where(n => n.Item1.IndexOf("Vybrid", StringComparison.OrdinalIgnoreCase) >= 0).Count() == 1)
                        {
                            err = await UploadFile(err,
                                files.Where(n => n.Item1.IndexOf("Vybrid", StringComparison.OrdinalIgnoreCase) >= 0)
                                    .FirstOrDefault().Item2, "/media/mmcblk0p1/TorraTra_Vybrid.bin");
                            SystemLogger.Info(_logger, "Uploaded Vybrid.bin");
                        }
                        // Fixed pauses between uploads and before the reboot.
                        Thread.Sleep(500);
                        if (files.Where(n => n.Item1.IndexOf("VCOMM", StringComparison.OrdinalIgnoreCase) >= 0).Count() == 1)
                        {
                            err = await UploadFile(err,
                                files.Where(n => n.Item1.IndexOf("VCOMM", StringComparison.OrdinalIgnoreCase) >= 0)
                                    .FirstOrDefault().Item2, "/media/mmcblk0p1/VCOMM_ProcessorCPP");
                            SystemLogger.Info(_logger, "Uploaded VCOMM");
                        }

                        Thread.Sleep(500);
                        err = await RebootDevice(err);
                    }

                }
                catch (Exception exception)
                {
                    err.SetError(ErrorCodeEnum.CommandFailed, message);
                    SystemLogger.Exception(_logger, message, exception);
                }
                
            }

            return err;
        }

        /// <summary>
        /// Uploads the embedded firmware files that match the connected spectrometer type and reboots the device.
        /// </summary>
        /// <param name="err"></param>
        /// <returns>ERR</returns>
        public async Task<ERR> UpdateDeviceFirmware(ERR err)
        {
            // Selects the embedded firmware set by spectrometer type; types not listed in either
            // group do nothing and return err unchanged.
            if (!err.IsAnError)
            {
                try
                {
                    // ModelName.Response is read without a null check; an exception here becomes
                    // CommandFailed.
                    switch (ModelName.Response.GetSpectrometerType())
                    {
                        case SpectrometerType.FoxCreek:
                        case SpectrometerType.MiraM2:
                        case SpectrometerType.RochesterMini:
                        case SpectrometerType.WagonHound_FIT:
                            //Upload Vybrid.bin
                            err = await EmbeddedResourceToByteArray(err, MqxFirmwareFilePath);
                            // Each upload uses EmbeddedResource right after the load for that
                            // path, because the next load overwrites it; an empty path skips both
                            // the load and the upload.
                            if (!string.IsNullOrEmpty(MqxFirmwareFilePath))
                            {
                                err = await UploadFile(err, EmbeddedResource, "/media/mmcblk0p1/TorraTra_Vybrid.bin");
                            }
                            err = await EmbeddedResourceToByteArray(err, VcommFirmwareFilePath);
                            if (!string.IsNullOrEmpty(VcommFirmwareFilePath))
                            {
                                err = await UploadFile(err, EmbeddedResource, "/media/mmcblk0p1/VCOMM_ProcessorCPP");
                            }
                            //Reboot
                            err = await RebootDevice(err);
                            break;
                        // NorthFork-family devices receive NorthFork, FoxCreek and WagonHound
                        // images into the depot, each only if loading succeeded and its path is
                        // set.
                        case SpectrometerType.NorthForkOriginal:
                        case SpectrometerType.XposeYouOriginal:
                        case SpectrometerType.XposeYou:
                        case SpectrometerType.NorthFork:
                        case SpectrometerType.WagonHould_NIR:
                        case SpectrometerType.MiraM1:
                            // A missing resource sets ResourceNotFound, so the later loads and the
                            // reboot are skipped through err.
                            err = await EmbeddedResourceToByteArray(err, NorthForkFirmwareFilePath);
                            if (!err.IsAnError && !string.IsNullOrEmpty(NorthForkFirmwareFilePath))
                            {
                                err = UpdateNorthForkFirmware(EmbeddedResource);
                            }
                            err = await EmbeddedResourceToByteArray(err, FoxCreekFirmwareFilePath);
                            if (!err.IsAnError && !string.IsNullOrEmpty(FoxCreekFirmwareFilePath))
                            {
                                err = UpdateFoxCreekFirmware(EmbeddedResource);
                            }
                            err = await EmbeddedResourceToByteArray(err, WagonHoundFirmwareFilePath);
                            if (!err.IsAnError && !string.IsNullOrEmpty(WagonHoundFirmwareFilePath))
                            {
                                err = UpdateWagonHoundFirmware(EmbeddedResource);
                            }
                            // The reboot runs only if all prior steps left err clear.
                            err = await RebootDevice(err);
                            break;
                    }
                }
                catch (Exception exception)
                {
                    var message = $"Command [{"UpdateDeviceFirmware"}] failed";
                    err.SetError(ErrorCodeEnum.CommandFailed, message);
                    SystemLogger.Exception(_logger, message, exception);
                }
            }

            return err;
        }

        /// <summary>
        /// Uploads a new Linux package to /torratra/depot.
        /// </summary>
        /// <param name="err"></param>
        /// <returns>ERR</returns>
        public async Task<ERR> UploadLinuxPackage(ERR err, byte[] data, string packageName)
        {
            // Uploads a package into the depot directory; it runs regardless of the incoming err
            // and replaces err with the upload result.
            try
            {
                // The package name is appended directly, e.g. "pkg.tar" gives
                // /torratra/depot/pkg.tar.
                var filePath = $"/torratra/depot/{packageName}";
                await Task.Run(() =>
                {
                    err = UploadFile(data, filePath);
                });
            }
            catch (Exception exception)
            {
                var message = $"Command [{"Upload Linux Package"}] failed";
                err.SetError(ErrorCodeEnum.CommandFailed, message);
                SystemLogger.Exception(_logger, message, exception);
            }

            return err;
        }

        /// <summary>
        /// Loads an embedded resource from this assembly into EmbeddedResource; returns immediately
        /// when err is set or the path is empty, leaving the previous buffer untouched.
        /// </summary>
        private async Task<ERR> EmbeddedResourceToByteArray(ERR err,
            string resourcePath)
        {
            if (err.IsAnError || string.IsNullOrEmpty(resourcePath))
            {
                return err;
            }
            try
            {
                await Task.Run(() =>
                {
                    // The resource path must match the manifest resource name exactly, or the
                    // stream is null.
                    using (var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourcePath))
                    {
                        // A missing resource clears the buffer and sets ResourceNotFound so
                        // callers skip the matching upload.
                        if (stream == null)
                        {
                            EmbeddedResource = null;
                            err.SetError(ErrorCodeEnum.ResourceNotFound);
                            return err;
                        }

                        using (BinaryReader br = new BinaryReader(stream))
                        {
                            // The length is cast to int, so the whole resource is read into one
                            // array in a single ReadBytes call.
                            int allBytes = (int) br.BaseStream.Length;
                            var fileBytes = new byte[allBytes];
                            br.ReadBytes(allBytes).CopyTo(fileBytes, 0);
                            EmbeddedResource = fileBytes;
                        }

                        return err;
                    }
                });
            }
            catch (Exception exception)
            {
                err.LogException(exception);
            }

            return err;
        }

        /// <summary>
        /// Renames a library with trailing whitespace trimmed from both names; success is an
        /// error-free session result plus an accepted RxSubstring check, anything else is
        /// RenameLibraryFailed.
        /// </summary>
        public async Task<ERR> RenameLibrary(ERR err, string oldLibraryName, string newLibraryName)
        {
            if (!err.IsAnError)
            {
                await Task.Run(() =>
                {
                    try
                    {
                        // Raw reply type is used so the full text can be checked by the validator.
                        err = Session.SendCommandGetResponse(err,
                            $"lib rename {oldLibraryName.TrimEnd()} {newLibraryName.TrimEnd()}\r",
                            out var response,
                            ResponseType.Raw, 0, 1000);
                        if (!err.IsAnError && _rxValidate.RxSubstring(response, 0, 5, out var notUsed, false))
                        {
                            return;
                        }

                        err.SetError(ErrorCodeEnum.RenameLibraryFailed);
                        err.LogError();
                    }
                    catch (Exception exception)
                    {
                        var message = $"Command [{"RenameLibrary"}] failed";
                        err.SetError(ErrorCodeEnum.CommandFailed, message);
                        SystemLogger.Exception(_logger, message, exception);
                    }
                });
            }

            return err;
        }

        private ERR UploadFullStjLibrary(ERR err, byte[] byteArray, uint checkSum, int count)
        {
            var result = $"upload /media/mmcblk0p1/RAMFULL.srd {count}\r";
            return err;
        }

        private ERR UploadStjMetaData(ERR err, byte[] byteArray, uint checkSum, int count)
        {
            var result = $"upload /media/mmcblk0p1/RAMFULL.srt {count}\r";
            return err;
        }

        private ERR UploadStjNames(ERR err, byte[] byteArray, uint checkSum, int count)
        {
            var result = $"upload /media/mmcblk0p1/stj_library_names.txt {count}\r";
            return err;
        }

        public async Task<Tuple<ERR, string>> EepromUpdate(ERR err, string arg)
        {
            var retval = new Tuple<ERR, string>(err, arg);
            if (!err.IsAnError)
            {
                await Task.Run(() =>
                {
                    return;
                });
            }

            return retval;
        }

        /// <summary>
        /// Reads the device model with "software model"; on success the tuple holds the reply text,
        /// on failure the tuple built from the incoming err and arg is returned unchanged.
        /// </summary>
        public async Task<Tuple<ERR, string>> DeviceModel(ERR err, string arg)
        {
            var retval = new Tuple<ERR, string>(err, arg);
            if (!err.IsAnError)
            {
                await Task.Run(() =>
                {
                    err = SimpleCommand("software model");
                    if (!err.IsAnError)
                    {
                        // A new tuple is built only on success, pairing the command's ERR with the
                        // reply read after SimpleCommand.
                        retval = new Tuple<ERR, string>(err, TerminalExecutionResponse);
                    }
                });
            }

            return retval;
        }

        public string Response { get; set; }

        #endregion

        public string NorthForkFilePath { get; set; }
        /// <summary>
        /// Turns software transfer mode on or off; the default argument is false, so a call with no
        /// argument sends "off". Exceptions become CommandFailed instead of propagating.
        /// </summary>
        public ERR SoftwareTransfer(bool onOff = false)
        {
            var retval = new ERR(false);
            try
            {
                var tempString = onOff ? "on" : "off";
                retval = SimpleCommand($"software transfer {tempString}");
            }
            catch (Exception exception)
            {
                retval.SetError(ErrorCodeEnum.CommandFailed, "Could not set software transfer mode");
            }

            return retval;
        }

        /// <summary>
        /// Sends "software transfer" with caller-supplied text and only logs exceptions, returning
        /// nothing.
        /// </summary>
        public void SoftwareTransfer(string messageToSend)
        {
            try
            {
                SimpleCommand($"software transfer {messageToSend}");
            }
                
            catch (Exception exception)
            {
                 SystemLogger.Exception(_logger, "SoftwareTransfer",exception);
            }
        }

        public string FoxCreekFilePath { get; set; }
        public string WagonHoundFilePath { get; set; }
        public Version WagonHoundVersion { get; set; }

        /// <summary>
        /// Sends "reboot" with a fresh ERR, so it always runs regardless of any earlier error.
        /// </summary>
        public ERR RebootDevice()
        {
            return Session.SendCommandGetResponse(new ERR(false), "reboot\r", out var response,
                ResponseType.StandardTerminated);
        }

        /// <summary>
        /// Uploads the Vybrid image to the boot partition; exceptions become UpdateMqxFailed.
        /// </summary>
        public ERR UpdateMqxFirmware(byte[] data)
        {
            var response = new ERR(false);
            try
            {
                response = UploadFile(data, "/media/mmcblk0p1/TorraTra_Vybrid.bin");
            }
            catch (Exception exception)
            {
                response.SetError(ErrorCodeEnum.UpdateMqxFailed, "Failed to upload MQX firmware");
                SystemLogger.Exception(_logger, "UpdateMqxFirmware", exception);
            }

            return response;
        }

        /// <summary>
        /// Uploads the NorthFork image into the depot; exceptions become UpdateMqxFailed.
        /// </summary>
        public ERR UpdateNorthForkFirmware(byte[] data)
        {
            var response = new ERR(false);
            try
            {
                var start = DateTime.Now;
                response = UploadFile(data, "/torratra/depot/NorthFork");
                var time = DateTime.Now - start;
            }
            catch (Exception exception)
            {
                response.SetError(ErrorCodeEnum.UpdateMqxFailed, "Failed to upload NorthFork firmware");
                SystemLogger.Exception(_logger, "UpdateNorthForkFirmware", exception);
            }

            return response;
        }

        /// <summary>
        /// Uploads the FoxCreek image into the depot as foxcreek.bin.
        /// </summary>
        public ERR UpdateFoxCreekFirmware(byte[] data)
        {
            var response = new ERR(false);
            try
            {
                response = UploadFile(data, "/torratra/depot/foxcreek.bin");
            }
            catch (Exception exception)
            {
                response.SetError(ErrorCodeEnum.UpdateMqxFailed, "Failed to upload FoxCreek firmware");
                SystemLogger.Exception(_logger, "UpdateFoxCreekFirmware", exception);
            }

            return response;
        }

        /// <summary>
        /// Uploads the WagonHound archive into the depot as a tar.gz file.
        /// </summary>
        public ERR UpdateWagonHoundFirmware(byte[] data)
        {
            var response = new ERR(false);
            try
            {
                response = UploadFile(data, "/torratra/depot/WagonHound.tar.gz");
            }
            catch (Exception exception)
            {
                response.SetError(ErrorCodeEnum.UpdateMqxFailed, "Failed to upload WagonHound firmware");
                SystemLogger.Exception(_logger, "UpdateWagonHoundFirmware", exception);
            }

            return response;
        }

        /// <summary>
        /// Uploads the VCOMM image to the boot partition.
        /// </summary>
        public ERR UpdateVCommFirmware(byte[] data)
        {
            var response = new ERR(false);
            try
            {
                response = UploadFile(data, "/media/mmcblk0p1/VCOMM_ProcessorCPP");
            }
            catch (Exception exception)
            {
                response.SetError(ErrorCodeEnum.UpdateMqxFailed, "Failed to upload VComm firmware");
                SystemLogger.Exception(_logger, "UpdateVCommFirmware", exception);
            }

            return response;
        }

        /// <summary>
        /// Announces the upload with "upload path size" (or uploadsha1) and, once the device
        /// accepts, sends the bytes in one call. Only the announcement is retried.
        /// </summary>
        internal ERR UploadFile(byte[] byteArray, string filePath)
        {
            var retval = new ERR(false);
            var attempt = 0;
            var completed = false;
            // The loop ends after the first accepted header or after the sixth refused one, since
            // attempt must exceed 5.
            while (!completed)
            {
                // The size is the byte count of the payload, e.g. 1024 bytes gives "upload /path
                // 1024"; a null array throws here.
                retval = Session.StandardTerminated(
                        $"{(UseSha1 ? "uploadsha1" : "upload")} {filePath} {byteArray.Count()}",
                        QuickTimeout)
                    .Error;
                if (!retval.IsAnError)
                {
                    // A failure while sending the bytes is returned as is and does not trigger
                    // another attempt.
                    retval = Session.SendBytes(byteArray).Error;
                    completed = true;
                }
                else
                {
                    attempt++;
                    completed = (attempt > 5);
                }
            }

            // The path is logged on failure so the failed file can be identified.
            if (retval.IsAnError)
            {
                SystemLogger.Fatal(_logger,
                    $"Could not upload file [{filePath}]");
            }

            return retval;
        }

        /// <summary>
        /// Uploads with software transfer mode switched on around the transfer; "off" is sent only
        /// if the header and bytes both succeeded, so a failure leaves transfer mode on.
        /// </summary>
        public StringResponse UploadToFat32(byte[] byteArray, string filePath)
        {
            var response = Session.StandardTerminated("software transfer on", QuickTimeout);
            if (!response.Error.IsAnError)
            {
                response = Session.StandardTerminated($"{(UseSha1 ? "uploadsha1" : "upload")} {filePath} {byteArray.Count()}",
                        QuickTimeout);
                if (!response.Error.IsAnError)
                {
                    response = Session.SendBytes(byteArray);
                    if (!response.Error.IsAnError)
                    {
                        response = Session.StandardTerminated("software transfer off", QuickTimeout);
                    }
                }
            }

            if (response.Error.IsAnError)
            {
                SystemLogger.Fatal(_logger,
                    $"Could not upload file [{filePath}]");
            }

            return response;
        }

        /// <summary>
        /// Downloads the spectrum file and parses it, retrying the whole download when parsing
        /// yields an empty list; starting at attempt 0 there are at most six parse attempts.
        /// </summary>
        public ERR DownloadSpectrum(int attempt)
        {
            var retval = new ERR(false);
            // Past the limit the call fails with TooManyDownloadAttempts naming the file path.
            if (attempt > _maxFileDownloadAttempt)
            {
                var message = $"Too many download attempts [{SpectraDownloadFilePath}]";
                retval.SetError(ErrorCodeEnum.TooManyDownloadAttempts, message);
                SystemLogger.Fatal(_logger, message);
            }
            else
            {
                // Each attempt starts DownloadFile at 0, so every spectrum retry gets its own full
                // set of transfer retries.
                var response = DownloadFile(SpectraDownloadFilePath, 0);
                retval = response.Error;
                if (!response.Error.IsAnError)
                {
                    var text = Encoding.UTF8.GetString(response.Data);
                    LastDownloadedSpectraList = ParseSpectrum(response);
                    // An empty list means ParseSpectrum failed or the file had no entries; both
                    // trigger a retry.
                    if (!LastDownloadedSpectraList.Any())
                    {
                        SystemLogger.Fatal(_logger, "Failed to parse spectrum");
                        attempt++;
                        // Recursive retry; the result of the deepest call is returned.
                        retval = DownloadSpectrum(attempt);
                    }
                }
            }

            return retval;
        }

        /// <summary>
        /// Fetches a file by asking for its size with "download name" (or downloadsha1), then
        /// acknowledging that size to receive the data. Checksum and count errors trigger a
        /// recursive retry up to the limit; any other error is returned with empty data.
        /// </summary>
        public DataResponse DownloadFile(string fileName, int attempt)
        {
            var response = new DataResponse(new ERR(false), string.Empty);
            // With the limit of 5 and a start of 0, the sixth retry (attempt 6) fails with
            // TooManyDownloadAttempts.
            if (attempt > _maxFileDownloadAttempt)
            {
                var message = $"Too many download attempts [{fileName}]";
                response.Error.SetError(ErrorCodeEnum.TooManyDownloadAttempts, message);
                SystemLogger.Fatal(_logger, message);
            }
            else
            {
                // The reply is parsed as an integer byte count and passed to SendAck.
                var sizeResponse =
                    Session.StandardInteger($"{(UseSha1 ? "downloadsha1" : "download")} {fileName}",
                        SpectrumDownloadTimeSpan);
                if (!sizeResponse.Error.IsAnError)
                {
                    // SpectrumDownloadTimeSpan bounds both the size query and the data transfer.
                    response = Session.SendAck(sizeResponse.Response, SpectrumDownloadTimeSpan);
                    if (response.Error.IsAnError)
                    {
                        // Only these two transfer errors are retried; a missing file or timeout
                        // fails at once.
                        if ((response.Error.ErrorCode == ErrorCodeEnum.FileDownloadCheckSum) ||
                            (response.Error.ErrorCode == ErrorCodeEnum.FileDownloadCount))
                        {
                            attempt++;
                            response = DownloadFile(fileName, attempt);
                        }
                        else
                        {
                            // Wrapping with empty data ensures callers never see partial bytes on
                            // failure.
                            response = new DataResponse(response.Error, string.Empty);
                        }
                    }
                }
                else
                {
                    response = new DataResponse(sizeResponse.Error, string.Empty);
                }
            }

            return response;
        }

        /// <summary>
        /// Downloads the VCOMM log and, when all is true, its three rotated copies, returning the
        /// combined text; failed files are skipped silently, so an empty result means none could be
        /// read.
        /// </summary>
        public string DownloadLogFiles(bool all)
        {
            var logFiles = new List<string>
            {
                "/torratra/VCOMM_ProcessorCPP.log",
                "/torratra/VCOMM_ProcessorCPP.log.1",
                "/torratra/VCOMM_ProcessorCPP.log.2",
                "/torratra/VCOMM_ProcessorCPP.log.3"
            };
            // Reset here, so each call starts with fresh text.
            CombinedLogFiles = new StringBuilder();
            // all downloads every listed file; otherwise only the first is fetched.
            var limit = all ? logFiles.Count : 1;
            for (var i = 0; i < limit; i++)
            {
                var response = DownloadFile(logFiles[i], 0);
                if (!response.Error.IsAnError)
                {
                    CombinedLogFiles.Append(Encoding.UTF8.GetString(response.Data));
                    CombinedLogFiles.AppendLine($"----- end [{i}] -----------");
                }
            }

            // Newlines become CRLF for the returned string; CombinedLogFiles itself keeps the
            // original text.
            return CombinedLogFiles.ToString().Replace("\n", "\r\n");
        }

        /// <summary>
        /// Downloads the NorthFork log and up to nine rotated copies into a fresh CombinedLogFiles;
        /// files missing on the device are skipped without error.
        /// </summary>
        public ERR DownloadNorthForkLogFiles(bool all)
        {
            var retval = new ERR(false);
            // This reset is why DownloadLogFiles(ERR) calls this method before the error and Crank
            // downloads.
            CombinedLogFiles = new StringBuilder();
            var logFiles = new List<string>
            {
                "/torratra/logs/NorthFork.log",
                "/torratra/logs/NorthFork2.log",
                "/torratra/logs/NorthFork3.log",
                "/torratra/logs/NorthFork4.log",
                "/torratra/logs/NorthFork5.log",
                "/torratra/logs/NorthFork6.log",
                "/torratra/logs/NorthFork7.log",
                "/torratra/logs/NorthFork8.log",
                "/torratra/logs/NorthFork9.log",
                "/torratra/logs/NorthFork10.log",
             };
            var limit = all ? logFiles.Count : 1;
            for (var i = 0; i < limit; i++)
            {
                var response = DownloadFile(logFiles[i], 0);
                if (!response.Error.IsAnError)
                {
                    CombinedLogFiles.Append(Encoding.UTF8.GetString(response.Data));
                    CombinedLogFiles.AppendLine($"----- end [NorthFork{i}] -----------");
                }
                else
                {
                    // Any other failure is recorded, and a later failure overwrites an earlier
                    // one.
                    if (response.Error.ErrorCode != ErrorCodeEnum.FileNotFoundOnDevice)
                    {
                        retval = response.Error;
                    }
                }
            }

            return retval;
        }

        /// <summary>
        /// Appends the NorthForkError log and its rotated copies to the existing CombinedLogFiles;
        /// the builder is not created here, so it must have been set by an earlier call.
        /// </summary>
        public ERR DownloadNorthForkErrorLogFiles(bool all)
        {
            var retval = new ERR(false);
            var logFiles = new List<string>
            {
                "/torratra/logs/NorthForkError.log",
                "/torratra/logs/NorthForkError2.log",
                "/torratra/logs/NorthForkError3.log",
                "/torratra/logs/NorthForkError4.log",
                "/torratra/logs/NorthForkError5.log",
                "/torratra/logs/NorthForkError6.log",
                "/torratra/logs/NorthForkError7.log",
                "/torratra/logs/NorthForkError8.log",
                "/torratra/logs/NorthForkError9.log",
                "/torratra/logs/NorthForkError10.log",
            };
            var limit = all ? logFiles.Count : 1;
            for (var i = 0; i < limit; i++)
            {
                var response = DownloadFile(logFiles[i], 0);
                if (!response.Error.IsAnError)
                {
                    // A footer with the file index separates each file's text in the combined log.
                    CombinedLogFiles.Append(Encoding.UTF8.GetString(response.Data));
                    CombinedLogFiles.AppendLine($"----- end [NorthForkError{i}] -----------");
                }
                else
                {
                    if (response.Error.ErrorCode != ErrorCodeEnum.FileNotFoundOnDevice)
                    {
                        retval = response.Error;
                    }
                }
            }

            return retval;
        }

        /// <summary>
        /// Appends the Crank logs (five files when all is true) to CombinedLogFiles, ignoring files
        /// missing on the device.
        /// </summary>
        public ERR DownloadCrankSoftLogFiles(bool all)
        {
            var retval = new ERR(false);
            var logFiles = new List<string>
            {
                "/torratra/logs/CrankLog.log",
                "/torratra/logs/CrankLog2.log",
                "/torratra/logs/CrankLog3.log",
                "/torratra/logs/CrankLog4.log",
                "/torratra/logs/CrankLog5.log",
            };
            var limit = all ? logFiles.Count : 1;
            for (var i = 0; i < limit; i++)
            {
                var response = DownloadFile(logFiles[i], 0);
                if (!response.Error.IsAnError)
                {
                    CombinedLogFiles.Append(Encoding.UTF8.GetString(response.Data));
                    CombinedLogFiles.AppendLine($"----- end [CrankLog{i}] -----------");
                }
                else
                {
                    if (response.Error.ErrorCode != ErrorCodeEnum.FileNotFoundOnDevice)
                    {
                        retval = response.Error;
                    }
                }
            }

            return retval;
        }

        /// <summary>
        /// Turns downloaded JSON into spectrum items and links each correlation and mixture back to
        /// its parent spectrum; any exception clears the session buffer and returns an empty list,
        /// which DownloadSpectrum treats as a parse failure.
        /// </summary>
        private List<SpectrumItem> ParseSpectrum(DataResponse data)
        {
            List<SpectrumItem> results;
            try
            {
                var tempString = Encoding.UTF8.GetString(data.Data);
                var settings = new JsonSerializerSettings();
                settings.ContractResolver = new SpectrumItemContractResolver();
                settings.Formatting = Formatting.Indented;
                settings.MissingMemberHandling = MissingMemberHandling.Ignore;
                settings.NullValueHandling = NullValueHandling.Ignore;
                settings.DefaultValueHandling = DefaultValueHandling.Ignore;
                results = JsonTools.Deserialize<List<SpectrumItem>>(tempString);
                // When the JSON lacks a LaserPwrLevel field, the first item's level is set to -1;
                // an empty list throws here and falls into the catch.
                if (!tempString.Contains("LaserPwrLevel"))
                {
                    results[0].LaserPwrLevel = -1;
                }

                // Parent links are set after deserialising so child items can reach their
                // spectrum.
                foreach (var spectra in results)
                {
                    foreach (var item in spectra.Correlations)
                    {
                        item.Parent = spectra;
                    }

                    foreach (var item in spectra.Mixtures)
                    {
                        item.Parent = spectra;
                    }
                }
            }

            catch (Exception exception)
            {
                // The buffer is cleared so leftover bytes from a bad transfer do not corrupt the
                // next command.
                SystemLogger.Exception(_logger, "ParseSpectrum", exception);
                Session.ClearBuffer();
                results = new List<SpectrumItem>();
            }

            return results;
        }

        #region IOs
        /// <summary>
        /// Explicit interface version: uploads to fileName used as the full device path, whereas
        /// the public UploadLinuxPackage prefixes the depot directory.
        /// </summary>
        async Task<ERR> IOs.UploadLinuxPackage(ERR err, byte[] byteArray, string fileName)
        {
            if (!err.IsAnError)
            {
                await Task.Run(() =>
                {
                    err = UploadFile(byteArray, fileName);
                });
            }

            return err;
        }
        #endregion


        /// <summary>
        /// Runs a firmware update script on the device with "firmwareupdate name"; skipped when err
        /// already holds an error.
        /// </summary>
        public async Task<ERR> FirmwareUpdate(ERR err, string scriptFileName)
        {
            if (!err.IsAnError)
            {
                try
                {
                    err = await SimpleCommand(err, $"firmwareupdate {scriptFileName}");
                }
                catch (Exception exception)
                {
                    err.SetError(ErrorCodeEnum.CommandFailed, "Could not set software transfer mode");
                }
            }

            return err;
        }
    }
}
