/*
 * Backs a WPF editor screen for one training-set library: it loads the library from
 * TrainingSetsController, shows its metadata and samples in text boxes, a XamDataGrid and a chart,
 * and saves it back through the controller. InitiateData is the entry point and must run after
 * Controller and LibrarySampleDataGrid are assigned, because it reads the controller and drives
 * grid selection. The cached fields _name, _description and _sampleName, the _isDirty flag and the
 * text boxes' IsDirty flags together decide SaveEnabled and CantSaveMessage. Saving goes through a
 * comment dialog, UI-to-model copying, model generation and then Create or Update, and on success
 * reloads the view by calling InitiateData again.
 */
namespace Torratra.ViewModels.LibraryViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using Helpers;
    using Common;
    using WpfComponents;
    using WpfComponents.BaseWpfDecorators;
    using WpfComponents.WpfStrings;
    using DataTypes;
    using DataTypes.Library;
    using MvvmDialogs;
    using Controllers;
    using ComplianceWpf.WpfObjects;
    using ComplianceWpf.ViewModels;
    using Infragistics.Windows.DataPresenter;
    using Compliance;

    public class TrainingSetViewerVm : ViewModelBase
    {
        #region Fields

        /// <summary>
        /// Sample whose data was last plotted; set from the first entry of _currentSamples when the
        /// selection changes.
        /// </summary>
        private LibrarySample _currentSample;

        /// <summary>
        /// Samples currently selected in the grid and plotted on the chart. InitiateData always
        /// replaces it with a new list copied from the library, so changes to this list never touch
        /// the library's own sample list.
        /// </summary>
        private List<LibrarySample> _currentSamples;

        private LibraryAdapter _currentLibrary;

        /// <summary>
        /// The three cached text values below hold what the user typed. UpdateLibraryToEdit prefers
        /// them over the library's stored values when they are not blank, so edits survive a reload
        /// of the view.
        /// </summary>
        private string _name;

        private string _description;

        private string _sampleName;

        private readonly IDialogService _dialogService;

        /// <summary>
        /// Set false by each call to InitiateData and by a cancelled save; while true, Close skips
        /// the discard prompt.
        /// </summary>
        private bool _isSaveOperation;

        private ObservableCollection<LibrarySample> _librarySamples;

        private int _selectedTab;

        private string _cantSaveMessage;

        /// <summary>
        /// True when the loaded library has no name, meaning it has not been created yet; save then
        /// uses Create instead of Update.
        /// </summary>
        private bool _isCreateMode;

        /// <summary>
        /// Records changes to the sample list or a generated model that the text box IsDirty flags
        /// do not cover; it starts from Controller.IsDirty on each load.
        /// </summary>
        private bool _isDirty;

        private bool _readOnly;

        private bool _isEdit;

        /// <summary>
        /// Set before leaving for the sample list so the next Close call keeps the cached text and
        /// skips the discard prompt.
        /// </summary>
        private bool _isAddSamples;

        #endregion

        #region Constructors

        public TrainingSetViewerVm()
        {
            InitLabels();
            InitInputs();
            InitRelayCommands();
            // Saving needs at least this many samples; both SaveEnabled and PreSaveSteps check
            // against it.
            MinLibraryCount = 20;
            _name = string.Empty;
            _description = string.Empty;
            _sampleName = string.Empty;
        }

        public TrainingSetViewerVm(MessageWindows messageWindows, IDialogService dialogService, DataCharts dataChart)
            : this()
        {
            // The chart's normalize and overlay checkboxes are hidden, and overlay is forced on so
            // that every selected sample is drawn together. UpdateChart becomes the chart's redraw
            // callback.
            _dialogService = dialogService;
            MessageWindows = messageWindows;
            LibrarySampleDataChart = dataChart;
            LibrarySampleDataChart.NormalizeCheckbox.Visible = false;
            LibrarySampleDataChart.OverlayCheckbox.Visible = false;
            LibrarySampleDataChart.OverlayCheckbox.CheckBoxDecorator.IsChecked = true;
            LibrarySampleDataChart.OverlayFunc = UpdateChart;
        }
        #endregion

        #region Properties

        protected MessageWindows MessageWindows { get; private set; }

        internal DataCharts LibrarySampleDataChart
        {
            get;
            set;
        }

        public XamDataGrid LibrarySampleDataGrid { get; set; }

        public TrainingSetsController Controller { get; set; }

        protected int MinLibraryCount { get; set; }

        public virtual void InitiateData()
        {
            // When Controller is null only this reset and the flag update at the end run, so the
            // boxes and the grid keep whatever they showed before.
            _currentLibrary = null;
            if (Controller != null)
            {
                // With ForceReload the library is fetched again by the id of the controller's
                // current library; otherwise the cached adapter is used as is.
                _currentLibrary = Controller.ForceReload ? Controller.Load(Controller.CurrentLibrary.Library.Id) : Controller.CurrentLibrary;

                if (_currentLibrary != null)
                {
                    _currentSamples = new List<LibrarySample>(_currentLibrary.Library.Samples);
                    _currentSample = _currentSamples.FirstOrDefault();
                    // An empty name marks a library that has not been created yet. A
                    // SignatureLevel above zero makes the library read-only, which turns off
                    // editing and saving.
                    _isCreateMode = string.IsNullOrEmpty(_currentLibrary.Name);
                    _readOnly = _currentLibrary.SignatureLevel > 0;
                }
                else
                {
                    // With no library to show, an empty Library is wrapped so the code below can
                    // use it the same way; its empty name puts the view into create mode.
                    _currentLibrary = new LibraryAdapter(new Library(), null, null);
                    _currentSamples = new List<LibrarySample>();
                    _currentSample = null;
                    _isCreateMode = string.IsNullOrEmpty(_currentLibrary.Name);
                    _readOnly = false;
                }

                IsEdit = !_readOnly;
                IsCreateMode = _isCreateMode;
                // LibrarySamples must be filled before UpdateChart, which falls back to its first
                // item when nothing is selected.
                LibrarySamples = new ObservableCollection<LibrarySample>(_currentSamples);
                UpdateLibraryToEdit();
                UpdateChart();
                SelectedTab = Controller.PreferedTab;
                _isDirty = Controller.IsDirty;
                UnselectAll();
                // A Guid.Empty LastSample means no earlier sample to return to, so the first row
                // is activated; SetActiveToId also falls back to the first row when the id is not
                // in the grid.
                if (Controller.LastSample.Equals(Guid.Empty))
                {
                    SetActiveToFirst();
                }
                else
                {
                    SetActiveToId(Controller.LastSample);
                }
            }

            _isSaveOperation = false;
            UpdateSampleButtonsEnabled();
        }

        public ObservableCollection<LibrarySample> LibrarySamples
        {
            get
            {
                return _librarySamples;
            }
            set
            {
                _librarySamples = value;
                OnPropertyChanged("LibrarySamples");
            }
        }

        public int SelectedTab
        {
            get
            {
                return _selectedTab;
            }
            set
            {
                _selectedTab = value;
                OnPropertyChanged("SelectedTab");
            }
        }

        public string CantSaveMessage
        {
            get
            {
                return _cantSaveMessage;
            }
            set
            {
                _cantSaveMessage = value;
                OnPropertyChanged("CantSaveMessage");
            }
        }

        public bool IsCreateMode
        {
            get
            {
                // Create mode is only reported while editing is allowed, so a read-only library
                // never shows create-mode controls.
                return _isCreateMode && IsEdit;
            }
            set
            {
                _isCreateMode = value;
                OnPropertyChanged("IsCreateMode");
            }
        }

        public bool IsEdit
        {
            get
            {
                return _isEdit;
            }
            set
            {
                _isEdit = value;
                OnPropertyChanged("IsEdit");
            }
        }

        public WpfTextDecorator CurrentLibraryNameLabel { get; private set; }

        public WpfTextDecorator CurrentLibraryDescriptionLabel { get; private set; }

        public WpfTextDecorator CurrentLibraryLastModifiedLabel { get; private set; }

        public WpfTextDecorator CurrentLibraryGuidLabel { get; private set; }

        public WpfTextDecorator CurrentLibraryVersionLabel { get; private set; }

        public WpfTextDecorator TrainingSampleNameLabel { get; private set; }

        private void InitLabels()
        {
            CurrentLibraryNameLabel = new WpfTextDecorator { Text = LibraryStrings.NAME, FontWeight = System.Windows.FontWeights.Normal };
            CurrentLibraryDescriptionLabel = new WpfTextDecorator { Text = LibraryStrings.DESCRIPTION, FontWeight = System.Windows.FontWeights.Normal };
            CurrentLibraryLastModifiedLabel = new WpfTextDecorator { Text = LibraryStrings.LAST_MODIFIED, FontWeight = System.Windows.FontWeights.Normal };
            CurrentLibraryGuidLabel = new WpfTextDecorator { Text = LibraryStrings.Guid, FontWeight = System.Windows.FontWeights.Normal };
            CurrentLibraryVersionLabel = new WpfTextDecorator { Text = LibraryStrings.VERSION, FontWeight = System.Windows.FontWeights.Normal };
            TrainingSampleNameLabel = new WpfTextDecorator { Text = LibraryStrings.SampleName, FontWeight = System.Windows.FontWeights.Normal };
        }

        public WpfTextBoxDecorator CurrentLibraryNameBox { get; private set; }

        public WpfTextDecorator CurrentLibraryVersionBox { get; private set; }

        public WpfTextDecorator CurrentLibraryGuidBox { get; private set; }

        public WpfTextDecorator CurrentLibraryLastModifiedBox { get; private set; }

        public WpfTextBoxDecorator CurrentLibraryDescriptionBox { get; private set; }

        public WpfTextBoxDecorator TrainingSampleNameBox { get; private set; }

        private void InitInputs()
        {
            // The name box is checked with Rules.ValidateGenericName, and each box's change
            // handler refreshes its IsDirty flag and SaveEnabled.
            CurrentLibraryNameBox = new WpfTextBoxDecorator
            {
                Text = string.Empty,
                Watermark = LibraryStrings.NAME,
                TextChanged = NameTextChanged,
                ValidateTextFunc = Rules.ValidateGenericName,
                ValidateTextMessage = LibraryStrings.InvalidEntry
            };

            CurrentLibraryVersionBox = new WpfTextDecorator { Text = string.Empty };
            CurrentLibraryLastModifiedBox = new WpfTextDecorator { Text = string.Empty };
            CurrentLibraryGuidBox = new WpfTextDecorator { Text = string.Empty };
            CurrentLibraryDescriptionBox = new WpfTextBoxDecorator { Text = string.Empty, TextChanged = CommentTextChanged };
            TrainingSampleNameBox = new WpfTextBoxDecorator { Text = string.Empty, TextChanged = SampleNameTextChanged, Watermark = LibraryStrings.SampleName };
        }

        public RelayCommand<object> AddSampleFromDatabaseCommand { get; set; }

        private void AddSampleFromDatabase(object param)
        {
            // This flag makes the next Close call keep the typed name, description and sample
            // name, so the view can restore them when it returns from the sample list.
            _isAddSamples = true;
            LaunchSampleListWindow();
        }

        private void LaunchSampleListWindow()
        {
            Torratra.ViewModels.Manager.MainWpfManager.Instance.MainArea.SetControl("ModelSample");
        }

        public RelayCommand<object> DeleteSelectedCommand { get; set; }

        private void DeleteSelectedSample(object obj)
        {
            // Nothing happens when no sample is selected or the user cancels the confirmation
            // prompt.
            if (_currentSamples != null && _currentSamples.Any() && DeleteSampleQuestion())
            {
                foreach (var sample in _currentSamples)
                {
                    // A sample is dropped from the grid and the library only when the controller
                    // reports it removed; samples it refuses stay in both.
                    if (Controller.RemoveSample(_currentLibrary.Library, sample.SampleId))
                    {
                        _isDirty = true;
                        LibrarySamples.Remove(sample);
                        _currentLibrary.Library.Samples.Remove(sample);
                    }
                }

                // With the selection cleared, UpdateChart plots the first remaining sample, if
                // any, and selects its row.
                _currentSamples.Clear();
                UpdateChart();
                UpdateSampleButtonsEnabled();
                SetActiveToFirst();
            }
        }

        protected virtual bool DeleteSampleQuestion()
        {
            return MessageWindows.MksMessageOkayCancel(WpfDialogStrings.TrainingDeleteSample, WpfDialogStrings.TrainingDeleteSampleQuestion);
        }

        public RelayCommand<object> SaveCurrentLibraryCommand { get; set; }

        protected virtual void SaveCurrentLibrary(object param)
        {
            // The view returns to the model selection screen only after a successful save; on
            // failure it stays open.
            if (SaveCurrentLib())
            {
                Torratra.ViewModels.Manager.MainWpfManager.Instance.MainArea.SetControl("ModelSelect");
            }
        }

        protected bool SaveCurrentLib()
        {
            bool success = false;

            // In create mode the name is copied in before the dialog opens so the comment window
            // sees the new library's name.
            if (_isCreateMode)
            {
                _currentLibrary.Library.Name = CurrentLibraryNameBox.Text.Trim();
            }

            var dialog = new SaveCommentWindow(_currentLibrary.Library, _isCreateMode) { Owner = System.Windows.Application.Current.MainWindow, WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner };
            // Cancelling the dialog, or a blank name in SetCurrentFromUi, skips every step below
            // and clears the save flag.
            if (dialog.ShowCommentWindow() && SetCurrentFromUi())
            {
                // Model generation runs before any duplicate-name check, so a create with a name
                // already in use still builds a model first.
                bool updateSuccessfull = PreSaveSteps();
                var vm = dialog.DataContext as SaveCommentViewModel;

                if (updateSuccessfull)
                {
                    Controller.CurrentComment = vm.DescriptionBox.Text.Trim();
                    if (_isCreateMode)
                    {
                        // A new library whose name matches any stored library is rejected and the
                        // user is told the training set exists.
                        if (Controller.LoadAll().Any(x => x.Name == _currentLibrary.Library.Name))
                        {
                            updateSuccessfull = false;
                            FailedSaveMessage();
                        }
                        else
                        {
                            // A non-empty comment is logged as SaveWithComment; otherwise a create
                            // is logged as ModelSaved and an update as LibraryFullUpdated.
                            updateSuccessfull = Controller.Create(_currentLibrary.Library, Controller.CurrentComment != string.Empty ? EventAction.SaveWithComment : EventAction.ModelSaved, 0);
                        }
                    }
                    else
                    {
                        updateSuccessfull = Controller.Update(_currentLibrary.Library, Controller.CurrentComment != string.Empty ? EventAction.SaveWithComment : EventAction.LibraryFullUpdated);
                    }

                    if (updateSuccessfull)
                    {
                        _isSaveOperation = true;
                        // The view reloads from the controller after a successful save, and only
                        // then are the cached text values cleared.
                        InitiateData();
                        _name = string.Empty;
                        _description = string.Empty;
                        _sampleName = string.Empty;
                        success = true;
                    }
                }
            }
            else
            {
                _isSaveOperation = false;
            }

            return success;
        }

        public RelayCommand<object> CloseCommand { get; set; }

        protected virtual void Close(object param)
        {
            if (Close())
            {
                Torratra.ViewModels.Manager.MainWpfManager.Instance.MainArea.SetControl("ModelSelect");
            }
        }

        /// <summary>
        /// Checks for unsaved changes when exiting.
        /// </summary>
        public bool Close()
        {
            bool close = true;

            // When returning from the sample list, the only effect is clearing _isAddSamples, and
            // the result is always true.
            if (!_isAddSamples)
            {
                // The discard prompt is shown only when SaveEnabled is true. Edits that leave
                // saving disabled, such as too few samples, close without asking.
                if (!_isSaveOperation && SaveEnabled)
                {
                    close = DiscardChanges();
                }

                _isSaveOperation = false;

                // Cached text is cleared only when the view really closes, so a cancelled close
                // keeps the user's input.
                if (close)
                {
                    _name = string.Empty;
                    _description = string.Empty;
                    _sampleName = string.Empty;
                }
            }
            else
            {
                _isAddSamples = false;
            }

            return close;
        }

        public RelayCommand<object> SelectedLibrarySamplesChangedCommand { get; set; }

        private void SelectedLibrarySamplesChanged(object param)
        {
            if (param != null)
            {
                // The grid's selection argument is converted to samples. An empty selection leaves
                // the chart as it was but disables delete.
                _currentSamples = ConvertViewItems.CellConvertor<LibrarySample>(param);

                if (_currentSamples.Any())
                {
                    _currentSample = _currentSamples.First();
                    UpdateChart();
                }
            }

            OnNamedPropertyChanged("DeleteSelectedEnabled");
        }

        public RelayCommand<object> RightClickSelectionChangedCommand { get; set; }

        private void RightClickSelectionChanged(object param)
        {
            // A right-click replaces the whole selection with the single clicked sample; a null
            // argument leaves nothing selected and does not redraw.
            _currentSamples.Clear();
            if (param != null)
            {
                _currentSample = param as LibrarySample;
                _currentSamples.Add(_currentSample);
                UpdateChart();
            }
            OnNamedPropertyChanged("DeleteSelectedEnabled");
        }

        private void InitRelayCommands()
        {
            AddSampleFromDatabaseCommand = new RelayCommand<object>(AddSampleFromDatabase);
            SaveCurrentLibraryCommand = new RelayCommand<object>(SaveCurrentLibrary);
            DeleteSelectedCommand = new RelayCommand<object>(DeleteSelectedSample);
            CloseCommand = new RelayCommand<object>(Close);
            SelectedLibrarySamplesChangedCommand = new RelayCommand<object>(SelectedLibrarySamplesChanged);
            RightClickSelectionChangedCommand = new RelayCommand<object>(RightClickSelectionChanged);
        }

        private bool NameTextChanged(string val)
        {
            // A box counts as dirty only while its text differs from the stored library value, so
            // typing the original text back clears the flag. Each text handler returns true.
            CurrentLibraryNameBox.IsDirty = val != _currentLibrary.Library.Name;
            _name = val;
            OnNamedPropertyChanged("SaveEnabled");
            return true;
        }

        private bool CommentTextChanged(string val)
        {
            CurrentLibraryDescriptionBox.IsDirty = val != _currentLibrary.Library.Description;
            _description = val;
            OnNamedPropertyChanged("SaveEnabled");
            return true;
        }

        private bool SampleNameTextChanged(string val)
        {
            TrainingSampleNameBox.IsDirty = val != _currentLibrary.Library.TrainingSetSampleName;
            _sampleName = val;
            OnNamedPropertyChanged("SaveEnabled");

            return true;
        }

        /// <summary>
        /// Always returns true, since it also serves as the chart's overlay callback.
        /// </summary>
        protected bool UpdateChart()
        {
            LibrarySampleDataChart.ClearAllSeries();
            if (_currentSamples != null)
            {
                if (_currentSamples.Any())
                {
                    LibrarySampleDataChart.AddSeries(_currentSamples);
                }
                else if (LibrarySamples.Any())
                {
                    _currentSamples.Add(LibrarySamples.First());
                    _currentSample = _currentSamples.First();
                    LibrarySampleDataChart.AddSeries(_currentSamples);
                    SetActiveToFirst();
                }
            }

            return true;
        }

        public virtual void SetActiveToFirst()
        {
            UnselectAll();
            // Existing cell selection and active flags are cleared first so that only the first
            // record ends up selected.
            LibrarySampleDataGrid.SelectedItems.Cells.Clear();

            var record = LibrarySampleDataGrid.Records.FirstOrDefault();
            if (record != null)
            {
                var row = record as DataRecord;
                if (row != null)
                {
                    LibrarySampleDataGrid.BringRecordIntoView(row);
                    // Only the first cell of the row is added to the selection, and the row is
                    // marked active.
                    LibrarySampleDataGrid.SelectedItems.Cells.Add(row.Cells[0]);
                    row.IsActive = true;
                }

                LibrarySampleDataGrid.Focus();
            }
        }

        public void UnselectAll()
        {
            // The records are copied to a list so that ForEach can run over them while each
            // IsActive flag is changed.
            LibrarySampleDataGrid.Records.ToList().ForEach(n => { n.IsActive = false; });
        }

        private void UpdateSampleButtonsEnabled()
        {
            OnNamedPropertyChanged("SaveEnabled");
            OnNamedPropertyChanged("DeleteSelectedEnabled");
        }

        public bool DeleteSelectedEnabled
        {
            get
            {
                // Deleting needs a non-empty selection and an editable library.
                return _currentSamples != null && _currentSamples.Any() && IsEdit;

            }
        }

        public bool SaveEnabled
        {
            get
            {
                // Each assignment below can overwrite the one before it, so the last failing
                // rule's message wins. In create mode the priority is missing library name, then
                // missing sample name, then too few samples. With 25 samples, a name and no sample
                // name, the message is NeedSampleName.
                if (_isCreateMode)
                {
                    CantSaveMessage = LibrarySamples.Count >= MinLibraryCount ? null : LibraryStrings.NotEnoughtTrainSample;
                    CantSaveMessage = !string.IsNullOrWhiteSpace(TrainingSampleNameBox.Text) ? CantSaveMessage : LibraryStrings.NeedSampleName;
                    CantSaveMessage = !string.IsNullOrWhiteSpace(CurrentLibraryNameBox.Text) ? CantSaveMessage : LibraryStrings.TSNeedsName;
                }
                else if (_currentLibrary != null)
                {
                    // In edit mode the priority is read-only, then missing sample name, then no
                    // changes, then too few samples. The library name is not checked here. With 15
                    // samples, a changed description and a sample name, the message is
                    // NotEnoughtTrainSample and saving is disabled.
                    CantSaveMessage = LibrarySamples.Count >= MinLibraryCount ? null : LibraryStrings.NotEnoughtTrainSample;
                    CantSaveMessage = (TrainingSampleNameBox.IsDirty || CurrentLibraryDescriptionBox.IsDirty || _isDirty) ? CantSaveMessage : LibraryStrings.NoChanges;
                    CantSaveMessage = !string.IsNullOrWhiteSpace(TrainingSampleNameBox.Text) ? CantSaveMessage : LibraryStrings.NeedSampleName;
                    CantSaveMessage = _readOnly ? LibraryStrings.READONLY : CantSaveMessage;
                }

                // Reading this property also sets CantSaveMessage, so each read refreshes the
                // message shown to the user.
                return CantSaveMessage == null && !_readOnly;
            }
        }

        private bool SetCurrentFromUi()
        {
            var name = CurrentLibraryNameBox.Text.Trim();
            // A blank trimmed name stops the copy and makes the save fail. The description is
            // trimmed, but the training sample name is stored exactly as typed.
            bool parse = !string.IsNullOrWhiteSpace(name);
            if (parse)
            {
                _currentLibrary.Library.Name = name;
                _currentLibrary.Library.Description = CurrentLibraryDescriptionBox.Text.Trim();
                _currentLibrary.Library.TrainingSetSampleName = TrainingSampleNameBox.Text;
                // Each successful copy stamps the current time and the signed-in user's details as
                // the library's last modification.
                _currentLibrary.Library.ComplianceMetaData.LastModified = new GlobalDateTime(true).UnixTime;
                _currentLibrary.Library.ComplianceMetaData.Author = new Torratra.DataTypes.User
                {
                    UserGuid = ComplianceController.Singleton().CurrentUser.UserId.ToString(),
                    UserName = ComplianceController.Singleton().CurrentUser.UserName,
                    FullName = ComplianceController.Singleton().CurrentUser.FullName,
                    GroupId = ComplianceController.Singleton().CurrentUser.GroupId
                };
            }

            return parse;
        }

        protected virtual bool PreSaveSteps()
        {
            bool update = false;
            // Counts the library's own sample list, which deletes keep in step with the grid,
            // against the same minimum that SaveEnabled uses.
            if (_currentLibrary.Library.Samples.Count >= MinLibraryCount)
            {
                var results = Controller.GeneratePValueModel(_currentLibrary.Library);
                if (results.Pass)
                {
                    // A passing model is stored as JSON on the library, and the library is marked
                    // dirty; failures show the generator's error text and leave the model
                    // unchanged.
                    _isDirty = true;
                    _currentLibrary.Library.TrainingSetModel = results.JsonModel;
                    update = true;
                }
                else
                {
                    MessageWindows.MksMessageOkay(WpfDialogStrings.ModelGenerationFailed, string.Format(WpfDialogStrings.ModelGenerationFailureMessage,results.ErrorMessage));
                }
            }
            else
            {
                MessageWindows.MksMessageOkay(WpfDialogStrings.ModelGenerationFailed, WpfDialogStrings.ModelGenerationFailureMinRange);
            }
            return update;
        }

        protected virtual void FailedSaveMessage()
        {
            MessageWindows.MksMessageOkay(WpfDialogStrings.TrainingInvalidName, WpfDialogStrings.TrainingExists);
        }

        protected virtual bool DiscardChanges()
        {
            return MessageWindows.MksMessageOkayCancel(WpfDialogStrings.TrainingNotSaved, WpfDialogStrings.TrainingModifiedDiscardQuestion + "\n\n" + WpfDialogStrings.DiscardChanges);
        }

        private void UpdateLibraryToEdit()
        {
            // Non-blank cached input wins over the stored value and is trimmed, so edits made
            // before leaving for the sample list come back when the view returns.
            CurrentLibraryNameBox.Text = string.IsNullOrWhiteSpace(_name) ? _currentLibrary.Library.Name : _name.Trim();
            TrainingSampleNameBox.Text = string.IsNullOrWhiteSpace(_sampleName) ? _currentLibrary.Library.TrainingSetSampleName : _sampleName.Trim();
            CurrentLibraryVersionBox.Text = _currentLibrary.Library.Version.ToString();
            CurrentLibraryDescriptionBox.Text = string.IsNullOrWhiteSpace(_description) ? _currentLibrary.Library.Description : _description.Trim();
            // Last modified is shown by converting the stored Unix time back through
            // GlobalDateTime.
            CurrentLibraryLastModifiedBox.Text = new GlobalDateTime(_currentLibrary.Library.ComplianceMetaData.LastModified).ToString();
            CurrentLibraryGuidBox.Text = _currentLibrary.Library.Id.ToString();
        }

        public void SetActiveToId(Guid id)
        {
            // Records are matched by the SampleId of their LibrarySample data item. When the id is
            // not found, the first record is used instead, just as SetActiveToFirst does.
            var rows = LibrarySampleDataGrid.Records.Where(x => ((x as DataRecord).DataItem as LibrarySample).SampleId == id).ToList();
            Record record = null;
            if (rows.Any())
            { 
                record = rows.First();
            }
            else
            {
                record = LibrarySampleDataGrid.Records.FirstOrDefault();
            }
            
            // Selection is cleared after the target row is found, so an empty grid ends with
            // nothing selected and without taking focus.
            LibrarySampleDataGrid.SelectedItems.Cells.Clear();
            UnselectAll();

            if (record != null)
            {
                var row = record as DataRecord;
                if (row != null)
                {
                    LibrarySampleDataGrid.BringRecordIntoView(row);
                    LibrarySampleDataGrid.SelectedItems.Cells.Add(row.Cells[0]);
                    row.IsActive = true;
                }

                LibrarySampleDataGrid.Focus();
            }
        }
        #endregion
    }
}
