using System.Windows.Controls;

namespace WpfComponents.UserControls.ServicePortal
{
    /// <summary>
    /// The service portal's page: the terminal and its history, the command scripts and the device functions. Its
    /// DataContext is the main view model (its terminal commands and its ServicePortalVm).
    /// </summary>
    public partial class ServicePortalUc : UserControl
    {
        public ServicePortalUc()
        {
            InitializeComponent();
        }
    }
}
