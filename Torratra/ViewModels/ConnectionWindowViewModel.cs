using System.Collections.ObjectModel;
using System.Linq;

namespace Torratra.ViewModels
{
    /// <summary>
    /// Viewmodel that interacts with the Connection Window 
    /// </summary>
    public class ConnectionWindowViewModel : Helpers.ViewModelBase
    {
        /// <summary>
        /// Spectrometer Viewmodel needed for "device connection" interaction
        /// </summary>
        private SpectrometerViewModel _spectrometerVm;

        /// <summary>
        /// Actual connection window
        /// </summary>
        private WpfComponents.SubWindows.ConnectionWindow _connectionWindow;

        /// <summary>
        /// observable list of COM ports
        /// </summary>
        private ObservableCollection<string> _comList;

        /// <summary>
        /// Index of the selected COM port from the list
        /// </summary>
        private int _selectedComIndex;

        /// <summary>
        /// Main window, used as the owner of the connection window
        /// </summary>
        private System.Windows.Window _mainWindow;

        /// <summary>
        /// used to detect device unplugged events
        /// </summary>
        private System.Management.ManagementEventWatcher _unPlugWatcher;

        /// <summary>
        /// Used to detect plug-in new devices
        /// </summary>
        private System.Management.ManagementEventWatcher _pluggedInWatcher;

        private Common.EventSource ComChangedEvent = new Common.EventSource();

        #region Connection

        public ConnectionWindowViewModel(SpectrometerViewModel spectrometerVm, System.Windows.Window mainWindow,
            SettingsViewModel.UserInterfaceSettingsViewModel userInterfaceSettingsVm)
        {
            RefreshComListCommand = new Helpers.RelayCommand<object>(RefreshComList);
            ConnectDeviceCommand = new Helpers.RelayCommand<object>(ConnectDevice, CanConnectDevice);
            OpenConnectionCommand = new Helpers.RelayCommand<object>(OpenConnection, CanOpenConnection);
            WindowClosedCommand = new Helpers.RelayCommand<object>(WindowClosed);
            UserInterfaceSettingsVm = userInterfaceSettingsVm;
            //copy dependency variables
            _spectrometerVm = spectrometerVm;
            _mainWindow = mainWindow;
            // This subscribes to the refresh source before any watcher can raise it.
            ComChangedListener(ComChangedEvent);


            ComList = new ObservableCollection<string>();

            var scope = new System.Management.ManagementScope("root\\CIMV2")
            {
                Options = {EnablePrivileges = true}
            };

            // WITHIN 1 polls every second. Removing any PnP entity, not only serial ports, raises
            // a full refresh.
            var unPlug = new System.Management.WqlEventQuery(
                "SELECT * FROM __InstanceDeletionEvent WITHIN 1 WHERE TargetInstance ISA 'Win32_PnPEntity'");
            _unPlugWatcher = new System.Management.ManagementEventWatcher(scope, unPlug);

            var plugIn = new System.Management.WqlEventQuery(
                "SELECT * FROM __InstanceCreationEvent WITHIN 1 WHERE TargetInstance ISA 'Win32_PnPEntity'");
            _pluggedInWatcher = new System.Management.ManagementEventWatcher(scope, plugIn);
            if(Common.GlobalParams.IsVelvivel)
            {
                // On auto logout, an open connection dialog is closed.
                AutoLogoutListener(Controllers.ComplianceController.Singleton().UsersController.AutoLogoutEvent);
            }
        }

        public SettingsViewModel.UserInterfaceSettingsViewModel UserInterfaceSettingsVm { get; set; }


        private void ComChangedListener(Common.EventSource source)
        {
            // The weak subscription means the event source holds no strong reference to this
            // viewmodel.
            System.Windows.WeakEventManager<Common.EventSource, System.EventArgs>.AddHandler(source,
                nameof(Common.EventSource.Event), ComChangedInvoked);
        }

        private void ComChangedInvoked(object sender, System.EventArgs e)
        {
            // The parameter is ignored.
            RefreshComList(new object());
        }

        /// <summary>
        /// binding value to connect command, available when there is a valid selection from the dropdown com port list
        /// </summary>
        /// <param name="o"></param>
        /// <returns></returns>
        private bool CanConnectDevice(object o)
        {
            if (_spectrometerVm.IsDeviceBusy)
            {
                return false;
            }

            // The command parameter must be the selected port string. A null parameter fails this
            // check.
            if (!(o is string))
            {
                return false;
            }

            // && binds tighter than ||, so connecting is allowed when there is no spectrometer, or
            // when it exists and is neither connected nor busy.
            return _spectrometerVm.Spectrometer == null ||
                   !_spectrometerVm.Spectrometer.IsConnected && !_spectrometerVm.Spectrometer.IsBusy;
        }

        /// <summary>
        /// method to open the connection window for a new connection
        /// </summary>
        /// <param name="param"></param>
        private void OpenConnection(object param)
        {
            CreateConnectionWindow(this);
            ShowConnectionWindow();
        }

        private void WindowClosed(object param)
        {
            // The watchers are stopped before their handlers are removed, so no event arrives
            // half-detached.
            _pluggedInWatcher.Stop();
            _unPlugWatcher.Stop();
            _pluggedInWatcher.EventArrived -= HandlePluggedInEvent;
            _unPlugWatcher.EventArrived -= HandleUnPluggedEvent;
            // Clearing the reference lets AutoLogoutHandler skip a window that is already closed.
            _connectionWindow = null;
        }

        /// <summary>
        /// Observable list of COM port strings to dynamically update the dropdown list
        /// </summary>
        public ObservableCollection<string> ComList
        {
            get { return _comList; }
            set
            {
                _comList = value;
                OnPropertyChanged(nameof(ComList));
            }
        }

        /// <summary>
        /// Property to the selected index of the COM port dropdown list
        /// </summary>
        public int SelectedComIndex
        {
            get { return _selectedComIndex; }
            set
            {
                _selectedComIndex = value;
                OnPropertyChanged(nameof(SelectedComIndex));
            }
        }

        /// <summary>
        /// method to initiate the connection window having this ViewModel as the data context
        /// </summary>
        /// <param name="dataContext"></param>
        public void CreateConnectionWindow(object dataContext)
        {
            _connectionWindow = new WpfComponents.SubWindows.ConnectionWindow
            {
                Owner = _mainWindow,
                DataContext = dataContext,
                Resources = System.Windows.Application.Current.Resources
            };
            if(Common.GlobalParams.IsVelvivel)
            {
                // In this mode, events from the window reset the compliance timer.
                Controllers.ComplianceController.Singleton().ResetTimerListener(_connectionWindow.Event);
            }
        }

        /// <summary>
        /// open the connection window only if a connection window was instantiated prior to this method
        /// </summary>
        public void ShowConnectionWindow()
        {
            // Handlers are attached on every show and removed only in WindowClosed, so the two
            // must stay paired or each device change would raise the refresh more than once.
            _pluggedInWatcher.EventArrived += HandlePluggedInEvent;
            _pluggedInWatcher.Start();
            _unPlugWatcher.EventArrived += HandleUnPluggedEvent;
            _unPlugWatcher.Start();
            // The list is read after both watchers have started, so a device change in between
            // still triggers a refresh.
            RefreshComList(new object());
            _connectionWindow.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            // This blocks until the dialog closes.
            _connectionWindow.ShowDialog();
        }

        /// <summary>
        /// method to dynamically detect serial port changes, obtains new list and selects the latest device
        /// </summary>
        /// <param name="param"></param>
        public void RefreshComList(object param)
        {
            ComList = Instruments.Devices.VComSelector.GetValidComList();
            if (ComList.Any())
            {
                // The last port in the returned list is taken as the newest device.
                SelectedComIndex = ComList.Count - 1;
            }
            else
            {
                // -1 clears the dropdown selection when no port is found.
                SelectedComIndex = -1;
            }
        }

        /// <summary>
        /// connect the device on the selected COM port and close the connection window
        /// </summary>
        /// <param name="param"></param>
        private void ConnectDevice(object param)
        {
            // SelectedComIndex must be a valid index into ComList. After an empty refresh it is
            // -1, and indexing with it throws.
            _spectrometerVm.ConnectDevice(ComList[SelectedComIndex]);
            _connectionWindow.Close();
        }

        /// <summary>
        /// open the connection window as long as there is no device instantiated and running
        /// </summary>
        /// <param name="o"></param>
        /// <returns></returns>
        private bool CanOpenConnection(object o)
        {
            // A busy device does not block opening the window, only connecting from it.
            return _spectrometerVm.Spectrometer == null || !_spectrometerVm.Spectrometer.IsConnected;
        }

        private void HandlePluggedInEvent(object sender, System.Management.EventArrivedEventArgs e)
        {
            try
            {
                // EventArrived runs on a WMI thread rather than the UI thread; the refresh runs
                // there too, and any exception is logged instead of leaving the handler.
                ComChangedEvent?.RaiseInvoked();
            }
            catch (System.Exception exception)
            {
                Common.SystemLogger.Exception(typeof(ConnectionWindowViewModel).FullName, "HandlePluggedInEvent", exception);
            }
        }

        private void HandleUnPluggedEvent(object sender, System.Management.EventArrivedEventArgs e)
        {
            try
            {
                ComChangedEvent?.RaiseInvoked();
            }
            catch (System.Exception exception)
            {
                Common.SystemLogger.Exception(typeof(ConnectionWindowViewModel).FullName, "HandleUnPluggedEvent", exception);
            }
        }

        #endregion

        #region bindings

        public Helpers.RelayCommand<object> OpenConnectionCommand { get; set; }
        public Helpers.RelayCommand<object> RefreshComListCommand { get; set; }
        public Helpers.RelayCommand<object> ConnectDeviceCommand { get; set; }
        public Helpers.RelayCommand<object> WindowClosedCommand { get; set; }

        #endregion

      


        private void AutoLogoutListener(Common.ThreadedEvent<System.EventArgs> source)
        {
            // The weak subscription lets the compliance singleton's event fire without keeping
            // this viewmodel alive.
            System.Windows.WeakEventManager<Common.ThreadedEvent<System.EventArgs>, System.EventArgs>
            .AddHandler(source, nameof(Common.ThreadedEvent<System.EventArgs>.Event), AutoLogoutHandler);
        }

        private void AutoLogoutHandler(object sender, System.EventArgs e)
        {
           
            _connectionWindow?.Close();
        }
    }
}
