using System.Windows.Controls;

namespace WpfComponents.UserControls.OperatingProcedures
{
    /// <summary>
    /// An operating procedure of the operating procedures view model it is given as its DataContext: its name and
    /// description, acquisition settings, verification, identification and mixture libraries and barcode rules, editable
    /// while the view model edits it, and the buttons of its commands.
    /// </summary>
    public partial class OperatingProcedureViewerUc : UserControl
    {
        public OperatingProcedureViewerUc()
        {
            InitializeComponent();
        }
    }
}
