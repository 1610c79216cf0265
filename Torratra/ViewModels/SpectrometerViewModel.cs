using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Torratra.Common;
using Torratra.DataTypes;
using Torratra.DataTypes.UserSettings;
using Torratra.Helpers;
using Torratra.Instruments.Controller;
using Torratra.Instruments.Devices;
using Torratra.Records;
using WpfComponents;
using WpfComponents.BaseWpfDecorators;
using WpfComponents.Menus;
using WpfComponents.WpfStrings;

namespace Torratra.ViewModels
{
    /// <summary>
    /// The view model of the spectrometer. The device work is <see cref="Spectrometer" />'s (a
    /// <see cref="TorratraDevice" />, made anew for each connection); this model connects and disconnects it, shows its
    /// identity and state, asks the user where a job needs it, and raises <see cref="LaserFiringEvent" /> and
    /// <see cref="DeviceConnectionEvent" />.
    /// </summary>
    /// <remarks>
    /// The device's user libraries are listed as groups (not local) of the library view model a command is given; a
    /// library downloads into a local group of the view model its caller names.
    /// </remarks>
    public class SpectrometerViewModel : ViewModelBase
    {
        /// <summary>
        /// The source name under which ShowError logs.
        /// </summary>
        private const string _logger = "Torratra.ViewModels.SpectrometerViewModel";
        /// <summary>
        /// The workspace group that acquisitions are added to; a workspace without it does not get
        /// the spectrum.
        /// </summary>
        private const string _recentAcquisitions = "Recent_Acquisitions";

        private readonly UserSettings _userSettings;
        private readonly SpecializedDevicesSettings _specializedDevicesSettings;
        private readonly SpectrumViewModel _localLibraryVm;
        private readonly MessageWindows _messageWindows;
        private readonly ProgressStatus _progressStatus;

        private bool _isDeviceBusy;
        private bool _isLaserFiring;
        private bool _safetyInterlock;
        private bool _laserArmed;
        private bool _acquisitionPaneExpanded;
        private int _acquisitionAutoSaveCount;
        private float _maxAmplitude;
        private SmartTip _smartTip = new SmartTip();
        private Visibility _spectrometerErrorVisibility = Visibility.Collapsed;
        private string _terminalExecutionResponse;

        public TypedEventSource LaserFiringEvent = new TypedEventSource();

        public EventSource DeviceConnectionEvent = new EventSource();

        public SpectrometerViewModel(UserSettings userSettings, SpecializedDevicesSettings specializedDevicesSettings,
            SpectrumViewModel localLibraryVm, EngineeringConfiguration engineeringConfiguration,
            MessageWindows messageWindows, ProgressStatus progressStatus)
        {
            _userSettings = userSettings;
            _specializedDevicesSettings = specializedDevicesSettings;
            _localLibraryVm = localLibraryVm;
            _messageWindows = messageWindows;
            _progressStatus = progressStatus;
            // Read once here, and not read again afterwards.
            EngJsonAvailable = engineeringConfiguration.AdvancedGuiAvailable;
            // A device that is not connected, so its identity members can be read before any
            // connection.
            Spectrometer = new TorratraDevice(userSettings, specializedDevicesSettings);
            LocalRecordHandler = new RecordHandler();

            // CanAcquire is asked again whenever CommandManager.InvalidateRequerySuggested runs,
            // which is why the methods below call it after state changes.
            AcquireCommand = new RelayCommand<object>(Acquire, CanAcquire);
            ListUserLibrariesCommand = new RelayCommand<object>(ListUserLibraries, o => IsReady);

            InitializePersistentAcquisitionSettings(userSettings.AcquisitionSettings);
            // The count arrives asynchronously; the constructor returns before it is set.
            UpdateAutoSaveCount();
        }

        #region Device and state

        /// <summary>
        /// Gets the spectrometer; not connected until <see cref="ConnectDevice" /> succeeds.
        /// </summary>
        public TorratraDevice Spectrometer { get; private set; }

        public bool IsConnected
        {
            get { return Spectrometer.IsConnected; }
        }

        /// <summary>
        /// Gets or sets whether a job of the program holds the device.
        /// </summary>
        public bool IsDeviceBusy
        {
            get { return _isDeviceBusy; }
            set
            {
                _isDeviceBusy = value;
                OnPropertyChanged("IsDeviceBusy");
            }
        }

        /// <summary>
        /// Gets or sets whether the laser fires; each change raises <see cref="LaserFiringEvent" />.
        /// </summary>
        public bool IsLaserFiring
        {
            get { return _isLaserFiring; }
            set
            {
                _isLaserFiring = value;
                OnPropertyChanged("IsLaserFiring");
                // The event is raised on every set, even when the value does not change.
                LaserFiringEvent.RaiseInvoked(new TypedEventArgs<object>(value));
            }
        }

        /// <summary>
        /// Gets or sets whether the interlock stops the laser; it shows the spectrometer error.
        /// </summary>
        public bool SafetyInterlock
        {
            get { return _safetyInterlock; }
            set
            {
                _safetyInterlock = value;
                OnPropertyChanged("SafetyInterlock");
                SpectrometerErrorVisibility = value ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public Visibility SpectrometerErrorVisibility
        {
            get { return _spectrometerErrorVisibility; }
            set
            {
                _spectrometerErrorVisibility = value;
                OnPropertyChanged("SpectrometerErrorVisibility");
            }
        }

        /// <summary>
        /// Gets or sets the user's arming of the laser, without which no acquisition of <see cref="AcquireCommand" /> fires.
        /// </summary>
        public bool LaserArmed
        {
            get { return _laserArmed; }
            set
            {
                _laserArmed = value;
                OnPropertyChanged("LaserArmed");
            }
        }

        /// <summary>
        /// Gets or sets the smart tip on the spectrometer, read at connection.
        /// </summary>
        public SmartTip SmartTip
        {
            get { return _smartTip; }
            set
            {
                _smartTip = value;
                OnPropertyChanged("SmartTip");
            }
        }

        /// <summary>
        /// Gets whether the engineering configuration grants the advanced interface.
        /// </summary>
        public bool EngJsonAvailable { get; private set; }

        public bool IsVelvivel { get; set; }

        /// <summary>
        /// Gets whether the spectrometer's laser is of class 3B (it reports class 3), which may run the operating
        /// procedures of the point-and-shoot tips.
        /// </summary>
        public bool LaserClass3B
        {
            get { return Spectrometer.LaserClass == 3; }
        }

        public SpectrometerType SpectrometerType { get; private set; }

        public string Model { get; private set; }

        public string SerialNumber { get; private set; }

        public string StjLibraryVersion { get; private set; }

        public string KernelVersion { get; private set; }

        public string MqxVersion { get; private set; }

        public string VcommVersion { get; private set; }

        public string WagonHoundVersion { get; private set; }

        public SamplesViewModel SamplesViewModel { get; set; }

        public DataCharts AcquisitionDataChart { get; set; }

        private bool IsReady
        {
            // The device's own busy state and the program's jobs are checked separately; either
            // one blocks the commands.
            get { return IsConnected && !Spectrometer.IsBusy && !IsDeviceBusy; }
        }

        #endregion

        #region Connection

        /// <summary>
        /// Connect the spectrometer on a COM port (its name, or a caption ending with it); a failure is shown.
        /// </summary>
        public async void ConnectDevice(string comPort)
        {
            // Set before the new device is made, so the commands are disabled for the whole
            // connection.
            IsDeviceBusy = true;
            // A new device for each connection, so nothing from an earlier connection carries
            // over.
            Spectrometer = new TorratraDevice(_userSettings, _specializedDevicesSettings);
            var err = await Spectrometer.Connect(new ERR(false), comPort);
            if (!err.IsAnError)
            {
                // only a Linux device reads its smart tip
                SmartTip = Spectrometer._iAcquisition is Linux
                    ? await Task.Run(() => SpectrometerController.Current.GetSmartTip())
                    : new SmartTip();
            }
            else
            {
                // After a failure, the partly connected device is replaced by a fresh one.
                Spectrometer = new TorratraDevice(_userSettings, _specializedDevicesSettings);
                ShowError(err);
            }

            // Runs on both paths; after a failure it shows the fresh device's empty identity.
            ShowIdentity();
            IsDeviceBusy = false;
            // Raised after IsDeviceBusy is cleared, so handlers see the device free.
            DeviceConnectionEvent.RaiseInvoked();
            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// Disconnect the spectrometer; the device's libraries leave the library view model it is given, if any.
        /// </summary>
        public async void DisconnectDevice(object param)
        {
            // Runs even when not connected; a null parameter clears no groups but still resets
            // ListedLibrariesFlag.
            ClearDeviceLibraries(param as SpectrumViewModel);
            if (IsConnected)
            {
                IsDeviceBusy = true;
                await Spectrometer.Disconnect(new ERR(false));
                IsDeviceBusy = false;
            }

            // Laser arming is cleared, so the user has to arm again after reconnecting.
            Spectrometer = new TorratraDevice(_userSettings, _specializedDevicesSettings);
            SmartTip = new SmartTip();
            LaserArmed = false;
            ShowIdentity();
            DeviceConnectionEvent.RaiseInvoked();
            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// Hand the spectrometer back to its own control and end the program.
        /// </summary>
        public async void CloseApplication(object param)
        {
            if (IsConnected)
            {
                // Awaited before Shutdown, so the device is released before the program ends.
                await Spectrometer.Disconnect(new ERR(false));
            }

            Application.Current.Shutdown();
        }

        private void ShowIdentity()
        {
            Model = Spectrometer.Model;
            SerialNumber = Spectrometer.SerialNumber;
            SpectrometerType = Spectrometer.SpectrometerType;
            StjLibraryVersion = Spectrometer.StjLibraryVersion;
            KernelVersion = Spectrometer.KernelVersion?.ToString();
            MqxVersion = Spectrometer.MqxVersion?.ToString();
            VcommVersion = Spectrometer.VcommVersion?.ToString();
            WagonHoundVersion = Spectrometer.WagonHoundVersion?.ToString();
            // A null name signals every property, as the identity setters raise nothing
            // themselves.
            OnPropertyChanged(null);
        }

        #endregion

        #region Safety and acquisition

        /// <summary>
        /// Ask the spectrometer whether its interlock is set (<see cref="SafetyInterlock" /> shows when it is not). It
        /// runs on the thread pool, as callers wait for it on the UI thread.
        /// </summary>
        public Task<ERR> CheckLaserSafety()
        {
            return Task.Run(async () =>
            {
                var err = await Spectrometer.InterlockStatus(new ERR(false));
                // Any error from the query, not only a set interlock, counts as the interlock and
                // shows the spectrometer error.
                SafetyInterlock = err.IsAnError;
                return err;
            });
        }

        public RecordHandler LocalRecordHandler { get; private set; }

        /// <summary>
        /// Gets or sets the number the next auto-saved acquisition gets.
        /// </summary>
        public int AcquisitionAutoSaveCount
        {
            get { return _acquisitionAutoSaveCount; }
            set
            {
                _acquisitionAutoSaveCount = value;
                OnPropertyChanged("AcquisitionAutoSaveCount");
            }
        }

        public bool AcquisitionPaneExpanded
        {
            get { return _acquisitionPaneExpanded; }
            set
            {
                _acquisitionPaneExpanded = value;
                OnPropertyChanged("AcquisitionPaneExpanded");
            }
        }

        public int LaserPower { get; set; }

        public RasterPower RasterPower { get; set; }

        public bool Referencing { get; set; }

        public bool Baselined { get; set; }

        public bool AutoIntegration { get; set; }

        public double IntegrationTime { get; set; }

        /// <summary>
        /// Gets or sets the highest intensity of the spectrum shown.
        /// </summary>
        public float MaxAmplitude
        {
            get { return _maxAmplitude; }
            set
            {
                _maxAmplitude = value;
                OnPropertyChanged("MaxAmplitude");
            }
        }

        /// <summary>
        /// Take the acquisition settings the user keeps as the ones the acquisitions use.
        /// </summary>
        public void InitializePersistentAcquisitionSettings(AcquisitionSettings settings)
        {
            IntegrationTime = settings.IntegrationTime;
            AutoIntegration = settings.AutoIntegration;
            LaserPower = settings.LaserPower;
            // The kept boolean becomes the RasterPower value whose name is sent with the
            // acquisition.
            RasterPower = settings.RasterPower ? RasterPower.On : RasterPower.Off;
            Referencing = settings.Referencing;
            Baselined = settings.Baseline;
            AcquisitionPaneExpanded = settings.AcquisitionPaneExpanded;
            // A null name refreshes all bindings, since most of these setters raise nothing.
            OnPropertyChanged(null);
        }

        /// <summary>
        /// Gets the command that takes a spectrum with the acquisition settings (matched against the device's
        /// libraries when the user's settings ask), auto-saved by the device when they ask, adds it to the recent
        /// acquisitions of the workspace it is given (a <see cref="SpectrumViewModel" />), shows it and correlates it
        /// against the local library selected.
        /// </summary>
        public RelayCommand<object> AcquireCommand { get; private set; }

        private bool CanAcquire(object o)
        {
            return IsReady && LaserArmed;
        }

        private async void Acquire(object param)
        {
            // Checked before every acquisition, even when armed; on error nothing fires and the
            // error is shown below.
            var err = await CheckLaserSafety();
            if (!err.IsAnError)
            {
                IsDeviceBusy = true;
                // This raises LaserFiringEvent before the device starts.
                IsLaserFiring = true;
                // The error of each step is passed into the next.
                err = await Spectrometer.InitiateAcquisition(err, LaserPower, RasterPower.ToString(), Referencing, true,
                    Baselined, AutoIntegration, 1, 0, IntegrationTime, IntegrationTime, false);
                err = await Spectrometer.StartAcquisition(err, _userSettings.AcquisitionSettings.Matching);
                // Cleared only after StartAcquisition returns, even if it failed.
                IsLaserFiring = false;
                IsDeviceBusy = false;
            }

            // Read on every path. A null spectrum is shown as an error with err's code and
            // message.
            var spectrum = Spectrometer.LastStoredAcquisition;
            if (err.IsAnError || spectrum == null)
            {
                ShowError(err);
            }
            else
            {
                var workspace = param as SpectrumViewModel;
                // With no workspace, or one without the recent group, the index is -1 and the
                // spectrum is only shown and correlated.
                var index = workspace?.Has(_recentAcquisitions) ?? -1;
                if (index >= 0)
                {
                    workspace.Child(index).AddChild(spectrum);
                }

                MaxAmplitude = spectrum.Intensities.Max();
                AcquisitionDataChart?.ClearAllSeries();
                AcquisitionDataChart?.AddSeries(spectrum, XaxisTitles.Wavenumber);
                // The current items become just this spectrum before correlating.
                _localLibraryVm.CurrentSpectrumItems = new List<SpectrumItem> { spectrum };
                if (_localLibraryVm.CanCorrelateCurrentItemsAgainstSelectedLibrary(null))
                {
                    _localLibraryVm.CorrelateCurrentItemsAgainstSelectedLibrary(null);
                }

                // Counted again, as the device may have auto-saved this acquisition.
                UpdateAutoSaveCount();
            }

            // Runs on both paths, so AcquireCommand is re-enabled after a failure too.
            CommandManager.InvalidateRequerySuggested();
        }

        private async void UpdateAutoSaveCount()
        {
            AcquisitionAutoSaveCount = await LocalRecordHandler.GetAutoSaveSingleFileCount(_userSettings.AutoSaveSettings);
        }

        #endregion

        #region Terminal

        /// <summary>
        /// Gets the outcome of the last <see cref="TerminalExecuteMethod" />.
        /// </summary>
        public string TerminalExecutionResponse
        {
            get { return _terminalExecutionResponse; }
            private set
            {
                _terminalExecutionResponse = value;
                OnPropertyChanged("TerminalExecutionResponse");
            }
        }

        /// <summary>
        /// Send a command to the spectrometer as typed.
        /// </summary>
        /// <param name="text">The command</param>
        /// <param name="timeout">The seconds the device may take beyond the usual</param>
        /// <returns>The device's reply, with its prompt; empty when none came</returns>
        public async Task<string> TerminalSendText(string text, float timeout)
        {
            // Blank text is not sent, and the device is not marked busy.
            if (string.IsNullOrWhiteSpace(text))
            {
                return string.Empty;
            }

            IsDeviceBusy = true;
            // The timeout is in seconds, sent as milliseconds: 2.5 becomes 2500.
            var reply = await Spectrometer.BaseSendCommandGetStdTerminatedResponse(new ERR(false), text.Trim(), (int)(timeout * 1000));
            IsDeviceBusy = false;
            if (reply.Item1.IsAnError)
            {
                // The error is only logged, not shown; whatever reply came is still returned.
                reply.Item1.LogError();
            }

            return reply.Item2 ?? string.Empty;
        }

        /// <summary>
        /// Run a device function by name; its outcome becomes <see cref="TerminalExecutionResponse" />.
        /// </summary>
        public async Task TerminalExecuteMethod(TerminalMethods method)
        {
            IsDeviceBusy = true;
            var err = new ERR(false);
            // It stays empty for functions that return no text.
            var result = string.Empty;
            switch (method)
            {
                case TerminalMethods.LaserPowerOn:
                    err = await Spectrometer._iAcquisition.LaserPowerOn(err);
                    break;
                case TerminalMethods.LaserPowerOff:
                    err = await Spectrometer._iAcquisition.LaserPowerOff(err);
                    break;
                case TerminalMethods.InterlockStatus:
                    err = await Spectrometer.InterlockStatus(err);
                    break;
                case TerminalMethods.TerminateAcquisition:
                    err = await Spectrometer._iAcquisition.TerminateAcquisition(err);
                    break;
                case TerminalMethods.ListUserLibraries:
                    err = await Spectrometer.ListUserLibraries(err);
                    // Enabled libraries come first, then disabled ones, one per line.
                    result = string.Join("\r\n", Spectrometer.EnabledLibraryList.Concat(Spectrometer.DisabledLibraryList));
                    break;
                case TerminalMethods.QcReport:
                    // Run on the thread pool, as GetQcReport returns only when the report is
                    // complete.
                    result = await Task.Run(() => GetQcReport());
                    break;
            }

            IsDeviceBusy = false;
            // For example "LaserPowerOff: OK" followed by an empty line, or the method with the
            // error code and message.
            TerminalExecutionResponse = err.IsAnError
                ? string.Format("{0}: {1} {2}", method, err.ErrorCode, err.ErrorMessage)
                : string.Format("{0}: OK\r\n{1}", method, result);
        }

        /// <summary>
        /// The QC report of the spectrometer (a Linux device's; empty for any other).
        /// </summary>
        public string GetQcReport()
        {
            return Spectrometer.GetQcReport(false);
        }

        #endregion

        #region User libraries

        /// <summary>
        /// Gets whether the device's libraries have been listed since the connection.
        /// </summary>
        public bool ListedLibrariesFlag { get; private set; }

        /// <summary>
        /// Gets the command that lists the device's user libraries, enabled and disabled, as the groups of the library
        /// view model it is given.
        /// </summary>
        public RelayCommand<object> ListUserLibrariesCommand { get; private set; }

        private async void ListUserLibraries(object param)
        {
            var libraryVm = param as SpectrumViewModel;
            // Nothing is sent to the device without a view model to fill.
            if (libraryVm == null)
            {
                return;
            }

            IsDeviceBusy = true;
            var err = await Spectrometer.ListUserLibraries(new ERR(false));
            IsDeviceBusy = false;
            if (err.IsAnError)
            {
                ShowError(err);
                return;
            }

            // The earlier device groups are removed first, so listing again does not duplicate
            // them.
            ClearDeviceLibraries(libraryVm);
            // Device groups are made not local, so ClearDeviceLibraries removes them and the
            // download and delete methods accept them.
            Spectrometer.EnabledLibraryList.ForEach(x => libraryVm.AddChild(new SpectrumGroup(-1, x, "N/A", true, false)));
            Spectrometer.DisabledLibraryList.ForEach(x => libraryVm.AddChild(new SpectrumGroup(-1, x, "N/A", false, false)));
            ListedLibrariesFlag = true;
            OnPropertyChanged("ListedLibrariesFlag");
            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// Download the spectra of a device library into a local group of the same name.
        /// </summary>
        /// <param name="localLibraryVm">Where the group goes</param>
        /// <param name="group">The device's library</param>
        /// <param name="replace">Whether to refill a local group of that name, rather than add another</param>
        public async void DownLoadLibrarySpectra(SpectrumViewModel localLibraryVm, SpectrumGroup group, bool replace)
        {
            // A local group is not a device library and has nothing to download.
            if (group == null || group.Local)
            {
                return;
            }

            IsDeviceBusy = true;
            var err = await Spectrometer.ListUserLibraryContents(new ERR(false), group.GroupName, group.Enabled);
            // On error the list is empty and the loop does not run.
            var files = err.IsAnError ? new List<string>() : Spectrometer.CurrentUserLibraryContents;
            var spectra = new List<SpectrumItem>();
            // It stops at the first failed download, and the spectra gathered so far are discarded
            // below.
            for (var i = 0; i < files.Count && !err.IsAnError; i++)
            {
                err = await Spectrometer.DownloadUserSpectra(err, group.GroupName, files[i], group.Enabled);
                if (!err.IsAnError)
                {
                    spectra.AddRange(Spectrometer.LastDownloadedSpectraList);
                }

                // With 4 files the progress goes 25, 50, 75, 100.
                _progressStatus.UpdateProgress(100.0 * (i + 1) / files.Count, group.GroupName);
            }

            // Always ends at 100 with no text, even after an error or with no files.
            _progressStatus.UpdateProgress(100, string.Empty);
            IsDeviceBusy = false;
            if (err.IsAnError)
            {
                ShowError(err);
                return;
            }

            // Without replace, or with no local group of that name, a new group is added.
            var index = replace ? localLibraryVm.Has(group.GroupName) : -1;
            var local = index >= 0 ? localLibraryVm.Child(index) : new SpectrumGroup(-1, group.GroupName, "N/A", true, true);
            // An existing group loses its old spectra before the download refills it.
            local.ClearSpectra();
            spectra.ForEach(local.AddChild);
            if (index < 0)
            {
                localLibraryVm.AddChild(local);
            }
        }

        /// <summary>
        /// Put a group of the local library on the device as a user library of its name, which the device's libraries
        /// in the library view model then list.
        /// </summary>
        public async void UploadNewLibrary(SpectrumViewModel libraryVm, SpectrumViewModel localLibraryVm, SpectrumGroup group)
        {
            // Only a group of the given local library is uploaded.
            if (group == null || !localLibraryVm.Groups.Contains(group))
            {
                return;
            }

            // A name already in the library view model, local or device, is refused before
            // anything is sent.
            if (libraryVm.Has(group.GroupName) >= 0)
            {
                _messageWindows.MksMessageOkay(WpfDialogStrings.LibraryInvalidName, WpfDialogStrings.LibraryExists);
                return;
            }

            IsDeviceBusy = true;
            var err = await Spectrometer.UploadUserLibrary(new ERR(false), group.GroupName, group.Spectra);
            IsDeviceBusy = false;
            if (err.IsAnError)
            {
                ShowError(err);
                return;
            }

            // Added as an enabled device group, without listing the device again.
            libraryVm.AddChild(new SpectrumGroup(-1, group.GroupName, "N/A", true, false));
        }

        /// <summary>
        /// Delete a device library (a group of the library view model), when the user agrees.
        /// </summary>
        public async void DeleteUserLibrary(object param, SpectrumViewModel libraryVm)
        {
            var group = param as SpectrumGroup;
            // The confirmation is asked only for a device group.
            if (group == null || group.Local
                || !_messageWindows.MksMessageOkayCancel(WpfDialogStrings.LibraryDelete, WpfDialogStrings.LibraryDeleteQuestion))
            {
                return;
            }

            IsDeviceBusy = true;
            var err = await Spectrometer.DeleteLibrary(new ERR(false), group.GroupName, group.Enabled);
            IsDeviceBusy = false;
            if (err.IsAnError)
            {
                ShowError(err);
                return;
            }

            // Looked up after the deletion, as the groups may have changed while awaiting.
            var index = libraryVm.Groups.IndexOf(group);
            if (index >= 0)
            {
                libraryVm.RemoveChild(index);
            }
        }

        private void ClearDeviceLibraries(SpectrumViewModel libraryVm)
        {
            // Runs backwards, so a removal does not shift the groups still to visit; a null view
            // model gives no passes.
            for (var i = (libraryVm?.ChildCount() ?? 0) - 1; i >= 0; i--)
            {
                if (!libraryVm.Child(i).Local)
                {
                    libraryVm.RemoveChild(i);
                }
            }

            // Reset even when nothing was removed; no change notification is raised here.
            ListedLibrariesFlag = false;
        }

        #endregion

        private void ShowError(ERR err)
        {
            // Logged and then shown to the user.
            SystemLogger.Warn(_logger, string.Format("{0} {1}", err.ErrorCode, err.ErrorMessage));
            _messageWindows.MksMessageOkay(ViewModelStrings.SpectrometerError,
                string.Format(ViewModelStrings.SpectrometerErrorMessage, err.ErrorCode, err.ErrorMessage));
        }
    }
}
