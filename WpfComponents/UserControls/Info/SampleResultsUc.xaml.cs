using System.Windows.Controls;
using Torratra.Helpers;

namespace WpfComponents.UserControls.Info
{
    /// <summary>
    /// The results tab of the sample information: the verification and identification results of the sample results
    /// view model it is given as its DataContext, and the chart of the selected results.
    /// </summary>
    public partial class SampleResultsUc : UserControl
    {
        public SampleResultsUc()
        {
            InitializeComponent();
            foreach (var layout in XamDataGridLayouts.GetSamplesDataGridLayouts())
            {
                SampleResultsUc_VerificationGrid.FieldLayouts.Add(layout);
            }

            foreach (var layout in XamDataGridLayouts.GetResultsDataGridLayouts())
            {
                SampleResultsUc_IdentificationGrid.FieldLayouts.Add(layout);
            }
        }
    }
}
