using Torratra.Helpers;
using WpfComponents.BaseWpfDecorators;

namespace WpfComponents.UserControls.Login
{
    /// <summary>
    /// Base of the view models that ask for a name and passwords (log in, change password, sign, save as) in a
    /// <see cref="LoginUC" /> or a <see cref="CredentialWindow" />: the decorators those show, the button's text and
    /// command, and the command run when the window closes.
    /// </summary>
    public abstract class CredentialViewModelBase : ViewModelBase
    {
        private string _windowTitle;
        private RelayCommand<object> _buttonCommand;
        private string _buttonContent;
        private WpfPasswordWithLabelDecorator _passwordDecorator;
        private WpfPasswordWithLabelDecorator _confirmPasswordDecorator;
        private WpfPasswordWithLabelDecorator _oldPasswordDecorator;
        private WpfTextBoxDecorator _userNameDecorator;
        private WpfTextDecorator _userNameLabel;
        private bool _loading;

        public string WindowTitle
        {
            get { return _windowTitle; }
            set
            {
                _windowTitle = value;
                OnPropertyChanged(nameof(WindowTitle));
            }
        }

        public RelayCommand<object> ButtonCommand
        {
            get { return _buttonCommand; }
            set
            {
                _buttonCommand = value;
                OnPropertyChanged(nameof(ButtonCommand));
            }
        }

        public string ButtonContent
        {
            get { return _buttonContent; }
            set
            {
                _buttonContent = value;
                OnPropertyChanged(nameof(ButtonContent));
            }
        }

        /// <summary>
        /// Gets or sets the command run when the window that shows the view model closes.
        /// </summary>
        public RelayCommand<object> WindowClosedCommand { get; set; }

        public WpfPasswordWithLabelDecorator PasswordDecorator
        {
            get { return _passwordDecorator; }
            set
            {
                _passwordDecorator = value;
                OnPropertyChanged(nameof(PasswordDecorator));
            }
        }

        public WpfPasswordWithLabelDecorator ConfirmPasswordDecorator
        {
            get { return _confirmPasswordDecorator; }
            set
            {
                _confirmPasswordDecorator = value;
                OnPropertyChanged(nameof(ConfirmPasswordDecorator));
            }
        }

        public WpfPasswordWithLabelDecorator OldPasswordDecorator
        {
            get { return _oldPasswordDecorator; }
            set
            {
                _oldPasswordDecorator = value;
                OnPropertyChanged(nameof(OldPasswordDecorator));
            }
        }

        public WpfTextBoxDecorator UserNameDecorator
        {
            get { return _userNameDecorator; }
            set
            {
                _userNameDecorator = value;
                OnPropertyChanged(nameof(UserNameDecorator));
            }
        }

        public WpfTextDecorator UserNameLabel
        {
            get { return _userNameLabel; }
            set
            {
                _userNameLabel = value;
                OnPropertyChanged(nameof(UserNameLabel));
            }
        }

        public MessageWindows MessageWindows { get; set; }

        /// <summary>
        /// Gets whether a user name and a password have been typed.
        /// </summary>
        public bool CanLogin
        {
            get
            {
                if (string.IsNullOrWhiteSpace(UserNameDecorator?.Text) || PasswordDecorator == null)
                {
                    return false;
                }

                using (var password = PasswordDecorator.PasswordBox.SecurePassword)
                {
                    return password.Length > 0;
                }
            }
        }

        /// <summary>
        /// Gets or sets whether a log-in is under way.
        /// </summary>
        public bool Loading
        {
            get { return _loading; }
            set
            {
                _loading = value;
                OnPropertyChanged(nameof(Loading));
            }
        }
    }
}
