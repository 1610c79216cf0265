using System.Windows.Controls;

namespace WpfComponents.UserControls.Info
{
    /// <summary>
    /// The reference tab of the sample information: the chart of the sample's reference spectrum, which its view model
    /// draws.
    /// </summary>
    public partial class SampleReferenceUc : UserControl
    {
        public SampleReferenceUc()
        {
            InitializeComponent();
        }
    }
}
