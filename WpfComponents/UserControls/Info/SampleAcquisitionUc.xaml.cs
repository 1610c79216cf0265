using System.Windows.Controls;

namespace WpfComponents.UserControls.Info
{
    /// <summary>
    /// The acquisition tab of the sample information: the operating procedure, smart tip, instrument and measurement
    /// parameters of the sample acquisition view model it is given as its DataContext.
    /// </summary>
    public partial class SampleAcquisitionUc : UserControl
    {
        public SampleAcquisitionUc()
        {
            InitializeComponent();
        }
    }
}
