using System.Windows;

namespace WpfComponents.ApplicationWindows
{
    /// <summary>
    /// The directory window over the main view model it is given as its DataContext: the acquisition and local library
    /// groups of its DirectoryVm, to choose where the selected spectra are copied.
    /// </summary>
    public partial class DirectoryWindow : Window
    {
        public DirectoryWindow()
        {
            InitializeComponent();
        }
    }
}
