using System.Windows.Controls;

namespace WpfComponents.UserControls.Login
{
    /// <summary>
    /// The password entries of the view model it is given as its DataContext (the old, new and confirming password
    /// decorators that <see cref="CredentialViewModelBase" /> and the user configuration hold), each with its label,
    /// its <see cref="PasswordBox" />, the error frame and the error label.
    /// </summary>
    public partial class PasswordsControl : UserControl
    {
        public PasswordsControl()
        {
            InitializeComponent();
        }
    }
}
