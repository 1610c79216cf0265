/*
 * Lets the user pick samples that are not yet in the current library, narrow them by a
 * creation-date range and a name search, and add the chosen ones. InitiateData must run after
 * Controller is assigned. It loads every sample from ComplianceController, drops those already in
 * the library and seeds the date range from the earliest creation time. Changing FromDate, ToDate
 * or the search text rebuilds GridSamplesToAdd from the cached list. The add and close commands
 * write results back to Controller, then switch the main area to CloseTarget.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Torratra.DataTypes.Library;

using WpfComponents;
using Torratra.ViewModels.Manager;
using Controllers;
using Torratra.Helpers;
using Torratra.DataTypes.Sample;
using WpfComponents.BaseWpfDecorators;
using WpfComponents.WpfStrings;


namespace Torratra.ViewModels.LibraryViewModels
{
    public class SamplesListVm : ViewModelBase
    {
        /// <summary>
        /// Rows last reported by the grid selection; each selection change replaces the list rather
        /// than adding to it.
        /// </summary>
        private List<SampleAdapter> _samplesToAddList;
        /// <summary>
        /// Unfiltered candidates, newest first by DateTime; every filter pass starts again from
        /// this list.
        /// </summary>
        private List<SampleAdapter> _samples;
        private string _cantSaveMessage;
        private bool _addCancelEnabled;
        private DateTime _toDate;
        private DateTime _fromDate;
        private ObservableCollection<SampleAdapter> _gridSamplesToAdd;

        public ILibraryController Controller { get; set; }

        /// <summary>
        /// Controller is not used here, so it can be assigned after construction and before
        /// InitiateData.
        /// </summary>
        public SamplesListVm()
        {
            InitRelayCommands();
            InitUiElements();
        }

        public virtual void InitiateData()
        {
            // IDs of samples already in the library, so they are left out of the candidates below.
            var removeSamples = Controller.CurrentLibrary.Library.Samples.Select(n => n.SampleId).ToList();


            _samples = ComplianceController.Singleton().SampleController.GetAll()
                .Where(n => !removeSamples.Contains(n.SampleId))
                .OrderByDescending(n => n.DateTime)
                .ToList();
            // Ascending by creation time, but once the date setters below re-filter with samples
            // present, the grid takes the order of _samples instead.
            GridSamplesToAdd = new ObservableCollection<SampleAdapter>(_samples.OrderBy(x => x.Sample.ComplianceMetaData.Created));


            AddCancelEnabled = false;
            Controller.ForceReload = false;
            CantSaveMessage = LibraryStrings.NoChanges;
            _samplesToAddList = new List<SampleAdapter>();
            // GridSamplesToAdd is already non-null here, so this setter and the FromDate one each
            // run ApplySampleListFilters.
            ToDate = DateTime.Now;
            // Created holds Unix seconds and is turned into local time. If the earliest sample was
            // created at 14:30 on a day, FromDate becomes midnight of that day, so that sample
            // still passes the date filter. With no samples it falls back to today.
            var d = _samples.Any() ? DateTimeOffset.FromUnixTimeSeconds(_samples.Min(x => x.Sample.ComplianceMetaData.Created)).LocalDateTime : DateTime.Now;
            FromDate = new DateTime(d.Year, d.Month, d.Day,0,0,0);
            
        }

        public string CloseTarget { get; set; }

        #region Public Properties

        public string CantSaveMessage
        {
            get { return this._cantSaveMessage; }
            set
            {
                this._cantSaveMessage = value;
                this.OnPropertyChanged("CantSaveMessage");
            }
        }

        public bool AddCancelEnabled
        {
            get { return _addCancelEnabled; }
            set
            {
                _addCancelEnabled = value;
                OnPropertyChanged("AddCancelEnabled");
            }
        }

        public DateTime ToDate
        {
            get { return _toDate; }
            set
            {
                _toDate = value;
                ApplySampleListFilters();
                OnPropertyChanged("ToDate");
            }
        }

        public DateTime FromDate
        {
            get { return _fromDate; }
            set
            {
                this._fromDate = value;
                ApplySampleListFilters();
                OnPropertyChanged("FromDate");
            }
        }

        public ObservableCollection<SampleAdapter> GridSamplesToAdd
        {
            get { return _gridSamplesToAdd; }
            set
            {
                _gridSamplesToAdd = value;
                OnPropertyChanged("GridSamplesToAdd");
            }
        }


        public WpfTextBoxDecorator SampleNameSearchBox { get; set; }

        #endregion

        #region UiElements
        private void InitUiElements()
        {
            SampleNameSearchBox = new WpfTextBoxDecorator
            {
                Watermark = LibraryStrings.NameSearch,
                TextChanged = SearchStringChanged
            };
        }
        #endregion

        #region Command Methods

        private void InitRelayCommands()
        {
            AddSelectedSamplesCommand = new RelayCommand<object>(AddSelectedSamples);
            ResetSampleFiltersCommand = new RelayCommand<object>(ResetSampleListFilters);
            SelectedSamplesChangedCommand = new RelayCommand<object>(SelectedSamplesChanged);
            CloseCommand = new RelayCommand<object>(Close);
        }


        #region AddSelectedSamples

        public RelayCommand<object> AddSelectedSamplesCommand { get; set; }

        private void AddSelectedSamples(object obj)
        {
            // Adds the samples in selection order. An empty selection adds nothing but still
            // navigates away.
            _samplesToAddList.ForEach(n =>
            {
                Controller.AddSample(Controller.CurrentLibrary.Library, n.Sample);
            });
            Controller.ForceReload = false;
            Controller.PreferedTab = 1;
            if (_samplesToAddList.Any())
            {
                // Only the first selected sample's ID is kept as LastSample.
                Controller.LastSample = _samplesToAddList.First().SampleId;
            }
            MainWpfManager.Instance.MainArea.SetControl(CloseTarget);
        }


        #endregion


        #region ResetSampleFilter

        public RelayCommand<object> ResetSampleFiltersCommand { get; set; }
        private void ApplySampleListFilters()
        {
            // Skips filtering until InitiateData has built the grid and loaded samples, so setter
            // calls made earlier change nothing.
            if (GridSamplesToAdd != null && _samples != null && _samples.Any())
            {
                GridSamplesToAdd = new ObservableCollection<SampleAdapter>(_samples);
                // Filters by date only when ToDate is strictly later than FromDate and neither is
                // unset; otherwise every sample is kept. Both bounds are inclusive and compared as
                // Unix seconds.
                if (ToDate.Ticks - FromDate.Ticks > 0 && ToDate != DateTime.MinValue && FromDate != DateTime.MinValue)
                {
                    GridSamplesToAdd =
                        new ObservableCollection<SampleAdapter>(
                            GridSamplesToAdd.Where(
                                x => x.Sample.ComplianceMetaData.Created <= new DateTimeOffset(ToDate).ToUnixTimeSeconds() &&
                                        x.Sample.ComplianceMetaData.Created >= new DateTimeOffset(FromDate).ToUnixTimeSeconds()));
                }
                if (!String.IsNullOrWhiteSpace(SampleNameSearchBox.Text))
                {
                    // Case-insensitive substring match on Name, applied after the date filter.
                    GridSamplesToAdd = new ObservableCollection<SampleAdapter>(GridSamplesToAdd.Where(x => x.Name.ToLower().Contains(SampleNameSearchBox.Text.ToLower())));
                }
            }

        }

        private bool SearchStringChanged(string searchString)
        {
            ApplySampleListFilters();
            return true;
        }

        /// <summary>
        /// Each date assignment re-runs the filters, so the grid is rebuilt with the cleared search
        /// and the default range.
        /// </summary>
        private void ResetSampleListFilters(object o)
        {
            SampleNameSearchBox.Text = String.Empty;
            ToDate = DateTime.Now;
            var d = _samples.Any() ? DateTimeOffset.FromUnixTimeSeconds(_samples.Min(x => x.Sample.ComplianceMetaData.Created)).LocalDateTime : DateTime.Now;
            FromDate = new DateTime(d.Year, d.Month, d.Day, 0, 0, 0);
            
        }

        #endregion

        #region SelectedSamplesChanged
        public RelayCommand<object> SelectedSamplesChangedCommand { get; set; }

        /// <summary>
        /// A null parameter leaves the earlier selection and button state untouched. Nothing here
        /// sets AddCancelEnabled back to false; only InitiateData does.
        /// </summary>
        private void SelectedSamplesChanged(object param)
        {
            if (param != null)
            {
                AddCancelEnabled = true;
                CantSaveMessage = string.Empty;
                _samplesToAddList = ConvertViewItems.CellConvertor<SampleAdapter>(param);
            }
        }

        #endregion
        #region Close
        public RelayCommand<object> CloseCommand { get; set; }

        protected virtual void Close(object param)
        {
            // Leaving without adding clears LastSample to Guid.Empty but sets the same tab as a
            // successful add.
            Controller.LastSample = Guid.Empty;
            Controller.PreferedTab = 1;
            MainWpfManager.Instance.MainArea.SetControl(CloseTarget);
        }
        #endregion

        #endregion

    }
}
