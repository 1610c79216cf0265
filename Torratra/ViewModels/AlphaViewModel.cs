/*
 * Builds and owns the main window's view-model graph: it creates the spectrometer, spectrum,
 * library, settings, service-portal and helper view models, links them to shared charts and to
 * each other, and exposes the relay commands the window binds to. The constructor sets up only the
 * dialog service and the compliance main area; SetSettings must run before any command handler,
 * because nearly all of them go through _windowManager or child view models that only SetSettings
 * creates. GlobalParams.IsVelvivel picks one of two wiring paths: compliance, operating-procedure
 * and sample view models plugged into the compliance main area, or a PeakWindow with an
 * acquisitions view model. Grid selection handlers send the selected spectrum items to the
 * acquisition chart, to library correlation in LocalLibraryVm and to the spectral info panel.
 * Terminal and script handlers send text to the spectrometer, all sharing the mutable
 * _commandTimeout.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;

using System.Windows;
using System.Windows.Controls;

using Torratra.Common;
using Controllers;
using Torratra.DataTypes;
using Torratra.DataTypes.UserSettings;
using Torratra.Helpers;
using Torratra.Instruments.Devices;
using Torratra.Records;
using Torratra.ViewModels.MainArea;
using WpfComponents.ApplicationWindows;
using WpfComponents.BaseWpfDecorators;
using WpfComponents.Menus;

namespace Torratra.ViewModels
{
    /// <summary>
    /// Only ComplianceMainArea and MainAreaUserControl raise change notifications through
    /// OnPropertyChanged. The child view-model and command properties are plain auto-properties, so
    /// assigning them raises no PropertyChanged event.
    /// </summary>
    public class AlphaViewModel : ViewModelBase, IMainViewModel
    {
        #region Constants
        /// <summary>
        /// Source name passed to SystemLogger by the script handlers and the driver installer when
        /// they log failures.
        /// </summary>
        private const string _logger = "Torratra.ViewModels.AlphaViewModel";

        /// <summary>
        /// Shared helper used by CanCopySpectraInit and CanSaveFile to decide whether a
        /// multi-select grid selection can be acted on.
        /// </summary>
        private readonly CanExecuteFunctions _canExecuteFunctions = new CanExecuteFunctions();
        #endregion

        #region Private Fields
        /// <summary>
        /// One dialog service, created in the constructor and passed to the compliance main area,
        /// compliance, operating-procedures and samples view models.
        /// </summary>
        private MvvmDialogs.IDialogService dialogService;

        /// <summary>
        /// Created in SetSettings; InstallDeviceDrivers uses it for the yes/continue prompt, while
        /// its other message boxes go through the static OKBox.
        /// </summary>
        private MetroMesssageBox _messageBox;

        private ComplianceMainAreaViewModel _complianceMainArea;

        /// <summary>
        /// Set in SetSettings. Every open/close window handler and the script progress dialog go
        /// through it, so those commands hit a null reference if they run before SetSettings.
        /// </summary>
        public WindowController _windowManager;

        /// <summary>
        /// Seconds passed to every TerminalSendText call. CommandTimeout edits it as text, and
        /// LoadScript and ExecuteScript overwrite it per command from the script's timeout list, so
        /// the last script timeout stays in effect afterwards.
        /// </summary>
        private float _commandTimeout = 20.0f; // Seconds

        /// <summary>
        /// Loads command scripts for LoadScript and ExecuteScript; CreateDesktopSupportFile
        /// declares a local RecordHandler of the same name, which hides this field inside that
        /// method.
        /// </summary>
        private RecordHandler _recordHandler;

        private UserControl _mainAreaUserControl;

        #endregion

        #region Construction

        /// <summary>
        /// Creates only the dialog service and the compliance main area here; all other child view
        /// models and every command are built later in SetSettings.
        /// </summary>
        public AlphaViewModel()
        {
            dialogService = new MvvmDialogs.DialogService();
            // Assigned through the property setter, so a ComplianceMainArea change notification is
            // raised.
            ComplianceMainArea = new ComplianceMainAreaViewModel(dialogService);
        }

        /// <summary>
        /// Can be called any time after construction, because ComplianceMainArea already exists
        /// once the constructor returns; it does not depend on SetSettings.
        /// </summary>
        public void InitializeEvents()
        {
            ComplianceMainArea.InitializeEvents();
        }


        #endregion

        #region Public properties

        /// <summary>
        /// Created only in the Velvivel branch of SetSettings, so it stays null in standalone mode.
        /// </summary>
        public SamplesViewModel SamplesVm { get; set; }

        /// <summary>
        /// First set in SetSettings, then replaced with a new, initialized instance each time
        /// OpenLineScanStepperWindow runs.
        /// </summary>
        public LineControlViewModel LineScanVM { get; set; }

        public ComplianceMainAreaViewModel ComplianceMainArea
        {
            get { return _complianceMainArea; }
            set
            {
                _complianceMainArea = value;
                OnPropertyChanged("ComplianceMainArea");
            }
        }

        /// <summary>
        /// Wires the whole graph, and the order of construction matters. LocalLibraryVm must exist
        /// before SpectrometerVm, which receives it. SpectrometerVm must exist before the
        /// line-scan, diagnostics, quality-control, service-portal and connection view models.
        /// SettingsVm must exist before ConnectionVm reads its UserInterfaceSettingsVm. The
        /// Velvivel view models must exist before the listener and user-control block near the end.
        /// </summary>
        public void SetSettings(Application app, UserSettings userSettings, EngineeringConfiguration engineeringConfiguration,
            SpecializedDevicesSettings specializedDevicesSettings)
        {
            //Initialize the userSettings
            UserSettings = userSettings;

            //create the main window view model
            MainWindowVm = new MainWindowViewModel();
            // Kept in _messageBox for the Windows 8 prompt in InstallDeviceDrivers.
            _messageBox = new MetroMesssageBox();

            //initialize the engineering configuration factory overrides.
            EngineeringConfiguration = engineeringConfiguration;

           

            // OpenMixtureAnalysis and OpenSpectralProcessingWindow run the same two
            // window-controller calls, so both commands open the spectral processing window.
            OpenMixtureAnalysisCommand = new RelayCommand<object>(OpenMixtureAnalysis);

            //open the correct form it is stand alone or velvivel
            MainWindowVm.LibraryDataChart = new DataCharts();
            // In standalone mode _mainWindow is later cast to PeakWindow, so in that mode the
            // controller must have produced a PeakWindow or the cast throws InvalidCastException.
            var windowManager = new WindowController(app, GlobalParams.IsVelvivel);


            _windowManager = windowManager;
            _recordHandler = new RecordHandler();
            // Makes this view model the binding root of the main window; the commands and child
            // view models that bindings resolve against are assigned after this line.
            windowManager._mainWindow.DataContext = this;

            // One progress status object, passed to SpectrometerVm and, in Velvivel mode, to
            // SamplesVm.
            ProgressStatusMenuVm = new ProgressStatus();
            // Configure the external UserControls
            SpecializedDevicesVm = new SpecializedDevicesViewModel(specializedDevicesSettings);

            // Library-flavoured SpectrumViewModel (first argument true), created before
            // SpectrometerVm because the spectrometer view model takes it as a constructor
            // argument.
            LocalLibraryVm = new SpectrumViewModel(true, windowManager.MessageWindows); 


            // SpectrometerVm is the hub that most later view models, commands and CanExecute
            // checks read from.
            SpectrometerVm = new SpectrometerViewModel(UserSettings, specializedDevicesSettings, LocalLibraryVm, engineeringConfiguration, windowManager.MessageWindows, ProgressStatusMenuVm);

            LineScanVM = new LineControlViewModel(SpectrometerVm);

            // Acquisition-flavoured SpectrumViewModel (first argument false); it receives the
            // Recent_Acquisitions group and backs OpenSpectra and DataItemsChecked.
            SpectrumVm = new SpectrumViewModel(false, windowManager.MessageWindows);
            PreferencesVm = new PreferencesWindowViewModel();
            RecordsVm = new RecordsViewModel();
            // A third SpectrumViewModel, separate from LocalLibraryVm; DisconnectDevice,
            // UploadNewLibrary and DeleteUserLibrary pass this one to the spectrometer view model.
            LibraryVm = new SpectrumViewModel(true, windowManager.MessageWindows);
            DirectoryVm = new DirectoryWindowViewModel();
            DiagnosticsVm = new DiagnosticsViewModel(SpectrometerVm, windowManager.MessageWindows);
            SpectralInfoVm = new SpectralInfoViewModel();
            QualityControlVm = new QualityControlViewModel(SpectrometerVm, windowManager.MessageWindows);
            ServicePortalVm = new ServicePortalViewModel(this.SpectrometerVm, this.MainWindowVm, windowManager.MessageWindows);
            SettingsVm = new SettingsViewModel(UserSettings);
            // Needs SettingsVm from the previous line and the main window from the controller.
            ConnectionVm = new ConnectionWindowViewModel(SpectrometerVm, _windowManager._mainWindow, SettingsVm.UserInterfaceSettingsVm);

            // Checking and unchecking the library overlay both call UpdateLibraryChart, which
            // receives the command parameter in either case.
            OverlayLibraryCheckedCommand = new RelayCommand<object>(LocalLibraryVm.UpdateLibraryChart);
            OverlayLibraryUnCheckedCommand = new RelayCommand<object>(LocalLibraryVm.UpdateLibraryChart);

            // Where a second argument is given it is the CanExecute predicate; commands without
            // one are always enabled.
            CopySpectraInitCommand = new RelayCommand<object>(CopySpectraInit, CanCopySpectraInit);
            CopySpectraCommand = new RelayCommand<object>(CopySpectra, CanCopySpectra);
            CloseDirectoryWindowCommand = new RelayCommand<object>(CloseDirectoryWindow);
            DisconnectDeviceCommand = new RelayCommand<object>(DisconnectDevice, CanDisconnect);
            TerminalSendCommand = new RelayCommand<object>(TerminalSend, CanTerminalSend);
            DropFilesAcquisitionDataChartCommand = new RelayCommand<object>(DropFilesAcquisitionDataChart);
            TerminalExecuteMethodSendCommand = new RelayCommand<object>(TerminalExecuteMethodSend, CanTerminalExecuteMethodSend);
            OverlayCheckedCommand = new RelayCommand<object>(OverlayChecked);
            AcquisitionDataGridCheckedCommand = new RelayCommand<object>(AcquisitionDataGridChecked, CanAcquisitionDataGridChecked);
            LeftClickCommand = new RelayCommand<object>(LeftClick);
            DownloadSpectraCommand = new RelayCommand<object>(DownloadSpectra, CanDownloadSpectra);
            OverlayUnCheckedCommand = new RelayCommand<object>(OverlayUnChecked);
            // A left click in the library contents grid also just redraws the library chart
            // through LocalLibraryVm.
            LeftClickLibraryContentsCommand = new RelayCommand<object>(LocalLibraryVm.UpdateLibraryChart);
            UploadNewLibraryCommand = new RelayCommand<object>(UploadNewLibrary, CanUploadNewLibrary);
            DeleteUserLibraryCommand = new RelayCommand<object>(DeleteUserLibrary, CanDeleteUserLibrary);
            InstallDeviceDriversCommand = new RelayCommand<object>(InstallDeviceDrivers);

            LaserArmedCommand = new RelayCommand<object>(LaserArmed, CanLaserArmed);

            SpectralInfoCommand = new RelayCommand<object>(OpenSpectralInfo, CanOpenSpectralInfo);
            CloseSpectralInfoCommand = new RelayCommand<object>(CloseSpectralInfo);

            // Reuses CanTerminalSend, so software info is enabled only when a spectrometer is
            // connected and neither it nor the device view model is busy; LoadScript and
            // ExecuteScript use the same rule.
            SoftwareInfoCommand = new RelayCommand<object>(OpenSoftwareInfo, CanTerminalSend);

            OpenAboutWindowCommand = new RelayCommand<object>(OpenAboutWindow);
            OpenManualCommand = new RelayCommand<object>(OpenManual);
            OpenTutorialCommand = new RelayCommand<object>(OpenTutorial);
            OpenSettingsWindowCommand = new RelayCommand<object>(OpenSettingsWindow);
            OpenProfilerWindowCommand = new RelayCommand<object>(OpenProfilerWindow);
            OpenDrsWindowCommand = new RelayCommand<object>(OpenDrsWindow);
            SaveAllSpecializedDevicesCommand = new RelayCommand<object>(SaveAllSpecializedDevices);
            DeleteProfilerExperimentCommand = new RelayCommand<object>(DeleteProfilerExperiment);
            LoadScriptCommand = new RelayCommand<object>(LoadScript, CanTerminalSend);
            ExecuteScriptCommand = new RelayCommand<object>(ExecuteScript, CanTerminalSend);

            OpenSpectraCommand = new RelayCommand<object>(OpenSpectra);
            SaveSpectraCommand = new RelayCommand<object>(SaveSpectra, CanSaveFile);

            SaveUserSettingsCommand = new RelayCommand<object>(SaveUserSettings);

            OpenSpectralProcessingWindowCommand = new RelayCommand<object>(OpenSpectralProcessingWindow);
            OpenDualStepperWindowCommand = new RelayCommand<object>(OpenDualStepperWindow);
            // Enabled only when a spectrometer exists and has a non-null LineScanAcquisition; the
            // null-conditional makes a missing Spectrometer compare equal to null, so the result
            // is false.
            OpenLineScanStepperWindowCommand = new RelayCommand<object>(OpenLineScanStepperWindow, o => SpectrometerVm.Spectrometer?.LineScanAcquisition != null);

            SetReportImageCommand = new RelayCommand<object>(SetReportImage);

            CreateDestktopSupportFileCommand = new RelayCommand<object>(CreateDesktopSupportFile);

            //Add The TODAY Group to the Acquisition Data
            SpectrumVm.AddChild(new SpectrumGroup(-1, "Recent_Acquisitions", "N/A", true, true)); // Add to the methods list

            // Runs after the Recent_Acquisitions group (id -1) has been added to SpectrumVm. In
            // standalone mode the acquisition chart comes from the PeakWindow, and the library
            // chart created earlier is handed to the window.
            if (!GlobalParams.IsVelvivel)
            {
                var peakWindow = (PeakWindow)windowManager._mainWindow;
                MainWindowVm.AcquisitionDataChart = peakWindow.GetAcquisitionChart();
                peakWindow.SetCharts(MainWindowVm.LibraryDataChart);
            }

            //load/initialize compliance if Velvivel
            if (GlobalParams.IsVelvivel)
            {
                // Velvivel mode builds the compliance view model on the ComplianceController
                // singleton and immediately opens its login window.
                ComplianceVm = new ComplianceViewModel(ComplianceController.Singleton(), windowManager.MessageWindows,
                   SpectrometerVm, dialogService);
                ComplianceVm.OpenLoginWindow(null);
                // EngineeringMode is copied from SpectrometerVm.EngJsonAvailable at this moment,
                // so a later change to that flag is not reflected here.
                OpVm = new OperatingProceduresViewModel(windowManager._mainWindow, windowManager.MessageWindows, dialogService) { EngineeringMode = SpectrometerVm.EngJsonAvailable, SpectrometerVm = SpectrometerVm };

                SamplesVm = new SamplesViewModel(windowManager._mainWindow, windowManager.MessageWindows, SpectrometerVm, ProgressStatusMenuVm, dialogService) ;
                // Gives the spectrometer view model a back-reference to the samples view model it
                // was just passed into.
                SpectrometerVm.SamplesViewModel = SamplesVm;
                //Cross-over
                ComplianceVm.LibraryManagerVm.SamplesAvailableList = SamplesVm.Samples;
                // The library manager and the training-set manager both take SamplesVm.Samples as
                // their available list, and operating procedures take the training-set manager's
                // libraries.
                ComplianceVm.TrainingSetManagerVm.SamplesAvailableList = SamplesVm.Samples;
                OpVm.TrainingSetsAvailableList = ComplianceVm.TrainingSetManagerVm.Libraries;
            }

            // Created in both modes, after the optional Velvivel block.
            HelpVm = new HelpViewModel(SpectrometerVm, windowManager.MessageWindows);

            // Configure cross-links between ViewModels
            SpectrometerVm.AcquisitionDataChart = MainWindowVm.AcquisitionDataChart;
            // The spectrometer and acquisition spectrum view models share
            // MainWindowVm.AcquisitionDataChart, which this method assigns only in standalone
            // mode.
            SpectrumVm.AcquisitionDataChart = MainWindowVm.AcquisitionDataChart;
            LocalLibraryVm.LibraryDataChart = MainWindowVm.LibraryDataChart;

            // Copies the global mode flag into the spectrometer view model.
            SpectrometerVm.IsVelvivel = GlobalParams.IsVelvivel;

            // VelvivelRaman specific bindings
            if(GlobalParams.IsVelvivel)
            {
                // Subscribes the compliance main area to laser, sync, service-portal and
                // audit-trail events; it reads ComplianceVm, OpVm and SamplesVm, so it must run
                // after the earlier Velvivel block.
                ComplianceMainArea.Navigator.LaserFiringListner(SpectrometerVm.LaserFiringEvent);
                ComplianceMainArea.SyncListener(ComplianceVm.SyncEvent);
                ComplianceMainArea.SyncFinishListener(ComplianceVm.SyncSummaryVm.SyncLeaveEvent);
                ComplianceMainArea.ServicePortalListener(ServicePortalVm.ServicePortalLogin);
                ComplianceMainArea.OpenAuditTrailListener(ComplianceVm.OpenAuditTrailEvent);
                ComplianceMainArea.LeaveAuditTrailListener(ComplianceVm.EventViewerVm.LeaveAuditTrailEvent);
                // Login and logout events from the users controller drive UserLoginHandler and
                // UserLogoutHandler through weak subscriptions.
                this.UserLoginListener(ComplianceController.Singleton().UsersController.SuccessfulLogin);
                this.UserLogoutListener(ComplianceController.Singleton().UsersController.LogoutEvent);

                // Hands each view model's user control to the compliance main area so it can
                // switch between them as content.
                ComplianceMainArea.LoginUc = ComplianceVm.LoginTabContent;
                ComplianceMainArea.SamplesUc = SamplesVm.Content;
                ComplianceMainArea.LibManagerUc = ComplianceVm.LibraryManagerVm.ManagerUc;
                ComplianceMainArea.LibViewerUc = ComplianceVm.LibraryManagerVm.ViewerUc;
                ComplianceMainArea.LibSamplesUc = ComplianceVm.LibraryManagerVm.SamplesUc;

                ComplianceMainArea.TrainingSetManagerUc = ComplianceVm.TrainingSetManagerVm.ManagerUc;
                ComplianceMainArea.TrainingSetViewerUc = ComplianceVm.TrainingSetManagerVm.ViewerUc;
                ComplianceMainArea.TrainingSetSamplesUc = ComplianceVm.TrainingSetManagerVm.SamplesUc;
                ComplianceMainArea.OpManagerUc = OpVm.OpManagerUc;
                ComplianceMainArea.OpViewerUc = OpVm.OpViewerUc;
                ComplianceMainArea.SyncSummaryUc = ComplianceVm.SyncSummaryVm.SyncSummaryUc;
                // The service portal control binds to this view model, so its terminal and script
                // buttons resolve to the commands defined here.
                ServicePortalVm.ServicePortalUc.DataContext = this;
                ComplianceMainArea.ServicePortalUc = ServicePortalVm.ServicePortalUc;
                ComplianceMainArea.AuditTrailUc = ComplianceVm.EventViewerVm.EventViewerUc;

            }
            else //non-Velvivel configurations
            {
                // Only standalone mode has an acquisitions view model; it shares the acquisition
                // chart and the local library.
                AcquisitionsVm = new AcquisitionsViewModel(MainWindowVm.AcquisitionDataChart, LocalLibraryVm);
            }

            // Built last; in Velvivel mode AcquisitionsVm has never been assigned, so null is
            // passed.
            SpectralProcessingVm = new SpectralProcessingViewModel(SpectrumVm, LocalLibraryVm, SpectrometerVm, AcquisitionsVm) {AcquisitionDataChart = MainWindowVm.AcquisitionDataChart};
        }

        /// <summary>
        /// WeakEventManager holds the subscription weakly, so registering on the event named
        /// "Event" does not keep this view model alive through the source.
        /// </summary>
        private void UserLoginListener(ThreadedEvent<EventArgs> source)
        {
            WeakEventManager<ThreadedEvent<EventArgs>, EventArgs>.AddHandler(source, "Event", UserLoginHandler);
        }
        
        private void UserLogoutListener(ThreadedEvent<EventArgs> source)
        {
            WeakEventManager<ThreadedEvent<EventArgs>, EventArgs>.AddHandler(source, "Event", UserLogoutHandler);
        }

        /// <summary>
        /// In Velvivel mode every login subscribes samples to refresh events, and users whose
        /// GroupId is numerically below RoutineUser also subscribe the training-set, library and
        /// operating-procedure view models. In standalone mode the acquisitions tab (index 0) is
        /// selected.
        /// </summary>
        private void UserLoginHandler(object sender, EventArgs e)
        {
            // compliance mode
            if (GlobalParams.IsVelvivel)
            {
                // Compares the group id with the integer value of UserGroups.RoutineUser, so only
                // lower-numbered groups take this branch.
                if (ComplianceController.Singleton().CurrentUser.GroupId < (int)Torratra.Compliance.Resources.UserGroups.RoutineUser)
                {
                    ComplianceVm.TrainingSetManagerVm.RefreshItemsListerner(ComplianceController.Singleton().TrainingSetsController.RefreshEvent);
                    ComplianceVm.LibraryManagerVm.RefreshItemsListerner(ComplianceController.Singleton().LibraryController.RefreshEvent);
                    OpVm.RefreshItemsListerner(ComplianceController.Singleton().OpController.RefreshEvent);
                }

                SamplesVm.RefreshItemsListerner(ComplianceController.Singleton().SampleController.RefreshEvent);
            }
            //Standalone Mode
            else
                this.MainWindowVm.MainTabControlSelectedIndex = 0; // Acquisitions Tab because User cannot access Records tab
        }

        /// <summary>
        /// In standalone mode, logging out sets the tab index to -1 so no tab is selected; in
        /// Velvivel mode this handler does nothing.
        /// </summary>
        void UserLogoutHandler(object sender, EventArgs e)
        {
            if (!GlobalParams.IsVelvivel)
                this.MainWindowVm.MainTabControlSelectedIndex = -1; // Hide Acquisitions Tab because User cannot access any Tab
        }

        /// <summary>
        /// Raises a MainAreaUserControl change notification on every set, even when the same
        /// control is assigned again.
        /// </summary>
        public UserControl MainAreaUserControl
        {
            get { return _mainAreaUserControl; }
            set
            {
                _mainAreaUserControl = value;
                OnPropertyChanged("MainAreaUserControl");
            }
        }

        /// <summary>
        /// Goes through the property, so the change notification is raised.
        /// </summary>
        void ConfigureMainArea(UserControl control)
        {
            MainAreaUserControl = control;
        }

        
        #region Handle View Models


        public ProgressStatus ProgressStatusMenuVm { get; private set; }

        /// <summary>
        /// Null in Velvivel mode; set only in the standalone branch of SetSettings.
        /// </summary>
        public AcquisitionsViewModel AcquisitionsVm { get; private set; }

        /// <summary>
        /// Null in standalone mode; created only in the Velvivel branch.
        /// </summary>
        public OperatingProceduresViewModel OpVm { get; private set; }

        /// <summary>
        /// Null in standalone mode; created only in the Velvivel branch.
        /// </summary>
        public ComplianceViewModel ComplianceVm { get; private set; }

        public ServicePortalViewModel ServicePortalVm { get; private set; }

        public SpectrometerViewModel SpectrometerVm { get; private set; }

        public SpectrumViewModel SpectrumVm { get; private set; }

        public ConnectionWindowViewModel ConnectionVm { get; private set; }

        public PreferencesWindowViewModel PreferencesVm { get; private set; }

        public RecordsViewModel RecordsVm { get; private set; }

        public MainWindowViewModel MainWindowVm { get; private set; }

        /// <summary>
        /// A separate instance from LocalLibraryVm; used for device library upload, delete and
        /// disconnect.
        /// </summary>
        public SpectrumViewModel LibraryVm { get; private set; }

        /// <summary>
        /// The library view model used for correlation, the library chart, spectrum download and
        /// copy targets.
        /// </summary>
        public SpectrumViewModel LocalLibraryVm { get; private set; }

        public DirectoryWindowViewModel DirectoryVm { get; private set; }

        public DiagnosticsViewModel DiagnosticsVm { get; private set; }

        public SpectralInfoViewModel SpectralInfoVm { get; private set; }

        public QualityControlViewModel QualityControlVm { get; private set; }

        public HelpViewModel HelpVm { get; private set; }

        #endregion

        #region Handle Settings View Model

        /// <summary>
        /// The same object is passed to SpectrometerVm and SettingsVm in SetSettings and read by
        /// SaveUserSettings.
        /// </summary>
        public UserSettings UserSettings { get; set; }

        public EngineeringConfiguration EngineeringConfiguration { get; private set; }

        public SettingsViewModel SettingsVm { get; set; }

        #endregion

        #region Handle Specialized Device View Models
        public SpecializedDevicesViewModel SpecializedDevicesVm { get; private set; }
        #endregion

        public SpectralProcessingViewModel SpectralProcessingVm { get; private set; }

        // This should not have been added here. There should have been a viewmodel for window managment.
        private void OpenSpectralProcessingWindow(object param)
        {
            // The window is created before it is shown, both through the window controller.
            _windowManager.CreateSpectralProcessingWindow(this);
            _windowManager.ShowSpectralProcessingWindow();
        }

        private void OpenMixtureAnalysis(object param)
        {
            _windowManager.CreateSpectralProcessingWindow(this);
            _windowManager.ShowSpectralProcessingWindow();
        }

                /// <summary>
                /// Reading returns the float as text, for example 20 gives "20". Writing parses
                /// with float.Parse under the current culture: "2.5" sets 2.5 seconds, non-numeric
                /// text throws FormatException, and null throws ArgumentNullException.
                /// </summary>
                public string CommandTimeout
        {
            get { return _commandTimeout.ToString(); }
            set { _commandTimeout = float.Parse(value); }
        }

        #endregion

        #region Functions

        #region Common

        /// <summary>
        /// Tab index 1 loads files into LocalLibraryVm; index 0 and any other value, including -1
        /// after logout, load into SpectrumVm.
        /// </summary>
        void OpenSpectra(object param)
        {
            switch (this.MainWindowVm.MainTabControlSelectedIndex)
            {
                case 0:
                    RecordsVm.LoadFileCommand.Execute(SpectrumVm);
                    break;
                case 1:
                    RecordsVm.LoadFileCommand.Execute(LocalLibraryVm);
                    break;
                default:
                    RecordsVm.LoadFileCommand.Execute(SpectrumVm);
                    break;
            }
        }

        void SaveSpectra(object param)
        {
            int currentTabSelection = MainWindowVm.MainTabControlSelectedIndex;
        }

        #region Settings Functions
        /// <summary>
        /// The auto-save count is computed from UserSettings.AutoSaveSettings before
        /// SaveAllSettings runs. InitializePersistentAcquisitionSettings runs afterwards, so it
        /// reads UserSettings as SaveAllSettings leaves it. Being async void, exceptions are not
        /// returned to the command caller.
        /// </summary>
        public async void SaveUserSettings(object param)
        {
            // Set the auto save count to spectrometer
            SpectrometerVm.AcquisitionAutoSaveCount =
                await
                    SpectrometerVm.LocalRecordHandler.GetAutoSaveSingleFileCount(UserSettings
                        .AutoSaveSettings);

            // Save and apply all the sttings in the UI
            SettingsVm.SaveAllSettings();

            // Initialize the acquistion paramaters
            SpectrometerVm.InitializePersistentAcquisitionSettings(UserSettings.AcquisitionSettings);

            // The settings window closes only after the awaited count and both settings calls have
            // completed.
            _windowManager.CloseSettingsWindow();
        }
        #endregion

        #region Open Windows
        private void OpenSettingsWindow(object param)
        {
            _windowManager.CreateSettingsWindow(this);
            _windowManager.ShowSettingsWindow();
        }

        private void OpenDrsWindow(object param)
        {
            // The keys "drs", "profiler" and "dualStepper" pick which specialized device is
            // activated before the shared window opens.
            OpenSpecializedDevicesWindow("drs");
       }

        private void OpenProfilerWindow(object param)
        {
             OpenSpecializedDevicesWindow("profiler");
           
        }

        private void OpenDualStepperWindow(object param)
        {
           OpenSpecializedDevicesWindow("dualStepper");
       
        }

        private void OpenSpecializedDevicesWindow(object param)
        {
            // The device is activated before the window is created, so the window is built with
            // the chosen device active.
            SpecializedDevicesVm.ActivateSpecialDevice(param);
            _windowManager.CreateSpecializedDevicesWindow(this);
            _windowManager.ShowDialogSpecializedDevicesWindow();
        }

        private void OpenLineScanStepperWindow(object obj)
        {
            // A new instance each time discards the previous line-scan view model's state;
            // Initialize runs before the window gets it.
            LineScanVM = new LineControlViewModel(SpectrometerVm);
            LineScanVM.Initialize();
            _windowManager.CreateShowLineScanWindow(LineScanVM);
        }
        #endregion

        private void SaveAllSpecializedDevices(object param)
        {
            // Internally saves all the specialized devices
            // Specialized devices object
            // (SpecializedDevicesSettings) specializerdDevicesSettings object refrences these
            // These objects are overwritten so all specialized definiions will be saved
            SpecializedDevicesVm.SaveAll();
            // Settings are saved before the window closes, and the acquisition objects below are
            // updated afterwards.
            _windowManager.CloseSpecializedDevicesWindow();

            // Turn off the normal sample selection box
            // when dual stepping
            if (SpecializedDevicesVm.SpecializedDevicesSettings.DualStepperSettings.DualStepperEnabled)
                SpectrometerVm.AcquisitionPaneExpanded = false;

            // The as-cast yields null when the profiler acquisition is not a Linux instance; in
            // that case no settings are handed over.
            Linux ProfilerAcquisition = SpectrometerVm.Spectrometer.ProfilerAcquisition as Linux;
            if (ProfilerAcquisition != null)
                ProfilerAcquisition._specializedDevicesSettings = SpecializedDevicesVm.SpecializedDevicesSettings;

            // Marks the device state dirty and copies the current UI values into it; for example
            // RasterPower.On becomes Rastor = true and any other raster value becomes false.
            Linux acquisition = SpectrometerVm.Spectrometer._iAcquisition as Linux;
            if (acquisition != null)
            {
                acquisition.DeviceState.IsDirty = true;
                acquisition.DeviceState.LaserPower = SpectrometerVm.LaserPower;
                acquisition.DeviceState.Rastor = SpectrometerVm.RasterPower == RasterPower.On;
                acquisition.DeviceState.Referencing = SpectrometerVm.Referencing;
                acquisition.DeviceState.Baselining = SpectrometerVm.Baselined;
                acquisition.DeviceState.AutoIntegration = SpectrometerVm.AutoIntegration;
                acquisition.DeviceState.IntegrationTime = SpectrometerVm.IntegrationTime;
            }
        }

        private void DeleteProfilerExperiment(object param)
        {
            // Deletes with a null argument and then saves all specialized devices, so the deletion
            // is persisted at once.
            SpecializedDevicesVm.ProfilerVm.DeleteExperiment(null);
            SpecializedDevicesVm.SaveAll();
        }

        private void OpenAboutWindow(object param)
        {
            _windowManager.CreateAboutWindow(this);
            _windowManager.ShowAboutWindow();
        }

        private void OpenManual(object param)
        {
            Process myProcess = new Process();


            // The PDF path is built from the directory of the executing assembly. UseShellExecute
            // lets the shell open the file with its associated viewer.
            myProcess.StartInfo =
                new ProcessStartInfo(String.Format("{0}\\MANUAL Mira M-3.pdf",
                    Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location)));
            myProcess.StartInfo.CreateNoWindow = true;
            myProcess.StartInfo.UseShellExecute = true;
            myProcess.Start();
        }

        private void OpenTutorial(object param)
        {
            Process myProcess = new Process();

            // Same pattern as OpenManual, with a different PDF beside the assembly.
            myProcess.StartInfo =
                new ProcessStartInfo(
                    String.Format("{0}\\TUTORIAL Mira Cal Software.pdf",
                        Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location)));
            myProcess.StartInfo.CreateNoWindow = true;
            myProcess.StartInfo.UseShellExecute = true;
            myProcess.Start();
        }

        private void CopySpectraInit(object param)
        {
            // The selected spectra (the raw command parameter) and both group lists go to the
            // directory view model before its window opens. CopySpectra is enabled only once
            // DirectoryVm has selected targets.
            DirectoryVm.SpectraToCopy = param;
            DirectoryVm.AcquisitionGroups = SpectrumVm.Groups;
            DirectoryVm.LocalLibraryGroups = LocalLibraryVm.Groups;
            _windowManager.CreateDirectoryWindow(this);
            _windowManager.ShowDirectoryWindow();
        }

        private void CopySpectra(object param)
        {
            // Copies the spectra into the chosen groups first and then closes the window.
            DirectoryVm.CopySpectraToGroups();
            CloseDirectoryWindow(param);
        }

        private void CloseDirectoryWindow(object param)
        {
            _windowManager.CloseDirectoryWindow();
        }

        private void DisconnectDevice(object param)
        {
            // Disconnects, passing LibraryVm so the spectrometer view model can update that
            // library view.
            SpectrometerVm.DisconnectDevice(LibraryVm);
        }

        private async void TerminalSend(object param)
        {
            // A parameter that is not a string is sent as null. A null or empty reply means
            // nothing is reported to the service portal.
            string success = await SpectrometerVm.TerminalSendText(param as string, _commandTimeout);
            if (!string.IsNullOrEmpty(success))
                ServicePortalVm.TerminalSendSuccessful(success, _commandTimeout);
        }

        private void DropFilesAcquisitionDataChart(object param)
        {
            // Dropped files go to RecordsVm, which loads them into a group.
            RecordsVm.LoadFileIntoGroupCommand.Execute(param);
        }

        private async void TerminalExecuteMethodSend(object param)
        {
            // When the parameter is not a string, no method runs, but the previous
            // TerminalExecutionResponse is still reported below.
            var commandString = param as string;

            if (commandString != null)
            {
                // Reset the Send Text
                ServicePortalVm.TerminalSendText = "\r\n";
                // The text must match a TerminalMethods member name exactly, or Enum.Parse throws
                // ArgumentException.
                var command = (TerminalMethods) Enum.Parse(typeof (TerminalMethods), commandString);

                // Assign the method
                await SpectrometerVm.TerminalExecuteMethod(command);
            }

            // The response is followed by a line break and a ">" prompt; for example "OK" is shown
            // as "OK\r\n>".
            ServicePortalVm.TerminalSendSuccessful(
                String.Format("{0}\r\n>", SpectrometerVm.TerminalExecutionResponse),
                _commandTimeout);
        }

        /// <summary>
        /// Rebuilds the acquisition chart from every checked item in every SpectrumVm group. The
        /// limit is tested before each add, so counts 0 through 20 pass: up to 21 series are drawn,
        /// and the method returns at the 22nd checked item without visiting the rest.
        /// </summary>
        private void DataItemsChecked()
        {
            int chartOverlayLimit = 0;
            ObservableCollection<SpectrumGroup> acquiredSpectra = SpectrumVm.Groups;

            //remove all members of the chart to start fresh
            MainWindowVm.AcquisitionDataChart.ClearAllSeries();

            foreach (var group in acquiredSpectra)
            {
                foreach (var item in group.Spectra)
                {
                    if (item.IsChecked)
                    {
                        if (chartOverlayLimit > 20)
                            return;

                        MainWindowVm.AcquisitionDataChart.AddSeries(item, XaxisTitles.Wavenumber);
                        chartOverlayLimit++;
                    }
                }
            }
        }

        private void AcquisitionDataGridChecked(object param)
        {
            // Invoked after a grid checkbox changes; CanAcquisitionDataGridChecked has already
            // recorded the last checked item.
            DataItemsChecked();
        }

        private void LeftClick(object param)
        {
            Infragistics.Windows.DataPresenter.DataPresenterBase.SelectedItemHolder holder =
                param as Infragistics.Windows.DataPresenter.DataPresenterBase.SelectedItemHolder;

            // Any parameter that is not a selection holder is ignored.
            if (holder == null)
                return;

            Infragistics.Windows.DataPresenter.SelectedCellCollection cells = holder.Cells;

            if (cells.Count > 0)
            {
                // Create a list of current spectrum items from spectrum/library
                SpectrumVm.CurrentSpectrumItems.Clear();

                // CurrentSpectrumItems is rebuilt from every selected cell whose record is a
                // SpectrumItem; other record types are skipped.
                foreach (var cell in cells)
                {
                    SpectrumItem item = cell.Record.DataItem as SpectrumItem;
                    if (item != null)

                        SpectrumVm.CurrentSpectrumItems.Add(item);
                }

                // A single cell holding a SpectrumItem is correlated, measured and charted alone.
                // A single CorrelationItem is charted with its parent. Several cells are overlaid.
                if (cells.Count == 1)
                {
                    SpectrumItem item = cells[0].Record.DataItem as SpectrumItem;
                    CorrelationItem ci = cells[0].Record.DataItem as CorrelationItem;

                    if (item != null)
                    {
                        // The same selection is converted again from the raw parameter, and the
                        // library view model gets these items as its current set.
                        List<SpectrumItem> selectedItems = ConvertViewItems.CellConvertor<SpectrumItem>(param);

                        if (selectedItems.Any())
                        {
                            // Only start correlation if the name is different.
                            // This has no thought to multiple spectra with the same name.

                            LocalLibraryVm.CurrentSpectrumItems = selectedItems;
                            // The last selected item's name becomes the library's current name.
                            LocalLibraryVm.Current = selectedItems.Last().Name;

                            // Correlation and the library chart refresh happen only when
                            // LocalLibraryVm allows correlating its current items.
                            if (LocalLibraryVm.CanCorrelateCurrentItemsAgainstSelectedLibrary(new object()))
                            {
                                LocalLibraryVm.CorrelateCurrentItemsAgainstSelectedLibrary(new object());
                                LocalLibraryVm.UpdateLibraryChart(new object());
                            }
                        }

                        // MaxAmplitude comes from DisplayIntensities unless that list is empty, in
                        // which case the raw Intensities are used; if both are empty, Max throws
                        // InvalidOperationException.
                        if (item.DisplayIntensities.Count < 1)
                            SpectrometerVm.MaxAmplitude = item.Intensities.Max();
                        else
                            SpectrometerVm.MaxAmplitude = item.DisplayIntensities.Max();

                        SpectralInfoVm.UpdateProperties(item);
                        MainWindowVm.AcquisitionDataChart.ClearAllSeries();
                        MainWindowVm.AcquisitionDataChart.AddSeries(item, XaxisTitles.Wavenumber);
                    }
                    else
                    {
                     // A non-spectrum cell clears the library's current items. A CorrelationItem
                     // clears the info panel and is charted against its Parent, but only when
                     // Parent is not null.
                     LocalLibraryVm.CurrentSpectrumItems.Clear();
                      if (ci != null)
                        {
                            SpectrometerVm.MaxAmplitude = ci.DisplayIntensities.Count < 1 ? ci.Intensities.Max() : ci.DisplayIntensities.Max();
                            SpectralInfoVm.ClearAllProperties();
                            if (ci.Parent != null)
                            {
                                MainWindowVm.AcquisitionDataChart.ClearAllSeries();
                                MainWindowVm.AcquisitionDataChart.AddSeries(ci.Parent, ci, XaxisTitles.Wavenumber);
                            }
                        }
                    }

                }
                else if (cells.Count > 1)
                {
                    LocalLibraryVm.CurrentSpectrumItems.Clear();
                    // Only overlay if there is a reasonable number to display.
                    if (cells.Count > 1)
                    {
                        // displayLimit is the cell count capped at 20, and the test below admits
                        // displayLimit + 1 items. For example, 30 spectrum cells draw 21 series
                        // and 5 cells draw all 5. Non-spectrum cells are skipped without counting.
                        int displayLimit = cells.Count > 20 ? 20 : cells.Count;

                        MainWindowVm.AcquisitionDataChart.ClearAllSeries();
                        int chartOverlayLimit = 0;

                        var data = new List<SpectrumItem>();
                        for (int i = 0; i < cells.Count; i++)
                        {
                            var item = cells[i].Record.DataItem as SpectrumItem;

                            if (item != null && chartOverlayLimit < displayLimit + 1)
                            {
                                // Updated on each added item, so it ends as the last item
                                // overlaid.
                                MainWindowVm.LastSelectedSpectrumItem = item;
                                data.Add(item);
                                chartOverlayLimit++;
                            }
                        }
                        // All collected items are drawn in one OverlayMulti call after the chart
                        // has been cleared.
                        MainWindowVm.AcquisitionDataChart.OverlayMulti(data);
                    }
                }
            }
        }

        private void DownloadSpectra(object param)
        {
            // Downloads into LocalLibraryVm for the given group; CanDownloadSpectra has already
            // required a non-protected SpectrumGroup.
            SpectrometerVm.DownLoadLibrarySpectra(LocalLibraryVm, param as SpectrumGroup, false);
        }

        private void OverlayChecked(object param)
        {
            Infragistics.Windows.DataPresenter.DataPresenterBase.SelectedItemHolder holder =
                param as Infragistics.Windows.DataPresenter.DataPresenterBase.SelectedItemHolder;

            if (holder == null)
                return;

            Infragistics.Windows.DataPresenter.SelectedCellCollection cells = holder.Cells;

            if (cells.Count == 0)
                return;

            // Clear the series and set to the new range
            MainWindowVm.AcquisitionDataChart.ClearAllSeries();

            // Show All the selected spectra in the Acquisitions Grid
            if (cells.Count > 1 && MainWindowVm.EnableOverlay)
            {
                // Only overlay if there is a reasonable number to display.
                int displayLimit = cells.Count > 20 ? 20 : cells.Count;

                MainWindowVm.AcquisitionDataChart.ClearAllSeries();
                int chartOverlayLimit = 0;

                var data = new List<SpectrumItem>();
                for (int i = 0; i < cells.Count; i++)
                {
                    var item = cells[i].Record.DataItem as SpectrumItem;

                    if (item != null && chartOverlayLimit < displayLimit + 1)
                    {
                        MainWindowVm.LastSelectedSpectrumItem = item;
                        data.Add(item);
                        chartOverlayLimit++;
                    }
                }
                MainWindowVm.AcquisitionDataChart.OverlayMulti(data);
            }

            // Show the data in the library chart and correlation axis
            else if (cells.Count == 1)
            {
                // A single non-spectrum cell, such as a CorrelationItem, leaves the chart empty
                // here.
                SpectrumItem item = cells[0].Record.DataItem as SpectrumItem;

                if (item != null)
                {
                    List<SpectrumItem> selectedItems = ConvertViewItems.CellConvertor<SpectrumItem>(param);

                    if (selectedItems.Any())
                    {
                        LocalLibraryVm.CurrentSpectrumItems = selectedItems;
                        LocalLibraryVm.Current = selectedItems.Last().Name;

                        if (LocalLibraryVm.CanCorrelateCurrentItemsAgainstSelectedLibrary(new object()))
                        {
                            LocalLibraryVm.CorrelateCurrentItemsAgainstSelectedLibrary(new object());
                            LocalLibraryVm.UpdateLibraryChart(new object());
                        }
                    }
				    // Uses the same fallback as LeftClick: DisplayIntensities when non-empty,
				    // otherwise the raw Intensities.
				    SpectrometerVm.MaxAmplitude = item.DisplayIntensities.Count < 1 ? item.Intensities.Max() : item.DisplayIntensities.Max();
                    SpectralInfoVm.UpdateProperties(item);
                    MainWindowVm.AcquisitionDataChart.ClearAllSeries();
                    MainWindowVm.AcquisitionDataChart.AddSeries(item, XaxisTitles.Wavenumber);
                    // Stored so that OverlayUnChecked can redraw this item alone.
                    MainWindowVm.LastSelectedSpectrumItem = item;
                }
            }
        }

        public async void LoadScript(object param)
        {
            try
            {
                // Item1 holds the command lines and Item2 the optional per-command timeouts,
                // indexed by position. When Item2 is non-empty but shorter than Item1, indexing
                // throws and the catch below logs it, ending the run.
                Tuple<List<string>, List<float>> commands = _recordHandler.LoadCommandScript("Command Script (.txt;.json;.bson)|*.txt;*.json;*.bson;");
                int iteration = 0;
                foreach (string command in commands.Item1)
                {
                    if(commands.Item2.Count > 0)
                        _commandTimeout = commands.Item2[iteration];
                    string success = await SpectrometerVm.TerminalSendText(command, _commandTimeout);
                    if (!string.IsNullOrEmpty(success))
                    {
                        // Each command that gets a non-empty reply is echoed into the terminal
                        // send text before its reply is reported.
                        this.ServicePortalVm.TerminalSendText = command;
                        this.ServicePortalVm.TerminalSendSuccessful(success, _commandTimeout);
                    }
                    iteration++;
                }
                return;
            }
            catch (Exception e)
            {
                // Any failure, including a failed file load or a send error, ends the loop and is
                // only logged.
                SystemLogger.Exception(_logger, "Exception saving Terminal Script.", e);
            }
        }

        public async void ExecuteScript(object param)
        {
            try
            {
                string log = "";
                // The Advanced service-portal tab allows .txt, .json and .bson scripts; any other
                // tab allows only .bson.
                Tuple<List<string>, List<float>> commands = ServicePortalVm.ServicePortalTabVisibility ==
                                                                        ServicePortalTabs.Advanced ? _recordHandler.LoadCommandScript("Command Script (.txt;.json;.bson)|*.txt;*.json;*.bson;") : _recordHandler.LoadCommandScript("Command Script (.bson)|*.bson;");
                // An empty script returns before the progress dialog is shown.
                if(commands.Item1.Count == 0)
                    return;

                // Dialog
                _windowManager.MessageWindows.MksProgressDialog(WpfComponents.WpfStrings.WpfDialogStrings.ExecutingScript,
                    WpfComponents.WpfStrings.WpfDialogStrings.ScriptProgress, "", false, true, true, false,
                    WpfComponents.WpfStrings.WpfDialogStrings.DownloadingLogs,
                    WpfComponents.WpfStrings.WpfDialogStrings.Cancel, WpfComponents.WpfStrings.WpfDialogStrings.OK);

                _windowManager.MessageWindows.UpdateProgressDialogIndertermiate(
                    WpfComponents.WpfStrings.WpfDialogStrings.ExecutingCommandScript);

                int current = 0;
                int iteration = 0;
                foreach (string command in commands.Item1)
                {
                    current++;
                    if(commands.Item2.Count > 0)
                        _commandTimeout = commands.Item2[iteration];
                    string success = await SpectrometerVm.TerminalSendText(command, _commandTimeout);
                    
                    // Progress is current / total * 100, computed in double; for 4 commands the
                    // first step shows 25 and " 1 / 4".
                    _windowManager.MessageWindows.UpdateProgressDialog((double)current/(double)commands.Item1.Count*100,
                        String.Format(" {0} / {1}", current, commands.Item1.Count));
                    // Each command and its reply are appended to the log on separate lines.
                    log += String.Format("{0}\r\n{1}\r\n", command, success);
                    // Cancelled
                    if (!_windowManager.MessageWindows.LastMessageResult)
                    {
                        log += String.Format("\r\n ## Script Cancelled by User ##");
                        break;
                    }
                    iteration++;
                }
                // The completion message and affirmative button appear only when the run was not
                // cancelled.
                if (_windowManager.MessageWindows.LastMessageResult)
                {
                    _windowManager.MessageWindows.UpdateDialogMessage(WpfComponents.WpfStrings.WpfDialogStrings.ScriptComplete);
                    _windowManager.MessageWindows.SetAffirmativeVisiblity(true);
                }
                // Save analysis log
                File.WriteAllBytes(Path.Combine(DataLocations.Load().Diagnostics, String.Format("UploadScriptLog{0}.txt", DateTime.Now.ToString("yyyy-MM-dd-hh-mm-ss"))), 
                    StringTools.AesEncryptString(log));
                return;
            }
            catch (Exception e)
            {
                SystemLogger.Exception(_logger, "Exception executing script.", e);
            }
        }

        private void OverlayUnChecked(object param)
        {
            // The chart is always cleared; it is redrawn with the last selected item only when one
            // has been recorded.
            MainWindowVm.AcquisitionDataChart.ClearAllSeries();

            if (MainWindowVm.LastSelectedSpectrumItem == null)
                return;

            MainWindowVm.AcquisitionDataChart.AddSeries(
                MainWindowVm.LastSelectedSpectrumItem,
                XaxisTitles.Wavenumber);
        }

        #region SpectrometerVm Related Functions

        private void UploadNewLibrary(object param)
        {
            // CanUploadNewLibrary requires a non-protected SpectrumGroup, so the as-cast yields a
            // group whenever the command is enabled.
            var group = param as SpectrumGroup;
            SpectrometerVm.UploadNewLibrary(LibraryVm, LocalLibraryVm, group);
        }


        private void DeleteUserLibrary(object param)
        {
            // Passes the raw parameter through; CanDeleteUserLibrary requires a non-protected
            // SpectrumGroup with a connected, idle device.
            SpectrometerVm.DeleteUserLibrary(param, LibraryVm);
        }
        #endregion

        /// <summary>
        /// True on any NT platform whose reported version is 6.2 or later; for example 6.1 gives
        /// false and 10.0 gives true.
        /// </summary>
        private static bool IsWindows8()
        {
            var ver = new Version(6, 2, 0, 0);
            return Environment.OSVersion.Platform == PlatformID.Win32NT && Environment.OSVersion.Version >= ver;
        }

        /// <summary>
        /// Install the CDC serial port drivers
        /// NOTE: THIS WILL NEED TO BE UPDATED IF/WHEN DRIVERS ARE UPDATED
        /// </summary>
        /// <param name="param"></param>
        private async void InstallDeviceDrivers(object param)
        {
            // The driver is extracted first, and extraction failure is logged as fatal and
            // reported. On version 6.2 or later, a yes answer to the prompt launches the
            // directions instead of installing, and any other answer installs. The install result
            // picks the success or error box.
            DriverInstaller di = new DriverInstaller();
            string title = WpfComponents.WpfStrings.WpfDialogStrings.InstallDeviceDrivers;
            if (di.ExtractDriver()) // Extract honey/jar to disk
            {
                bool doInstall = true;
                if (IsWindows8())
                {
                    if (await _messageBox.YesContinueBox(title, WpfComponents.WpfStrings.WpfDialogStrings.InstallDeviceDriversInstructions))
                    {
                        doInstall = false;
                        di.LaunchDirections();
                    }
                }
                if (doInstall)
                {
                    if (di.InstallDriver()) // Try driver install with embeded certificate
                    {
                        await MetroMesssageBox.OKBox(title,
                                                WpfComponents.WpfStrings.WpfDialogStrings.InstallDeviceDriversSuccessful);
                    }
                    else // Failure to install, diplay error message 
                    {
                        await MetroMesssageBox.OKBox(title,
                                                    WpfComponents.WpfStrings.WpfDialogStrings.InstallDeviceDriversError);
                    }
                }
            }
            else
            {
                SystemLogger.Fatal(_logger, "Failed to extract Device Drivers");
                await MetroMesssageBox.OKBox(title,
                        WpfComponents.WpfStrings.WpfDialogStrings.InstallDeviceDriversExtractionFailed);
            }
        }

        private void LaserArmed(object param)
        {
            // Toggles the armed state; CanLaserArmed allows it only with a connected device that
            // is not busy.
            SpectrometerVm.LaserArmed = !SpectrometerVm.LaserArmed;
        }

        private void OpenSpectralInfo(object param)
        {
            // CanOpenSpectralInfo requires a SpectrumItem, so the panel is filled before the
            // window opens.
            SpectrumItem item = param as SpectrumItem;
            SpectralInfoVm.UpdateProperties(item);
            _windowManager.CreateSpectralInfoWindow(this);
            _windowManager.ShowSpectralInfoWindow();
        }

        private void CloseSpectralInfo(object param)
        {
            _windowManager.CloseSpectralInfoWindow();
        }

        void OpenSoftwareInfo(object param)
        {
            // Collects the firmware component versions from the spectrometer view model; the
            // software info view model also gets the model, serial number and library version.
            VersionData data = new VersionData()
            {
                KernelVersion = SpectrometerVm.KernelVersion,
                MqxFoxCreekVersion = SpectrometerVm.MqxVersion,
                VcommNorthForkVersion = SpectrometerVm.VcommVersion,
                WagonHoundVersion = SpectrometerVm.WagonHoundVersion
            };

            WpfComponents.UserControls.SoftwareInfo.SoftwareViewModel dgvm =
                new WpfComponents.UserControls.SoftwareInfo.SoftwareViewModel(
                    data,
                    SpectrometerVm.Model,
                    SpectrometerVm.SerialNumber,
                    SpectrometerVm.StjLibraryVersion
                    );

            _windowManager.CreateSoftwareInfoWindow(dgvm);
            _windowManager.ShowSoftwareInfoWindow();
        }

        private async void TerminalSendBackground(object param)
        {
            // Sends the text but discards the reply, so nothing reaches the service portal.
            await SpectrometerVm.TerminalSendText(param as string, _commandTimeout);
        }
	
	#region Report Logo
        private void SetReportImage(object o)
        {
            // Single-file image picker for .jpg and .png, opening in the directory of the last
            // saved file.
            var Dialog = new Microsoft.Win32.OpenFileDialog()
            {
                Filter = "(*.jpg *.png) | *.jpg; *.png;",
                Title = String.Format("{0}", DataTypesStrings.Import),
                Multiselect = false,
                InitialDirectory = Path.GetDirectoryName(RecordHandler.LastSaveFilePath)

            };
            if (Dialog.ShowDialog() == true)
            {
                // Source image, canvas and graphics are all disposed by the using blocks,
                // including when an exception is thrown.
                using (var srcImg = System.Drawing.Image.FromFile(Dialog.FileName))
                using (var dstBmp = new System.Drawing.Bitmap(991, 343))
                {
                    using (var g = System.Drawing.Graphics.FromImage(dstBmp))
                    {
                        // Scale image to 991\343
                        if ((double) dstBmp.Height/(double) dstBmp.Width*srcImg.Width < srcImg.Height)
                        {
                            double newWidth = srcImg.Width*((double) dstBmp.Height/srcImg.Height);
                            g.Clear(System.Drawing.Color.White);
                            g.DrawImage(srcImg, (int) ((dstBmp.Width - newWidth)/2), 0, (int) newWidth, dstBmp.Height);
                        }
                        else
                        {
                            double newHeight = srcImg.Height*((double) dstBmp.Width/srcImg.Width);
                            g.Clear(System.Drawing.Color.White);
                            g.DrawImage(srcImg, 0, (int) ((dstBmp.Height - newHeight)/2), dstBmp.Width, (int) newHeight);
                        }
                    }
                    // Written as ReportLogo.jpg in the common data folder, replacing any earlier
                    // logo of that name.
                    dstBmp.Save(Path.Combine(DataLocations.Load().CommonData, "ReportLogo.jpg"));

                }

            }
        }
        #endregion
        #region SupportFiles
        private void CreateDesktopSupportFile(object o)
        {
            RecordHandler _recordHandler = new RecordHandler();
            // The name is a fixed prefix plus a UTC yy_MM_dd_HH_mm_ss stamp.
            string filePath = String.Format("{0}{1}", ViewModelStrings.DesktopSupportFile, DateTime.UtcNow.ToString("yy_MM_dd_HH_mm_ss"));
            if (_recordHandler.SaveDeviceSupportDialog(new ERR(), filePath).IsAnError == false)
            {
                // Zips the errors folder to the path held in the static
                // RecordHandler.LastSaveFilePath after the save dialog reports no error.
                ZippingTools.FastZipVelvivelDirectory(DataLocations.Load().ErrorsFolder, RecordHandler.LastSaveFilePath, true);
            }
        }
        #endregion
        #endregion //endregion common functions
        #endregion //endregion functions

        #region Commands
        public RelayCommand<object> CreateDestktopSupportFileCommand { get; set; }

        public RelayCommand<object> CorrelateSelectedLibraryCheckedCommmand { get; set; }

        #region SpectralProcessing

        public RelayCommand<object> OpenSpectralProcessingWindowCommand { get; set; }

        #endregion

        #region Copy Spectra
        public RelayCommand<object> CopySpectraInitCommand { get; set; }

        private bool CanCopySpectraInit(object o)
        {
            // Defers to the shared multi-select grid check.
            return _canExecuteFunctions.CanMultiSelectGridExecute(o);
        }

        public RelayCommand<object> CopySpectraCommand { get; set; }

        private bool CanCopySpectra(object o)
        {
            // Copying is enabled only while the directory window has at least one target selected.
            if (DirectoryVm.CurrentlySelectedItems.Any())
                return true;
            return false;
        }
        #endregion

        #region Directory

        public RelayCommand<object> CloseDirectoryWindowCommand { get; set; }
        #endregion

        #region Spectrometer
        public RelayCommand<object> ConnectDeviceCommand { get; set; }
        /// <summary>
        /// Disabled while the device view model is busy or the parameter is not a string, and
        /// enabled only when no spectrometer exists yet.
        /// </summary>
        private bool CanConnectDevice(object o)
        {
            if (SpectrometerVm.IsDeviceBusy)
                return false;

            if (!(o is string))
                return false;

            // No spectrometer
            return SpectrometerVm.Spectrometer == null;
        }

        public RelayCommand<object> DisconnectDeviceCommand { get; set; }
        private bool CanDisconnect(object o)
        {
            // Check for no Spectrometer
            if (SpectrometerVm.Spectrometer == null)
                return false;


            // Needs a spectrometer that is connected and not busy; unlike the terminal checks, the
            // view model's IsDeviceBusy is not consulted.
            return (SpectrometerVm.Spectrometer.IsConnected && !SpectrometerVm.Spectrometer.IsBusy);
        }
        #endregion

        #region ServicePortal
        public RelayCommand<object> TerminalSendCommand { get; set; }
        /// <summary>
        /// Shared by terminal send, software info, load script and execute script.
        /// </summary>
        private bool CanTerminalSend(object o)
        {
            // Check for no Spectrometer
            if (SpectrometerVm.Spectrometer == null)
                return false;

            // Check is connected
            if (!SpectrometerVm.Spectrometer.IsConnected)
                return false;

            // Do not allow spectrometer to aquire spectra while voice coil controls are in use.
            return !SpectrometerVm.Spectrometer.IsBusy && !SpectrometerVm.IsDeviceBusy;
        }
        #endregion


        public RelayCommand<object> DropFilesAcquisitionDataChartCommand { get; private set; }

        public RelayCommand<object> TerminalExecuteMethodSendCommand { get; private set; }
        private bool CanTerminalExecuteMethodSend(object o)
        {
            // Check for no Spectrometer
            if (SpectrometerVm.Spectrometer == null)
                return false;

            // Check is connected
            if (!SpectrometerVm.Spectrometer.IsConnected)
                return false;

            return !SpectrometerVm.Spectrometer.IsBusy && !SpectrometerVm.IsDeviceBusy;
        }

        public RelayCommand<object> AcquisitionDataGridCheckedCommand { get; set; }
        /// <summary>
        /// Has a side effect: each time availability is evaluated, a checked SpectrumItem is
        /// recorded as the last selected item. The command is then enabled only with overlay on and
        /// a SpectrumItem or SpectrumGroup parameter.
        /// </summary>
        private bool CanAcquisitionDataGridChecked(object o)
        {
            SpectrumItem item = o as SpectrumItem;
            SpectrumGroup group = o as SpectrumGroup;

            if (item != null && item.IsChecked)
                MainWindowVm.LastSelectedSpectrumItem = item;

            if (!MainWindowVm.EnableOverlay)
                return false;

            return item != null || group != null;
        }

        #region Spectrum (Left Cell Clicked)
        public RelayCommand<object> LeftClickCommand { get; set; }
        #endregion

        public RelayCommand<object> DownloadSpectraCommand { get; set; }
        /// <summary>
        /// Protected groups cannot receive downloads; a missing or non-group parameter disables the
        /// command.
        /// </summary>
        private bool CanDownloadSpectra(object o)
        {
            var selectedGroup = o as SpectrumGroup;

            if (selectedGroup == null)
                return false;

            return !selectedGroup.Protected;
        }


        #region Overlay
        public RelayCommand<object> OverlayCheckedCommand { get; set; }
        public RelayCommand<object> OverlayUnCheckedCommand { get; set; }
        public RelayCommand<object> OverlayLibraryCheckedCommand { get; set; }
        public RelayCommand<object> OverlayLibraryUnCheckedCommand { get; set; }
        #endregion

        #region Library Contents Cell Clicked
        public RelayCommand<object> LeftClickLibraryContentsCommand { get; set; }
        #endregion

        public RelayCommand<object> UploadNewLibraryCommand { get; set; }
        /// <summary>
        /// Also requires SpectrometerVm.ListedLibrariesFlag, so uploading waits until that flag is
        /// set; the device must be connected and not busy.
        /// </summary>
        private bool CanUploadNewLibrary(object o)
        {
            var selectedGroup = o as SpectrumGroup;
            if (selectedGroup == null)
                return false;

            if (selectedGroup.Protected)
                return false;

            // Check for no Spectrometer
            if (SpectrometerVm.Spectrometer == null)
                return false;

            if (!SpectrometerVm.ListedLibrariesFlag)
                return false;

            return SpectrometerVm.Spectrometer.IsConnected && !SpectrometerVm.Spectrometer.IsBusy;
        }

        public RelayCommand<object> DeleteUserLibraryCommand { get; set; }
        /// <summary>
        /// Requires a non-protected group and a connected device that is idle in both the device
        /// and the view model.
        /// </summary>
        private bool CanDeleteUserLibrary(object o)
        {
            var selectedGroup = o as SpectrumGroup;

            if (selectedGroup == null || selectedGroup.Protected)
                return false;

            // Check for no Spectrometer
            if (SpectrometerVm.Spectrometer == null)
                return false;

            // Check is connected
            if (!SpectrometerVm.Spectrometer.IsConnected)
                return false;

            return !SpectrometerVm.Spectrometer.IsBusy && !SpectrometerVm.IsDeviceBusy;
        }

        #region Misc
        public RelayCommand<object> InstallDeviceDriversCommand { get; set; }

        public RelayCommand<object> LaserArmedCommand { get; set; }
        private bool CanLaserArmed(object o)
        {
            if (SpectrometerVm.Spectrometer == null)
                return false;

            // Check is connected
            if (!SpectrometerVm.Spectrometer.IsConnected)
                return false;

            // Is hardware ready
            return !SpectrometerVm.Spectrometer.IsBusy && !SpectrometerVm.IsDeviceBusy;
        }
        #endregion

        #region Spectral Info
        public RelayCommand<object> SpectralInfoCommand { get; set; }
        /// <summary>
        /// Enabled only when the parameter is a SpectrumItem.
        /// </summary>
        private bool CanOpenSpectralInfo(object o)
        {
            var item = o as SpectrumItem;

            return item != null;
        }
        public RelayCommand<object> CloseSpectralInfoCommand { get; set; }
        #endregion

        public RelayCommand<object> SoftwareInfoCommand { get; set; }
        #region Open Window Handling
        public RelayCommand<object> OpenAboutWindowCommand { get; set; }
        public RelayCommand<object> OpenManualCommand { get; set; }
        public RelayCommand<object> OpenTutorialCommand { get; set; }
        public RelayCommand<object> OpenSettingsWindowCommand { get; set; }
        public RelayCommand<object> OpenProfilerWindowCommand { get; set; }
        public RelayCommand<object> OpenDrsWindowCommand { get; set; }
        #endregion
        #region Save/Load Spectra/Library, transfer file to/from file configs
        public RelayCommand<object> OpenSpectraCommand { get; set; }

        public RelayCommand<object> SaveSpectraCommand { get; set; }
        /// <summary>
        /// Null holders and empty selections are rejected before the shared multi-select check
        /// decides.
        /// </summary>
        private bool CanSaveFile(object o)
        {
            var cellCollections = o as Infragistics.Windows.DataPresenter.DataPresenterBase.SelectedItemHolder;
            if (cellCollections == null)
                return false;

            Infragistics.Windows.DataPresenter.SelectedCellCollection selectedCells = cellCollections.Cells;
            if (selectedCells == null || selectedCells.Count < 1)
                return false;

            var s = selectedCells[0].Record.DataItem;

            return _canExecuteFunctions.CanMultiSelectGridExecute(o);
        }
        #endregion

        public RelayCommand<object> SaveAllSpecializedDevicesCommand { get; set; }

        public RelayCommand<object> DeleteProfilerExperimentCommand { get; set; }

        public RelayCommand<object> SaveUserSettingsCommand { get; set; }

        public RelayCommand<object> OpenDualStepperWindowCommand { get; set; }

        public RelayCommand<object> OpenLineScanStepperWindowCommand { get; set; }

        public RelayCommand<object> OpenMixtureAnalysisCommand { get; set; }

        public RelayCommand<object> LoadScriptCommand { get; set; }
        public RelayCommand<object> ExecuteScriptCommand { get; set; }

        public RelayCommand<object> SetReportImageCommand { get; set; }
        #endregion
    }
}
