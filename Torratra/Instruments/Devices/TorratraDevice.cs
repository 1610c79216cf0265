using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Torratra.Common;
using Torratra.DataTypes;
using Torratra.DataTypes.UserSettings;
using Torratra.Instruments.Connections;
using Torratra.Instruments.Controller;
using Torratra.Records;

namespace Torratra.Instruments.Devices
{
    /// <summary>
    /// The spectrometer the program is connected to, of whatever kind. It opens the COM port, asks the device for its
    /// processor and makes the device class that speaks to it (<see cref="Linux" />, <see cref="Mqx" /> or
    /// <see cref="MqxHandheld" />), then hands each call on to that device through <see cref="IAcquisition" /> and
    /// <see cref="IOs" />. An acquisition is downloaded as soon as it is taken and auto-saved when the user's settings
    /// ask for it.
    /// </summary>
    public class TorratraDevice
    {
        private const string _logger = "Torratra.Instruments.Devices.TorratraDevice";
        private const string _userSpectra = "/torratra/userspectra/";

        /// <summary>
        /// How the device classes tell an open interlock: Linux, Mqx and MqxHandheld each by their own code.
        /// </summary>
        private static readonly ErrorCodeEnum[] _interlockErrors =
        {
            ErrorCodeEnum.InterlockUnSafe, ErrorCodeEnum.InterlockFailure, ErrorCodeEnum.MAGSWITCH
        };

        private readonly UserSettings _settings;
        private readonly SpecializedDevicesSettings _specializedDevicesSettings;
        private readonly RecordHandler _recordHandler = new RecordHandler();
        private IComPortSession _session;
        private DeviceBase _device;
        private IOs _ios;

        /// <summary>
        /// The acquisition side of the connected device (for a Linux device, the <see cref="Linux" /> object itself).
        /// </summary>
        public IAcquisition _iAcquisition;

        public TorratraDevice(UserSettings settings, SpecializedDevicesSettings specializedDevicesSettings)
        {
            _settings = settings;
            _specializedDevicesSettings = specializedDevicesSettings;
            CalibrationResponse = new List<string>();
        }

        #region State and identity

        public bool IsConnected
        {
            // All three are needed. _iAcquisition is set only once Identify has found a known
            // processor, so an open port to an unknown device does not count as connected.
            get { return _session != null && _session.IsValid && _iAcquisition != null; }
        }

        /// <summary>
        /// Gets whether a connection, an acquisition, a transfer or a calibration is under way.
        /// </summary>
        public bool IsBusy { get; private set; }

        /// <summary>
        /// Gets the processor the device reports (has processor): 1 a Linux device, 2 an MQX benchtop, 4 an MQX
        /// handheld, as <see cref="Torratra.Instruments.Firmware.FirmwareUpdateManager" /> numbers them.
        /// </summary>
        public int DeviceProcessor { get; private set; }

        public string Model { get; private set; }

        public string SerialNumber { get; private set; }

        public SpectrometerType SpectrometerType { get; private set; }

        /// <summary>
        /// Gets the class of the device's laser, as it reports it (laserpwr: "CLASS: 3"); 0 when it does not.
        /// </summary>
        public int LaserClass { get; private set; }

        public Version MqxVersion { get; private set; }

        public Version VcommVersion { get; private set; }

        public Version KernelVersion { get; private set; }

        public Version WagonHoundVersion { get; private set; }

        public string StjLibraryVersion
        {
            get { return _ios?.StjLibraryVersion; }
        }

        /// <summary>
        /// Gets the profiler on a Linux device; null on any other.
        /// </summary>
        public IProfilerAcquisition ProfilerAcquisition { get; private set; }

        /// <summary>
        /// Gets the line-scan stepper on an MQX benchtop; null on any other.
        /// </summary>
        public ILineScanStepper LineScanAcquisition { get; private set; }

        #endregion

        #region Connection

        /// <summary>
        /// Open the port (a name, COM7, or a caption that ends with it, "Mira M-2 (COM7)"), switch the device to
        /// software control, make the device class for its processor and read its identity and versions.
        /// </summary>
        public Task<ERR> Connect(ERR err, string comPort)
        {
            return WhileBusy(async () =>
            {
                // Nothing is opened when err already holds an error; it is handed back as it came.
                if (!err.IsAnError)
                {
                    _session = new PInvokePort();
                    // A caption such as " Mira M-2 (COM7)" from VComSelector is cut to COM7; a
                    // bare name goes through as it is.
                    err = await _session.InitSession(err, comPort.Contains("(") ? VComSelector.ParseComString(comPort) : comPort);
                    if (!err.IsAnError)
                    {
                        // Identify makes blocking port calls, so it runs off the caller's thread.
                        err = await Task.Run(() => Identify());
                    }

                    if (!err.IsAnError)
                    {
                        err = await _ios.GetStjLibraryVersion(err);
                    }

                    // Any failure once the session exists, in opening, in Identify or in the
                    // library version, is logged and the port closed.
                    if (err.IsAnError)
                    {
                        err.LogError();
                        _session.CloseSession();
                    }
                }

                return err;
            });
        }

        /// <summary>
        /// Hand the device back to its own control and close the port.
        /// </summary>
        public async Task<ERR> Disconnect(ERR err)
        {
            // Only a connected device is told software off. The error of that command is returned;
            // the error of closing the session is not.
            if (IsConnected)
            {
                (err, _) = await BaseSendCommandGetStdTerminatedResponse(err, "software off");
                await _session.CleanSession(new ERR(false));
            }

            return err;
        }

        private ERR Identify()
        {
            // Both queries are sent before either is checked. When both fail, the software on
            // error is the one returned.
            var err = _session.StandardTerminated("software on", _session.QuickTimeout).Error;
            var processor = _session.StandardInteger("has processor", _session.QuickTimeout);
            if (err.IsAnError || processor.Error.IsAnError)
            {
                return err.IsAnError ? err : processor.Error;
            }

            DeviceProcessor = processor.Response;
            Linux linux = null;
            switch (DeviceProcessor)
            {
                case 1:
                    _session.UseSha1 = true;
                    // made before the device, so that the device's SpectrometerController is the current one
                    ProfilerAcquisition = new Profiler(_settings, _specializedDevicesSettings.ProfilerSettings, _session);
                    _device = linux = new Linux(_settings, _specializedDevicesSettings, _session);
                    break;
                case 2:
                    _session.UseOldEncoding = true;
                    _device = new Mqx(_session);
                    LineScanAcquisition = new LineScan(_session);
                    break;
                case 4:
                    _session.UseOldEncoding = true;
                    _device = new MqxHandheld(_session);
                    break;
                // An unknown processor leaves _device, _iAcquisition and _ios as they were, and
                // the identity is not read.
                default:
                    err.SetError(ErrorCodeEnum.FunctionNotSupported, string.Format("No device class for processor {0}", DeviceProcessor));
                    return err;
            }

            // Each device class is cast to both interfaces, and a class lacking either would throw
            // here.
            _iAcquisition = (IAcquisition)_device;
            _ios = (IOs)_device;
            Model = _device.ModelName.Response;
            SerialNumber = _device.DeviceSerialNumber.Response;
            SpectrometerType = Model.GetSpectrometerType();
            // A reply such as "CLASS: 3" gives 3. No match, or a null reply, leaves 0.
            int.TryParse(Regex.Match(_device.DeviceLaserPower.Response ?? string.Empty, @"CLASS:\s*(\d+)").Groups[1].Value, out var laserClass);
            LaserClass = laserClass;
            MqxVersion = ToVersion(_device.MqxVersion);
            _ios.MqxFoxCreekFirmwareVersion = MqxVersion;
            _iAcquisition.SerialNumber = SerialNumber;
            // A reply that is not a whole number gives a wavelength of 0.
            int.TryParse(_device.HasWavelength.Response, out var wavelength);
            _iAcquisition.Wavelength = wavelength;
            var range = _device.HasRange.Response;
            // Only the first four characters are read, so "0200 ..." gives 200. A shorter reply is
            // read whole, and one that is not numeric gives 0.
            int.TryParse(range.Length >= 4 ? range.Substring(0, 4) : range, out var firstWavenumber);
            _iAcquisition.FirstWavenumber = firstWavenumber;

            // Only a Linux device is asked for VCOMM, kernel and WagonHound versions. Any other
            // device gets 0.0 for all three.
            if (linux != null)
            {
                linux.IsNorthFork = SpectrometerType == SpectrometerType.NorthFork;
                VcommVersion = _ios.VcommNorthForkFirmwareVersion = ToVersion(_device.VcommVersion);
                KernelVersion = _ios.KernelFirmwareVersion = ToVersion(_device.LinuxVersion);
                WagonHoundVersion = linux.WagonHoundVersion = ToVersion(_session.StandardTerminated("whversion", _session.QuickTimeout));
            }
            else
            {
                VcommVersion = KernelVersion = WagonHoundVersion = new Version();
            }

            SystemLogger.Trace(_logger, string.Format("Connected {0} {1} on processor {2}", Model, SerialNumber, DeviceProcessor));
            return err;
        }

        /// <summary>
        /// The version in a reply; 0.0 for a part the device does not have.
        /// </summary>
        private static Version ToVersion(StringResponse response)
        {
            // Version.TryParse needs at least major.minor: "2.65\r\n" gives 2.65, while "3" or an
            // error reply gives 0.0.
            return !response.Error.IsAnError && Version.TryParse(response.Response.Trim(), out var version) ? version : new Version();
        }

        #endregion

        #region Acquisition

        /// <summary>
        /// Gets the spectrum of the last acquisition; null when it failed.
        /// </summary>
        public SpectrumItem LastStoredAcquisition { get; private set; }

        public Task<ERR> InitiateAcquisition(ERR err, int laserPower, string rasterPower, bool referencing, bool calibrated,
            bool baselined, bool autoIntegration, int averages, int methodNumber, double integrationTime,
            double maxAutoIntegrationTime, bool polarize)
        {
            return _iAcquisition.InitiateAcquisition(err, laserPower, rasterPower, referencing, calibrated, baselined,
                autoIntegration, averages, methodNumber, integrationTime, maxAutoIntegrationTime, polarize);
        }

        /// <summary>
        /// Take a spectrum with the settings the device has, matched against its libraries when asked, and download it
        /// as <see cref="LastStoredAcquisition" />. An open interlock is <see cref="ErrorCodeEnum.INTERLOCK" />.
        /// </summary>
        public Task<ERR> StartAcquisition(ERR err, bool matching)
        {
            return Acquire(err, () => _iAcquisition.StartAcquisition(err, matching));
        }

        /// <summary>
        /// Take a spectrum by the operating procedure on the device, as <see cref="StartAcquisition" />.
        /// </summary>
        public Task<ERR> StartOpAcquisition(ERR err, bool matching, Guid opId)
        {
            return Acquire(err, () => _iAcquisition.StartOpAcquisition(err, matching, opId));
        }

        private Task<ERR> Acquire(ERR err, Func<Task<ERR>> start)
        {
            return WhileBusy(async () =>
            {
                // Cleared first so that any failure, an err already set included, leaves it null.
                LastStoredAcquisition = null;
                if (!err.IsAnError)
                {
                    // The acquisition's own error goes into the download, which starts only after
                    // the acquisition has finished.
                    err = await _ios.DownloadSpectrum(await start());
                    if (!err.IsAnError)
                    {
                        // Only the first downloaded spectrum is kept. An empty list leaves null,
                        // and AutoSave then does nothing.
                        LastStoredAcquisition = _ios.LastDownloadedSpectraList.FirstOrDefault();
                        err = await AutoSave(err, LastStoredAcquisition);
                    }
                }

                // Mapped even when the error came in with err, so callers see one interlock code
                // whatever the device class.
                return Interlock(err, ErrorCodeEnum.INTERLOCK);
            });
        }

        /// <summary>
        /// Save the spectrum in the auto save directory when the user's settings ask for it: named by the prefix and the
        /// next free number (<see cref="RecordHandler.GetAutoSaveSingleFileCount" />), in the file type, or in each type
        /// for any other value (*ALL). With no directory set, in the user's Documents folder.
        /// </summary>
        private async Task<ERR> AutoSave(ERR err, SpectrumItem spectrum)
        {
            var autoSave = _settings.AutoSaveSettings;
            if (spectrum != null && autoSave.AutoSaveOn)
            {
                if (string.IsNullOrEmpty(autoSave.SaveDirectory))
                {
                    // no folder chosen: the user's Documents folder, where the user's files go (DataLocations.SupportFilePath)
                    autoSave = new AutoSaveSettings().Copy(autoSave);
                    // Set on the copy only; the stored settings keep an empty directory and fall
                    // back here again next time.
                    autoSave.SaveDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                }

                var number = await _recordHandler.GetAutoSaveSingleFileCount(autoSave);
                // Prefix "Run", count 7 and ZerosPadding 4 give Run0007. A count wider than the
                // padding is kept whole.
                RecordHandler.LastSaveFilePath = Path.Combine(autoSave.SaveDirectory,
                    autoSave.Prefix + number.ToString().PadLeft(autoSave.ZerosPadding, '0'));
                _recordHandler.ObjectToSave = spectrum;
                // A FileType that names no RecordTypes member, *ALL among them, saves the spectrum
                // once in every format.
                var types = Enum.TryParse(autoSave.FileType, true, out RecordTypes type)
                    ? new[] { type }
                    : (RecordTypes[])Enum.GetValues(typeof(RecordTypes));
                foreach (var format in types)
                {
                    _recordHandler.SelectedSaveFormat = format;
                    // Each save takes the error left by the one before, and the last is returned.
                    err = await _recordHandler.SaveFile(err, false);
                }
            }

            return err;
        }

        #endregion

        #region Safety and calibration

        /// <summary>
        /// Gets the lines of the device's reply to the last <see cref="Calibrate" />.
        /// </summary>
        public IEnumerable<string> CalibrationResponse { get; private set; }

        /// <summary>
        /// Ask the device whether its interlock is set; when it is not, <see cref="ErrorCodeEnum.MT_EC_MINIPAL_INTERLOCK_NOTSET" />.
        /// </summary>
        public async Task<ERR> InterlockStatus(ERR err)
        {
            return Interlock(await _iAcquisition.InterlockStatus(err), ErrorCodeEnum.MT_EC_MINIPAL_INTERLOCK_NOTSET);
        }

        /// <summary>
        /// Run the device's x-axis calibration on the standard in front of it (cal start). A calibration the device
        /// refuses is <see cref="ErrorCodeEnum.MT_EC_COMQAS_NOTCALIBRATED" /> with its reason.
        /// </summary>
        public Task<ERR> Calibrate(ERR err, int timeoutMs)
        {
            return WhileBusy(async () =>
            {
                // Emptied first, so a call made with err already set shows no lines from an
                // earlier calibration.
                CalibrationResponse = new List<string>();
                if (!err.IsAnError)
                {
                    var response = await Task.Run(() => _device.Session.StandardTerminated("cal start", TimeSpan.FromMilliseconds(timeoutMs)));
                    // Split on CR and LF with blanks dropped, so CRLF line ends leave no empty
                    // entries.
                    CalibrationResponse = response.Response.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries).ToList();
                    err = response.Error;
                    // Only a refused command is remapped, and the device's message is kept as the
                    // reason. Other errors keep their own code.
                    if (err.ErrorCode == ErrorCodeEnum.CommandResponseFailed)
                    {
                        err.SetError(ErrorCodeEnum.MT_EC_COMQAS_NOTCALIBRATED, err.ErrorMessage);
                    }
                }

                return err;
            });
        }

        private static ERR Interlock(ERR err, ErrorCodeEnum code)
        {
            // The three device classes report an open interlock by different codes; each public
            // caller folds all three into its own single code.
            if (err.IsAnError && _interlockErrors.Contains(err.ErrorCode))
            {
                err.ErrorCode = code;
            }

            return err;
        }

        #endregion

        #region Terminal

        /// <summary>
        /// Send a command and hand back the device's reply as it came, with its prompt.
        /// </summary>
        public Task<Tuple<ERR, string>> BaseSendCommandGetStdTerminatedResponse(ERR err, string command, int timeExtensionMs = 0)
        {
            return _device.BaseSendCommandGetStdTerminatedResponse(err, command, timeExtensionMs);
        }

        public Task SendGenericCommand(string command)
        {
            // The command's error and reply are both dropped.
            return BaseSendCommandGetStdTerminatedResponse(new ERR(false), command);
        }

        #endregion

        #region User libraries

        public List<string> EnabledLibraryList
        {
            get { return _ios?.EnabledLibraryList; }
        }

        public List<string> DisabledLibraryList
        {
            get { return _ios?.DisabledLibraryList; }
        }

        /// <summary>
        /// Gets the files of the library listed last (<see cref="ListUserLibraryContents" />).
        /// </summary>
        public List<string> CurrentUserLibraryContents
        {
            get { return _ios?.CurrentUserLibraryContents; }
        }

        /// <summary>
        /// Gets the spectra downloaded last, of a library or of an acquisition.
        /// </summary>
        public List<SpectrumItem> LastDownloadedSpectraList
        {
            get { return _ios?.LastDownloadedSpectraList; }
        }

        public Task<ERR> ListUserLibraries(ERR err)
        {
            return _ios.ListUserLibraries(err);
        }

        /// <summary>
        /// List the files of a user library, enabled or disabled.
        /// </summary>
        public Task<ERR> ListUserLibraryContents(ERR err, string libraryName, bool enabled)
        {
            return _ios.ListUserLibraryContents(err, Folder(libraryName, enabled));
        }

        /// <summary>
        /// Download a file of a user library into <see cref="LastDownloadedSpectraList" />.
        /// </summary>
        public Task<ERR> DownloadUserSpectra(ERR err, string libraryName, string spectraName, bool enabled)
        {
            // For example "Minerals", enabled and "quartz" give
            // /torratra/userspectra/enabled/Minerals/quartz.
            _ios.SpectraDownloadFilePath = _userSpectra + Folder(libraryName, enabled) + "/" + spectraName;
            return WhileBusy(() => _ios.DownloadSpectrum(err));
        }

        /// <summary>
        /// Put spectra into a user library of the device, each as a file of its own in the form the device writes, and
        /// have the device load its libraries again.
        /// </summary>
        public Task<ERR> UploadUserLibrary(ERR err, string libraryName, IEnumerable<SpectrumItem> spectra)
        {
            return WhileBusy(async () =>
            {
                foreach (var spectrum in spectra)
                {
                    // One spectrum per file, each wrapped in a one-element list.
                    var json = JsonConvert.SerializeObject(new List<SpectrumItem> { spectrum }, JsonTools.SpectrumItemSerializerSettings());
                    // The error is carried from file to file. The libraries are reloaded once,
                    // after the last file, and also when spectra is empty.
                    err = await _ios.UploadUserLibrarySpectra(err, Encoding.UTF8.GetBytes(json), libraryName, spectrum.Name);
                }

                return await _ios.ReloadLibraries(err);
            });
        }

        /// <summary>
        /// Delete a user library with its files, enabled or disabled; .recent deletes the acquisitions not yet synced.
        /// </summary>
        public Task<ERR> DeleteLibrary(ERR err, string libraryName, bool enabled)
        {
            // The trailing slash makes it a folder path, e.g. enabled/Minerals/.
            return _ios.DeleteLibrary(err, Folder(libraryName, enabled) + "/", SpectrometerType);
        }

        /// <summary>
        /// The folder of a library under /torratra/userspectra: enabled/ or disabled/, but the device's own (.recent) at
        /// the top.
        /// </summary>
        private static string Folder(string libraryName, bool enabled)
        {
            // A name that starts with a dot, such as .recent, is used as it is, with no enabled/
            // or disabled/ in front.
            return libraryName.StartsWith(".") ? libraryName : (enabled ? "enabled/" : "disabled/") + libraryName;
        }

        #endregion

        #region Support

        /// <summary>
        /// Download the device's log files into one file.
        /// </summary>
        /// <returns>true when they could not be downloaded (as <see cref="ERR.IsAnError" />)</returns>
        public async Task<bool> DownloadLogFiles(string path)
        {
            var err = await WhileBusy(() => _ios.DownloadLogFiles(new ERR(false)));
            if (!err.IsAnError)
            {
                // Convert.ToString gives an empty string for null, so an empty file is written
                // when there are no combined logs.
                File.WriteAllText(path, Convert.ToString(_ios.CombinedLogFiles));
            }

            return err.IsAnError;
        }

        /// <summary>
        /// The QC report of a Linux device (<see cref="SpectrometerController.BuildQCReport" />); empty for any other.
        /// </summary>
        public string GetQcReport(bool detailed)
        {
            var linux = _iAcquisition as Linux;
            return linux == null ? string.Empty : new SpectrometerController(linux).BuildQCReport(detailed);
        }

        #endregion

        /// <summary>
        /// IsBusy is cleared even when the job throws. It is one flag, not a count, so whichever of
        /// two overlapping jobs ends first clears it.
        /// </summary>
        private async Task<T> WhileBusy<T>(Func<Task<T>> job)
        {
            IsBusy = true;
            try
            {
                return await job();
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
