/*
 * Tracks which spectrum or correlation rows are selected, redraws the shared chart from them, and
 * opens a sample info window whose save event writes edited sample fields back to disk. Selections
 * arrive through SelectedItemsChangedCommand, and correlation rows take priority over spectrum
 * rows. UpdateChart either plots correlations against their parent, or hands the spectra to the
 * library view model for correlation and then overlays them. The chart calls UpdateChart back
 * through its overlay and normalize hooks. LaunchInfoWindow must run before any save event,
 * because InvokeSave reads the item and info view model that it stores.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using Torratra.Common;
using WpfComponents.BaseWpfDecorators;
using ComplianceWpf.ViewModels;
using Torratra.DataTypes;
using Torratra.Helpers;
using Torratra.Records;
using Sample = Torratra.DataTypes.Sample;

namespace Torratra.ViewModels
{
    public class AcquisitionsViewModel : ViewModelBase
    {
        private List<SpectrumItem> _selectedItems;
        private List<CorrelationItem> _selectedCorrelations;
        private WpfCheckBoxWithLabelDecorator _acquisitionParameters;
        readonly SpectrumViewModel _libraryVm;

        readonly DataCharts _dataChart;

        private SampleInfoViewModel _sampleInfoVm;
        private SpectrumItem _currentItemInformation;


        public AcquisitionsViewModel(DataCharts dataChart, SpectrumViewModel libraryVm)
        {
            AcquisitionParameters = new WpfCheckBoxWithLabelDecorator() { TextDecorator = { Text = "Acquisition Pane" } };
            _selectedItems = new List<SpectrumItem>();
            _selectedCorrelations = new List<CorrelationItem>();
            SelectedItemsChangedCommand = new RelayCommand<object>(SelectedItemsChanged);
            InfoWindowCommand = new RelayCommand<SpectrumItem >(LaunchInfoWindow, CanLaunchInfoWindow);
            _dataChart = dataChart;
            // Both hooks point at UpdateChart, so toggling overlay or normalize on the chart
            // replots from the current selection.
            _dataChart.OverlayFunc = UpdateChart;
            _dataChart.NormalizeFunc = UpdateChart;
            _libraryVm = libraryVm;

        }

        public RelayCommand<object> SelectedItemsChangedCommand { get; set; }
        public RelayCommand<SpectrumItem>  InfoWindowCommand  { get; set; }


        private bool CanLaunchInfoWindow(SpectrumItem o)
        {
            return (o != null);
        }
     

        public WpfCheckBoxWithLabelDecorator AcquisitionParameters
        {
            get { return _acquisitionParameters; }
            set
            {
               _acquisitionParameters = value;
                OnPropertyChanged("AcquisitionParameters");
            }
        }

        public List<SpectrumItem> SelectedItems
        {
            get { return _selectedItems; }
            set
            {
                _selectedItems = value;
                OnPropertyChanged("SelectedItems");
            }
        }

        
        private void SaveEventListener(TypedEventSource saveEvent)
        {
            // The handler is registered through the weak event manager, so the info window's event
            // source does not keep this view model alive.
            WeakEventManager<TypedEventSource, TypedEventArgs<object>>.AddHandler(saveEvent, "Event", InvokeSave);
        }

        private async void InvokeSave(object sender, TypedEventArgs<Object> e)
        {

            // Copies the comment, name and CAS id from the edited sample onto the item last opened
            // in LaunchInfoWindow before saving.
            _currentItemInformation.Comment = _sampleInfoVm.SampleDataVm.SampleAdapter.Sample.SampleMetaData.Comment;
            _currentItemInformation.Name = _sampleInfoVm.SampleDataVm.SampleAdapter.Sample.Name;
            _currentItemInformation.CasId = _sampleInfoVm.SampleDataVm.SampleAdapter.Sample.SampleMetaData.CasId;

            // Saving happens only when the item's file exists; otherwise the copied edits stay in
            // memory only.
            if (System.IO.File.Exists(_currentItemInformation.Path))
            {
                RecordHandler rh = new RecordHandler();
                // When the parent's group file path contains "N/A", only this item is saved;
                // otherwise the whole parent is saved. Both cases use the item's own path as
                // LastSaveFilePath.
                if (_currentItemInformation.Parent.GroupFilePath.Contains("N/A"))
                {
                    rh.ObjectToSave = (object)_currentItemInformation;
                    RecordHandler.LastSaveFilePath = _currentItemInformation.Path;
                    await rh.SaveFile(new ERR(false), false);
                }
                else
                {
                    rh.ObjectToSave = (object)_currentItemInformation.Parent;
                    RecordHandler.LastSaveFilePath = _currentItemInformation.Path;
                    await rh.SaveFile(new ERR(false), false);
                }
            }
        }
        private void LaunchInfoWindow(SpectrumItem item)
        {
            if (_sampleInfoVm == null)
            {
                // The info view model is created on first use and reused for every later item.
                _sampleInfoVm = new SampleInfoViewModel(Application.Current.MainWindow);
            }

            _currentItemInformation = item;

            // An item whose ToSample returns null is still stored as current but opens no window.
            if (item?.ToSample() != null)
            {
                Sample.SampleAdapter vmSample = new Sample.SampleAdapter(item.ToSample(), null, null);
                _sampleInfoVm.InitInfoWindow(vmSample);
                SaveEventListener(_sampleInfoVm.SampleDataVm.SaveEvent);
            }
            
        }
        public bool UpdateChart()
        {
            
            // When correlations are selected, all of them are drawn against the first one's
            // parent.
            if (_selectedCorrelations.Any())
            {
                _dataChart.AddSeries(_selectedCorrelations[0].Parent, _selectedCorrelations);
            }
            else
            {
                // A new list is handed over, so later edits to the library view model's list do
                // not change this selection.
                _libraryVm.CurrentSpectrumItems = new List<SpectrumItem>(_selectedItems);
                // Correlation runs only when the library view model allows it; the overlay is
                // drawn either way.
                if (_libraryVm.CanCorrelateCurrentItemsAgainstSelectedLibrary(new object()))
                {
                    _libraryVm.CorrelateCurrentItemsAgainstSelectedLibrary(new object());
                }
                _dataChart.OverlayMulti(_selectedItems);
            }
            return true;
        }

        private void SelectedItemsChanged(object param)
        {
            // The parameter is read as correlation rows first; it is read as spectrum rows only if
            // that yields none.
            _selectedCorrelations = ConvertViewItems.CellConvertor<CorrelationItem>(param);
            if (!_selectedCorrelations.Any())
            {
                SelectedItems = ConvertViewItems.CellConvertor<SpectrumItem>(param);

                // An empty spectrum selection replaces SelectedItems but leaves the chart as it
                // was.
                if (SelectedItems.Any())
                {
                    UpdateChart();
                }
            }
            else
            {
                UpdateChart();
            }

        }


        /// <summary>
        /// Returns the stored list instance itself, not a copy.
        /// </summary>
        public List<SpectrumItem> GetSelectedItems()
        {
            return SelectedItems;
        }
    }
}
