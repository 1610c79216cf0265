/*
 * Backs the library manager screen: it lists libraries loaded through the library controller,
 * tracks which rows are selected, and runs create, edit, import, export, delete, save-as, signing,
 * signature-withdrawal and report commands against them. The constructor wires each command and
 * subscribes weakly to the login and controllers-initialized events; only after the latter fires
 * is the controller assigned and its refresh event hooked, so every reload goes through
 * InitiateData. The selection fields are written by the grid and right-click commands and then
 * read by the enabled-state properties and the commands. Most actions that change the database
 * finish by calling InitiateData to rebuild both bound collections.
 */
using Infragistics.Windows.DataPresenter;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Security;
using System.Security.Principal;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using BaseWpfDecorators = WpfComponents.BaseWpfDecorators;
using Controllers;
using Torratra.Compliance.ORM.VirtualObjects;
using Torratra.Common;
using Torratra.DataTypes;
using Torratra.DataTypes.Library;
using Torratra.DataTypes.OperatingProcedures;
using Torratra.DataTypes.Signatures;
using Torratra.DataTypes.VirtualObjects;
using Torratra.Helpers;
using Torratra.Records;
using MvvmDialogs;
using ComplianceWpf.ViewModels;
using ComplianceWpf.WpfObjects;
using Torratra.ViewModels.Manager;
using WpfComponents.BaseWpfDecorators;
using WpfComponents.UserControls.Libraries;
using WpfComponents.UserControls.Login;
using WpfComponents.WpfStrings;
using WpfComponents;

namespace Torratra.ViewModels.LibraryViewModels
{
    public class LibraryManagerVm : ViewModelBase
    {
        /// <summary>
        /// Kept so the SaveAs callback can read the name typed into the window opened by
        /// SaveAsLibrary and close that window.
        /// </summary>
        private SaveAsLibraryViewModel _saveAsVm;
        /// <summary>
        /// All rows currently selected; delete, export and the enabled-state properties act on this
        /// list rather than on the single current library.
        /// </summary>
        private List<LibraryAdapter> _currentLibraries;
        /// <summary>
        /// The first selected or right-clicked row, mirrored into Controller.CurrentLibrary; the
        /// signing and view-signature enabled checks read it.
        /// </summary>
        private LibraryAdapter _currentLibrary;
        private ObservableCollection<LibraryAdapter> _libraries;
        /// <summary>
        /// A second copy of the loaded libraries for the grid; ClearData sets it to null and
        /// InitiateData replaces it with a fresh collection.
        /// </summary>
        private ObservableCollection<LibraryAdapter> _dataGridLibraries;
        private ObservableCollection<DbLicenseLibrary> _licenseLibraries;
        private bool _readOnly;
        private readonly IDialogService _dialogService;
        private string _modeText;
        private bool _isCreateMode;
        private bool _isDirty;
        private int _selectedTab;
        public ObservableCollection<LibraryAdapter> Libraries
        {
            get { return _libraries; }
            set
            {
                _libraries = value;
                OnPropertyChanged("Libraries");
            }
        }

        public ObservableCollection<LibraryAdapter> DataGridLibraries
        {
            get { return _dataGridLibraries; }
            set
            {
                _dataGridLibraries = value;
                OnPropertyChanged("DataGridLibraries");
            }
        }

        public ObservableCollection<DbLicenseLibrary> LicenseLibraries
        {
            get { return _licenseLibraries; }
            set
            {
                _licenseLibraries = value;
                OnPropertyChanged("LicenseLibraries");
            }
        }

        /// <summary>
        /// True when archiving is not restricted to admins, or when it is and an admin is logged
        /// in; UserLoginHandler raises change notification for it because logging in or out can
        /// change the result.
        /// </summary>
        public bool ArchiveVisible
        {
            get
            {
                return !ComplianceController.Singleton().SystemConfigurationController.PasswordConfiguration.AdminOnlyArchive || ComplianceController.Singleton().UsersController.Admin != null;
            }
        }

        /// <summary>
        /// Default Constructor
        /// </summary>
        public LibraryManagerVm()
        {
            NewLibraryCommand = new RelayCommand<object>(NewLibrary);
            EditViewLibraryCommand = new RelayCommand<object>(EditViewLibrary);
            ImportLibraryDataCommand = new RelayCommand<object>(ImportLibraryData);
            ExportLibraryCommand = new RelayCommand<object>(ExportLibrary);
            DeleteSelectedLibCommand = new RelayCommand<object>(DeleteSelectedLib);
            SaveAsLibraryCommand = new RelayCommand<object>(SaveAsLibrary);
            ViewLibrarySignaturesCommand = new RelayCommand<object>(ViewLibrarySignatures);
            SignLibraryLevelOneCommand = new RelayCommand<object>(SignLibraryLevelOne);
            SignLibraryLevelTwoCommand = new RelayCommand<object>(SignLibraryLevelTwo);
            WithdrawLibrarySignaturesCommand = new RelayCommand<object>(WithdrawLibrarySignatures);
            SelectedLibrariesChangedCommand = new RelayCommand<object>(UpdateSelectedLibraries);
            SelectedRightClickChangedCommand = new RelayCommand<object>(SelectedRightClickChanged);
            GenerateReportCommand = new RelayCommand<object>(GenerateLibraryReport);

            // Both subscriptions go through WeakEventManager, so the singleton's events do not
            // keep this view model alive.
            UserLoginListener(ComplianceController.Singleton().UsersController.LoginEvent);
            ControllerInitializedListener(ComplianceController.Singleton().ControllersInitialzed);

            // The controller is not touched here; it stays null until ControllersInitialzed fires,
            // so InitiateData and the commands that use it depend on that event having run first.
            Libraries = new ObservableCollection<LibraryAdapter>();
            DataGridLibraries = new ObservableCollection<LibraryAdapter>();
            _currentLibraries = new List<LibraryAdapter>();
            _isCreateMode = false;
            IsDirty = false;
            _selectedTab = 0;
        }

        private void ControllerInitializedListener(ThreadedEvent<EventArgs> source)
        {
            WeakEventManager<ThreadedEvent<EventArgs>, EventArgs>.AddHandler(source, "Event", ControllerInitializedHandler);
        }

        private void ControllerInitializedHandler(object sender, EventArgs e)
        {
            // Controller is assigned only here, and the refresh subscription is made afterwards
            // because RefreshHandler calls InitiateData, which needs the controller.
            Controller = ComplianceController.Singleton().LibraryController;
            RefreshItemsListerner(ComplianceController.Singleton().LibraryController.RefreshEvent);
        }

        private void RefreshItemsListerner(ThreadedEvent<EventArgs> refreshEvent)
        {
            WeakEventManager<ThreadedEvent<EventArgs>, EventArgs>.AddHandler(refreshEvent, "Event", this.RefreshHandler);
        }

        private void RefreshHandler(object sender, EventArgs e)
        {
            InitiateData();
        }

        private void UserLoginListener(ThreadedEvent<EventArgs> source)
        {
            WeakEventManager<ThreadedEvent<EventArgs>, EventArgs>.AddHandler(source, "Event", UserLoginHandler);
        }

        /// <summary>
        /// Only this overload sets the dialog service and message windows, so import, delete and
        /// the failure messages need a view model built through it.
        /// </summary>
        public LibraryManagerVm(MessageWindows messageWindows, IDialogService dialogService) : this()
        {
            _dialogService = dialogService;
            MessageWindows = messageWindows;
        }

        public void ClearData()
        {
            Libraries.Clear();
            // Setting the grid collection to null raises a property change, so the grid drops its
            // rows before the new collection arrives.
            DataGridLibraries = null;
            UpdateLibManagerButtonEnabled();
        }

        /// <summary>
        /// Rebuilds the screen state: it clears both collections, reloads the libraries and license
        /// libraries, and resets the controller's current library and last sample so no earlier
        /// choice survives a refresh.
        /// </summary>
        public virtual void InitiateData()
        {
            ClearData();

            var libs = Controller.LoadAll();

            // The grid gets its own collection, while Libraries is refilled in place so bindings
            // to the existing instance keep working.
            DataGridLibraries = new ObservableCollection<LibraryAdapter>(libs);
            libs?.ForEach(n => Libraries.Add(n));

            Controller.CurrentLibrary = null;
            Controller.LastSample = Guid.Empty;

             var licenseLibs = ComplianceController.Singleton().Database.LicenseLibraryQuery.GetAll();

            LicenseLibraries = new ObservableCollection<DbLicenseLibrary>(licenseLibs);
        }

        public LibraryController Controller { get; set; }
        public bool EngineeringMode { get; set; }


        protected MessageWindows MessageWindows { get; private set; }

        public string ModeText
        {
            get { return _modeText; }
            set
            {
                _modeText = value;
                OnPropertyChanged("ModeText");
            }
        }

        public bool IsCreateMode
        {
            get { return _isCreateMode; }
            set
            {
                _isCreateMode = value;
                // Changing the mode also changes ModeText, so the header text follows the flag
                // without being set separately.
                ModeText = _isCreateMode ? LibraryStrings.EDIT_LIBRARY : LibraryStrings.NEW_LIBRARY;
                OnPropertyChanged("IsCreateMode");
            }
        }

        public bool IsDirty
        {
            get { return _isDirty; }
            set
            {
                _isDirty = value;
                OnPropertyChanged("IsDirty");
            }
        }

        public int SelectedTab
        {
            get { return _selectedTab; }
            set
            {
                _selectedTab = value;
                OnPropertyChanged("SelectedTab");
            }
        }

        public RelayCommand<object> NewLibraryCommand { get; set; }

        /// <summary>
        /// Starts a new library: a fresh, unsaved adapter becomes the controller's current library,
        /// the last sample and forced reload are reset, and the main area switches to the edit
        /// view.
        /// </summary>
        internal virtual void NewLibrary(object param)
        {
            IsCreateMode = true;
            IsDirty = false;
            SelectedTab = 0;
            _currentLibrary = new LibraryAdapter(new Library(), null, null);
            Controller.CurrentLibrary = _currentLibrary;
            Controller.LastSample = Guid.Empty;
            Controller.ForceReload = false;
            MainWpfManager.Instance.MainArea.SetControl("LibraryEdit");
        }

        public RelayCommand<object> EditViewLibraryCommand { get; set; }
        /// <summary>
        /// Opens the edit view for the current selection; the reset of IsDirty and SelectedTab
        /// makes the editor start clean on its first tab.
        /// </summary>
        protected virtual void EditViewLibrary(object param)
        {
            IsCreateMode = false;
            IsDirty = false;
            SelectedTab = 0;
            _readOnly = _currentLibrary?.SignatureLevel > 0;

            // With nothing selected the mode flags are still reset, but the view does not change.
            if (EditViewLibraryEnabled)
            {
                MainWpfManager.Instance.MainArea.SetControl("LibraryEdit");
            }
        }

        public bool EditViewLibraryEnabled
        {
            get { return _currentLibraries != null && _currentLibraries.Any(); }
        }

        public RelayCommand<object> ImportLibraryDataCommand { get; set; }

        /// <summary>
        /// Runs as async void from a command; the file read and the database insert both run on
        /// background tasks so the UI thread stays free.
        /// </summary>
        private async void ImportLibraryData(object param)
        {
            // Holds an empty list and an error before the import runs; Import replaces the whole
            // tuple.
            Tuple<List<Library>, ERR> libraries = new Tuple<List<Library>, ERR>(
                new List<Library>(), new ERR(false) { IsAnError = true });

            await Task.Factory.StartNew(() =>
            {
                libraries = Controller.Import(!EngineeringMode);
            });

            // The progress dialog and the insert happen only when the file yielded at least one
            // library; with zero libraries and no error the code goes straight to the refresh
            // below.
            if (libraries.Item1.Count > 0)
            {
                var messageViewModel = new MessageWindowViewModel
                {
                    IsIndeterminate = true,
                    TitleDecorator = new WpfTextDecorator() { Text = ViewModelStrings.LIBRARY_IMPORT, FontWeight = FontWeights.Normal, FontSize = 20 },
                    MessageDecorator = new WpfTextDecorator() { Text = ViewModelStrings.LIBRARY_IMPORT_MESSAGE, FontWeight = FontWeights.Normal, FontSize = 14 },
                    AffirmativeVisibility = false,
                    ProgressVisible = true
                };

                _dialogService.Show(this, messageViewModel);

                await Task.Factory.StartNew(() =>
                {
                    // InsertLibraries gets the whole tuple and returns a new one, so its error
                    // flag decides which branch runs next.
                    libraries = Controller.InsertLibraries(libraries);
                });
                messageViewModel.CloseDialog();
            }

            // On success the list is reloaded; otherwise the error message from the import or
            // insert step is shown, and the list is not refreshed.
            if (!libraries.Item2.IsAnError)
            {
                InitiateData();
                return;
            }
            MessageWindows.MksMessageOkay(ViewModelStrings.IMPORT,
                $"{ViewModelStrings.IMPORT_FAILED}: {libraries.Item2.ErrorMessage}");
        }

        public RelayCommand<object> ExportLibraryCommand { get; set; }

        /// <summary>
        /// Exports every selected library in one call; with no selection list, or when the
        /// controller returns false, the failure message is shown.
        /// </summary>
        private void ExportLibrary(object param)
        {
            var success = false;

            if (_currentLibraries != null)
            {
                success = Controller.Export(_currentLibraries, !EngineeringMode);
            }

            if (!success)
            {
                MessageWindows.MksMessageOkay(ViewModelStrings.EXPORT, ViewModelStrings.EXPORT_FAILED);
            }
        }

        public RelayCommand<object> DeleteSelectedLibCommand { get; set; }

        /// <summary>
        /// Deletes the selection after confirmation, but signed libraries are never deleted: with
        /// three selected rows of which one has signature level 1, only the two unsigned ones are
        /// passed to Delete.
        /// </summary>
        private void DeleteSelectedLib(object obj)
        {
            if (QuestionDelete(_currentLibraries))
            {
                if (_currentLibraries.Any(x => x.SignatureLevel > 0))
                {
                    foreach (var lb in _currentLibraries.Where(x => x.SignatureLevel == 0).ToList())
                    {
                        Controller.Delete(lb.Library);
                    }

                    // In both branches the selection is emptied before the reload so later
                    // commands do not act on rows that no longer exist.
                    _currentLibraries.Clear();

                    InitiateData();
                    return;
                }

                foreach (var lb in _currentLibraries)
                {
                    Controller.Delete(lb.Library);
                }

                _currentLibraries.Clear();

                InitiateData();
            }
        }

        /// <summary>
        /// Chooses the confirmation text from the selection: if any row is signed, the prompt that
        /// mentions unsigned deletion is used, otherwise the plain question; both add the text
        /// about affecting operating procedures.
        /// </summary>
        protected virtual bool QuestionDelete(List<LibraryAdapter> libraryAdapters)
        {
            bool answer = false;

            if (libraryAdapters.Any(x => x.SignatureLevel != 0))
            {
                answer = MessageWindows.MksMessageOkayCancel(WpfDialogStrings.LibraryDelete,
                    WpfDialogStrings.LibraryDeleteUnsigned + "\n\n" + WpfDialogStrings.CanAffectOp);
            }
            else
            {
                answer = MessageWindows.MksMessageOkayCancel(WpfDialogStrings.LibraryDelete,
                    WpfDialogStrings.LibraryDeleteQuestion + "\n\n" + WpfDialogStrings.CanAffectOp);
            }

            return answer;
        }

        /// <summary>
        /// True only when at least one selected library has signature level 0, which matches what
        /// DeleteSelectedLib will actually remove; a selection of only signed libraries disables
        /// it.
        /// </summary>
        public bool DeleteLibSelectedEnabled
        {
            get
            {
                if (_currentLibraries != null && _currentLibraries.Any())
                    return _currentLibraries.Any(x => x.SignatureLevel == 0);

                return false;
            }
        }

        /// <summary>
        /// Handles a grid selection change: the grid's selected cells are converted into adapters,
        /// and the first one becomes the current library.
        /// </summary>
        private void UpdateSelectedLibraries(Object param)
        {
            // Cleared first, so a null or empty selection leaves the controller with no current
            // library while _currentLibrary and the button states keep their earlier values.
            Controller.CurrentLibrary = null;

            if (param != null)
            {
                _currentLibraries = ConvertViewItems.CellConvertor<LibraryAdapter>(param);

                if (_currentLibraries.Any())
                {
                    _currentLibrary = _currentLibraries.First();
                    Controller.CurrentLibrary = _currentLibrary;
                    UpdateLibManagerButtonEnabled();
                }
            }
        }

        public RelayCommand<object> SelectedLibrariesChangedCommand { get; set; }

        /// <summary>
        /// Treats a right-clicked row as a single-item selection, replacing any earlier
        /// multi-selection, and raises change notification for every enabled-state property the
        /// context menu may bind to.
        /// </summary>
        private void SelectedRightClickChanged(object param)
        {
            _currentLibrary = (LibraryAdapter)param;

            Controller.CurrentLibrary = null;
            _currentLibraries.Clear();

            if (_currentLibrary != null)
            {
                _currentLibraries.Add(_currentLibrary);
                Controller.CurrentLibrary = _currentLibrary;
            }

            OnNamedPropertyChanged("ViewLibrarySigsEnabled");
            OnNamedPropertyChanged("SignLibraryLevelOneEnabled");
            OnNamedPropertyChanged("SignLibraryLevelTwoEnabled");
            OnNamedPropertyChanged("WithdrawLibrarySignaturesEnabled");
            OnNamedPropertyChanged("DeleteLibraryEnabled");
            OnNamedPropertyChanged("DeleteLibSelectedEnabled");
            OnNamedPropertyChanged("EditViewLibraryEnabled");
        }

        public RelayCommand<object> SelectedRightClickChangedCommand { get; set; }

        /// <summary>
        /// Raises change notification only for the edit and delete states; the signing states are
        /// refreshed by SelectedRightClickChanged.
        /// </summary>
        private void UpdateLibManagerButtonEnabled()
        {
            OnNamedPropertyChanged("EditViewLibraryEnabled");
            OnNamedPropertyChanged("DeleteLibraryEnabled");
            OnNamedPropertyChanged("DeleteLibSelectedEnabled");
        }

        public RelayCommand<object> SaveAsLibraryCommand { get; set; }

        private void SaveAsLibrary(object param)
        {
            _saveAsVm = new SaveAsLibraryViewModel(Application.Current.MainWindow)
            {
                ButtonCommand = new RelayCommand<object>(SaveAs)
            };

            _saveAsVm.CreateAndLanuchWindow();
        }

        /// <summary>
        /// Callback for the save-as window's button: a copy is created only when the trimmed name
        /// matches no loaded library exactly, using ordinal, case-sensitive string equality.
        /// </summary>
        private void SaveAs(object obj)
        {
            if (!Libraries.Where(x => x.Name == _saveAsVm.UserNameDecorator.Text.Trim()).Any())
            {
                // This throwaway Library carries only the name, for display in the comment window.
                var library = new Library { Name = _saveAsVm.UserNameDecorator.Text.Trim() };

                var saveComment = new SaveCommentWindow(library, true)
                {
                    Owner = Application.Current.MainWindow,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                };

                if (saveComment.ShowCommentWindow())
                {
                    // The current adapter's library receives a new id, the new name and version 1
                    // before Create, so it is stored as a separate record rather than overwriting
                    // the source.
                    _currentLibrary.Library.Id = Guid.NewGuid();
                    _currentLibrary.Library.Name = _saveAsVm.UserNameDecorator.Text.Trim();
                    _currentLibrary.Library.Version = 1;

                    Controller.CurrentComment = ((SaveCommentViewModel)saveComment.DataContext).DescriptionBox.Text;

                    // An empty comment records a plain create event, and any text records the
                    // with-comment event.
                    Controller.Create(_currentLibrary.Library,
                        Controller.CurrentComment != string.Empty ? EventAction.LibraryCreateWithComment : EventAction.LibraryCreate, 0);

                    InitiateData();

                    _saveAsVm.CloseWindow();
                }
            }
            else
            {
                FailedSaveMessage();
            }
        }

        protected virtual void FailedSaveMessage()
        {
            MessageWindows.MksMessageOkay(WpfDialogStrings.LibraryInvalidName, WpfDialogStrings.LibraryExists);
        }

        public RelayCommand<object> ViewLibrarySignaturesCommand { get; set; }
        private void ViewLibrarySignatures(object param)
        {
            // Builds signature adapters from every stored signature of the library and shows them
            // in a modal viewer.
            if (param is LibraryAdapter lib)
            {
                var sigViewer = new SignatureViewerWindow(Controller.GetAllSignatures(lib.Library.Id).Select(dbBaseSignature => new SignatureAdapter(dbBaseSignature.Level, dbBaseSignature.Created, dbBaseSignature.User, dbBaseSignature.UserName, dbBaseSignature.Reason, dbBaseSignature.Comment)).ToList());
                sigViewer.ShowDialog();
            }
        }

        public bool ViewLibrarySigsEnabled
        {
            get
            {
                return _currentLibrary != null && _currentLibrary.SignatureLevel > 0;
            }
        }

        public RelayCommand<object> SignLibraryLevelOneCommand { get; set; }

        /// <summary>
        /// Level-one signing needs user rights and a library that has not yet reached level 2, so
        /// levels 0 and 1 qualify.
        /// </summary>
        public bool SignLibraryLevelOneEnabled
        {
            get
            {
                return (_currentLibrary != null && Controller.CanSignLevelOne() && _currentLibrary.SignatureLevel < 2);
            }
        }
        /// <summary>
        /// After a confirmed signature window, the typed user name, reason, comment and secure
        /// password are passed to the controller for level 1, and the list is reloaded to show the
        /// new level.
        /// </summary>
        private void SignLibraryLevelOne(object param)
        {
            if (param is LibraryAdapter lib)
            {
                var signLib = new SignatureWindow(1)
                {
                    Height = 330,
                    Width = 220,
                    Owner = Application.Current.MainWindow,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                };

                if (signLib.ShowSignatureWindow())
                {
                    var model = (SignatureViewModel)signLib.DataContext;

                    Controller.ApplySignature(model.UserNameDecorator.Text, model.Reason, model.CommentTextBoxDecorator.Text,
                        lib.Library.Id, model.PasswordDecorator.PasswordBox.SecurePassword, 1, MessageWindows);

                    InitiateData();
                }
            }
        }

        public RelayCommand<object> SignLibraryLevelTwoCommand { get; set; }

        /// <summary>
        /// Level-two signing needs user rights and a library that already has at least one
        /// signature.
        /// </summary>
        public bool SignLibraryLevelTwoEnabled
        {
            get
            {
                return (_currentLibrary != null && Controller.CanSignLevelTwo() && _currentLibrary.SignatureLevel > 0);
            }
        }

        /// <summary>
        /// Same flow as level-one signing, with 2 passed to both the window and the controller.
        /// </summary>
        private void SignLibraryLevelTwo(object param)
        {
            if (param is LibraryAdapter lib)
            {
                var signLib = new SignatureWindow(2)
                {
                    Height = 330,
                    Width = 220,
                    Owner = Application.Current.MainWindow,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                };

                if (signLib.ShowSignatureWindow())
                {
                    var model = (SignatureViewModel)signLib.DataContext;

                    Controller.ApplySignature(model.UserNameDecorator.Text, model.Reason, model.CommentTextBoxDecorator.Text,
                        lib.Library.Id, model.PasswordDecorator.PasswordBox.SecurePassword, 2, MessageWindows);

                    InitiateData();
                }
            }
        }

        public RelayCommand<object> WithdrawLibrarySignaturesCommand { get; set; }

        /// <summary>
        /// Withdrawing needs a signed library and user rights.
        /// </summary>
        public bool WithdrawLibrarySignaturesEnabled
        {
            get
            {
                return (_currentLibrary != null && _currentLibrary.SignatureLevel > 0 && Controller.CanWithdrawSignatures());
            }
        }

        /// <summary>
        /// Opens the signature window with level 0 and, on confirmation, passes the credentials to
        /// WithdrawSignatures instead of ApplySignature before reloading.
        /// </summary>
        private void WithdrawLibrarySignatures(object param)
        {
            if (param is LibraryAdapter lib)
            {
                var withDraw = new SignatureWindow(0)
                {
                    Height = 330,
                    Width = 220,
                    Owner = Application.Current.MainWindow,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                };

                if (withDraw.ShowSignatureWindow())
                {
                    var model = (SignatureViewModel)withDraw.DataContext;

                    Controller.WithdrawSignatures(model.UserNameDecorator.Text, model.Reason, model.CommentTextBoxDecorator.Text,
                        lib.Library.Id, model.PasswordDecorator.PasswordBox.SecurePassword, MessageWindows);

                    InitiateData();
                }
            }
        }

        public RelayCommand<object> GenerateReportCommand { get; set; }
        private void GenerateLibraryReport(object o)
        {
            var selectedLib = o as LibraryAdapter;
            if (selectedLib != null)
            {
                var recordHandler = new RecordHandler();
                // Default file name for the save dialog, built from the library name, a version
                // label with the version number, a library label and a timestamp in
                // month-day-year, 12-hour clock format; for a library named Solvents at version 3,
                // the name starts with Solvents_, then the version label, -3, and the library
                // label.
                var json = $"{selectedLib.Name}_{OPStrings.Version}-{selectedLib.Version}_{LibraryStrings.Library}_{DateTime.Now.ToString("MM-dd-yyyy_hh-mm-ss")}";
                // The report is produced only when the save dialog does not return an error, and
                // it is written to the path that dialog stored.
                if (!recordHandler.SaveReportDialog(new ERR(false), json).IsAnError)
                {
                    var ops = ComplianceController.Singleton().OpController.GetAll().Select(x => x.Op).ToList();
                    // Because && binds tighter than ||, an operating procedure is kept when its
                    // identification libraries or its mixture libraries include this library's id;
                    // a null on either side just fails that half.
                    ops = ops.Where(x => x.Identification != null && x.Identification.Libraries.Select(y => y.Id).Contains(selectedLib.Library.Id) || x.MixtureLibraries != null && x.MixtureLibraries.Select(y => y.Id).Contains(selectedLib.Library.Id)).ToList();
                    ReportController.Singleton().LibraryReport(RecordHandler.LastSaveFilePath, selectedLib.Library, ops, Controller.GetAllSignatures(selectedLib.Library.Id).Select(x => x.ToBaseSignature()).ToList());
                }
            }
        }

        private void UserLoginHandler(object sender, EventArgs e)
        {
            OnNamedPropertyChanged("ArchiveVisible");
        }
    }
}
