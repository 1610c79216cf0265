/*
 * Runs the training-set library manager screen: it loads libraries from TrainingSetsController
 * into two observable collections, tracks the grid selection, and exposes relay commands to
 * create, edit, import, export, delete, save-as, sign, withdraw signatures and report. Weak-event
 * subscriptions tie it to controller initialization, which assigns Controller and then hooks the
 * controller's refresh event to reload data, and to user login, which re-raises ArchiveVisible.
 * Controller is null until that initialization handler or outside code sets it, so InitiateData
 * and the commands depend on it being set first. The selection is kept in _currentLibraries and
 * _currentLibrary and mirrored into Controller.CurrentLibrary. Most commands that change stored
 * data end by calling InitiateData to rebuild both lists.
 */
using System.Runtime.CompilerServices;

namespace Torratra.ViewModels.LibraryViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows;

    using Helpers;
    using Torratra.Records;
    using Records;

    using ComplianceWpf.WpfObjects;

    using Controllers;

    using DataTypes;
    using DataTypes.Library;
    using DataTypes.Signatures;

    using Torratra.DataTypes.OperatingProcedures;

    using MvvmDialogs;

    using Torratra.Common;

    using WpfComponents;
    using WpfComponents.BaseWpfDecorators;
    using WpfComponents.UserControls.Libraries;
    using WpfComponents.WpfStrings;


    public class TrainingSetManagerVm : ViewModelBase
    {
        /// <summary>
        /// Holds the save-as dialog's view model from the moment SaveAsLibrary opens it until
        /// SaveAs reads the typed name and closes the window.
        /// </summary>
        private SaveAsLibraryViewModel _saveAsVm;

        /// <summary>
        /// The current multi-selection; delete, export and the enable flags read it,
        /// UpdateSelectedLibraries replaces it and a right click reduces it to one item.
        /// </summary>
        private List<LibraryAdapter> _currentLibraries;

        /// <summary>
        /// The first selected or right-clicked library; the signature enable flags, edit and
        /// save-as work from it.
        /// </summary>
        private LibraryAdapter _currentLibrary;

        /// <summary>
        /// Filled from the same LoadAll result as DataGridLibraries, and SaveAs checks new names
        /// against it; ClearData empties it in place rather than replacing it.
        /// </summary>
        private ObservableCollection<LibraryAdapter> _libraries;

        private ObservableCollection<LibraryAdapter> _dataGridLibraries;

        /// <summary>
        /// Set by EditViewLibrary to true only when the current library has a signature level above
        /// zero; a null current library gives false.
        /// </summary>
        private bool _readOnly;
        

        /// <summary>
        /// Only the two-argument constructor sets this, and ImportLibraryData uses it to show its
        /// progress dialog.
        /// </summary>
        private readonly IDialogService _dialogService;

        public ObservableCollection<LibraryAdapter> Libraries
        {
            get { return _libraries; }
            set
            {
                _libraries = value;
                this.OnPropertyChanged("Libraries");
            }
        }

        public ObservableCollection<LibraryAdapter> DataGridLibraries
        {
            get { return _dataGridLibraries; }
            set
            {
                _dataGridLibraries = value;
                this.OnPropertyChanged("DataGridLibraries");
            }
        }

        /// <summary>
        /// True when archiving is not limited to admins, or when an admin user is logged in;
        /// UserLoginHandler re-raises it so bindings recheck after each login.
        /// </summary>
        public bool ArchiveVisible
        {
            get
            {
                return !ComplianceController.Singleton().SystemConfigurationController.PasswordConfiguration.AdminOnlyArchive || 
                    ComplianceController.Singleton().UsersController.Admin != null;
            }
        }

        /// <summary>
        /// Builds every command and subscribes to login and controller initialization, but does not
        /// set Controller; that happens when the initialization event arrives.
        /// </summary>
        public TrainingSetManagerVm() : base()
        {
            this.NewLibraryCommand = new RelayCommand<object>(this.NewLibrary);
            this.EditViewLibraryCommand = new RelayCommand<object>(this.EditViewLibrary);
            this.ImportLibraryDataCommand = new RelayCommand<object>(this.ImportLibraryData);
            this.ExportLibraryCommand = new RelayCommand<object>(this.ExportLibrary);
            this.DeleteSelectedLibCommand = new RelayCommand<object>(DeleteSelectedLib);
            this.SaveAsLibraryCommand = new RelayCommand<object>(this.SaveAsLibrary);
            this.ViewLibrarySignaturesCommand = new RelayCommand<object>(this.ViewLibrarySignatures);
            this.SignLibraryLevelOneCommand = new RelayCommand<object>(this.SignLibraryLevelOne);
            this.SignLibraryLevelTwoCommand = new RelayCommand<object>(this.SignLibraryLevelTwo);
            this.WithdrawLibrarySignaturesCommand = new RelayCommand<object>(this.WithdrawLibrarySignatures);
            this.SelectedLibrariesChangedCommand = new RelayCommand<object>(this.UpdateSelectedLibraries);
            this.SelectedRightClickChangedCommand = new RelayCommand<object>(this.SelectedRightClickChanged);
            this.GenerateReportCommand = new RelayCommand<object>(this.GenerateLibraryReport);

            // WeakEventManager keeps only weak references to this view model, so the long-lived
            // singleton's events do not keep it alive.
            UserLoginListener(ComplianceController.Singleton().UsersController.LoginEvent);
            ControllerInitializedListener(ComplianceController.Singleton().ControllersInitialzed);

            this.Libraries = new ObservableCollection<LibraryAdapter>();
            this.DataGridLibraries = new ObservableCollection<LibraryAdapter>();
            this._currentLibraries = new List<LibraryAdapter>();
            // Sets the backing field directly, so the IsCreateMode setter, with its ModeText
            // update and change notification, does not run here.
            this._isCreateMode = false;
            this.IsDirty = false;
            this._selectedTab = 0;
        }

        private void ControllerInitializedListener(ThreadedEvent<EventArgs> source)
        {
            // "Event" names the member of ThreadedEvent that the weak manager attaches to.
            WeakEventManager<ThreadedEvent<EventArgs>, EventArgs>.AddHandler(source, "Event", this.ControllerInitializedHandler);
        }

        /// <summary>
        /// Controller must be assigned before the refresh subscription, because RefreshHandler
        /// calls InitiateData, which uses Controller.
        /// </summary>
        private void ControllerInitializedHandler(object sender, EventArgs e)
        {
            Controller = ComplianceController.Singleton().TrainingSetsController;
            RefreshItemsListerner(ComplianceController.Singleton().TrainingSetsController.RefreshEvent);
        }

        private void RefreshItemsListerner(ThreadedEvent<EventArgs> refreshEvent)
        {
            WeakEventManager<ThreadedEvent<EventArgs>, EventArgs>.AddHandler(refreshEvent, "Event", this.RefreshHandler);
        }

        private void RefreshHandler(object sender, EventArgs e)
        {
            this.InitiateData();
        }

        private void UserLoginListener(ThreadedEvent<EventArgs> source)
        {
            WeakEventManager<ThreadedEvent<EventArgs>, EventArgs>.AddHandler(source, "Event", this.UserLoginHandler);
        }

        /// <summary>
        /// Chains to the parameterless constructor for commands and subscriptions, then stores the
        /// dialog and message services the commands use.
        /// </summary>
        public TrainingSetManagerVm(MessageWindows messageWindows, IDialogService dialogService)
            : this()
        {
            this._dialogService = dialogService;
            this.MessageWindows = messageWindows;
        }

        /// <summary>
        /// Libraries is cleared in place so its bound instance stays the same, while
        /// DataGridLibraries is replaced with null until InitiateData assigns a new collection.
        /// </summary>
        public void ClearData()
        {
            this.Libraries.Clear();
            this.DataGridLibraries = null;
            this.UpdateLibManagerButtonEnabled();
        }

        /// <summary>
        /// Full reload: both collections receive the same adapter instances from LoadAll, and the
        /// controller's current library and last sample are reset so no earlier selection survives
        /// the refresh.
        /// </summary>
        public virtual void InitiateData()
        {
            this.ClearData();
            var libraryItr = this.Controller.LoadAll();
            this.DataGridLibraries = new ObservableCollection<LibraryAdapter>(libraryItr);

            libraryItr?.ForEach(n =>
            {
                this.Libraries.Add(n);
            });
            this.Controller.CurrentLibrary = null;
            this.Controller.LastSample = Guid.Empty;
        }

        /// <summary>
        /// Assigned by ControllerInitializedHandler; null before that event unless set from
        /// outside.
        /// </summary>
        public TrainingSetsController Controller { get; set; }

        public bool EngineeringMode { get; set; }

        protected MessageWindows MessageWindows { get; private set; }

        private string _modeText;

        public string ModeText
        {
            get { return _modeText; }
            set
            {
                _modeText = value;
                this.OnPropertyChanged("ModeText");
            }
        }

        private bool _isCreateMode;

        /// <summary>
        /// Each assignment also rewrites ModeText from the new flag before raising IsCreateMode.
        /// </summary>
        public bool IsCreateMode
        {
            get { return _isCreateMode; }
            set
            {
                _isCreateMode = value;
                this.ModeText = _isCreateMode ? LibraryStrings.EDIT_LIBRARY : LibraryStrings.NEW_LIBRARY;
                this.OnPropertyChanged("IsCreateMode");
            }
        }

        private bool _isDirty;

        public bool IsDirty
        {
            get { return _isDirty; }
            set
            {
                _isDirty = value;
                this.OnPropertyChanged("IsDirty");
            }
        }

        private int _selectedTab;

        public int SelectedTab
        {
            get { return _selectedTab; }
            set
            {
                _selectedTab = value;
                this.OnPropertyChanged("SelectedTab");
            }
        }


        public RelayCommand<object> NewLibraryCommand { get; set; }

        /// <summary>
        /// Builds a fresh adapter around an empty Library, makes it the controller's current
        /// library with LastSample and ForceReload reset, and only then switches the main area to
        /// the "ModelEdit" control, so the controller state is in place before the switch.
        /// </summary>
        internal virtual void NewLibrary(object param)
        {
            this.IsCreateMode = true;
            this.IsDirty = false;
            this.SelectedTab = 0;
            _currentLibrary = new LibraryAdapter(new Library(), null, null);
            this.Controller.CurrentLibrary = _currentLibrary;
            this.Controller.LastSample = Guid.Empty;
            this.Controller.ForceReload = false;
            Manager.MainWpfManager.Instance.MainArea.SetControl("ModelEdit");
        }

        public RelayCommand<object> EditViewLibraryCommand { get; set; }

        /// <summary>
        /// Resets the mode, dirty flag and tab, derives _readOnly from the current library's
        /// signature level, and switches to "ModelEdit" only when something is selected.
        /// </summary>
        protected virtual void EditViewLibrary(object param)
        {
            this.IsCreateMode = false;
            this.IsDirty = false;
            this.SelectedTab = 0;
            _readOnly = _currentLibrary?.SignatureLevel > 0;
            if (EditViewLibraryEnabled)
            {
                Manager.MainWpfManager.Instance.MainArea.SetControl("ModelEdit");
            }
        }

        /// <summary>
        /// True only when at least one library is selected.
        /// </summary>
        public bool EditViewLibraryEnabled
        {
            get
            {
                return this._currentLibraries != null && this._currentLibraries.Any();
            }
        }


        public RelayCommand<object> ImportLibraryDataCommand { get; set; }
        
        /// <summary>
        /// The first Import call runs on a worker task; if it returns any libraries, an
        /// indeterminate progress dialog stays open while InsertLibraries runs on a second task,
        /// then closes. The error flag of the final tuple chooses between reloading and showing the
        /// error message, so an import that returns no libraries and no error simply reloads.
        /// </summary>
        private async void ImportLibraryData(object param)
        {
            // Placeholder value flagged as an error; the Import result replaces it before it is
            // read.
            Tuple<List<Library>, ERR> libraries = new Tuple<List<Library>, ERR>(new List<Library>(), new ERR{IsAnError = true});
            await Task.Factory.StartNew(() =>
            {
                // Passes the inverse of EngineeringMode as Import's flag, the same way
                // ExportLibrary does.
                libraries = this.Controller.Import(!EngineeringMode);
            });
            if (libraries.Item1.Count > 0)
            {
                var messageViewModel = new MessageWindowViewModel
                {
                    IsIndeterminate = true,
                    TitleDecorator = new WpfTextDecorator { Text = ViewModelStrings.TRAININGSET_IMPORT, FontWeight = FontWeights.Normal, FontSize = 20 },
                    MessageDecorator = new WpfTextDecorator { Text = ViewModelStrings.TRAININGSET_IMPORT_MESSAGE, FontWeight = FontWeights.Normal, FontSize = 14 },
                    AffirmativeVisibility = false,
                    ProgressVisible = true

                };
                this._dialogService.Show(this, messageViewModel);
                await Task.Factory.StartNew(() =>
                {
                    libraries = this.Controller.InsertLibraries(libraries);
                });
                messageViewModel.CloseDialog();
            }
            if (!libraries.Item2.IsAnError)
            {
                this.InitiateData();
            }
            else
            {
                this.MessageWindows.MksMessageOkay(ViewModelStrings.IMPORT,
                        $"{ViewModelStrings.IMPORT_FAILED}: {libraries.Item2.ErrorMessage}");
            }
        }

        public RelayCommand<object> ExportLibraryCommand { get; set; }

        /// <summary>
        /// exported stays false when there is no selection list, which shows the export-failed
        /// message; otherwise the controller's return value decides.
        /// </summary>
        private void ExportLibrary(object param)
        {
            var exported = false;
            if (this._currentLibraries != null)
            {
                exported = this.Controller.Export(this._currentLibraries, !this.EngineeringMode);
            }
            if (!exported)
            {
                MessageWindows.MksMessageOkay(ViewModelStrings.EXPORT, ViewModelStrings.EXPORT_FAILED);
            }
        }

        public RelayCommand<object> DeleteSelectedLibCommand { get; set; }

        /// <summary>
        /// After confirmation, a selection that includes any signed library deletes only its
        /// unsigned members: levels 0, 1 and 0 delete two libraries and keep the signed one. With
        /// no signed library, every selected library is deleted; both branches then clear the
        /// selection and reload.
        /// </summary>
        private void DeleteSelectedLib(object obj)
        {
           
            if (this.QuestionDelete(this._currentLibraries))
            {
                if (this._currentLibraries.Any(x => x.SignatureLevel > 0))
                {
                    // ToList takes a snapshot of the filtered libraries before the delete calls
                    // run.
                    foreach (var library in this._currentLibraries.Where(x => x.SignatureLevel == 0).ToList())
                    {
                        Controller.Delete(library.Library);
                    }
                    this._currentLibraries.Clear();
                    this.InitiateData();
                }
                else
                {
                    foreach (var library in _currentLibraries)
                    {
                        Controller.Delete(library.Library);
                    }
                    this._currentLibraries.Clear();
                    this.InitiateData();
                }
            }
        }

        /// <summary>
        /// Chooses the prompt variant by whether any selected library carries a nonzero signature
        /// level, and returns the user's OK or Cancel answer; it is virtual so subclasses can
        /// replace the prompt.
        /// </summary>
        protected virtual bool QuestionDelete(List<LibraryAdapter> libraryAdapters)
        {
            var question = false;
            if (libraryAdapters.Any(x => x.SignatureLevel != 0))
            {
                question = this.MessageWindows.MksMessageOkayCancel(WpfDialogStrings.TraingingDelete, $"{WpfDialogStrings.TrainingDeleteUnsignedQuestion}\n\n{WpfDialogStrings.CanAffectOp}");
            }
            else
            {
                question = this.MessageWindows.MksMessageOkayCancel(WpfDialogStrings.TraingingDelete, $"{WpfDialogStrings.TrainingDeleteQuestion}\n\n{WpfDialogStrings.CanAffectOp}");
            }
            return question;
        }

        /// <summary>
        /// True when at least one selected library is unsigned; a selection made up only of signed
        /// libraries disables delete.
        /// </summary>
        public bool DeleteLibSelectedEnabled
        {
            get
            {
                return this._currentLibraries != null && this._currentLibraries.Any() && this._currentLibraries.Any(x => x.SignatureLevel == 0);
            }
        }

        /// <summary>
        /// Clears Controller.CurrentLibrary first; a null parameter leaves the selection list
        /// untouched. A non-empty conversion makes its first item current and refreshes the button
        /// flags, while an empty one leaves _currentLibrary and the flags as they were.
        /// </summary>
        private void UpdateSelectedLibraries(object param)
        {
            this.Controller.CurrentLibrary = null;
            if (param != null)
            {
                this._currentLibraries = ConvertViewItems.CellConvertor<LibraryAdapter>(param);
                if (this._currentLibraries.Any())
                {
                    this._currentLibrary = this._currentLibraries.First();
                    this.Controller.CurrentLibrary = this._currentLibrary;
                    this.UpdateLibManagerButtonEnabled();
                }
            }
        }

        public RelayCommand<object> SelectedLibrariesChangedCommand
        { get; set; }

        /// <summary>
        /// A right click reduces the selection to the clicked library, or to nothing when the
        /// parameter is null, then raises every context-menu flag. The cast requires a
        /// LibraryAdapter or null.
        /// </summary>
        private void SelectedRightClickChanged(object param)
        {
            this._currentLibrary = (LibraryAdapter)param;
            this.Controller.CurrentLibrary = null;
            this._currentLibraries.Clear();
            if (this._currentLibrary != null)
            {
                this._currentLibraries.Add(_currentLibrary);
                this.Controller.CurrentLibrary = this._currentLibrary;
            }
            this.OnNamedPropertyChanged("ViewLibrarySigsEnabled");
            this.OnNamedPropertyChanged("SignLibraryLevelOneEnabled");
            this.OnNamedPropertyChanged("SignLibraryLevelTwoEnabled");
            this.OnNamedPropertyChanged("WithdrawLibrarySignaturesEnabled");
            this.OnNamedPropertyChanged("DeleteLibraryEnabled");
            this.OnNamedPropertyChanged("DeleteLibSelectedEnabled");
            this.OnNamedPropertyChanged("EditViewLibraryEnabled");
        }

        public RelayCommand<object> SelectedRightClickChangedCommand { get; set; }

        /// <summary>
        /// Raises the flags for the main button row only; SelectedRightClickChanged raises the
        /// signature flags as well.
        /// </summary>
        private void UpdateLibManagerButtonEnabled()
        {
            this.OnNamedPropertyChanged("EditViewLibraryEnabled");
            this.OnNamedPropertyChanged("DeleteLibraryEnabled");
            this.OnNamedPropertyChanged("DeleteLibSelectedEnabled");
        }

        public RelayCommand<object> SaveAsLibraryCommand { get; set; }

        /// <summary>
        /// Opens the save-as dialog with the main window as owner and binds its button to SaveAs,
        /// which keeps the dialog through _saveAsVm.
        /// </summary>
        private void SaveAsLibrary(object param)
        {
            this._saveAsVm = new SaveAsLibraryViewModel(Application.Current.MainWindow)
            {
                ButtonCommand = new RelayCommand<object>(SaveAs)
            };
            this._saveAsVm.CreateAndLanuchWindow();
        }

        /// <summary>
        /// Names are compared to the trimmed input with case-sensitive equality against Libraries.
        /// When the name is unique, a comment window opens for a temporary Library that carries the
        /// name. On confirmation the current library object itself is changed in place and passed
        /// to Create; cancelling leaves the save-as window open.
        /// </summary>
        private void SaveAs(object obj)
        {
            if (!this.Libraries.Where(x => x.Name == this._saveAsVm.UserNameDecorator.Text.Trim()).Any())
            {
                var libraryTemp = new Library();
                libraryTemp.Name = this._saveAsVm.UserNameDecorator.Text.Trim();
                var win = new SaveCommentWindow(libraryTemp, true) { Owner = Application.Current.MainWindow, WindowStartupLocation = WindowStartupLocation.CenterOwner };
                if (win.ShowCommentWindow())
                {
                    // New Id and version 1, so the saved library does not share the source
                    // library's Id or version.
                    this._currentLibrary.Library.Id = Guid.NewGuid();
                    this._currentLibrary.Library.Name = this._saveAsVm.UserNameDecorator.Text.Trim();
                    this._currentLibrary.Library.Version = 1;
                    
                    this.Controller.CurrentComment = ((ComplianceWpf.ViewModels.SaveCommentViewModel)win.DataContext).DescriptionBox.Text;
                    // An empty comment records SaveAsLibrary; any other text records
                    // SaveAsLibraryComment.
                    this.Controller.Create(_currentLibrary.Library, this.Controller.CurrentComment != string.Empty ? EventAction.SaveAsLibraryComment : EventAction.SaveAsLibrary);
                    this.InitiateData();
                    this._saveAsVm.CloseWindow();
                }
            }
            else
            {
                this.FailedSaveMessage();
            }
        }
        
        /// <summary>
        /// Virtual so subclasses can replace the duplicate-name message.
        /// </summary>
        protected virtual void FailedSaveMessage()
        {
            this.MessageWindows.MksMessageOkay(WpfDialogStrings.TrainingInvalidName, WpfDialogStrings.TrainingExists);
        }


        public RelayCommand<object> ViewLibrarySignaturesCommand { get; set; }

        /// <summary>
        /// Acts only when the parameter is a LibraryAdapter; each stored signature is mapped to a
        /// SignatureAdapter and shown in a modal viewer.
        /// </summary>
        private void ViewLibrarySignatures(object param)
        {
            var libAdapter = param as LibraryAdapter;
            if (libAdapter != null)
            {
                var signatures = this.Controller.GetAllSignatures(libAdapter.Library.Id).Select(dbBaseSignature => new SignatureAdapter(dbBaseSignature.Level, dbBaseSignature.Created, dbBaseSignature.User, dbBaseSignature.UserName, dbBaseSignature.Reason, dbBaseSignature.Comment)).ToList();
                var view = new SignatureViewerWindow(signatures);
                view.ShowDialog();
            }
        }

        /// <summary>
        /// True only for a current library that already has at least one signature level.
        /// </summary>
        public bool ViewLibrarySigsEnabled
        {
            get
            {
                return this._currentLibrary != null && this._currentLibrary.SignatureLevel > 0;
            }
        }


        public RelayCommand<object> SignLibraryLevelOneCommand { get; set; }

        /// <summary>
        /// Allows level-one signing while the level is below 2, so libraries at level 0 or 1
        /// qualify, provided the controller permits it.
        /// </summary>
        public bool SignLibraryLevelOneEnabled
        {
            get
            {
                return _currentLibrary != null && Controller.CanSignLevelOne() && this._currentLibrary.SignatureLevel < 2;
            }
        }

        /// <summary>
        /// SignatureWindow(1) collects user name, reason, comment and password; on confirmation
        /// these go to ApplySignature with level 1 and the library Id, and the lists reload
        /// whatever the outcome of that call.
        /// </summary>
        private void SignLibraryLevelOne(object param)
        {

            var libAdapter = param as LibraryAdapter;
            if (libAdapter != null)
            {
                var win = new SignatureWindow(1)
                {
                    Height = 330,
                    Width = 220,
                    Owner = Application.Current.MainWindow,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                };
                if (win.ShowSignatureWindow())
                {
                    var viewModel = (ComplianceWpf.ViewModels.SignatureViewModel)win.DataContext;
                    Controller.ApplySignature(viewModel.UserNameDecorator.Text, viewModel.Reason, viewModel.CommentTextBoxDecorator.Text, libAdapter.Library.Id,
                        viewModel.PasswordDecorator.PasswordBox.SecurePassword, 1, this.MessageWindows);
                    InitiateData();
                }
            }

        }

        public RelayCommand<object> SignLibraryLevelTwoCommand { get; set; }

        /// <summary>
        /// Level two needs at least one signature already, so level 0 disables it.
        /// </summary>
        public bool SignLibraryLevelTwoEnabled
        {
            get
            {
                return _currentLibrary != null && Controller.CanSignLevelTwo() && this._currentLibrary.SignatureLevel > 0;
            }
        }

        /// <summary>
        /// Same flow as SignLibraryLevelOne, but with window level 2 and signature level 2.
        /// </summary>
        private void SignLibraryLevelTwo(object param)
        {
            var libAdapter = param as LibraryAdapter;
            if (libAdapter != null)
            {
                var win = new SignatureWindow(2)
                {
                    Height = 330,
                    Width = 220,
                    Owner = Application.Current.MainWindow,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                };
                if (win.ShowSignatureWindow())
                {
                    var viewModel = (ComplianceWpf.ViewModels.SignatureViewModel)win.DataContext;
                    Controller.ApplySignature(viewModel.UserNameDecorator.Text, viewModel.Reason, viewModel.CommentTextBoxDecorator.Text,
                        libAdapter.Library.Id, viewModel.PasswordDecorator.PasswordBox.SecurePassword, 2, this.MessageWindows);
                    InitiateData();
                }
            }

        }

        public RelayCommand<object> WithdrawLibrarySignaturesCommand { get; set; }

        /// <summary>
        /// Needs a signed current library and the controller's permission to withdraw.
        /// </summary>
        public bool WithdrawLibrarySignaturesEnabled
        {
            get
            {
                return _currentLibrary != null && this._currentLibrary.SignatureLevel > 0 && Controller.CanWithdrawSignatures();
            }
        }

        /// <summary>
        /// Opens the signature window at level 0 to collect credentials, passes them to
        /// WithdrawSignatures, then reloads.
        /// </summary>
        private void WithdrawLibrarySignatures(object param)
        {
            var libAdapter = param as LibraryAdapter;
            if (libAdapter != null)
            {
                var win = new SignatureWindow(0)
                {
                    Height = 330,
                    Width = 220,
                    Owner = Application.Current.MainWindow,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                };
                if (win.ShowSignatureWindow())
                {
                    var viewModel = (ComplianceWpf.ViewModels.SignatureViewModel)win.DataContext;
                    Controller.WithdrawSignatures(viewModel.UserNameDecorator.Text, viewModel.Reason, viewModel.CommentTextBoxDecorator.Text, libAdapter.Library.Id, viewModel.PasswordDecorator.PasswordBox.SecurePassword, this.MessageWindows);
                    InitiateData();
                }
            }
        }

        public RelayCommand<object> GenerateReportCommand { get; set; }

        /// <summary>
        /// Builds a default file name from the library name, version and local time in
        /// MM-dd-yyyy_hh-mm-ss form, where hh is the 12-hour hour. After the save dialog succeeds,
        /// the path comes from the static RecordHandler.LastSaveFilePath. The report gets the
        /// library, the operating procedures whose verification refers to this library's Id, and
        /// its signatures converted to base signatures.
        /// </summary>
        private void GenerateLibraryReport(object o)
        {
            var selectedLib = o as LibraryAdapter;
            if (selectedLib != null)
            {
                var recordHandler = new RecordHandler();
                var defaultFileNamePdf = $"{selectedLib.Name}_{OPStrings.Version}-{selectedLib.Version}_{LibraryStrings.Library}_{DateTime.Now.ToString("MM-dd-yyyy_hh-mm-ss")}";
                var result = recordHandler.SaveReportDialog(new ERR(),defaultFileNamePdf);

                if (!result.IsAnError)
                {
                    List<OperatingProcedure> ops = ComplianceController.Singleton().OpController.GetAll().Select(x => x.Op).ToList();
                    ops = ops.Where(x => x.Verification != null && x.Verification.TrainingSet == selectedLib.Library.Id).ToList();
                    ReportController.Singleton().TrainingSetReport(RecordHandler.LastSaveFilePath, selectedLib.Library, ops, this.Controller.GetAllSignatures(selectedLib.Library.Id).Select(x => x.ToBaseSignature()).ToList());
                }
            }
        }

        /// <summary>
        /// Re-raises ArchiveVisible, since its value depends on which user is logged in.
        /// </summary>
        private void UserLoginHandler(object sender, EventArgs e)
        {
            this.OnNamedPropertyChanged(nameof(ArchiveVisible));
        }
    }
}
