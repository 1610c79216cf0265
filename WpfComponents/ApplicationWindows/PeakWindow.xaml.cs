using System.Windows;
using System.Windows.Input;
using Infragistics.Windows.DataPresenter;
using MahApps.Metro.Controls;
using WpfComponents.BaseWpfDecorators;

namespace WpfComponents.ApplicationWindows
{
    /// <summary>
    /// The main window of the plain build, over the main view model it is given as its DataContext: the connection,
    /// the acquisition pane, the acquisitions (groups, spectra and their library matches) with their chart, the
    /// instrument's and the local libraries with the library chart, the terminal and the QC report, and the menu.
    /// </summary>
    public partial class PeakWindow : MetroWindow
    {
        public PeakWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Gets the chart of the acquisitions tab.
        /// </summary>
        public DataCharts GetAcquisitionChart()
        {
            return AcquisitionChart.ViewModel;
        }

        /// <summary>
        /// Shows the library chart that the view model made in the libraries tab.
        /// </summary>
        public void SetCharts(DataCharts libraryChart)
        {
            LibraryChartPanel.DataContext = libraryChart;
        }

        /// <summary>
        /// The view model is handed to the window before it makes its parts, which it doesn't announce: the window
        /// reads them again when it shows.
        /// </summary>
        private void PeakWindow_OnLoaded(object sender, RoutedEventArgs e)
        {
            var viewModel = DataContext;
            DataContext = null;
            DataContext = viewModel;
        }

        private void Exit_OnClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Hands the record right-clicked in a grid to the grid's command (its Tag), which selects it.
        /// </summary>
        private void Grid_OnPreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            var record = (e.OriginalSource as FrameworkElement)?.DataContext as DataRecord;
            var command = ((FrameworkElement)sender).Tag as ICommand;
            if (record != null && command != null && command.CanExecute(record))
            {
                command.Execute(record);
            }
        }
    }
}
