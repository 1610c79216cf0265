using System.Windows.Controls;

namespace WpfComponents.UserControls.Login
{
    /// <summary>
    /// The user name, the passwords and the button of the <see cref="CredentialViewModelBase" /> it is given as its
    /// DataContext.
    /// </summary>
    public partial class LoginUC : UserControl
    {
        public LoginUC()
        {
            InitializeComponent();
        }
    }
}
