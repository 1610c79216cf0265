using System.Windows.Controls;
using Torratra.Helpers;

namespace WpfComponents.UserControls
{
    /// <summary>
    /// The samples of the samples view model it is given: their grid, the chart of the selected ones, and the buttons
    /// of the view model's commands.
    /// </summary>
    public partial class SamplesViewerUc : UserControl
    {
        public SamplesViewerUc(object viewModel)
        {
            InitializeComponent();
            foreach (var layout in XamDataGridLayouts.GetSamplesDataGridLayouts())
            {
                DataGrid.FieldLayouts.Add(layout);
            }

            DataContext = viewModel;
        }
    }
}
