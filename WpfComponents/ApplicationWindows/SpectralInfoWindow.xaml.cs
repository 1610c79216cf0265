using System.Windows;

namespace WpfComponents.ApplicationWindows
{
    /// <summary>
    /// The spectral information window over the main view model it is given as its DataContext: the details of the
    /// spectrum its SpectralInfoVm holds.
    /// </summary>
    public partial class SpectralInfoWindow : Window
    {
        public SpectralInfoWindow()
        {
            InitializeComponent();
        }
    }
}
