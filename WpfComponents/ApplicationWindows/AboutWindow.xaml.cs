using System.Windows;

namespace WpfComponents.ApplicationWindows
{
    /// <summary>
    /// The about window over the main view model it is given as its DataContext: the brand, version, copyright and
    /// website of its HelpVm, and its support request.
    /// </summary>
    public partial class AboutWindow : Window
    {
        public AboutWindow()
        {
            InitializeComponent();
        }
    }
}
