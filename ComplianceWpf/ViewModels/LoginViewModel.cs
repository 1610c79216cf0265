/*
 * Drives a credentials window that works in two modes over the same decorators: login, set up by
 * InitializeUi from the constructor, and change password, set up by InitializeChangePassword.
 * Change-password mode retitles the window, swaps the button command and shows the old- and
 * confirm-password boxes. Login runs the credential check on a background task and disables input
 * meanwhile; the fields are cleared and re-enabled when UsersController raises its SuccessfulLogin
 * event. A password change reports success through this class's own SuccessfulLogin event, and
 * closing the window during an unfinished expired-password change logs the user off.
 */
using Torratra.Common;
using Torratra.Compliance.Resources;
using Torratra.Helpers;
using WpfComponents;
using System;
using System.Windows;
using WpfComponents.BaseWpfDecorators;
using WpfComponents.UserControls.Login;
using Controllers;
using System.Windows.Media;
using System.Windows.Input;
using System.Threading.Tasks;

namespace ComplianceWpf.ViewModels
{
    public class LoginViewModel : CredentialViewModelBase
    {
        /// <summary>
        /// Raised only after a successful password change; a successful login is signalled by
        /// UsersController instead.
        /// </summary>
        public event EventHandler<EventArgs> SuccessfulLogin;
        private bool _passwordExpired;
        /// <summary>
        /// Set when change-password mode starts and cleared after a successful change; together
        /// with _passwordExpired it decides whether closing the window logs off.
        /// </summary>
        private bool _forceLogout;

        public LoginViewModel(ComplianceController complianceController, MessageWindows messageWindows)
        {
            MessageWindows = messageWindows;
            ComplianceController = complianceController;
            InitializeUi();
        }

        private ComplianceController ComplianceController { get; }

        public void InitializeUi()
        {
            WindowTitle = ComplianceWpfStrings.Login;
            ButtonCommand = new RelayCommand<object>(Login, CanUserLogin);
            ButtonContent = ComplianceWpfStrings.Login;
            WindowClosedCommand = new RelayCommand<object>(WindowClosed);
            PasswordDecorator = new WpfPasswordWithLabelDecorator
            {
                TextDecorator = { Text = ComplianceWpfStrings.Password, FontWeight = FontWeights.Normal }
            };
            UserNameDecorator = new WpfTextBoxDecorator { Watermark = ComplianceWpfStrings.Example_jdoe };
            UserNameLabel = new WpfTextDecorator { Text = ComplianceWpfStrings.UserName, FontWeight = FontWeights.Normal };
            OldPasswordDecorator = new WpfPasswordWithLabelDecorator();
            ConfirmPasswordDecorator = new WpfPasswordWithLabelDecorator();
            // The old- and confirm-password boxes stay hidden in login mode and are shown only by
            // InitializeChangePassword.
            OldPasswordDecorator.Visibility = Visibility.Collapsed;
            ConfirmPasswordDecorator.Visibility = Visibility.Collapsed;

            // Weak subscription to the shared login event, so that controller does not keep this
            // view model alive.
            UserLoggedInSuccessfully(ComplianceController.Singleton().UsersController.SuccessfulLogin);
        }

        /// <summary>
        /// The login button can execute only while login is possible and no attempt is running.
        /// </summary>
        private bool CanUserLogin(object obj)
        {
            return CanLogin && !Loading;
        }

        private void UserLoggedInSuccessfully(ThreadedEvent<EventArgs> successfulLogin)
        {
            WeakEventManager<ThreadedEvent<EventArgs>, EventArgs>.AddHandler(successfulLogin, "Event", UserLoggedIn);
        }

        /// <summary>
        /// Resets the form after a successful login: clears both fields and the error state, ends
        /// Loading and re-enables the inputs that Login disabled.
        /// </summary>
        private void UserLoggedIn(object sender, EventArgs e)
        {
            PasswordDecorator.ClearErrorState();
            UserNameDecorator.Text = string.Empty;
            PasswordDecorator.PasswordBox.Password = string.Empty;
            Loading = false;
            PasswordDecorator.PasswordBox.IsEnabled = true;
            UserNameDecorator.Enabled = true;
        }

        private void WindowClosed(object obj)
        {
            if (_passwordExpired && _forceLogout)
            {
                ComplianceController.UsersController.Logoff(false, true);
            }
        }

        public void InitializeChangePassword(bool passwordExpired)
        {
            _passwordExpired = passwordExpired;
            // Closing logs off until a change succeeds, but WindowClosed acts on this only when
            // the password has expired.
            _forceLogout = true;

            WindowTitle = ComplianceWpfStrings.ChangePassword;
            // This command has no CanExecute, so in change mode the button is not disabled by
            // CanLogin or Loading.
            ButtonCommand = new RelayCommand<object>(ChangePassword);
            ButtonContent = ComplianceWpfStrings.Change;
            PasswordDecorator.TextDecorator.Text = ComplianceWpfStrings.NewPassword;

            PasswordDecorator.Label.Visibility = Visibility.Collapsed;
            PasswordDecorator.Border.Visibility = Visibility.Collapsed;
            ConfirmPasswordDecorator.TextDecorator.Text = ComplianceWpfStrings.ConfirmPassword;
            ConfirmPasswordDecorator.TextDecorator.FontWeight = FontWeights.Normal;
            ConfirmPasswordDecorator.Visibility = Visibility.Visible;
            OldPasswordDecorator.TextDecorator.Text = ComplianceWpfStrings.OldPassword;
            OldPasswordDecorator.TextDecorator.FontWeight = FontWeights.Normal;
            OldPasswordDecorator.Visibility = Visibility.Visible;
            UserNameDecorator.Visibility = Visibility.Collapsed;
            UserNameLabel.Visibility = Visibility.Collapsed;
        }

        private void ChangePassword(object param)
        {
            ConfirmPasswordDecorator.ClearErrorState();
            OldPasswordDecorator.ClearErrorState();

            // The result is a message: null or empty means success, and the resource strings for
            // invalid credentials and disabled accounts choose where the error is shown; any other
            // text is shown on the confirm box.
            var changePassword = ComplianceController.UsersController.ChangePassword(ComplianceController.CurrentUser,
                PasswordDecorator.PasswordBox.SecurePassword,
                ConfirmPasswordDecorator.PasswordBox.SecurePassword,
                OldPasswordDecorator.PasswordBox.SecurePassword, false);
            if (string.IsNullOrEmpty(changePassword))
            {
                // Cleared first so that closing the window afterwards does not log the user off.
                _forceLogout = false;
                SuccessfulLogin?.Invoke(this, EventArgs.Empty);
                MessageWindows.CymenexMessageOkay(ComplianceWpfStrings.PasswordChanged,
                    ComplianceWpfStrings.PasswordChangeSuccessful);
            }
            else if (changePassword == ComplianceWpfStrings.InvalidCredentials)
            {
                OldPasswordDecorator.SetErrorState(changePassword, Brushes.Red);
            }
            else if (changePassword == ComplianceWpfStrings.Disabled)
            {
                MessageWindows.CymenexMessageOkay(ComplianceWpfStrings.AccountDisabled,
                    ComplianceWpfStrings.AccountDisabledContactAdmin);
                PasswordDecorator.SetErrorState(ComplianceWpfStrings.InvalidCredentials, Brushes.Red);
            }
            else
            {
                ConfirmPasswordDecorator.SetErrorState(changePassword, Brushes.Red);
            }
        }

        /// <summary>
        /// Sets Loading so CanUserLogin disables the button, then runs UserLogin on a worker thread
        /// and awaits it, keeping the UI responsive; the result comes back through a captured
        /// local. The user id is derived from the trimmed name with Sha1Key.GuidFromString.
        /// </summary>
        private async void Login(object param)
        {
            CommandManager.InvalidateRequerySuggested();
            var userName = UserNameDecorator.Text.Trim();
            Loading = true;
            var successfulLogin = false;
            await Task.Factory.StartNew(() =>
            {
                successfulLogin = ComplianceController.UsersController.UserLogin(Sha1Key.GuidFromString(userName),
                    userName, PasswordDecorator.PasswordBox.SecurePassword);
            });
            if (successfulLogin == false)
            {
                Loading = false;
                // The account is looked up again only to tell a disabled account apart from wrong
                // credentials; the error state is set either way.
                var user = ComplianceController.UsersController.GetUser(Sha1Key.GuidFromString(UserNameDecorator.Text));
                if (user != null && user.Enabled == false)
                {
                    MessageWindows.CymenexMessageOkay(ComplianceWpfStrings.AccountDisabled,
                        ComplianceWpfStrings.AccountDisabledContactAdmin);
                }
                PasswordDecorator.SetErrorState(ComplianceWpfStrings.InvalidCredentials, Brushes.Red);
            }
            else
            {
                // On success the inputs stay disabled and Loading stays set until UserLoggedIn
                // resets them.
                PasswordDecorator.PasswordBox.IsEnabled = false;
                UserNameDecorator.Enabled = false;
            }
        }
    }
}
