/*
 * Manages one popup window that shows a sample in tabs. InitInfoWindow records the adapter, then
 * either rebuilds the content of the window that is already open or creates, fills and shows a new
 * one. UpdateInfoWindow creates the tab control once and then fills each tab on every call: a
 * fresh SampleDataViewModel for the sample tab, the acquisition view, and for results, signatures
 * and reference data either a view or a centred placeholder label. Signatures are looked up only
 * in the GlobalParams.IsVelvivel build, where they are also handed to the data view model.
 */
using Torratra.DataTypes;
using WpfComponents.SubWindows;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using WpfComponents.BaseWpfDecorators;
using WpfComponents.UserControls.Info;
using Torratra.Common;
using Torratra.DataTypes.Sample;
using ComplianceWpf.WpfObjects;
using Torratra.Compliance;
using Controllers;
using Torratra.Helpers;

namespace ComplianceWpf.ViewModels
{
    public class SampleInfoViewModel : ViewModelBase
    {
        public EventSource UpdateSamplesListEvent;

        private readonly Window _mainWindow;

        private GenericPopupWindow _infoWindow;
        private SampleInfoUc _sampleInfoUc;

        /// <summary>
        /// Set on every InitInfoWindow call and read by UpdateInfoWindow, so a new call redirects
        /// the open window to the new sample.
        /// </summary>
        private SampleAdapter _currentAdapter;

        /// <summary>
        /// Bound to the selected tab; reset to the first tab only when a new window is created, so
        /// refreshing an open window keeps the current tab.
        /// </summary>
        private int _infoWindowTabSelected;

        private SampleDataViewModel _sampleDataVm;

        public SampleInfoViewModel(Window mainWindow)
        {
            _mainWindow = mainWindow;
        }

        private SampleController SampleController
        {
            get
            {
                if (!ComplianceController.SingletonValid()) return null;
               return ComplianceController.Singleton().SampleController ?? null;
            }
        }

        public RelayCommand<object> CancelButtonCommand { get; set; }
        public RelayCommand<object> WindowClosedCommand { get; set; }

        public SampleDataViewModel SampleDataVm
        {
            get { return _sampleDataVm; }
            set
            {
                _sampleDataVm = value;
                OnPropertyChanged("SampleDataVm");
            }
        }

        public int InfoWindowTabSelected
        {
            get { return _infoWindowTabSelected; }
            set
            {
                _infoWindowTabSelected = value;
                OnPropertyChanged("InfoWindowTabSelected");
            }
        }

        /// <summary>
        /// Shared by the cancel and window-closed commands; the IsLoaded check makes a call on a
        /// window that is already closed or never shown do nothing.
        /// </summary>
        public void CloseInfoWindow(object o)
        {
            if (_infoWindow != null && _infoWindow.IsLoaded)
            {
                _infoWindow.Close();
            }
        }

        public void InitInfoWindow(SampleAdapter sampleAdapter)
        {
            _currentAdapter = sampleAdapter;

            CancelButtonCommand = new RelayCommand<object>(CloseInfoWindow);
            WindowClosedCommand = new RelayCommand<object>(CloseInfoWindow);

            // A window that is still open is reused and only its content is rebuilt, so at most
            // one info window exists per view model.
            if (_infoWindow != null && _infoWindow.IsLoaded)
            {
                UpdateInfoWindow();
                return;
            }

            InfoWindowTabSelected = 0;
            CreateInfoWindow();
            UpdateInfoWindow();
            _infoWindow?.Show();
        }

        private void CreateInfoWindow()
        {
            var title = ComplianceWpf.Resources.SampleInfoStrings.SampleInfo;
            // Size and minimum size are the same, so the window opens at 600 by 615 and cannot be
            // shrunk below that.
            _infoWindow = new GenericPopupWindow(this)
            {
                Owner = _mainWindow,
                Width = 600,
                Height = 615,
                MinWidth = 600,
                MinHeight = 615,
                Title = title,
                IsMinButtonEnabled = false,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                DataContext = this,
                Resources = System.Windows.Application.Current.Resources,
            };
        }

        private void UpdateInfoWindow()
        {
            // The tab control is created once and then reused across refreshes and across new
            // windows; the signatures tab is hidden here, once, in the plain build.
            if (_sampleInfoUc == null)
            {
                _sampleInfoUc = new SampleInfoUc();

                if (!GlobalParams.IsVelvivel)
                {
                    _sampleInfoUc.SampleInfoUc_SignaturesTabItem.Visibility = Visibility.Hidden;
                }
            }

            // A new data view model is built on every refresh, so its boxes and dirty flags start
            // from the current sample rather than from earlier edits.
            SampleDataVm = new SampleDataViewModel(_currentAdapter);
            _sampleInfoUc.SampleInfoUc_SampleTabItem.Content = SampleDataVm.UserControl;

            // Tab items that need items other than singular UserControl initialized when sample is loaded
            var acqVm = new SampleAcquisitionViewModel(_currentAdapter);
            _sampleInfoUc.SampleInfoUc_AcquisitionTabItem.Content = acqVm.UserControl;

            // Results are shown when there is at least one result or a p-value result; otherwise
            // the tab holds a placeholder label.
            if (_currentAdapter.Sample.Results.Any() || _currentAdapter.Sample.PValueResult != null)
            {
                var resultsVm = new SampleResultsViewModel(_currentAdapter.Sample);
                _sampleInfoUc.SampleInfoUc_ResultsTabItem.Content = resultsVm.ResultsUserControl;
                _sampleInfoUc.SampleInfoUc_ResultsTabItem.Visibility = Visibility.Visible;
            }
            else
            {
                var customLabel = new Label
                {
                    Content = ComplianceWpf.Resources.SampleInfoStrings.NoResults,
                    HorizontalAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center
                };

                _sampleInfoUc.SampleInfoUc_ResultsTabItem.Content = customLabel;
            }

            // Signatures are fetched only for a signed sample in the IsVelvivel build; the list
            // may be null when no controller is available. In every other case SampleSignatures is
            // cleared and a placeholder label is shown.
            if (_currentAdapter.SignatureLevel > 0 && GlobalParams.IsVelvivel)
            {
                var signatures = SampleController?.GetSignatures(_currentAdapter.Sample.SampleId);
                SampleDataVm.SampleSignatures = signatures;
                _sampleInfoUc.SampleInfoUc_SignaturesTabItem.Content = new SignaturesItemGrid(signatures);
                _sampleInfoUc.SampleInfoUc_SignaturesTabItem.Visibility = Visibility.Visible;
            }
            else
            {
                SampleDataVm.SampleSignatures = null;
                var customLabel = new Label
                {
                    Content = ComplianceWpf.Resources.SampleInfoStrings.NoSignatures,
                    HorizontalAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center
                };

                _sampleInfoUc.SampleInfoUc_SignaturesTabItem.Content = customLabel;
            }

            // The reference tab needs reference intensities that are present and non-empty.
            if (_currentAdapter.Sample.SampleMetaData.ReferenceIntensities != null && _currentAdapter.Sample.SampleMetaData.ReferenceIntensities.Any())
            {
                var referenceUc = new SampleReferenceUc();
                var referenceDataChart = new DataCharts(referenceUc.ReferenceDataChart, new Infragistics.Controls.Charts.Legend());
                // The reference spectrum takes its calibration flag from the operating procedure's
                // acquisition method and its first wavenumber from the sample, and is plotted
                // against a wavenumber axis.
                var referenceData = new SpectrumItem() { Intensities = _currentAdapter.Sample.SampleMetaData.ReferenceIntensities, 
                    Calibrated = _currentAdapter.Sample.OperatingProcedure.AcquisitionMethod.Calibrated, 
                    FirstWavenumber = _currentAdapter.Sample.FirstWavenumber };
                referenceDataChart.AddSeries(referenceData, XaxisTitles.Wavenumber);
                referenceDataChart.Chart.Visibility = Visibility.Visible;
                _sampleInfoUc.SampleInfoUc_ReferenceTabItem.Content = referenceUc;
            }
            else
            {
                var customLabel = new Label
                {
                    Content = ComplianceWpf.Resources.SampleInfoStrings.NoReference,
                    HorizontalAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center
                };

                _sampleInfoUc.SampleInfoUc_ReferenceTabItem.Content = customLabel;
            }
            // Assigned after every tab is filled, on both new and reused windows.
            _infoWindow.Content = _sampleInfoUc;
        }
    }
}
