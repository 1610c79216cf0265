using System.Collections.ObjectModel;
using System.Windows.Controls;
using Torratra.Common;
using Torratra.Helpers;
using WpfComponents;
using WpfComponents.UserControls.ServicePortal;

namespace Torratra.ViewModels
{
    /// <summary>
    /// The service portal: the spectrometer's terminal (the commands sent, the device's replies), its command scripts
    /// and device functions, opened with the service password. <see cref="ServicePortalLogin" /> tells the main area to
    /// show the portal (true) or leave it (false).
    /// </summary>
    public class ServicePortalViewModel : ViewModelBase, IServicePortal
    {
        private readonly SpectrometerViewModel _spectrometerVm;
        private readonly MessageWindows _messageWindows;
        private string _terminalSendText;
        private string _deviceResponseString;
        private int _lastCommandIndex;
        private ServicePortalTabs _servicePortalTabVisibility;

        public TypedEventSource ServicePortalLogin = new TypedEventSource();

        public ServicePortalViewModel(SpectrometerViewModel spectrometerVm, MainWindowViewModel mainWindowVm,
            MessageWindows messageWindows)
        {
            _spectrometerVm = spectrometerVm;
            _messageWindows = messageWindows;
            LastCommands = new ObservableCollection<string>();
            ServicePortalUc = new ServicePortalUc();
            ServicePortalLoginCommand = new RelayCommand<object>(Login);
            ServicePortalLogoutCommand = new RelayCommand<object>(Logout);
        }

        /// <summary>
        /// Gets the portal's page; its DataContext is the main view model, whose terminal commands it binds.
        /// </summary>
        public UserControl ServicePortalUc { get; private set; }

        public ObservableCollection<string> LastCommands { get; set; }

        /// <summary>
        /// Gets or sets the device's replies so far.
        /// </summary>
        public string DeviceResponseString
        {
            get { return _deviceResponseString; }
            set
            {
                _deviceResponseString = value;
                OnPropertyChanged("DeviceResponseString");
            }
        }

        /// <summary>
        /// Gets or sets the position in <see cref="LastCommands" /> of the command shown; after a send, the end.
        /// </summary>
        public int LastCommandIndex
        {
            get { return _lastCommandIndex; }
            set
            {
                _lastCommandIndex = value;
                OnPropertyChanged("LastCommandIndex");
            }
        }

        public int SaveIndex { get; set; }

        /// <summary>
        /// Gets or sets the command to send.
        /// </summary>
        public string TerminalSendText
        {
            get { return _terminalSendText; }
            set
            {
                _terminalSendText = value;
                OnPropertyChanged("TerminalSendText");
            }
        }

        public ServicePortalTabs ServicePortalTabVisibility
        {
            get { return _servicePortalTabVisibility; }
            private set
            {
                _servicePortalTabVisibility = value;
                OnPropertyChanged("ServicePortalTabVisibility");
            }
        }

        /// <summary>
        /// Gets the command that opens the portal with the service password (a string, or the PasswordBox it is typed
        /// in).
        /// </summary>
        public RelayCommand<object> ServicePortalLoginCommand { get; private set; }

        public RelayCommand<object> ServicePortalLogoutCommand { get; private set; }

        /// <summary>
        /// Show a reply of the device to the command in <see cref="TerminalSendText" />, and keep the command.
        /// </summary>
        public void TerminalSendSuccessful(string response, float timeout)
        {
            // A null command counts as empty, and trimming makes " ls " and "ls" the same entry.
            var command = (TerminalSendText ?? string.Empty).Trim();
            if (command.Length > 0)
            {
                // Remove then Add moves a repeated command to the end, so each command is kept
                // once with the newest last: [a, b] then sending a gives [b, a].
                LastCommands.Remove(command);
                LastCommands.Add(command);
            }

            // Count is one past the last entry, so no kept command is shown after a send.
            LastCommandIndex = LastCommands.Count;
            // Replies accumulate. A null string concatenated with the first reply gives just that
            // reply.
            DeviceResponseString += response;
            // Cleared after the command was kept, which reads TerminalSendText above.
            TerminalSendText = string.Empty;
        }

        private void Login(object param)
        {
            // The PasswordBox is tried first; a string is used as given, and any other parameter
            // gives null.
            var password = (param as PasswordBox)?.Password ?? param as string;
            if (password != SecurityStrings.VelvivelServicePassword)
            {
                _messageWindows.MksMessageOkay(ViewModelStrings.ServicePortal, ViewModelStrings.ServicePortalWrongPassword);
                return;
            }

            // The tabs are set before the login event is raised, so the portal opens with the
            // right tabs.
            ServicePortalTabVisibility = _spectrometerVm.EngJsonAvailable ? ServicePortalTabs.Advanced : ServicePortalTabs.Basic;
            ServicePortalLogin.RaiseInvoked(new TypedEventArgs<object>(true));
        }

        private void Logout(object param)
        {
            // Only the main area is told to leave; the tab setting stays until the next login.
            ServicePortalLogin.RaiseInvoked(new TypedEventArgs<object>(false));
        }
    }
}
