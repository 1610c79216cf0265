using System.Windows;

namespace WpfComponents.ApplicationWindows
{
    /// <summary>
    /// The settings window over the main view model it is given as its DataContext: the acquisition, auto-save and
    /// interface settings of its SettingsVm, saved by the main view model's save command.
    /// </summary>
    public partial class SettingsWindow : Window
    {
        public SettingsWindow()
        {
            InitializeComponent();
        }
    }
}
