/*
 * Connects the compliance user session to the WPF shell. The constructor builds the library,
 * training-set, sync-summary and event-viewer child view models, then subscribes weakly to
 * controller events for login, logout, auto logout, password expiry, device connection and sync
 * completion. Those handlers refresh role-based visibility flags, user name and the
 * operating-procedure lists held by the spectrometer view model. Relay commands open the modal
 * compliance dialogs and back up or restore the database file. SyncSummaryVm must be created
 * before LinkToDatabase runs, because the subscriptions read its DeviceSyncController.
 */
using System.Linq;

namespace Torratra.ViewModels
{
    public class ComplianceViewModel : Helpers.ViewModelBase
    {
        /// <summary>
        /// Gives access to connection state, the samples view model's operating-procedure lists,
        /// and the device disconnect and application close actions.
        /// </summary>
        private readonly SpectrometerViewModel _spectrometerVm;
        /// <summary>
        /// Raised at the start of every Sync, before the sync summary view model starts the device
        /// sync.
        /// </summary>
        public Common.EventSource SyncEvent=new Common.EventSource();

        /// <summary>
        /// EventViewerVm subscribes to this in the constructor, so raising it from OpenEventViewer
        /// is how the audit trail gets opened.
        /// </summary>
        public Common.EventSource OpenAuditTrailEvent=new Common.EventSource();
        /// <summary>
        /// The constructor null-checks this before linking events, and the visibility properties
        /// use null-conditional access on it; most other members dereference it directly.
        /// </summary>
        private Controllers.ComplianceController _complianceController;
        private bool _userActive;
        private string _currentUserName;
        private readonly WpfComponents.MessageWindows _messageWindows;
        /// <summary>
        /// Replaced by a new login user control on each OpenLoginWindow call.
        /// </summary>
        private System.Windows.Controls.UserControl _loginTabContent;


        public ComplianceViewModel(
            Controllers.ComplianceController complianceController,
            WpfComponents.MessageWindows messageWindows,
            SpectrometerViewModel spectrometerVm,
            MvvmDialogs.IDialogService dialogService)
        {
            _spectrometerVm = spectrometerVm;
            _complianceController = complianceController;
            _messageWindows = messageWindows;
            // The library and training-set managers both receive the spectrometer view model's
            // EngJsonAvailable value.
            LibraryManagerVm = new LibraryManagerViewModel(_messageWindows, dialogService,
                _spectrometerVm.EngJsonAvailable);
            TrainingSetManagerVm =
                new TrainingSetManagerViewModel(_messageWindows, dialogService, _spectrometerVm.EngJsonAvailable);
            // The sync summary gets its own DeviceSyncController wrapping the compliance
            // controller; LinkToDatabase and CanSync later read its SyncComplete event and
            // NorthFork value.
            SyncSummaryVm =
                new SyncSummaryViewModel(new Controllers.DeviceSyncController(complianceController), _messageWindows);
            EventViewerVm = new ComplianceWpf.ViewModels.EventViewModel(_complianceController.EventController,
                _messageWindows);
            // Subscribes the event viewer to OpenAuditTrailEvent, so the OpenEventViewer command
            // reaches it without a direct call.
            EventViewerVm.OpenAuditTrailListener(OpenAuditTrailEvent);
            // The event subscriptions are made only when a controller was supplied; with none,
            // login, logout, sync and auto-logout events never reach this view model.
            if (_complianceController != null)
            {
                LinkToDatabase();
            }

            OpenLoginWindowCommand = new Helpers.RelayCommand<object>(OpenLoginWindow);
            LogoutCommand = new Helpers.RelayCommand<object>(Logout);
            OpenUserConfigurationCommand = new Helpers.RelayCommand<object>(OpenUserConfiguration);
            OpenChangePasswordWindowCommand = new Helpers.RelayCommand<object>(OpenChangePasswordWindow);
            OpenFdaConfigurationCommand = new Helpers.RelayCommand<object>(OpenFdaConfiguration);
            OpenEventViewerCommand = new Helpers.RelayCommand<object>(OpenEventViewer);
            OpenArchiveCommand = new Helpers.RelayCommand<object>(OpenArchive);
            ResetLogoutTimerCommand = new Helpers.RelayCommand<object>(ResetTimer);
            
            // Sync is the only command with a CanExecute predicate; the others are always enabled.
            SyncCommand = new Helpers.RelayCommand<object>(Sync, CanSync);
            BackupDbCommand =new Helpers.RelayCommand<object>(BackupDb);
            RestoreDbCommand = new Helpers.RelayCommand<object>(ResotreDb);
            // Runs through the singleton controller, not the injected one, and needs
            // Application.Current to exist so its dispatcher can be handed to the users
            // controller.
            Controllers.ComplianceController.Singleton().UsersController.UiDispatcher =
                System.Windows.Application.Current.Dispatcher;
        }

        #region delegate functions

        /// <summary>
        /// password expired event aggregate notify 
        /// </summary>
        /// <param name="source"></param>
        private void PasswordExpiredListener(Common.ThreadedEvent<System.EventArgs> source)
        {
            // WeakEventManager keeps the subscription weak, so the event source does not keep this
            // view model alive.
            System.Windows.WeakEventManager<Common.ThreadedEvent<System.EventArgs>, System.EventArgs>
                .AddHandler(source, nameof(Common.ThreadedEvent<System.EventArgs>.Event), OnPasswordExpired);
        }

        /// <summary>
        /// auto logout event aggregate notify 
        /// </summary>
        /// <param name="source"></param>
        private void AutomaticLogoutListener(Common.ThreadedEvent<System.EventArgs> source)
        {
            System.Windows.WeakEventManager<Common.ThreadedEvent<System.EventArgs>, System.EventArgs>
            .AddHandler(source, nameof(Common.ThreadedEvent<System.EventArgs>.Event), AutomaticLogoutHandler);
        }

        //login/logout event aggregate notify
        private void UserLoginListener(Common.ThreadedEvent<System.EventArgs> source)
        {
            // Login and logout both go to LoginLogoutHandler, which tells them apart by whether
            // CurrentUser is null.
            System.Windows.WeakEventManager<Common.ThreadedEvent<System.EventArgs>, System.EventArgs>.AddHandler(
                source,
                nameof(Common.ThreadedEvent<System.EventArgs>.Event), LoginLogoutHandler);
        }

        //login/logout event aggregate notify
        private void UserLogoutListener(Common.ThreadedEvent<System.EventArgs> source)
        {
            System.Windows.WeakEventManager<Common.ThreadedEvent<System.EventArgs>, System.EventArgs>.AddHandler(
                source,
                nameof(Common.ThreadedEvent<System.EventArgs>.Event), LoginLogoutHandler);
        }

        /// <summary>
        /// Raises change notifications for four visibility flags, then updates session state
        /// depending on whether a user is now logged in.
        /// </summary>
        private void LoginLogoutHandler(object sender, System.EventArgs e)
        {
            OnNamedPropertyChanged(nameof(OperatingProceduresVisibility));
            OnNamedPropertyChanged(nameof(SamplesVisibility));
            OnNamedPropertyChanged(nameof(AdminRightsVisibility));
            OnNamedPropertyChanged(nameof(LabManagerRightsVisibility));
            // A null current user means logout: the active flag and name are cleared and the
            // spectrometer is disconnected.
            if (_complianceController.CurrentUser == null)
            {
                UserActive = false;
                CurrentUserName = string.Empty;
                _spectrometerVm.DisconnectDevice(new object());
            }
            else
            {
                // Adds a weak handler on the controller's UpdateAcquireOps event, so later changes
                // to acquisition procedures run UpdateActiveOperatingProcedures.
                UpdateActiveOperatingProceduresListener(_complianceController.OpController.UpdateAcquireOps);
                UserActive = true;
                CurrentUserName = _complianceController.CurrentUser.FullName;
                // Library and training-set data are loaded for every group except RoutineUser;
                // routine users skip the load.
                if (Controllers.ComplianceController.Singleton().CurrentUser.GroupId !=
                    (int) Torratra.Compliance.Resources.UserGroups.RoutineUser)
                {
                    LibraryManagerVm.InitiateData();
                    TrainingSetManagerVm.InitiateData();
                }

                // If the singleton or its user is null, the null-conditional chain gives null, and
                // null compared with an int is false, so IsAdmin becomes false.
                EventViewerVm.IsAdmin = Controllers.ComplianceController.Singleton()?.CurrentUser?.GroupId ==
                                        (int) Torratra.Compliance.Resources.UserGroups.Administrator;
            }
        }

        /// <summary>
        /// delegate function fire upon password expire event, aggregated from compliance user controller
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnPasswordExpired(object sender, System.EventArgs e)
        {
            // Passes a boxed true, which OpenChangePasswordWindow reads as isExpired.
            OpenChangePasswordWindow(true);
        }

        private void ResetTimer(object param)
        {
            // Does nothing when the controller or its system configuration controller is missing.
            _complianceController?.SystemConfigurationController?.ResetTimer();
        }

        public void AutomaticLogoutHandler(object source, System.EventArgs eventArgs)
        {
            // Shows an OK message before forcing the main area back to the Login control.
            _messageWindows.MksMessageOkay(ViewModelStrings.AUTO_LOGOUT_TITLE, ViewModelStrings.AUTO_LOGOUT_MESSAGE, "");
            Manager.MainWpfManager.Instance.MainArea.ForceSetControl("Login");
        }

        private void CloseOwnedWindows()
        {
            // Closes every window currently owned by the application's main window.
            foreach (System.Windows.Window window in System.Windows.Application.Current.MainWindow.OwnedWindows)
            {
                window.Close();
            }
        }

        private void DeviceConnectionListener(Common.EventSource source)
        {
            System.Windows.WeakEventManager<Common.EventSource, System.EventArgs>
                .AddHandler(source, nameof(Common.EventSource.Event), DeviceConnectionHandler);
        }

        private void DeviceConnectionHandler(object source, System.EventArgs eventArgs)
        {
            // The cast gives null when the acquisition object is not a Linux device. NorthFork
            // then becomes null, which keeps CanSync false.
            var linux = _spectrometerVm.Spectrometer?._iAcquisition as Instruments.Devices.Linux;
            SyncSummaryVm.DeviceSyncController.NorthFork = linux?.NorthFork;
        }

        #endregion


        #region Public properties to xaml window

        public bool UserActive
        {
            get { return _userActive; }
            set
            {
                _userActive = value;
                OnPropertyChanged(nameof(UserActive));
            }
        }

        public string CurrentUserName
        {
            get { return _currentUserName; }
            set
            {
                _currentUserName = value;
                OnPropertyChanged(nameof(CurrentUserName));
            }
        }

        public System.Windows.Controls.UserControl LoginTabContent
        {
            get { return _loginTabContent; }
            set
            {
                _loginTabContent = value;
                OnPropertyChanged(nameof(LoginTabContent));
            }
        }

        #endregion

        /// <summary>
        /// All the visibility flags test which role objects on the users controller are non-null.
        /// This one, LibraryVisibility and LabManagerRightsVisibility share the same
        /// admin-or-lab-manager test.
        /// </summary>
        public bool OperatingProceduresVisibility
        {
            get
            {
                return _complianceController?.UsersController.Admin != null ||
                       _complianceController?.UsersController.LabManager != null;
            }
        }

        /// <summary>
        /// Samples are visible only while the routine-user role object is set.
        /// </summary>
        public bool SamplesVisibility => _complianceController?.UsersController.RoutineUser != null;

        public bool LibraryVisibility
        {
            get
            {
                return _complianceController?.UsersController.Admin != null ||
                       _complianceController?.UsersController.LabManager != null;
            }
        }

        public bool AdminRightsVisibility => _complianceController?.UsersController.Admin != null;

        public bool LabManagerRightsVisibility
        {
            get
            {
                return _complianceController?.UsersController.LabManager != null ||
                       _complianceController?.UsersController.Admin != null;
            }
        }

        public bool HasValidConnection => _complianceController.HasValidConnection;

        #region public Viewmodels

        public ComplianceWpf.ViewModels.LoginViewModel LoginVm { get; set; }

        /// <summary>
        /// Rebuilt on every OpenUserConfiguration call, so each dialog gets a fresh view model.
        /// </summary>
        private ComplianceWpf.ViewModels.UserConfigurationViewModel UserConfigurationVm { get; set; }

        #endregion

        public LibraryManagerViewModel LibraryManagerVm { get; set; }
        public TrainingSetManagerViewModel TrainingSetManagerVm { get; set; }
        public SyncSummaryViewModel SyncSummaryVm { get; set; }
        public ComplianceWpf.ViewModels.EventViewModel EventViewerVm { get; set; }

        #region Bindings

        public Helpers.RelayCommand<object> OpenLoginWindowCommand { get; set; }
        public Helpers.RelayCommand<object> LogoutCommand { get; set; }
        public Helpers.RelayCommand<object> OpenUserConfigurationCommand { get; set; }
        public Helpers.RelayCommand<object> OpenChangePasswordWindowCommand { get; set; }

        public Helpers.RelayCommand<object> OpenFdaConfigurationCommand { get; set; }
        public Helpers.RelayCommand<object> OpenEventViewerCommand { get; set; }
        public Helpers.RelayCommand<object> OpenArchiveCommand { get; set; }
        public Helpers.RelayCommand<object> ResetLogoutTimerCommand { get; set; }

        #endregion

        #region Sync

        public Helpers.RelayCommand<object> SyncCommand { get; set; }

        /// <summary>
        /// All four conditions must hold. For example, a logged-in user with a connected Linux
        /// device that is busy gives false until the device becomes idle.
        /// </summary>
        private bool CanSync(object o)
        {
            return _complianceController.CurrentUser != null && SyncSummaryVm.DeviceSyncController?.NorthFork != null
                                                            && _spectrometerVm.IsConnected &&
                                                            !_spectrometerVm.IsDeviceBusy;
        }


        public Helpers.RelayCommand<object> BackupDbCommand { get; set; }
        public Helpers.RelayCommand<object> RestoreDbCommand { get; set; }

        /// <summary>
        /// SyncEvent listeners are notified before the sync summary starts syncing with the
        /// spectrometer view model.
        /// </summary>
        private void Sync(object param)
        {
            SyncEvent.RaiseInvoked();
            SyncSummaryVm.Sync(_spectrometerVm);



        }
#endregion

        /// <summary>
        /// Makes all six weak subscriptions. The first reads SyncSummaryVm, so this must run after
        /// that view model exists.
        /// </summary>
        private void LinkToDatabase()
        {
            UpdateActiveOperatingProceduresSyncListener(SyncSummaryVm.DeviceSyncController.SyncComplete);
            DeviceConnectionListener(_spectrometerVm.DeviceConnectionEvent);
            AutomaticLogoutListener(_complianceController.UsersController.AutoLogoutEvent);
            PasswordExpiredListener(_complianceController.UsersController.PasswordExpiredEvent);
            UserLoginListener(_complianceController.UsersController.LoginEvent);
            UserLogoutListener(_complianceController.UsersController.LogoutEvent);
        }

        #region Login

        /// <summary>
        /// Each call builds a new LoginViewModel and a new login control, and the control is
        /// exposed through LoginTabContent for the view to display.
        /// </summary>
        public void OpenLoginWindow(object param)
        {
            LoginVm = new ComplianceWpf.ViewModels.LoginViewModel(_complianceController, _messageWindows);
            LoginTabContent = new WpfComponents.UserControls.Login.LoginUC {DataContext = LoginVm};
        }

        private void OpenChangePasswordWindow(object param)
        {
            // A non-bool command parameter, such as one from the bound command, gives false; only
            // OnPasswordExpired passes true.
            bool isExpired = param as bool? ?? false;
            LoginVm = new ComplianceWpf.ViewModels.LoginViewModel(_complianceController, _messageWindows);
            LoginVm.InitializeChangePassword(isExpired);
            // The credential window is centred on and owned by the main window, with a fixed
            // height.
            var loginWindow = new WpfComponents.UserControls.Login.CredentialWindow(LoginVm)
            {
                Height = 260,
                Owner = System.Windows.Application.Current.MainWindow,
                WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner
            };
            // The dialog listens for auto logout so it can close while modal. Its Event is
            // registered for timer resets on both the singleton and the injected controller.
            loginWindow.AutoLogoutListener(Controllers.ComplianceController.Singleton().UsersController.AutoLogoutEvent);
            Controllers.ComplianceController.Singleton().ResetTimerListener(loginWindow.Event);
            // A successful login closes the credential window, which ends the blocking ShowDialog
            // below.
            LoginVm.SuccessfulLogin += loginWindow.CloseLoginWindow;
            _complianceController.ResetTimerListener(loginWindow.Event);
            loginWindow.ShowDialog();
        }

        private void Logout(object param)
        {
            // Logoff runs only when the main area accepts the switch to the Login control; if
            // SetControl returns false, the user stays logged in.
            if (Manager.MainWpfManager.Instance.MainArea.SetControl("Login"))
            {
                _complianceController.UsersController.Logoff(false);
            }
        }

        #endregion

        #region User Configuration

        /// <summary>
        /// Builds a fresh view model and a modal window, links the window's Event to the
        /// logout-timer reset, then fires a user-list change so the window's list is filled before
        /// it opens.
        /// </summary>
        private void OpenUserConfiguration(object param)
        {
            UserConfigurationVm = new ComplianceWpf.ViewModels.UserConfigurationViewModel(_complianceController);
            var userConfigurationWindow = new ComplianceWpf.WpfObjects.UserConfiguration();
            _complianceController.ResetTimerListener(userConfigurationWindow.Event);
            userConfigurationWindow.DataContext = UserConfigurationVm;
            userConfigurationWindow.Owner = System.Windows.Application.Current.MainWindow;
            userConfigurationWindow.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;

            //fire event to update userlist observable
            _complianceController.UsersController.Admin.FireOnUserListChanged();

            userConfigurationWindow.ShowDialog();
        }

        #endregion

        #region open windows

        private void OpenFdaConfiguration(object param)
        {
            // The FDA configuration dialog opens only when a system configuration controller
            // exists; otherwise the command does nothing.
            if (_complianceController.SystemConfigurationController != null)
            {
                var fdaConfigurationWindow =
                    new ComplianceWpf.WpfObjects.FdaConfiguration(_complianceController.SystemConfigurationController);
                _complianceController.ResetTimerListener(fdaConfigurationWindow.Event);
                fdaConfigurationWindow.Owner = System.Windows.Application.Current.MainWindow;
                fdaConfigurationWindow.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
                fdaConfigurationWindow.ShowDialog();
            }
        }

        private void OpenEventViewer(object obj)
        {
            // Opens nothing directly; EventViewerVm reacts to this event.
            OpenAuditTrailEvent.RaiseInvoked();
        }

        private void OpenArchive(object obj)
        {
            // Opens the archive viewer as a modal dialog owned by the main window, and registers
            // its Event with the singleton controller's timer reset.
            var loginWindow = new ComplianceWpf.WpfObjects.ArchiveViewerWindow(_messageWindows)
            {
                Owner = System.Windows.Application.Current.MainWindow,
                WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner
            };
            Controllers.ComplianceController.Singleton().ResetTimerListener(loginWindow.Event);
            loginWindow.ShowDialog();
        }

        #endregion

        /// <summary>
        /// The handler runs each time the device sync controller reports a completed sync.
        /// </summary>
        private void UpdateActiveOperatingProceduresSyncListener(Common.EventSource source)
        {
            System.Windows.WeakEventManager<Common.EventSource, System.EventArgs>
                .AddHandler(source, nameof(Common.EventSource.Event), UpdateActiveOperatingProceduresSync);
        }

        private void UpdateActiveOperatingProceduresListener(Common.EventSource source)
        {
            System.Windows.WeakEventManager<Common.EventSource, System.EventArgs>
                .AddHandler(source, nameof(Common.EventSource.Event), UpdateActiveOperatingProcedures);
        }

        /// <summary>
        /// Reloads every operating procedure, then drops available entries that no longer match any
        /// loaded one on both Guid and Version. For example, available {A v1, B v2} against loaded
        /// {A v1, B v3} removes B v2.
        /// </summary>
        private void UpdateActiveOperatingProcedures(object sender, System.EventArgs e)
        {
            _spectrometerVm.SamplesViewModel.OperatingProcedures = _complianceController.OpController.GetAll();
            // The loop runs over a copy, so entries can be removed from the original collection
            // while iterating.
            var toRemove = new System.Collections.Generic.List<DataTypes.OperatingProcedures.OpAdapter>(_spectrometerVm
                .SamplesViewModel.AvailableOperatingProcedures);

            foreach (var op in toRemove)
            {
                if (!_spectrometerVm.SamplesViewModel.OperatingProcedures.Any(x =>
                    x.Op.Guid == op.Op.Guid && x.Op.Version == op.Op.Version))
                {
                    _spectrometerVm.SamplesViewModel.AvailableOperatingProcedures.Remove(op);
                }
            }
        }

        /// <summary>
        /// Update operating procedures event 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UpdateActiveOperatingProceduresSync(object sender, System.EventArgs e)
        {
            // Rebuilds the available list from scratch after a sync. A synced procedure is
            // included only if a loaded procedure has the same Guid and Version, and a copy of
            // that loaded procedure is added.
            _spectrometerVm.SamplesViewModel.OperatingProcedures = _complianceController.OpController.GetAll();
            _spectrometerVm.SamplesViewModel.AvailableOperatingProcedures.Clear();

            foreach (var op in SyncSummaryVm.DeviceSyncController.SyncedOperatingProcedures)
            {
                if (_spectrometerVm.SamplesViewModel.OperatingProcedures.Any(n =>
                    n.Op.Guid == op.Guid && op.Version == n.Op.Version))
                {
                    _spectrometerVm.SamplesViewModel.AvailableOperatingProcedures.Add(
                        _spectrometerVm.SamplesViewModel.OperatingProcedures.FirstOrDefault(n =>
                            n.Op.Guid == op.Guid && op.Version == n.Op.Version)?.Copy());
                    // The first available entry is reselected after each addition, so the first
                    // match ends up selected; if nothing matches, the selection is left unchanged.
                    if (_spectrometerVm.SamplesViewModel.AvailableOperatingProcedures.Any())
                        _spectrometerVm.SamplesViewModel.SelectedOperatingProcedure =
                            _spectrometerVm.SamplesViewModel.AvailableOperatingProcedures.First();
                }
            }
        }
        private void BackupDb(object param)
        {
            var reportGenerator = new Records.ReportGenerator();
            var recordHandler = new Records.RecordHandler();
            // The file name is the report-string prefix followed by the UTC time as two-digit
            // year, month, day, hour, minute and second, joined by underscores.
            var fileName = string.Format("{0}{1}", Records.ReportStrings.DbSaveFileName,
                System.DateTime.UtcNow.ToString("yy_MM_dd_HH_mm_ss"));
            // The destination path is not returned by the dialog; the copy below reads it from the
            // static LastSaveFilePath.
            var reply = recordHandler.SaveDatabaseDialog(new DataTypes.ERR(false),fileName );
            if (!reply.IsAnError)
            {
                // Overwrites an existing file at the chosen destination.
                System.IO.File.Copy(System.IO.Path.Combine(Compliance.SQL.SqlStrings.DatabaseLocation(), Compliance.SQL.SqlStrings.DatabaseFileName), Records.RecordHandler.LastSaveFilePath, true);

                // Records a database-backup audit event under the current user's name, with the
                // destination path in the details.
                var backupEvent = new Compliance.ORM.VirtualObjects.DbEvents(DataTypes.EventType.DataBase, DataTypes.EventAction.DatabaseBackup, _complianceController.CurrentUser.UserName, string.Empty, string.Format(ViewModels.ViewModelStrings.DbBackupDetails,Records.RecordHandler.LastSaveFilePath ));
                _complianceController.EventController.Add(backupEvent);
            } 

        }

        /// <summary>
        /// Replaces the database file with a user-chosen file, logs the restore, starts a new
        /// instance of the application and closes this one.
        /// </summary>
        private void ResotreDb(object param)
        {
            var reportGenerator = new Records.ReportGenerator();
          
            var recordHandler = new Records.RecordHandler();
            var filePath=recordHandler.OpenDatabaseDialog(  );
            // Because of short-circuiting, the yes/no confirmation is shown only after a file path
            // has been chosen.
            if (!DataTypes.DataTypesExtensions.IsNullOrEmpty(filePath)&&_messageWindows.MksMessageYesNo(ViewModels.ViewModelStrings.RestoreDb, ViewModels.ViewModelStrings.RestoreDbQuestion, string.Empty))
            {
                var restoreTarget = System.IO.Path.Combine(Compliance.SQL.SqlStrings.DatabaseLocation(), Compliance.SQL.SqlStrings.DatabaseFileName);
                // The chosen file is first copied next to the database with a .restore suffix. If
                // that copy fails, the current database has not been deleted yet.
                System.IO.File.Copy(filePath, restoreTarget + ".restore", true);
                System.IO.File.Delete(restoreTarget);
                System.IO.File.Move(restoreTarget + ".restore", restoreTarget);

                var RestoreEvent = new Compliance.ORM.VirtualObjects.DbEvents(DataTypes.EventType.DataBase, DataTypes.EventAction.DatabaseRestore, _complianceController.CurrentUser.UserName, string.Empty, string.Format(ViewModels.ViewModelStrings.DbRestoredDetails, filePath));
                _complianceController.EventController.Add(RestoreEvent);
                // Starts the application's resource assembly location as a new process before
                // closing this instance.
                System.Diagnostics.Process.Start(System.Windows.Application.ResourceAssembly.Location);
                _spectrometerVm.CloseApplication(new object());

            }
        }

        /// <summary>
        /// During finalization, any user still logged in is logged off with a second argument of
        /// true.
        /// </summary>
        ~ComplianceViewModel()
        {
            if (_complianceController?.CurrentUser != null)
            {
                _complianceController.UsersController.Logoff(false, true);
            }
        }
    }
}
