using System.Windows.Controls;
using WpfComponents.BaseWpfDecorators;

namespace WpfComponents.BaseWpfControls
{
    /// <summary>
    /// A chart with its legend and check boxes; <see cref="ViewModel" /> holds what it shows.
    /// </summary>
    public partial class DataChartsUc : UserControl
    {
        public DataChartsUc()
        {
            InitializeComponent();
            ViewModel = new DataCharts(DataChartsUc_Chart, DataChartsUc_Legend);
            DataChartsUc_Panel.DataContext = ViewModel;
        }

        public DataCharts ViewModel { get; }
    }
}
