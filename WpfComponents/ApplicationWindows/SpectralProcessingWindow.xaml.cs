using System.Windows;

namespace WpfComponents.ApplicationWindows
{
    /// <summary>
    /// The spectral processing window over the main view model it is given as its DataContext: baseline, smoothing,
    /// mixture analysis, SSE, absorbance and the laser temperature of its SpectralProcessingVm, on the spectra selected
    /// in the acquisitions.
    /// </summary>
    public partial class SpectralProcessingWindow : Window
    {
        public SpectralProcessingWindow()
        {
            InitializeComponent();
        }
    }
}
