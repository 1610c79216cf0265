/*
 * Backs the main window's bindings with notifying properties for overlay, normalize, laser arming,
 * tab index, colour, graph position text and expander sizing. It also holds relay commands that
 * the view invokes with a grid record or row definition as parameter. The constructor wires the
 * commands first and then sets defaults. The expander commands switch one shared GridLength
 * between star and auto sizing, and the chart commands resize a passed row or copy the library
 * chart to the clipboard. The right-click commands make the clicked grid record the active,
 * selected one.
 */
using GalaSoft.MvvmLight.Ioc;
using Infragistics.Windows.DataPresenter;
using Torratra.DataTypes;
using Torratra.DataTypes.Library;
using Torratra.Helpers;
using Torratra.ViewModels.LibraryViewModels;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using WpfComponents.BaseWpfDecorators;
using WpfComponents.UserControls;
using WpfComponents.UserControls.Libraries;

namespace Torratra.ViewModels
{
    public class MainWindowViewModel : ViewModelBase
    {
        /// <summary>
        /// Marks this parameterless constructor as the one the MvvmLight SimpleIoc container uses
        /// when it builds the view model.
        /// </summary>
        [PreferredConstructor]
        public MainWindowViewModel()
        {
            InitRelayCommands();
            Init();
            ButtonTest = new MainAreaButtonViewModel();
            ButtonTest.CanCheck = false;
        }


        public RelayCommand<object> RightClickDeviceLibraryCommand { get; set; }
        public RelayCommand<object> RightClickLocalLibraryCommand { get; set; }
        public RelayCommand<object> ExpanderExpandedCommand { get; set; }
        public RelayCommand<object> ExpanderCollapsedCommand { get; set; }
        public RelayCommand<object> AcquisitionChartMouseMoveCommand { get; set; }
        public RelayCommand<object> ExpandAcquisitionChartCommand { get; set; }
        public RelayCommand<object> CopyToClipboardLibraryChartCommand { get; set; }
        public RelayCommand<object> ExpandLibraryChartCommand { get; set; }

        public RelayCommand<object> ItemNameChangedCommand { get; set; }

        public MainAreaButtonViewModel ButtonTest { get; set; }
        
        

        /// <summary>
        /// Backing fields for the notifying properties below; each setter stores the value and
        /// raises PropertyChanged every time, even when the new value equals the old one.
        /// </summary>
        private bool _enableOverlay;
        private bool _enableNormalize;
        private int _mainTabControlSelectedIndex;
        private bool _armLaserChecked;
        private Color _checkBoxBrush;
        private double _maxExpanderWidth;
        private string _graphPositionYText;
        private string _graphPositionXText;
        /// <summary>
        /// Width of the expander's grid column, switched between Auto while collapsed and 1* while
        /// expanded by the expander commands.
        /// </summary>
        private System.Windows.GridLength _expanderWidth;

        public bool ArmLaserChecked
        {
            get { return _armLaserChecked; }
            set
            {
                _armLaserChecked = value;
                OnPropertyChanged("ArmLaserChecked");
            }
        }

        public DataCharts AcquisitionDataChart { get; set; }
        public DataCharts LibraryDataChart { get; set; }

        public SpectrumItem LastSelectedSpectrumItem { get; set; }

        public int MainTabControlSelectedIndex
        {
            get { return _mainTabControlSelectedIndex; }
            set
            {
                _mainTabControlSelectedIndex = value;
                OnPropertyChanged("MainTabControlSelectedIndex");
            }
        }

        public bool EnableOverlay
        {
            get { return _enableOverlay; }
            set
            {
                _enableOverlay = value;
                OnPropertyChanged("EnableOverlay");
            }
        }

        public bool EnableNormalize
        {
            get { return _enableNormalize; }
            set
            {
                _enableNormalize = value;
                OnPropertyChanged("EnableNormalize");
            }
        }

        public Color CheckBoxBrush
        {
            get { return _checkBoxBrush; }
            set
            {
                _checkBoxBrush = value;
                OnPropertyChanged("CheckBoxBrush");
            }
        }

        public System.Windows.GridLength ExpanderWidth
        {
            get { return _expanderWidth; }
            set
            {
                _expanderWidth = value;
                OnPropertyChanged("ExpanderWidth");
            }
        }

        public double MaxExpanderWidth
        {
            get { return _maxExpanderWidth; }
            set
            {
                _maxExpanderWidth = value;
                OnPropertyChanged("MaxExpanderWidth");
            }
        }

        public string GraphPositionXText
        {
            get { return _graphPositionXText; }
            set
            {
                _graphPositionXText = value;
                OnPropertyChanged("GraphPositionXText");
            }
        }

        public string GraphPositionYText
        {
            get { return _graphPositionYText; }
            set
            {
                _graphPositionYText = value;
                OnPropertyChanged("GraphPositionYText");
            }
        }

        /// <summary>
        /// Binds each command to its private handler; handlers that need the parameter cast it with
        /// as and do nothing when it is of another type.
        /// </summary>
        private void InitRelayCommands()
        {
            RightClickDeviceLibraryCommand = new RelayCommand<object>(RightClickDeviceLibrary);

            RightClickLocalLibraryCommand = new RelayCommand<object>(RightClickLocalLibrary);

            ExpanderExpandedCommand = new RelayCommand<object>(ExpanderExpanded);

            ExpanderCollapsedCommand = new RelayCommand<object>(ExpanderCollapsed);

            ExpandAcquisitionChartCommand = new RelayCommand<object>(ExpandAcquisitionChart);

            CopyToClipboardLibraryChartCommand = new RelayCommand<object>(CopyToClipboardLibrary);

            ExpandLibraryChartCommand = new RelayCommand<object>(ExpandLibraryChart);
        }

        private void Init()
        {
            EnableNormalize = false;
            EnableOverlay = false;
            // Auto sizes the column to the collapsed expander's content; 360 is the initial
            // MaxExpanderWidth exposed for binding.
            ExpanderWidth = System.Windows.GridLength.Auto;
            MaxExpanderWidth = 360;
        }

        /// <summary>
        /// Makes a right-clicked device library row the grid's active item and selects it, so the
        /// active item and the selection follow the right click.
        /// </summary>
        private void RightClickDeviceLibrary(object param)
        {
            DataRecord record = param as DataRecord;

            if (record != null)
            {
                record.DataPresenter.ActiveDataItem = record.DataItem;
                record.IsSelected = true;
            }
        }

        private void RightClickLocalLibrary(object param)
        {
            DataRecord record = param as DataRecord;

            if (record != null)
            {
                record.DataPresenter.ActiveDataItem = record.DataItem;
                record.IsSelected = true;
                // Local library rows also select their first cell; the Any() guard leaves a record
                // without cells with only the row selected.
                if (record.Cells.Any())
                    record.Cells[0].IsSelected = true;
            }
        }

        private void ExpanderExpanded(object param)
        {
            // One star unit gives the expander column the remaining space in its grid while it is
            // expanded.
            ExpanderWidth = new System.Windows.GridLength(1, System.Windows.GridUnitType.Star);
        }

        private void ExpanderCollapsed(object param)
        {
            ExpanderWidth = System.Windows.GridLength.Auto;
        }

        private void ExpandAcquisitionChart(object param)
        {
            var rowDef = param as System.Windows.Controls.RowDefinition;

            if (rowDef != null)
            {
                // GridLength(double) is a pixel length, so the row is set to exactly its MinHeight
                // in device-independent pixels; a parameter that is not a RowDefinition is
                // ignored.
                rowDef.Height = new System.Windows.GridLength(rowDef.MinHeight);
            }
        }

        private void CopyToClipboardLibrary(object param)
        {
            // With no chart there is nothing to render, so the command returns without touching
            // the clipboard.
            if(LibraryDataChart.Chart == null)
            {
                return;
            }

            // ActualWidth and ActualHeight are truncated to whole pixels, so 412.6 becomes 412. At
            // 96 DPI one bitmap pixel matches one device-independent unit, and Pbgra32 keeps a
            // premultiplied alpha channel.
            RenderTargetBitmap bmp = new RenderTargetBitmap((int)LibraryDataChart.Chart.ActualWidth, (int)LibraryDataChart.Chart.ActualHeight, 96, 96, PixelFormats.Pbgra32);

            bmp.Render(LibraryDataChart.Chart);

            System.Windows.Clipboard.SetImage(bmp);
        }

        private void ExpandLibraryChart(object param)
        {
            var rowDef = param as System.Windows.Controls.RowDefinition;

            if (rowDef != null)
            {
                // Same behaviour as ExpandAcquisitionChart, applied to whichever row the library
                // chart view passes in.
                rowDef.Height = new System.Windows.GridLength(rowDef.MinHeight);
            }
        }
    }
}
