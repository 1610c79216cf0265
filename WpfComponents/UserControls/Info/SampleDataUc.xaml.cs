using System.Windows.Controls;

namespace WpfComponents.UserControls.Info
{
    /// <summary>
    /// The sample tab of the sample information: the name, version, identifiers and comments of the sample data view
    /// model it is given as its DataContext, the editable ones in text boxes.
    /// </summary>
    public partial class SampleDataUc : UserControl
    {
        public SampleDataUc()
        {
            InitializeComponent();
        }
    }
}
