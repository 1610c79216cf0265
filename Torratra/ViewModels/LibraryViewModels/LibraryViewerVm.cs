/*
 * Drives a screen for creating, viewing and editing a library of samples, with a sample grid, a
 * chart and text boxes for the library's fields. InitiateData pulls the library from Controller,
 * copies its samples into the bound collection and the working selection, fills the boxes, redraws
 * the chart and restores the grid's active record. The text box callbacks mark boxes dirty and
 * re-raise SaveEnabled, whose getter works out CantSaveMessage from the sample count limits, the
 * name, pending changes and the read-only state. Saving asks for a comment, copies the UI values
 * into the library, then creates or updates it through Controller and reloads.
 * LibrarySampleDataGrid and, through the three-argument constructor, LibrarySampleDataChart must
 * be set before InitiateData, because it selects grid records and draws chart series.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using Torratra.Compliance;
using Infragistics.Windows.DataPresenter;
using Torratra.Common;
using Torratra.DataTypes;
using Torratra.DataTypes.Library;
using Torratra.Helpers;
using Torratra.ViewModels.Manager;
using System.Collections.ObjectModel;
using Controllers;
using ComplianceWpf.WpfObjects;
using ComplianceWpf.ViewModels;
using MvvmDialogs;
using WpfComponents;
using WpfComponents.BaseWpfDecorators;
using WpfComponents.WpfStrings;


namespace Torratra.ViewModels.LibraryViewModels
{
    public class LibraryViewerVm : ViewModelBase
    {
        /// <summary>
        /// First sample of the current selection, refreshed whenever the selection changes or the
        /// chart falls back to the library's first sample.
        /// </summary>
        private LibrarySample _currentSample;
        /// <summary>
        /// Working selection: the samples drawn on the chart and removed by the delete command.
        /// InitiateData starts it as a copy of every sample in the library.
        /// </summary>
        private List<LibrarySample> _currentSamples;
        private LibraryAdapter _currentLibrary;
        /// <summary>
        /// Last text typed into the name and description boxes. They survive InitiateData, so
        /// UpdateLibraryToEdit can restore unsaved entries, and they are cleared after a save or a
        /// confirmed close.
        /// </summary>
        private string _name;
        private string _description;
        private readonly IDialogService _dialogService;

        /// <summary>
        /// Close offers the discard question only while this is false. It is set just before the
        /// reload that follows a successful save, and InitiateData sets it back to false at its
        /// end.
        /// </summary>
        private bool _isSaveOperation;
        private bool _readOnly;
        /// <summary>
        /// Set when leaving to pick samples from the database. The next Close consumes it, returns
        /// true without a prompt, and keeps _name and _description.
        /// </summary>
        private bool _isAddSamples;

        /// <summary>
        /// MinLibraryCount of 1 means a library needs at least one sample before SaveEnabled allows
        /// saving. Derived classes can change it through the protected setter.
        /// </summary>
        public LibraryViewerVm()
        {
            InitLabels();
            InitInputs();
            InitRelayCommands();
            MinLibraryCount = 1;
            _name = string.Empty;
            _description = string.Empty;

        }


        /// <summary>
        /// Hides the normalize and overlay checkboxes but leaves overlay checked. Handing
        /// UpdateChart to OverlayFunc lets the chart redraw through this view model.
        /// </summary>
        public LibraryViewerVm(MessageWindows messageWindows, IDialogService dialogService, DataCharts dataChart)
            : this()
        {
            _dialogService = dialogService;
            MessageWindows = messageWindows;
            LibrarySampleDataChart = dataChart;
            LibrarySampleDataChart.NormalizeCheckbox.Visible = false;
            LibrarySampleDataChart.OverlayCheckbox.Visible = false;
            LibrarySampleDataChart.OverlayCheckbox.CheckBoxDecorator.IsChecked = true;
            LibrarySampleDataChart.OverlayFunc = UpdateChart;

        }



        /// <summary>
        /// Assigned from outside. InitiateData and every selection method read its Records
        /// directly, so it must be set before they run.
        /// </summary>
        public XamDataGrid LibrarySampleDataGrid { get; set; }
        /// <summary>
        /// Source of the library and of the remembered UI state. When it is null, InitiateData only
        /// resets the save flag and refreshes the buttons.
        /// </summary>
        public ILibraryController Controller { get; set; }
        protected int MinLibraryCount { get; set; }


        /// <summary>
        /// Loads or reloads the screen state. With ForceReload the library is loaded again by the
        /// Id of Controller.CurrentLibrary; otherwise the cached adapter is used as is.
        /// </summary>
        public virtual void InitiateData()
        {
            _currentLibrary = null;
            if (Controller != null)
            {
                _currentLibrary = Controller.ForceReload ? Controller.Load(Controller.CurrentLibrary.Library.Id) : Controller.CurrentLibrary;

                if (_currentLibrary != null)
                {
                    _currentSamples = new List<LibrarySample>(_currentLibrary.Library.Samples);
                    _currentSample = _currentSamples.FirstOrDefault();
                    // A library with an empty name has never been saved, so it is edited in create
                    // mode.
                    _isCreateMode = string.IsNullOrEmpty(_currentLibrary.Name);

                    // A signature level above zero makes the library read-only: editing and saving
                    // are then off.
                    _readOnly = _currentLibrary.SignatureLevel > 0;
                }
                else
                {
                    // When nothing is loaded, a fresh empty library is used. Its name is empty, so
                    // the screen opens in create mode.
                    _currentLibrary = new LibraryAdapter(new Library(), null, null);
                    _currentSamples = new List<LibrarySample>();
                    _currentSample = null;
                    _isCreateMode = string.IsNullOrEmpty(_currentLibrary.Name);
                    _readOnly = false;
                }
                // IsEdit false also forces IsCreateMode false through that property's getter.
                IsEdit = !_readOnly;
                IsCreateMode = _isCreateMode;
                // A separate copy for the grid. Deleting has to remove each sample from both this
                // collection and Library.Samples.
                LibrarySamples = new ObservableCollection<LibrarySample>(_currentSamples);
                UpdateLibraryToEdit();
                UpdateChart();
                // The tab, dirty flag and last sample are taken from Controller, so the screen
                // comes back in the same state after navigating away to add samples.
                SelectedTab = Controller.PreferedTab;
                _isDirty = Controller.IsDirty;
                UnselectAll();
                // Guid.Empty means no sample was remembered, so the first grid row is activated
                // instead.
                if(Controller.LastSample.Equals(Guid.Empty))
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

        private ObservableCollection<LibrarySample> _librarySamples;
        /// <summary>
        /// Every sample in the library, bound to the grid. Assigning a new collection raises a
        /// change notification.
        /// </summary>
        public ObservableCollection<LibrarySample> LibrarySamples
        {
            get { return _librarySamples; }
            set
            {
                _librarySamples = value;
                OnPropertyChanged("LibrarySamples");
            }
        }

        private int _selectedTab;

        public int SelectedTab
        {
            get { return _selectedTab; }
            set { _selectedTab = value; OnPropertyChanged("SelectedTab"); }
        }


        /// <summary>
        /// Reason saving is not possible, or null when it is. It is written as a side effect of
        /// reading SaveEnabled.
        /// </summary>
        private string _cantSaveMessage;
        public string CantSaveMessage { get { return _cantSaveMessage; } set { _cantSaveMessage = value; OnPropertyChanged("CantSaveMessage"); } }

        private bool _isCreateMode;

        /// <summary>
        /// The getter combines the flag with IsEdit, so a read-only library never shows create-mode
        /// UI. Code in this class reads _isCreateMode directly.
        /// </summary>
        public bool IsCreateMode { get { return _isCreateMode && IsEdit; } set { _isCreateMode = value; OnPropertyChanged("IsCreateMode"); } }

        private bool _isEdit;

        public bool IsEdit { get { return _isEdit; } set { _isEdit = value; OnPropertyChanged("IsEdit"); } }

        public WpfTextDecorator CurrentLibraryNameLabel { get; private set; }
        public WpfTextDecorator CurrentLibraryDescriptionLabel { get; private set; }
        public WpfTextDecorator CurrentLibraryLastModifiedLabel { get; private set; }
        public WpfTextDecorator CurrentLibraryGuidLabel { get; private set; }
        public WpfTextDecorator CurrentLibraryVersionLabel { get; private set; }
        public WpfTextDecorator TrainingSampleNameLabel { get; private set; }
        private void InitLabels()
        {
            CurrentLibraryNameLabel = new WpfTextDecorator { Text = WpfComponents.WpfStrings.LibraryStrings.NAME, FontWeight = FontWeights.Normal };
            CurrentLibraryDescriptionLabel = new WpfTextDecorator { Text = WpfComponents.WpfStrings.LibraryStrings.DESCRIPTION, FontWeight = FontWeights.Normal };
            CurrentLibraryLastModifiedLabel = new WpfTextDecorator { Text = WpfComponents.WpfStrings.LibraryStrings.LAST_MODIFIED, FontWeight = FontWeights.Normal};
            CurrentLibraryGuidLabel = new WpfTextDecorator { Text = WpfComponents.WpfStrings.LibraryStrings.Guid, FontWeight = FontWeights.Normal };
            CurrentLibraryVersionLabel = new WpfTextDecorator { Text = WpfComponents.WpfStrings.LibraryStrings.VERSION, FontWeight = FontWeights.Normal};
            TrainingSampleNameLabel = new WpfTextDecorator { Text = WpfComponents.WpfStrings.LibraryStrings.SampleName, FontWeight = FontWeights.Normal};
        }


        public WpfTextBoxDecorator CurrentLibraryNameBox { get; private set; }
        public WpfTextDecorator CurrentLibraryVersionBox { get; private set; }
        public WpfTextDecorator CurrentLibraryGuidBox { get; private set; }
        public WpfTextDecorator CurrentLibraryLastModifiedBox { get; private set; }
        public WpfTextBoxDecorator CurrentLibraryDescriptionBox { get; private set; }
        public WpfTextBoxDecorator TrainingSampleNameBox { get; private set; }
        /// <summary>
        /// Only the name box validates its text, through Rules.ValidateGenericName. Version, Id and
        /// last-modified are plain text decorators, shown for display only.
        /// </summary>
        private void InitInputs()
        {
            CurrentLibraryNameBox = new WpfTextBoxDecorator
            {
                Text = string.Empty,
                Watermark = WpfComponents.WpfStrings.LibraryStrings.NAME,
                TextChanged = NameTextChanged,
                ValidateTextFunc = Rules.ValidateGenericName,
                ValidateTextMessage = WpfComponents.WpfStrings.LibraryStrings.InvalidEntry
            };

            CurrentLibraryVersionBox = new WpfTextDecorator
            {
                Text = string.Empty,

            };

            CurrentLibraryLastModifiedBox = new WpfTextDecorator
            {
                Text = String.Empty
            };
            CurrentLibraryGuidBox = new WpfTextDecorator
            {
                Text = String.Empty
            };
            CurrentLibraryDescriptionBox = new WpfTextBoxDecorator
            {
                Text = string.Empty,
                TextChanged = CommentTextChanged
            };


            TrainingSampleNameBox = new WpfTextBoxDecorator
            {
                Text = string.Empty,
                TextChanged = SampleNameTextChanged,
                Watermark = WpfComponents.WpfStrings.LibraryStrings.SampleName
            };

        }

        public RelayCommand<object> AddSampleFromDatabaseCommand { get; set; }
        /// <summary>
        /// Sets the flag before navigating, so the next Close keeps the typed name and description.
        /// </summary>
        private void AddSampleFromDatabase(object param)
        {
            _isAddSamples = true;
            LaunchSampleListWindow();
        }

        protected MessageWindows MessageWindows { get; private set; }
        private void LaunchSampleListWindow()
        {
            MainWpfManager.Instance.MainArea.SetControl("LibrarySample");
        }

        public RelayCommand<object> DeleteSelectedCommand { get; set; }
        /// <summary>
        /// Removes each selected sample only if Controller.RemoveSample succeeds; samples it
        /// refuses stay in the library. The selection is then cleared, so UpdateChart falls back to
        /// the first remaining sample and the first row becomes active.
        /// </summary>
        private void DeleteSelectedSample(object obj)
        {
            if (_currentSamples != null && _currentSamples.Any() && DeleteSampleQuestion())
            {
                foreach (var sample in _currentSamples)
                {
                    if (Controller.RemoveSample(_currentLibrary.Library, sample.SampleId))
                    {
                        _isDirty = true;
                        LibrarySamples.Remove(sample);
                        _currentLibrary.Library.Samples.Remove(sample);
                    }                 
                }
                _currentSamples.Clear();
                UpdateChart();
                UpdateSampleButtonsEnabled();
                SetActiveToFirst();
            }
        }

        /// <summary>
        /// Overridable confirmation; returns true when the user confirms on the OK/Cancel window.
        /// </summary>
        protected virtual bool DeleteSampleQuestion()
        {
            return MessageWindows.CymenexMessageOkayCancel(
                WpfDialogStrings.LibraryDeleteSample,
               WpfDialogStrings.LibraryDeleteSampleQuestion);
        }

        public RelayCommand<object> SaveCurrentLibraryCommand { get; set; }
        /// <summary>
        /// Goes back to the library selection screen only when the save succeeded; otherwise the
        /// editor stays open.
        /// </summary>
        protected virtual void SaveCurrentLibrary(object param)
        {
            if (SaveCurrentLib())
                MainWpfManager.Instance.MainArea.SetControl("LibrarySelect");
        }

        /// <summary>
        /// Returns true only after a confirmed comment dialog, a non-blank name, PreSaveSteps, and
        /// a successful create or update. Cancelling the dialog returns false and clears
        /// _isSaveOperation.
        /// </summary>
        protected bool SaveCurrentLib()
        {
            var success = false;
            if (_isCreateMode)
            {
                // In create mode the trimmed name goes into the library before the comment window
                // is built, so the window is given the new name.
                _currentLibrary.Library.Name = CurrentLibraryNameBox.Text.Trim();
            }
            var comment = new SaveCommentWindow(_currentLibrary.Library, _isCreateMode)
            {
                Owner = Application.Current.MainWindow,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };
            // Short-circuit order: UI values are copied into the library only after the comment
            // dialog is confirmed.
            if (comment.ShowCommentWindow() && SetCurrentFromUi())
            {
                var saveSucceeded = PreSaveSteps();

                if (saveSucceeded)
                {
                    // An empty trimmed comment selects the event action without a comment.
                    Controller.CurrentComment = ((SaveCommentViewModel) (comment.DataContext)).DescriptionBox.Text.Trim();

                    //create a new one
                    if (_isCreateMode)
                    {
                        // Duplicate check uses case-sensitive string equality across all
                        // libraries, so "Alpha" blocks "Alpha" but not "alpha".
                        if (Controller.LoadAll().Any((x => x.Name == _currentLibrary.Library.Name)))
                        {
                            saveSucceeded = false;
                            FailedSaveMessage();
                        }
                        else
                        {
                            saveSucceeded = Controller.Create(_currentLibrary.Library, Controller.CurrentComment!=string.Empty? EventAction.LIBRARY_CREATE_WITHCOMMENT:EventAction.LIBRARY_CREATE, 0);
                        }
                    }
                    //update existing
                    else
                    {
                        saveSucceeded = Controller.Update(_currentLibrary.Library, Controller.CurrentComment!=string.Empty? EventAction.LIBRARY_UPDATE_WITHCOMMENT:EventAction.LIBRARY_UPDATE);
                    }

                    //reset
                    if (saveSucceeded)
                    {
                        // Reloads through InitiateData while _name and _description still hold the
                        // saved text, then clears them.
                        _isSaveOperation = true;
                        InitiateData();
                        _name = string.Empty;
                        _description = string.Empty;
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
        /// <summary>
        /// Returns to library selection only when Close() allows it.
        /// </summary>
        protected virtual void Close(object param)
        {
            if (Close())
                MainWpfManager.Instance.MainArea.SetControl("LibrarySelect");


        }

        /// <summary>
        /// Returns false only when the user cancels the discard question. That question appears
        /// only outside a save and while SaveEnabled is true. For example, an edited description on
        /// an existing library makes SaveEnabled true, which brings up the prompt.
        /// </summary>
        public bool Close()
        {
            var success = true;
            if (!_isAddSamples)
            {
                if (!_isSaveOperation && SaveEnabled)
                    success = DiscardChanges();

                _isSaveOperation = false;
                if (success)
                {
                    _name = string.Empty;
                    _description = string.Empty;
                }
            }
            else
            {
                _isAddSamples = false;
            }
            return success;
        }

        public RelayCommand<object> SelectedLibrarySamplesChangedCommand { get; set; }
        /// <summary>
        /// The grid's selected cells are turned into samples through CellConvertor. An empty result
        /// replaces the selection without redrawing the chart, and the delete button is still
        /// re-evaluated.
        /// </summary>
        private void SelectedLibrarySamplesChanged(object param)
        {
            if (param != null)
            {
                _currentSamples = param.CellConvertor<LibrarySample>();
                if (_currentSamples.Any())
                {
                    _currentSample = _currentSamples.First();
                    UpdateChart();
                }

            }
            OnNamedPropertyChanged("DeleteSelectedEnabled");
        }

        public RelayCommand<object> RightClickSelectionChangedCommand { get; set; }

        /// <summary>
        /// Replaces the selection with the single right-clicked sample. A null parameter leaves the
        /// selection empty and the chart unchanged.
        /// </summary>
        private void RightClickSelectionChanged(object param)
        {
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
        /// <summary>
        /// The name counts as dirty when it differs from the stored library name. The text is kept
        /// in _name for later restoring, and the method always returns true.
        /// </summary>
        private bool NameTextChanged(string val)
        {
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

        /// <summary>
        /// The sample name is not kept in a field; SetCurrentFromUi reads it from the box at save
        /// time.
        /// </summary>
        private bool SampleNameTextChanged(string val)
        {
            TrainingSampleNameBox.IsDirty = val != _currentLibrary.Library.TrainingSetSampleName;
            OnNamedPropertyChanged("SaveEnabled");
            return true;
        }

        internal DataCharts LibrarySampleDataChart { get; set; }

        /// <summary>
        /// Clears every series, then draws the current selection. If the selection is empty but the
        /// library has samples, the first library sample is selected, drawn and made active in the
        /// grid. Always returns true.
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


        /// <summary>
        /// Clears active flags and selected cells, then selects the first cell of the first record
        /// and brings it into view. If the first record is not a DataRecord, the grid is only
        /// focused.
        /// </summary>
        public virtual void SetActiveToFirst()
        {
            UnselectAll();
            LibrarySampleDataGrid.SelectedItems.Cells.Clear();
            var item = LibrarySampleDataGrid.Records.FirstOrDefault();
            if (item != null)
            {
                var cell = item as DataRecord;
                if (cell != null)
                {
                    LibrarySampleDataGrid.BringRecordIntoView((Record)cell);
                    LibrarySampleDataGrid.SelectedItems.Cells.Add(cell.Cells[0]);
                    ((Record)cell).IsActive = true;
                }
                LibrarySampleDataGrid.Focus();
            }
        }


        public void UnselectAll()
        {
            // Takes a ToList snapshot of the top-level records, then clears IsActive on each one.
            LibrarySampleDataGrid.Records.ToList().ForEach(n => { n.IsActive = false; });
        }

        private void UpdateSampleButtonsEnabled()
        {
            OnNamedPropertyChanged("SaveEnabled");
            OnNamedPropertyChanged("DeleteSelectedEnabled");
        }




        /// <summary>
        /// Delete is offered only when at least one sample is selected and the library is editable.
        /// </summary>
        public bool DeleteSelectedEnabled
        {
            get { return _currentSamples != null && _currentSamples.Any() && IsEdit; }
        }

        /// <summary>
        /// Later assignments override earlier ones. In create mode the order of precedence is:
        /// missing name, then more than 2000 samples, then fewer than MinLibraryCount. For an
        /// existing library it is: read-only, then no changes, then too many, then too few.
        /// Example: an existing library with 0 samples and no edits gets the no-changes message and
        /// returns false.
        /// </summary>
        public bool SaveEnabled
        {
            get
            {
                if (_isCreateMode)
                {
                    CantSaveMessage = (LibrarySamples.Count >= MinLibraryCount)
                        ? null
                        : WpfComponents.WpfStrings.LibraryStrings.NotEnoughLibrarySample;
                    CantSaveMessage = (LibrarySamples.Count > 2000)
                        ? WpfComponents.WpfStrings.LibraryStrings.ToManySamples
                        : CantSaveMessage;
                    CantSaveMessage = !string.IsNullOrWhiteSpace(CurrentLibraryNameBox.Text)
                        ? CantSaveMessage
                        : WpfComponents.WpfStrings.LibraryStrings.NeedsName;
                }
                else if (_currentLibrary != null)
                {
                    CantSaveMessage = LibrarySamples.Count >= MinLibraryCount
                        ? null
                        : WpfComponents.WpfStrings.LibraryStrings.NotEnoughLibrarySample;
                    CantSaveMessage = LibrarySamples.Count > 2000
                        ? WpfComponents.WpfStrings.LibraryStrings.ToManySamples
                        : CantSaveMessage;
                    CantSaveMessage = CurrentLibraryDescriptionBox.IsDirty || TrainingSampleNameBox.IsDirty || _isDirty
                        ? CantSaveMessage
                        : WpfComponents.WpfStrings.LibraryStrings.NoChanges;
                    CantSaveMessage = _readOnly ? WpfComponents.WpfStrings.LibraryStrings.READONLY : CantSaveMessage;
                }

                return CantSaveMessage == null && !_readOnly;
            }
        }

        private bool _isDirty;

        /// <summary>
        /// The name and description are stored trimmed; the training sample name is stored as
        /// typed. LastModified is stamped from GlobalDateTime and the author from the compliance
        /// controller's current user. A blank name returns false and leaves the library untouched.
        /// </summary>
        private bool SetCurrentFromUi()
        {
            var name = CurrentLibraryNameBox.Text.Trim();
            var setCurrent = !string.IsNullOrWhiteSpace(name);
            if (setCurrent)
            {

                _currentLibrary.Library.Name = name;
                _currentLibrary.Library.Description = CurrentLibraryDescriptionBox.Text.Trim();
                _currentLibrary.Library.TrainingSetSampleName = TrainingSampleNameBox.Text;
                _currentLibrary.Library.ComplianceMetaData.LastModified = new GlobalDateTime(true).UnixTime;
                _currentLibrary.Library.ComplianceMetaData.Author =
                    new Torratra.DataTypes.User()
                    {
                        UserGuid = ComplianceController.Singleton().CurrentUser.UserId.ToString(),
                        UserName = ComplianceController.Singleton().CurrentUser.UserName,
                        FullName = ComplianceController.Singleton().CurrentUser.FullName,
                        GroupId = ComplianceController.Singleton().CurrentUser.GroupId
                    };

            }
            return setCurrent;
        }

        /// <summary>
        /// Hook for derived classes. Returning false stops the save after the comment dialog,
        /// without any message.
        /// </summary>
        protected virtual bool PreSaveSteps()
        {
            return true;
        }

        /// <summary>
        /// Shown when create mode finds another library with the same name.
        /// </summary>
        protected virtual void FailedSaveMessage()
        {
            MessageWindows.CymenexMessageOkay(
                WpfDialogStrings.LibraryInvalidName,
            WpfDialogStrings.LibraryExists);
        }

        /// <summary>
        /// Returns true when the user chooses OK, which discards the changes.
        /// </summary>
        protected virtual bool DiscardChanges()
        {
            return MessageWindows.CymenexMessageOkayCancel(
                WpfDialogStrings.LibraryNotSaved,
           WpfDialogStrings.LibraryModifiedDiscardQuestion + "\n\n" + WpfDialogStrings.DiscardChanges);
        }

        /// <summary>
        /// Typed but unsaved name and description take precedence over the library's values; for
        /// example, _name of "  Test " fills the box with "Test".
        /// </summary>
        private void UpdateLibraryToEdit()
        {
            CurrentLibraryNameBox.Text = string.IsNullOrWhiteSpace(_name)?_currentLibrary.Library.Name:_name.Trim();
            TrainingSampleNameBox.Text = _currentLibrary.Library.TrainingSetSampleName;
            CurrentLibraryVersionBox.Text = _currentLibrary.Library.Version.ToString();
            CurrentLibraryDescriptionBox.Text = string.IsNullOrWhiteSpace(_description)?_currentLibrary.Library.Description:_description.Trim();
            CurrentLibraryLastModifiedBox.Text = new GlobalDateTime(_currentLibrary.Library.ComplianceMetaData.LastModified).ToString();
            CurrentLibraryGuidBox.Text = _currentLibrary.Library.Id.ToString();
        }

        /// <summary>
        /// Activates the record whose sample has the given SampleId, or the first record if none
        /// matches. The lookup treats every record as a DataRecord that holds a LibrarySample.
        /// </summary>
        public void SetActiveToId(Guid id)
        {
            var itemList = LibrarySampleDataGrid.Records.Where(x => ((x as DataRecord).DataItem as LibrarySample).SampleId == id).ToList();
            Record item = null;
            if (itemList.Any())
            {
                item = itemList.First();
            }
            else
            {
                item = LibrarySampleDataGrid.Records.FirstOrDefault();
            }
            LibrarySampleDataGrid.SelectedItems.Cells.Clear();
            UnselectAll();
            if (item != null)
            {
                var cell = item as DataRecord;
                if (cell != null)
                {
                    LibrarySampleDataGrid.BringRecordIntoView((Record)cell);
                    LibrarySampleDataGrid.SelectedItems.Cells.Add(cell.Cells[0]);
                    ((Record)cell).IsActive = true;
                }
                LibrarySampleDataGrid.Focus();
            }
        }
    }
}
