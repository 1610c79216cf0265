using System.Windows.Controls;
using Torratra.Helpers;

namespace WpfComponents.UserControls.OperatingProcedures
{
    /// <summary>
    /// The operating procedures of the operating procedures view model it is given as its DataContext, with the buttons
    /// of its commands.
    /// </summary>
    public partial class OperatingProcedureManagerUc : UserControl
    {
        public OperatingProcedureManagerUc()
        {
            InitializeComponent();
            foreach (var layout in XamDataGridLayouts.GetOperatingProcedureDataGridLayouts())
            {
                OperatingProcedureManagerUc_OpGrid.FieldLayouts.Add(layout);
            }
        }
    }
}
