using System.Windows.Controls;

namespace WpfComponents.UserControls
{
    /// <summary>
    /// The progress of a device sync of the sync summary view model it is given as its DataContext: the current
    /// operation, the item count, the items synced so far, and the exit button.
    /// </summary>
    public partial class SyncUc : UserControl
    {
        public SyncUc()
        {
            InitializeComponent();
        }
    }
}
