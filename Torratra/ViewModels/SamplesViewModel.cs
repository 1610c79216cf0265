/*
 * Drives a spectrometer samples screen. It keeps the stored samples in memory and shows them in a
 * grid and a chart hosted by SamplesViewerUc. Through SampleController and the spectrometer view
 * model it runs acquisition, barcode lookup, signing, import, export, delete and report actions on
 * them. Login reloads everything from the database on a worker thread and hands the results to the
 * main window's dispatcher; logout clears the grid and closes open sub-windows. Single-sample
 * changes go through UpdateSample, which edits the unordered Samples list, rebuilds
 * DataGridSamples newest first, clears the chart and reactivates a grid row. The _selectedSamples
 * list feeds both the chart and the computed enable flags, and the acquisition and batch report
 * windows bind to this same instance.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Ioc;
using ComplianceWpf.ViewModels;
using Infragistics.Windows.DataPresenter;
using MahApps.Metro.Controls.Dialogs;
using Torratra.Common;
using Torratra.DataTypes;
using Torratra.DataTypes.Records;
using Torratra.Helpers;
using Torratra.Instruments.Controller;
using Torratra.Instruments.Devices;
using Torratra.Compliance.Resources;
using WpfComponents;
using WpfComponents.BaseWpfDecorators;
using WpfComponents.Menus;
using WpfComponents.SubWindows;
using WpfComponents.UserControls;
using WpfComponents.WpfStrings;
using Infragistics.Windows.DataPresenter.Events;
using Controllers;
using System.Windows.Threading;
using Torratra.DataTypes.OperatingProcedures;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Collections.Generic;
using Torratra.DataTypes.Sample;
using Torratra.DataTypes.VirtualObjects.Signatures;
using Torratra.Records;
using Control = System.Windows.Controls.Control;
using WpfComponents.WpfStrings.ColumnHeaderStrings;
using ComplianceWpf.WpfObjects;

namespace Torratra.ViewModels
{
    /// <summary>
    /// Setters raise notifications with the property name as a literal string, and the computed
    /// flags refresh only when updateCommandsEnabled or OnNamedPropertyChanged names them, so
    /// renaming a property means updating those strings too.
    /// </summary>
    public class SamplesViewModel : ViewModelBase
    {
        #region Fields
        private readonly MvvmDialogs.IDialogService _dialogService;
        private readonly Window _mainWindow;
        private readonly MessageWindows _messageWindows;
        private SampleInfoViewModel _sampleInfoVm;
        private ProgressStatus _progressStatusMenuVm;
        /// <summary>
        /// Incremented once for each stored acquisition in Acquire and OPAcquire; the constructor
        /// starts it at zero.
        /// </summary>
        private int _acquireCounter;
        private SpectrometerViewModel _spectrometerViewModel;
        private UserControl _content;
        /// <summary>
        /// Master list of loaded samples in no particular order; UpdateSample removes and appends
        /// entries here and then derives the grid list from it.
        /// </summary>
        private ObservableCollection<SampleAdapter> _samples;
        /// <summary>
        /// Copy bound to the grid, newest DateTime first; most paths replace it with a new
        /// collection, while Sync appends to it and logout clears it in place.
        /// </summary>
        private ObservableCollection<SampleAdapter> _dataGridSamples;
        private SamplesViewerUc _svUc;
        private string _coordinatesXText;
        private string _coordinatesYText;
        /// <summary>
        /// Samples chosen in the grid; they drive the chart series and the enable flags. Several
        /// handlers clear and refill this list in place, which raises no change notification for
        /// SelectedSamples.
        /// </summary>
        private List<SampleAdapter> _selectedSamples;
        /// <summary>
        /// The one sample that the info window and single signing act on; set to the first of a
        /// grid selection or to a right-clicked row, and left unchanged when a grid selection
        /// becomes empty.
        /// </summary>
        private SampleAdapter _selectedSample;
        private List<OpAdapter> _operatingProcedures;
        private OpAdapter _selectedOperatingProcedure;
        private bool _operatingProcedureAcquisitionListEnabled;
        private ObservableCollection<OpAdapter> _availableOperatingProcedures;
        /// <summary>
        /// Kept so logout can close the acquisition and batch report windows and OpenAcquireWindow
        /// can avoid opening a second acquisition window.
        /// </summary>
        private AcquisitionWindow _acquisitionWindow;
        private BatchReportWindow _batchReportWindow;
        private WpfCheckBoxWithLabelDecorator _interpolateCheckBox;
        /// <summary>
        /// Full batch list built when the batch report window opens; the search box filters from
        /// this list, not from the grid's current rows.
        /// </summary>
        private List<Tuple<string, string, DateTimeOffset>> _availableBatches;


        #endregion

        #region Constructors

        /// <summary>
        /// Marks the constructor the SimpleIoc container uses; it assigns nothing, so collections,
        /// decorators and commands stay null in an instance built this way.
        /// </summary>
        [PreferredConstructor]
        public SamplesViewModel()
        {

        }

        /// <summary>
        /// Collections are created before SamplesViewerUc, which receives this instance, and the
        /// text box and checkbox decorators exist before any bound window opens.
        /// </summary>
        public SamplesViewModel(Window mainWindow, MessageWindows messageWindows, 
            SpectrometerViewModel spectrometerViewModel, ProgressStatus progressStatusMenuVm, 
            MvvmDialogs.IDialogService dialogService)
        {
            _mainWindow = mainWindow;         
            _messageWindows = messageWindows;
            _spectrometerViewModel = spectrometerViewModel;
            _progressStatusMenuVm = progressStatusMenuVm;
            _dialogService = dialogService;

            Samples = new ObservableCollection<SampleAdapter>();
            DataGridSamples = new ObservableCollection<SampleAdapter>();

            _svUc = new SamplesViewerUc(this)
            {
                Margin = new Thickness(-2, -2, -4, -4),
                BorderThickness = new Thickness(0)
            };

            // The overlay checkbox is hidden yet set checked, so the user cannot change it from
            // this screen.
            _svUc.DataChart.ViewModel.OverlayCheckbox.Visible = false;
            _svUc.DataChart.ViewModel.OverlayFunc = UpdateChart;
            _svUc.DataChart.ViewModel.OverlayCheckbox.CheckBoxDecorator.IsChecked = true;

            // Normalising, overlay and baseline changes all rerun UpdateChart, which clears the
            // series and adds the selected samples again.
            _svUc.DataChart.ViewModel.NormalizeFunc = UpdateChart;

            _svUc.DataChart.ViewModel.BaselineCheckBox.Visible = true;
            _svUc.DataChart.ViewModel.BaselineFunc = UpdateChart;

            SampleNameBoxDecorator = new WpfTextBoxDecorator();
            SampleLotIdBoxDecorator = new WpfTextBoxDecorator();
            ContainerBoxDecorator = new WpfTextBoxDecorator();
            BatchIdBoxDecorator = new WpfTextBoxDecorator();
            // These callbacks keep the container option exclusive with the lot and batch options;
            // see LotIdChecked, BatchIdChecked and ContainerChecked.
            LotIdBarcodePopulateCheckbox = new WpfCheckBoxDecorator() { OnChecked = LotIdChecked };
            BatchIdBarcodePopulateCheckbox = new WpfCheckBoxDecorator() { OnChecked = BatchIdChecked }; 
            ContainerBarcodePopulateCheckbox = new WpfCheckBoxDecorator() { OnChecked = ContainerChecked };
            LotIdBarcodePopulateCheckbox.IsChecked = true;
            BatchIdBarcodePopulateCheckbox.IsChecked = true;
            ContainerBarcodePopulateCheckbox.IsChecked = true;
            Content = _svUc;

            // Commands must exist before the view binds to them; this call also creates
            // InterpolateCheckBox.
            InitRelayCommands();
            // Both listeners use weak handlers, so the long-lived controller events do not keep
            // this view model alive.
            UserLoginListener(ComplianceController.Singleton().UsersController.LoginEvent);
            UserLogoutListener(ComplianceController.Singleton().UsersController.LogoutEvent);
            _acquireCounter = 0;

            // Created empty here; the barcode lookup iterates whatever this collection holds when
            // a scan finishes.
            AvailableOperatingProcedures = new ObservableCollection<OpAdapter>();
            SelectedSamples = new List<SampleAdapter>();
        }

        #endregion

        #region Command Properties

        public RelayCommand<object> SyncCommand { get; set; }

        public RelayCommand<object> AcquireCommand { get; set; }
        /// <summary>
        /// Shared by AcquireCommand, SyncCommand and PopulateByBarcodeCommand. It needs a samples
        /// list, a connected and idle spectrometer, a logged-in user and a chosen operating
        /// procedure. Acquisitions and barcode scans set IsDeviceBusy while running, which turns
        /// all three off until the flag is cleared and requery is triggered.
        /// </summary>
        private bool CanAcquire(object obj)
        {
            return _samples != null && _spectrometerViewModel.Spectrometer != null &&
                _spectrometerViewModel.Spectrometer.IsConnected &&
                !_spectrometerViewModel.IsDeviceBusy &&
                SampleController?.CurrentUser != null && SelectedOperatingProcedure != null;
        }
        public RelayCommand<object> ChartCoordinatesCommmand { get; set; }

        public RelayCommand<object> SelectedSamplesChangedCommand { get; set; }
        public RelayCommand<object> SelectedRightClickChangedCommand { get; set; }

        public RelayCommand<object> ImportCommand { get; set; }

        public RelayCommand<object> ExportCommand { get; set; }

        public RelayCommand<object> DeleteCommand { get; set; }

        public RelayCommand<object> SignSample1Command { get; set; }
        public RelayCommand<object> SignSample2Command { get; set; }

        public RelayCommand<object> WithdrawSignaturesCommand { get; set; }

        public RelayCommand<object> InfoCommand { get; set; }

        public RelayCommand<object> GenerateMultiReportCommand { get; set; }

        public RelayCommand<object> OpenAcquireWindowCommand { get; set; }
        /// <summary>
        /// Only needs a connected spectrometer, so the acquisition window can be opened before a
        /// user or procedure is chosen.
        /// </summary>
        private bool CanOpenAcquireWindow(object obj)
        {
            return _samples != null && _spectrometerViewModel.Spectrometer != null &&
                _spectrometerViewModel.Spectrometer.IsConnected;
        }

        public RelayCommand<object> PopulateByBarcodeCommand { get; set; }

        public RelayCommand<object> SignMutli1Command { get; set; }
        public RelayCommand<object> SignMulti2Command { get; set; }

        public RelayCommand<object> OpenBatchReportWindowCommand { get; set; }

        public RelayCommand<object> GenerateBatchReportCommand { get; set; }

        public RelayCommand<object> SelectedBatchChangedCommand { get; set; }
        #endregion

        #region Bind-able Properties

        /// <summary>
        /// Null when the controller singleton is not valid or has no sample controller; guards such
        /// as CanAcquire and the enable flags test it for null.
        /// </summary>
        private SampleController SampleController => ComplianceController.SingletonValid() && 
            ComplianceController.Singleton().SampleController != null ? ComplianceController.Singleton().SampleController : null;

        public ObservableCollection<SampleAdapter> Samples
        {
            get { return _samples; }
            set
            {
                _samples = value;
                OnPropertyChanged("Samples");
            }
        }

        public ObservableCollection<SampleAdapter> DataGridSamples
        {
            get { return _dataGridSamples; }
            set
            {
                _dataGridSamples = value;
                OnPropertyChanged("DataGridSamples");
            }
        }

        public List<SampleAdapter> SelectedSamples
        {
            get { return _selectedSamples; }
            set
            {
                _selectedSamples = value;
                OnPropertyChanged("SelectedSamples");
            }
        }

        public UserControl Content
        {
            get { return _content; }
            set
            {
                _content = value;
                OnPropertyChanged("Content");
            }
        }
        public List<OpAdapter> OperatingProcedures
        {
            get { return _operatingProcedures; }
            set
            {
                _operatingProcedures = value;
                OnPropertyChanged("OperatingProcedures");
            }
        }

        public ObservableCollection<OpAdapter> AvailableOperatingProcedures
        {
            get { return _availableOperatingProcedures; }
            set
            {
                _availableOperatingProcedures = value;
                OnPropertyChanged("AvailableOperatingProcedures");
            }
        }

        public OpAdapter SelectedOperatingProcedure
        {
            get { return _selectedOperatingProcedure; }
            set
            {
                // The lot, container and batch boxes are cleared only when the procedure really
                // changes: null to a value, a value to null, or a different Op Guid. Barcode
                // population depends on this order, because it assigns the procedure first and
                // then fills the boxes.
                if (((_selectedOperatingProcedure == null && value != null) ||
                    (_selectedOperatingProcedure != null && value == null) ||
                    (_selectedOperatingProcedure?.Op.Guid != value?.Op.Guid)))
                {              
                        SampleLotIdBoxDecorator.Text = String.Empty;
                        ContainerBoxDecorator.Text = String.Empty;
                        BatchIdBoxDecorator.Text = String.Empty;
                }
                _selectedOperatingProcedure = value;
                if (_selectedOperatingProcedure != null)
                {
                    // Any non-null assignment, even of the same procedure, overwrites the sample
                    // name with the procedure's prefix. Example: reselecting the current procedure
                    // keeps the lot text but resets the name. A null assignment leaves the name as
                    // it was.
                    SampleNameBoxDecorator.Text = _selectedOperatingProcedure.Op.MetaData.Prefix;
                }
                // OpSelected is computed from this property, so it is raised here as well.
                OnNamedPropertyChanged("OpSelected");
                OnPropertyChanged("SelectedOperatingProcedure");
            }
        }

        /// <summary>
        /// Export needs a sample controller and at least one selected sample; the two multi-sign
        /// flags build on this check.
        /// </summary>
        public bool ExportSampleEnable => SampleController != null && SelectedSamples.Count > 0;

        /// <summary>
        /// Level-one multi signing is offered when any selected sample is below level 2, level two
        /// when any is above level 0.
        /// </summary>
        public bool SignMulti1Enabled => ExportSampleEnable && SelectedSamples.Any(x => x.SignatureLevel < 2);

        public bool SignMulti2Enabled => ExportSampleEnable && SelectedSamples.Any(x => x.SignatureLevel > 0);

        /// <summary>
        /// Deletion is offered as long as one selected sample is unsigned; DeleteSample skips the
        /// signed ones in the selection instead of refusing.
        /// </summary>
        public bool CanDeleteSample => SampleController != null && _selectedSamples != null && 
                                       _selectedSamples.Any() && _selectedSamples.Where(x => x.SignatureLevel == 0).Any();

        /// <summary>
        /// Single-sample flags look only at _selectedSample, not at the whole selection. Example: a
        /// level 1 sample enables both signing levels, a level 2 sample only level two, and a level
        /// 0 sample only level one.
        /// </summary>
        public bool SignSample1Enabled => _selectedSample != null && _selectedSample.SignatureLevel != 2;

        public bool SignSample2Enabled => _selectedSample != null && _selectedSample.SignatureLevel > 0;

        public WpfCheckBoxWithLabelDecorator InterpolateCheckBox
        {
            get { return _interpolateCheckBox; }
            set
            {
                _interpolateCheckBox = value;
                OnPropertyChanged("InterpolateCheckBox");
            }
        }

        public bool OpSelected => SelectedOperatingProcedure != null;

        public WpfTextBoxDecorator SampleNameBoxDecorator { get; set; }

        public WpfTextBoxDecorator SampleLotIdBoxDecorator { get; set; }
        
        public WpfTextBoxDecorator BatchIdBoxDecorator { get; set; }
        
        public WpfTextBoxDecorator ContainerBoxDecorator { get; set; }

        public WpfCheckBoxDecorator LotIdBarcodePopulateCheckbox { get; set; }

        public WpfCheckBoxDecorator BatchIdBarcodePopulateCheckbox { get; set; }

        public WpfCheckBoxDecorator ContainerBarcodePopulateCheckbox { get; set; }

        /// <summary>
        /// When archiving is limited to administrators, visibility follows whether UsersController
        /// has an admin set; otherwise it is shown. Login raises this name so the binding rechecks
        /// it.
        /// </summary>
        public bool ArchiveVisible
        {
            get
            {
                if ((ComplianceController.Singleton().SystemConfigurationController.PasswordConfiguration.AdminOnlyArchive))
                {
                    return ComplianceController.Singleton().UsersController.Admin != null;
                }
                return true;
            }
        }

        #endregion

        #region Batch Properties

        /// <summary>
        /// These batch properties raise no notifications in their setters; OpenBatchReportWindow
        /// sets them before creating its window, and SelectedBatchChanged and BatchIdSearchChanged
        /// announce later changes by name.
        /// </summary>
        public ObservableCollection<Tuple<string, string, DateTimeOffset>> AvailableGridBatchIds { get; set; }

        public Tuple<string, string, DateTimeOffset> SelectedBatchId { get; set; }

        public bool GenerateBatchReportEnabled { get; set; }

        public WpfTextBoxDecorator BatchIdSearchBox { get; set; }

        #endregion

        /// <summary>
        /// Listens for the sample save event.
        /// </summary>
        /// <param name="saveEvent">Sample save event.</param>
        private void SaveEventListener(TypedEventSource saveEvent)
        {
            // Registered weakly, so the info window's save event does not keep this view model
            // alive; saves then reach DatabaseUpdatedHandler.
            WeakEventManager<TypedEventSource,
                TypedEventArgs<object>>.AddHandler(saveEvent, "Event", DatabaseUpdatedHandler);
        }

        /// <summary>
        /// Listens for the user login event.
        /// </summary>
        /// <param name="source"></param>
        private void UserLoginListener(ThreadedEvent<EventArgs> source)
        {
            WeakEventManager<ThreadedEvent<EventArgs>,
                EventArgs>.AddHandler(source, "Event", UserLoginHandler);
        }

        /// <summary>
        /// Runs the full reload on a worker task and awaits it. UpdateSamplesAsync finishes its
        /// grid work with a blocking Dispatcher.Invoke, so the grid is populated before
        /// SuccessfulLogin is raised. With no sample controller nothing is loaded and
        /// SuccessfulLogin is not raised.
        /// </summary>
        private async void UserLoginHandler(object sender, EventArgs e)
        {
            // Archive visibility depends on the user who just logged in, so it is re-evaluated
            // first.
            OnNamedPropertyChanged("ArchiveVisible");

            if (SampleController != null)
            {
                await Task.Factory.StartNew(UpdateSamplesAsync);

                ComplianceController.Singleton().UsersController.SuccessfulLogin.Raise();
            }
        }

        /// <summary>
        /// Handler for the sample save event.
        /// </summary>
        /// <param name="sender">Sender of the sample save event.</param>
        /// <param name="e">Id of the sample that was saved.</param>
        private void DatabaseUpdatedHandler(object sender, TypedEventArgs<object> e)
        {
            // The update is queued on the main window's dispatcher so the collections bound to the
            // grid are changed on the UI thread. e.Data must hold a boxed Guid, or the cast fails.
            // The info window is closed after the reload.
            _mainWindow.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                (Action)(() =>
                {
                    if (SampleController != null)
                    {
                        UpdateSample((Guid)e.Data);
                    }

                    _sampleInfoVm?.CloseInfoWindow(new object());
                }));
        }


        /// <summary>
        /// Listens for user logout event.
        /// </summary>
        /// <param name="source"></param>
        private void UserLogoutListener(ThreadedEvent<EventArgs> source)
        {
            WeakEventManager<ThreadedEvent<EventArgs>, EventArgs>.AddHandler(source, "Event", UserLogoutHandler);
        }

        /// <summary>
        /// Clears the bound grid and the selection in place and closes any open info, acquisition
        /// or batch report window. Samples itself is kept until the next login replaces it.
        /// UpdateChart with an empty selection leaves the chart blank.
        /// </summary>
        private void UserLogoutHandler(object sender, EventArgs e)
        {
            DataGridSamples?.Clear();
            SelectedSamples?.Clear();

            // Close info window if it is open
            _sampleInfoVm?.CloseInfoWindow(new object());

            if (_acquisitionWindow != null && _acquisitionWindow.IsLoaded)
            {
                _acquisitionWindow.Close();
            }

            if (_batchReportWindow != null && _batchReportWindow.IsLoaded)
            {
                _batchReportWindow.Close();
            }

            UpdateChart();
        }

        /// <summary>
        /// Runs only when a user is logged in; otherwise the acquisition is dropped without a
        /// message. Before saving, the sample is stamped with the current user as author and with
        /// the spectrometer's three version values and its model.
        /// </summary>
        public void AddSample(SpectrumItem spectrumItem) 
        {
            if (SampleController?.CurrentUser != null) // Ensure that there is a user logged in before adding acquisition.
            {
                var newSample = spectrumItem.ToSample();

                if (newSample != null)
                {
                    newSample.ComplianceMetaData.Author = new Torratra.DataTypes.User()
                    {
                        UserGuid = ComplianceController.Singleton().CurrentUser.UserId.ToString(),
                        UserName = ComplianceController.Singleton().CurrentUser.UserName,
                        FullName = ComplianceController.Singleton().CurrentUser.FullName,
                        GroupId = ComplianceController.Singleton().CurrentUser.GroupId
                    };

                    newSample.SampleVersionData.MqxFoxCreekVersion = 
                        _spectrometerViewModel.Spectrometer.MqxVersion.ToString();
                    newSample.SampleVersionData.VcommNorthForkVersion = 
                        _spectrometerViewModel.Spectrometer.VcommVersion.ToString();
                    newSample.SampleVersionData.WagonHoundVersion = 
                        _spectrometerViewModel.Spectrometer.WagonHoundVersion.ToString();
                    newSample.SampleSpectrometerData.Model = 
                        _spectrometerViewModel.Model;

                    // The lists change only after a successful save. UpdateSample reloads the
                    // sample from the database and leaves the chart empty, so UpdateChart then
                    // redraws the current selection.
                    var status = SampleController.Save(newSample);

                    if (status)
                    {
                        UpdateSample(newSample.SampleId);
                        UpdateChart();
                    }
                }
            }
        }

        /// <summary>
        /// Initialize relay commands.
        /// </summary>
        private void InitRelayCommands()
        {
            // AcquireCommand runs the operating-procedure acquisition, gated by CanAcquire like
            // sync and barcode population.
            AcquireCommand = new RelayCommand<object>(OPAcquire, CanAcquire);
            SelectedSamplesChangedCommand = new RelayCommand<object>(SelectedSamplesChanged);
            SelectedRightClickChangedCommand = new RelayCommand<object>(RightClickSelectionChanged);
            ExportCommand = new RelayCommand<object>(ExportSample);
            ImportCommand = new RelayCommand<object>(ImportSample);
            DeleteCommand = new RelayCommand<object>(DeleteSample);
            SignSample1Command = new RelayCommand<object>(SignSampleLevelOne);
            SignSample2Command = new RelayCommand<object>(SignSampleLevelTwo);
            WithdrawSignaturesCommand = new RelayCommand<object>(WithdrawSignatures);
            InfoCommand = new RelayCommand<object>(LaunchInfoWindow);
            SyncCommand = new RelayCommand<object>(Sync, CanAcquire);
            GenerateMultiReportCommand = new RelayCommand<object>(GenerateMultiReport);
            // Opening the acquisition window uses the looser CanOpenAcquireWindow check.
            OpenAcquireWindowCommand = new RelayCommand<object>(OpenAcquireWindow, CanOpenAcquireWindow);
            PopulateByBarcodeCommand = new RelayCommand<object>(PopulateUsingBarcode, CanAcquire);
            SignMutli1Command = new RelayCommand<object>(SignMultiLevel1);
            SignMulti2Command = new RelayCommand<object>(SignMultiLevel2);
            OpenBatchReportWindowCommand = new RelayCommand<object>(OpenBatchReportWindow);
            GenerateBatchReportCommand = new RelayCommand<object>(GenerateBatchReport);
            SelectedBatchChangedCommand = new RelayCommand<object>(SelectedBatchChanged);
            // Toggling this box copies its state into the chart and redraws.
            InterpolateCheckBox = new WpfCheckBoxWithLabelDecorator
            {
                TextDecorator = { FontWeight = FontWeights.Normal, Text = "Interpolate" },
                CheckBoxDecorator = { OnChecked = InterpolatePeaks }
            };
        }

        /// <summary>
        /// Interpolate the peaks.
        /// </summary>
        private bool InterpolatePeaks()
        {
            // Returns true to fit the decorator's OnChecked callback, like the other checkbox
            // handlers here.
            _svUc.DataChart.ViewModel.InterpolatePeaks = InterpolateCheckBox.CheckBoxDecorator.IsChecked;
            UpdateChart();

            return true;
        }

        /// <summary>
        /// Sets the selected sample to the sample which is selected on the data grid, and updates the chart.
        /// </summary>
        /// <param name="param">Sample that was right-clicked.</param>
        private void RightClickSelectionChanged(object param)
        {
            // Right-clicking replaces the whole selection with that one sample, so context menu
            // actions act on it alone. A parameter that is not a SampleAdapter leaves both the
            // single sample and the list empty, and the chart is not redrawn.
            _selectedSample = param as SampleAdapter;
            _selectedSamples.Clear();
           
            if (_selectedSample != null)
            {
                _selectedSamples.Add(_selectedSample);
                UpdateChart();
            }

            updateCommandsEnabled();
        }

        /// <summary>
        /// Imports spectra stored on the instrument. It lists the Imported_From_Instrument library,
        /// downloads each entry and saves each spectrum as a new sample. New adapters are appended
        /// to both lists directly, so they sit at the end of the grid, not in date order, until the
        /// next rebuild.
        /// </summary>
        private async void Sync(object param)
        {
            var result = await _spectrometerViewModel.Spectrometer.ListUserLibraryContents(new ERR(false),
                "Imported_From_Instrument", false);
            var libraryContents = _spectrometerViewModel.Spectrometer.CurrentUserLibraryContents;

            // When the listing call returns an error or null contents, nothing happens and no
            // message is shown.
            if (!result.IsAnError && libraryContents != null)
            {
                if (libraryContents.Any())
                {
                    // Progress is split evenly across library entries but advanced per downloaded
                    // spectrum. Example: 4 entries give 25 per spectrum. A skipped or failing
                    // entry adds nothing, so the bar is set to 100 at the end.
                    var increment = 100.0 / libraryContents.Count;
                    var totalProgress = 0.0;
                    foreach (var spectraName in libraryContents)
                    {
                        // Entries whose names contain a space are not downloaded.
                        if (!spectraName.Contains(" "))
                        {
                            result = await _spectrometerViewModel.Spectrometer.DownloadUserSpectra(result,
                            "Imported_From_Instrument", spectraName, false);

                            // The same ERR object is passed into the next download, so its error
                            // is cleared before moving on; one failing entry does not stop the
                            // rest.
                            if (result.IsAnError)
                            {
                                result.CleanError();
                                continue;
                            }

                            foreach (SpectrumItem spectrumItem in _spectrometerViewModel.Spectrometer.LastDownloadedSpectraList)
                            {
                                var newSample = new SampleAdapter(spectrumItem.ToSample(), null, null);
                                Samples.Add(newSample);
                                DataGridSamples.Add(newSample);
                                SampleController.Save(newSample.Sample);
                                totalProgress += increment;
                                _progressStatusMenuVm.UpdateProgress(totalProgress, 
                                    "Downloading Recent Acquisitions");
                            }
                        }
                    }

                    // After all entries, the .recent library is deleted on the device and the
                    // progress text is cleared.
                    result = await _spectrometerViewModel.Spectrometer.DeleteLibrary(result,
                        ".recent", false);
                    _progressStatusMenuVm.UpdateProgress(100, "");
                }
                else
                {
                    _messageWindows.CymenexMessageOkay("Recent Acquisitions", "No recent acquisitions were found on device.", String.Empty);
                }
            }
        }

        /// <summary>
        /// Acquisition without a procedure. The laser safety check is waited on synchronously, and
        /// only a passing check sends the "method 1" command and starts acquiring.
        /// </summary>
        private async void Acquire(object param)
        {
            var spec = _spectrometerViewModel.Spectrometer;
            var resultTwo = new ERR(false);

            resultTwo = _spectrometerViewModel.CheckLaserSafety().Result;

            if (!resultTwo.IsAnError)
            {
                await spec.SendGenericCommand("method 1");
                // The busy and laser flags bracket the acquisition, so CanAcquire reports false
                // while it runs. InvalidateRequerySuggested at the end makes WPF query the
                // commands again once the flags are cleared.
                _spectrometerViewModel.IsLaserFiring = true;
                _spectrometerViewModel.IsDeviceBusy = true;
                await spec.StartAcquisition(new ERR(false), true);
                _spectrometerViewModel.IsLaserFiring = false;
                _spectrometerViewModel.IsDeviceBusy = false;

                // Only name, lot and batch are copied here, and an empty name box becomes the
                // Unnamed string. The chart is cleared before AddSample redraws it from the
                // selection.
                var aq = spec.LastStoredAcquisition;
                if (aq != null)
                {
                    _acquireCounter++;
                    aq.Name = String.IsNullOrEmpty(SampleNameBoxDecorator.Text)
                        ? ViewModelStrings.Unnamed
                        : SampleNameBoxDecorator.Text;
                    aq.LotId = String.IsNullOrEmpty(SampleLotIdBoxDecorator.Text)
                        ? String.Empty
                        : SampleLotIdBoxDecorator.Text;
                    aq.Batch = String.IsNullOrEmpty(BatchIdBoxDecorator.Text)
                        ? String.Empty
                        : BatchIdBoxDecorator.Text;
                    _svUc.DataChart.ViewModel.ClearAllSeries();
                    AddSample(aq);
                }
            }
            else
            {
                _messageWindows.CymenexMessageCustom(new CymenexMessageParameters("Error",
                    String.Format("{0} {1}", resultTwo.ErrorCode, resultTwo.ErrorMessage), 
                    MessageDialogStyle.Affirmative, "Ok"));
            }

            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// Acquisition under the selected operating procedure, entered through AcquireCommand,
        /// whose CanAcquire check requires a selected procedure. The smart tip on the device is
        /// read first and must match what the procedure requires.
        /// </summary>
        private async void OPAcquire(object param)
        {
            var spec = _spectrometerViewModel.Spectrometer;
            var result = new ERR(false);
            _spectrometerViewModel.SmartTip = SpectrometerController.Current.GetSmartTip();
            // A procedure tip value of 0 skips the check; otherwise the attached tip type, as an
            // integer, must equal it. Example: a procedure requiring 3 proceeds with type 3
            // attached, and with any other type shows the invalid tip message naming the required
            // type.
            if (SelectedOperatingProcedure.Op.AcquisitionMethod.SmartTip == 0 ||
                (int)_spectrometerViewModel.SmartTip.Type == SelectedOperatingProcedure.Op.AcquisitionMethod.SmartTip)
            {
                // The safety result is obtained by blocking on Result before any laser flag is
                // set.
                result = _spectrometerViewModel.CheckLaserSafety().Result;
                if (!result.IsAnError)
                {
                    _spectrometerViewModel.IsLaserFiring = true;
                    _spectrometerViewModel.IsDeviceBusy = true;
                    result = await spec.StartOpAcquisition(new ERR(false), true,
                        SelectedOperatingProcedure.Op.Guid);
                    _spectrometerViewModel.IsLaserFiring = false;
                    _spectrometerViewModel.IsDeviceBusy = false;

                    // The stored acquisition is labelled from all four boxes and the current user
                    // name, saved through AddSample, and then made the active grid row.
                    // SetActiveToId parses SampleId as a Guid, so it must be in Guid text form.
                    var aq = spec.LastStoredAcquisition;
                    if (aq != null)
                    {
                        _acquireCounter++;
                        aq.Name = String.IsNullOrEmpty(SampleNameBoxDecorator.Text)
                            ? ViewModelStrings.Unnamed
                            : SampleNameBoxDecorator.Text;
                        aq.LotId = String.IsNullOrEmpty(SampleLotIdBoxDecorator.Text)
                            ? String.Empty
                            : SampleLotIdBoxDecorator.Text;
                        aq.Batch = String.IsNullOrEmpty(BatchIdBoxDecorator.Text)
                            ? String.Empty
                            : BatchIdBoxDecorator.Text;
                        aq.Container = String.IsNullOrEmpty(ContainerBoxDecorator.Text)
                            ? String.Empty
                            : ContainerBoxDecorator.Text;
                        aq.Username = ComplianceController.Singleton().CurrentUser.UserName;
                        _svUc.DataChart.ViewModel.ClearAllSeries();
                        AddSample(aq);
                        SetActiveToId(new Guid(aq.SampleId));
                    }

                    // An interlock result and a cancel result show the same interlock message,
                    // after any stored acquisition has been saved.
                    if (result.ErrorCode == ErrorCodeEnum.INTERLOCK || result.ErrorCode == ErrorCodeEnum.CANCELED)
                    {
                        _messageWindows.CymenexMessageCustom(new CymenexMessageParameters("Error", "Interlock Tripped",
                            MessageDialogStyle.Affirmative, "Ok"));
                    }
                }
                else
                {
                    _messageWindows.CymenexMessageCustom(new CymenexMessageParameters("Error",
                        string.Format("{0}", result.ErrorMessage), MessageDialogStyle.Affirmative, "Ok"));
                }
            }
            else
            {
                _messageWindows.CymenexMessageCustom(new CymenexMessageParameters(ViewModelStrings.SmartTip_Error, String.Format(ViewModelStrings.SmartTip_Invalid_Type, ((AttachmentTipTypes)SelectedOperatingProcedure.Op.AcquisitionMethod.SmartTip).AsString()), MessageDialogStyle.Affirmative, "Ok"));
            }
            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// Launches the info window.
        /// </summary>
        private void LaunchInfoWindow(object param)
        {
            // One SampleInfoViewModel is created on first use and reused for later launches. With
            // no single sample chosen the window is not initialised. Each launch subscribes to the
            // save event of the current SampleDataVm, so edits made in the window refresh the
            // grid.
            if (_sampleInfoVm == null)
            {
                _sampleInfoVm = new SampleInfoViewModel(_mainWindow);
            }

            if (_selectedSample != null)
            {
                _sampleInfoVm.InitInfoWindow(_selectedSample);
                SaveEventListener(_sampleInfoVm.SampleDataVm.SaveEvent);
            }
        }

        /// <summary>
        /// Redraws the chart with the selected samples.
        /// </summary>
        private bool UpdateChart()
        {
            // Returns true so it can serve as the chart's overlay, normalise and baseline
            // callbacks. The series are cleared first in every call; samples are added back only
            // when some are selected.
            _svUc.DataChart.ViewModel.ClearAllSeries();

            if (_selectedSamples != null && _selectedSamples.Any())
            {
                _svUc.DataChart.ViewModel.AddSeries(_selectedSamples);
            }

            return true;
        }

        /// <summary>
        /// Event handler to update the spectra selected in the grid.
        /// </summary>
        /// <param name="param">DataPresenter from within the xaml.</param>
        private void SelectedSamplesChanged(object param)
        {
            // The DataPresenter's selected cells are converted to their adapters, and the first
            // becomes the single sample. Redrawing needs fewer than 50 samples: selecting 49
            // redraws, selecting 50 leaves the previous chart in place. A null parameter only
            // refreshes the flags.
            if (param != null)
            {
                SelectedSamples = ConvertViewItems.CellConvertor<SampleAdapter>(param);

                if (_selectedSamples.Count > 0)
                {
                    _selectedSample = _selectedSamples.First();
                }

                if (SelectedSamples.Count < 50)
                {
                    UpdateChart();
                }
            }

            updateCommandsEnabled();
        }

        /// <summary>
        /// Withdraw the signature
        /// </summary>
        private void WithdrawSignatures(object param)
        {
            // Closes the info window, then opens the signature dialog at level 0. When the dialog
            // is confirmed, the entered user, reason, comment and secure password go to the
            // controller, and the sample is reloaded so its new level shows.
            _sampleInfoVm?.CloseInfoWindow(new object());

            var sample = param as SampleAdapter;

            if (sample != null)
            {
                SignatureWindow signatureWindow = new SignatureWindow(0)
                {
                    Height = 330,
                    Width = 220,
                    Owner = Application.Current.MainWindow,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                };

                if (signatureWindow.ShowSignatureWindow())
                {
                    var ctx = (SignatureViewModel) signatureWindow.DataContext;

                    SampleController.WithdrawSignatures(ctx.UserNameDecorator.Text, ctx.Reason, 
                        ctx.CommentTextBoxDecorator.Text, sample, ctx.PasswordDecorator.PasswordBox.SecurePassword, _messageWindows);

                    UpdateSample(sample.SampleId);
                }
            }
        }

        /// <summary>
        /// Launch the level one signature window
        /// </summary>
        private void SignSampleLevelOne(object param)
        {
            // Same flow as withdrawing, but the dialog opens at level 1 and the controller applies
            // a level 1 signature; the reload then changes which sign flags are on.
            _sampleInfoVm?.CloseInfoWindow(new object());

            var sample = param as SampleAdapter;

            if (sample != null)
            {
                SignatureWindow signatureWindow = new SignatureWindow(1)
                {
                    Height = 330,
                    Width = 220,
                    Owner = Application.Current.MainWindow,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                };

                if (signatureWindow.ShowSignatureWindow())
                {
                    var ctx = (SignatureViewModel) signatureWindow.DataContext;
                    SampleController.ApplySignature(ctx.UserNameDecorator.Text, ctx.Reason, ctx.CommentTextBoxDecorator.Text, 
                        sample, ctx.PasswordDecorator.PasswordBox.SecurePassword, 1, _messageWindows);

                    UpdateSample(sample.SampleId);
                }
            }
        }

        /// <summary>
        /// Launch the level two signature window
        /// </summary>
        private void SignSampleLevelTwo(object param)
        {
            // Level two version of the single-sample signing flow; the dialog and the controller
            // both receive 2.
            _sampleInfoVm?.CloseInfoWindow(new object());

            var sample = param as SampleAdapter;

            if (sample != null)
            {
                SignatureWindow signatureWindow = new SignatureWindow(2)
                {
                    Height = 330,
                    Width = 220,
                    Owner = Application.Current.MainWindow,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                };

                if (signatureWindow.ShowSignatureWindow())
                {
                    var ctx = (SignatureViewModel) signatureWindow.DataContext;
                    SampleController.ApplySignature(ctx.UserNameDecorator.Text, ctx.Reason, ctx.CommentTextBoxDecorator.Text, 
                        sample, ctx.PasswordDecorator.PasswordBox.SecurePassword, 2, _messageWindows);
                    UpdateSample(sample.SampleId);
                }
            }
        }

        /// <summary>
        /// Exports the selected samples.
        /// </summary>
        private void ExportSample(object param)
        {
            // The second argument is true when EngJsonAvailable is false. A null selection leaves
            // exportSuccessState false, so the failure message is shown.
            _sampleInfoVm?.CloseInfoWindow(new object());

            var exportSuccessState = false;

            if (SelectedSamples != null)
            {
                exportSuccessState = SampleController.ExportSamples(SelectedSamples, !_spectrometerViewModel.EngJsonAvailable);
            }

            if (!exportSuccessState)
            {
                _messageWindows.CymenexMessageOkay(ViewModelStrings.EXPORT, ViewModelStrings.EXPORT_FAILED, string.Empty);
            }
        }

        /// <summary>
        /// Reading the import runs on a worker task. If it returns samples, an indeterminate
        /// progress dialog stays open while InsertSamples runs on another worker task. An error in
        /// Item2 is reported even when samples came back. Each returned sample is then refreshed
        /// through UpdateSample, which rebuilds the grid each time and leaves the last one active.
        /// </summary>
        private async void ImportSample(object param)
        {
            _sampleInfoVm?.CloseInfoWindow(new object());

            // Starts as an empty list flagged as an error; the worker's assignment below replaces
            // it.
            Tuple<List<Sample>, ERR> samples = new Tuple<List<Sample>, ERR>( new List<Sample>(), new ERR(false){IsAnError = true});

            await Task.Factory.StartNew(() =>
            {
                samples = SampleController.ImportSamples(!_spectrometerViewModel.EngJsonAvailable);
            });

            if (samples.Item1.Count > 0)
            {
                MessageWindowViewModel messageViewModel = new MessageWindowViewModel()
                {
                    IsIndeterminate = true,

                    TitleDecorator = new WpfTextDecorator
                    {
                        Text = ViewModelStrings.SAMPLE_IMPORT,
                        FontWeight = FontWeights.Bold,
                        FontSize = 20
                    },

                    MessageDecorator = new WpfTextDecorator
                    {
                        Text = ViewModelStrings.SAMPLE_IMPORT_MESSAGE,
                        FontWeight = FontWeights.Normal,
                        FontSize = 14
                    },
                    
                    AffirmativeVisibility = false,
                    ProgressVisible = true
                };

                _dialogService.Show(this, messageViewModel);

                await Task.Factory.StartNew(() =>
                {
                    samples = SampleController.InsertSamples(samples);
                });

                messageViewModel.CloseDialog();
            }

            if (samples.Item2.IsAnError)
            {
                _messageWindows.CymenexMessageOkay(ViewModelStrings.IMPORT, samples.Item2.ErrorMessage, string.Empty);
            }

            if (SampleController != null && samples.Item1.Count > 0)
            {
                foreach (var sample in samples.Item1)
                {
                    UpdateSample(sample.SampleId);
                }
            }

            updateCommandsEnabled();
        }

        /// <summary>
        /// The confirmation text depends on whether any selected sample is signed. With signed ones
        /// present only level 0 samples are deleted; otherwise all selected samples are. Each
        /// deleted id then goes through UpdateSample, which finds it gone and drops it from the
        /// lists. Example: two unsigned samples and one level 1 sample selected: the two are
        /// deleted and the third stays.
        /// </summary>
        private void DeleteSample(object param)
        {
            _sampleInfoVm?.CloseInfoWindow(new object());

            if (_selectedSamples.Where(x => x.SignatureLevel > 0).Any())
            {
                if (_messageWindows.CymenexMessageOkayCancel(ViewModelStrings.SAMPLE_DELETE,
                    ViewModelStrings.SampleDeleteUnsignedQuestion, string.Empty))
                {
                    var deleteSbl = SelectedSamples.Where(x => x.SignatureLevel == 0).ToList();

                    foreach (var sample in deleteSbl)
                    {
                        SampleController.DeleteSample(sample.Sample);
                    }

                    var cloneDeleteSbl = new List<SampleAdapter>(deleteSbl); // prevent user from messing with enumeration
                    foreach (var sample in cloneDeleteSbl)
                    {
                        UpdateSample(sample.SampleId);
                    }
                }
            }
            else
            {
                if (_messageWindows.CymenexMessageOkayCancel(ViewModelStrings.SAMPLE_DELETE, 
                    ViewModelStrings.SAMPLE_DELETE_QUESTION, string.Empty))
                {
                    foreach (var sample in SelectedSamples)
                    {
                        SampleController.DeleteSample(sample.Sample);
                    }

                    // Copied because the loop below reloads rows and moves the grid selection,
                    // which can change the selected list.
                    var cloneSelected = new List<SampleAdapter>(SelectedSamples);
                    foreach (var sample in cloneSelected)
                    {
                        UpdateSample(sample.SampleId);
                    }
                }
            }

            // Afterwards the newest remaining row is made active; nothing is activated when the
            // grid is empty.
            if (DataGridSamples.Any())
            {
                SetActiveToId(DataGridSamples.First().SampleId);
            }
        }

        /// <summary>
        /// Asynchronous call.
        /// </summary>
        private void UpdateSamplesAsync()
        {
            // Runs on a worker thread from UserLoginHandler, so only the database read happens
            // here. The bound collections are changed inside Dispatcher.Invoke, which blocks until
            // the UI thread has finished. Samples is rebuilt in the same newest-first order as the
            // grid.
            List<SampleAdapter> samples = new List<SampleAdapter>();

            samples = SampleController.GetAll().OrderByDescending(n => n.DateTime).ToList();

            // Executes on user interface thread
            _mainWindow.Dispatcher.Invoke((Action)(() =>
            {
                DataGridSamples = new ObservableCollection<SampleAdapter>(samples);

                Samples.Clear();
                _selectedSamples.Clear();
                foreach (var sample in DataGridSamples)
                {
                    Samples.Add(sample);
                }

                // The newest sample becomes the only selection, is drawn on the chart, and its
                // grid record is activated and focused.
                if (DataGridSamples.Any())
                {
                    _selectedSamples.Add(DataGridSamples.First());

                    _selectedSample = _selectedSamples.First();
                    _svUc.DataChart.ViewModel.AddSeries(_selectedSamples);
                    _svUc.DataGrid.Records[0].IsActive = true;
                    _svUc.DataGrid.Focus();
                }

                updateCommandsEnabled();
                OnNamedPropertyChanged("Samples");
            }));
        }

        /// <summary>
        /// Changes a sample record in the DataGridSamples list by removing the target sample and adding a new sample with the same GUID 
        /// from the database.
        /// </summary>
        /// <param name="sampleId">Sample GUID</param>
        private void UpdateSample(Guid sampleId)
        {
            // find the sample to update
            foreach (var sample in Samples)
            {
                if (sample.SampleId == sampleId)
                {
                    // Only the first match is removed; the break also ends the foreach before the
                    // changed collection is enumerated again.
                    Samples.Remove(sample);
                    break;
                }
            }

            // find the sample with the new database info
            SampleAdapter updatedSample = (SampleController.SampleExists(sampleId)) ? SampleController.Load(sampleId) : null;

            // A sample that no longer exists in the database is not added back, which is how
            // deletions leave the lists.
            if (updatedSample != null)
            {
                Samples.Add(updatedSample);
            }

            // Update the grid
            DataGridSamples = new ObservableCollection<SampleAdapter>(Samples.OrderByDescending(n => n.DateTime));

            // Update chart
            _svUc.DataChart.ViewModel.ClearAllSeries();

            // Activation prefers the reloaded sample and falls back to the newest row. The chart
            // was just cleared and is not redrawn in this method.
            if (updatedSample != null)
            {
                SetActiveToId(updatedSample.SampleId);
            }
            else if (DataGridSamples.Any())
            {
                SetActiveToId(DataGridSamples.First().SampleId);
            }

            updateCommandsEnabled();
            OnNamedPropertyChanged("Samples");
        }

        private void UpdateSample(SampleAdapter sample)
        {
            // find the sample to update
            foreach (var dGSample in Samples)
            {
                // Same flow as the Guid overload, but the adapter is used as given instead of
                // being loaded from the database, so the caller's object becomes the listed one.
                if (dGSample.SampleId == sample.SampleId)
                {
                    Samples.Remove(dGSample);
                    break;
                }
            }
            Samples.Add(sample);

            // Update the grid
            DataGridSamples = new ObservableCollection<SampleAdapter>(Samples.OrderByDescending(n => n.DateTime));

            // Update chart
            _svUc.DataChart.ViewModel.ClearAllSeries();

            // The grid cannot be empty here because the sample was just added, so that sample
            // becomes active.
            if (DataGridSamples.Any())
            {
                SetActiveToId(sample.SampleId);
            }

            updateCommandsEnabled();
            OnNamedPropertyChanged("Samples");
        }

        /// <summary>
        /// Sets the active sample row based on the selected id.
        /// </summary>
        /// <param name="selectedId">Id of the adapter we want to activate.</param>
        private void SetActiveToId(Guid selectedId)
        {
            // Clears the grid's selected cells. Each record whose sample has the given id is
            // brought into view, gets its first cell selected and is made active. Every record's
            // DataItem is expected to be a SampleAdapter, and the loop does not stop at the first
            // match.
            _svUc.DataGrid.SelectedItems.Cells.Clear();
            foreach (DataRecord record in _svUc.DataGrid.Records)
            {
                var vm = record.DataItem as SampleAdapter;
                if (vm.SampleId == selectedId)
                {
                    _svUc.DataGrid.BringRecordIntoView(record);
                    _svUc.DataGrid.SelectedItems.Cells.Add(record.Cells[0]);
                    record.IsActive = true;
                }
            }
        }

        /// <summary>
        /// The enable flags are computed properties with no setters, so bindings see new values
        /// only when these names are raised after selection or signature changes.
        /// </summary>
        private void updateCommandsEnabled()
        {
            OnNamedPropertyChanged("ExportSampleEnable");
            OnNamedPropertyChanged("CanDeleteSample");
            OnNamedPropertyChanged("SignSample1Enabled");
            OnNamedPropertyChanged("SignSample2Enabled");
            OnNamedPropertyChanged("SignMulti1Enabled");
            OnNamedPropertyChanged("SignMulti2Enabled");
        }

        /// <summary>
        /// Listens for the save event from a change to the database.
        /// </summary>
        /// <param name="source">Save event source.</param>
        public void RefreshItemsListerner(ThreadedEvent<TypedEventArgs<object>> source)
        {
            // Lets other components hand over their save event; the handler is attached weakly.
            WeakEventManager<ThreadedEvent<TypedEventArgs<object>>,
                TypedEventArgs<object>>.AddHandler(source, "Event", RefreshItemsHandler);
        }

        /// <summary>
        /// Handler for the save event from the database.
        /// </summary>
        /// <param name="sender">Source of the save event.</param>
        /// <param name="args">Object that was saved to the database.</param>
        private void RefreshItemsHandler(object sender, TypedEventArgs<object> args)
        {
            // Data holding a Guid triggers a database reload. Any other payload is cast to
            // SampleAdapter and inserted as given, and a different type fails the cast.
            if (args.Data.GetType() == typeof(Guid))
            {
                UpdateSample((Guid) args.Data);
            }
            else
            {
                UpdateSample((SampleAdapter) args.Data);
            }
        }

        private void GenerateMultiReport(object param)
        {
            // Needs at least one selected sample. The file name is the summary report label plus a
            // UTC timestamp: two-digit year, month, day, hour, minute and second joined by
            // underscores.
            if (SelectedSamples != null && SelectedSamples.Any())
            {
                RecordHandler recordHandler = new RecordHandler();
                var fileName = $"{ReportStrings.SummaryReport}_{DateTime.UtcNow.ToString("yy_MM_dd_HH_mm_ss")}";

                var saveStatus = recordHandler.SaveReportDialog(new ERR(false), fileName);

                // An error from the save dialog skips the report; otherwise the report is written
                // to the path stored in RecordHandler.LastSaveFilePath.
                if (!saveStatus.IsAnError)
                {
                    ReportController.Singleton().SampleSummaryReport(RecordHandler.LastSaveFilePath, SelectedSamples.Select(x => x.Sample).ToList());
                }
            }
        }

        private void OpenAcquireWindow(object o)
        {
            // A window is created only when none exists or the previous one is no longer visible;
            // otherwise the command does nothing. The window binds to this view model and shares
            // its text boxes and checkboxes.
            if (_acquisitionWindow == null || !_acquisitionWindow.IsVisible)
            {
                _acquisitionWindow = new AcquisitionWindow
                {
                    Owner = Application.Current.MainWindow,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner,
                    DataContext = this,
                };

                // Each new window starts with empty lot, container and batch boxes and with the
                // lot and batch barcode options ticked; the sample name box keeps its value.
                SampleLotIdBoxDecorator.Text = string.Empty;
                ContainerBoxDecorator.Text = string.Empty;
                BatchIdBoxDecorator.Text = string.Empty;
                LotIdBarcodePopulateCheckbox.IsChecked = true;
                BatchIdBarcodePopulateCheckbox.IsChecked = true;
                // The compliance controller listens to the window's event to reset its timer.
                ComplianceController.Singleton().ResetTimerListener(_acquisitionWindow.Event);
                _acquisitionWindow.Show();
            }
        }

        private async void PopulateUsingBarcode(object o)
        {
            // A scanner is reachable only when the spectrometer's acquisition object is the Linux
            // type; otherwise NorFork is null and the scan yields an empty string.
            var linuxDevice = _spectrometerViewModel.Spectrometer?._iAcquisition as Linux;
            var NorFork = linuxDevice?.NorthFork;
            // The device is marked busy before the scan and cleared in finally on the worker task,
            // so CanAcquire stays false during the scan and the flag is cleared even if scanning
            // throws.
            _spectrometerViewModel.IsDeviceBusy = true;
            var barcode = string.Empty;

            await Task.Run(() =>
            {
                try
                {
                    // Any exception from the scan is caught and handled like an empty read.
                    barcode = NorFork?.ScanBarcode().Response ?? string.Empty;
                }
                catch (Exception)
                {
                    barcode = string.Empty;
                }
                finally
                {
                    _spectrometerViewModel.IsDeviceBusy = false;
                }
            });

            if (!barcode.IsNullOrEmpty())
            {
                // Procedures are tried in collection order and the first match wins. For each
                // procedure with barcode criteria, a substring rule is checked first, then a
                // delimiter rule, then an exact match string. If a substring or delimiter rule
                // exists and fails, the loop moves to the next procedure without trying the later
                // rules. With no match the previous selection stays.
                foreach (var op in AvailableOperatingProcedures)
                {
                    if (op.Op.SelectionCriteria != null && op.Op.SelectionCriteria.SelectionBarcode != null)
                    {
                        if (op.Op.SelectionCriteria.SelectionBarcode.OpSelect.SubStringMatch != null)
                        {
                            var newBarcode = String.Empty;
                            var startIndex = op.Op.SelectionCriteria.SelectionBarcode.OpSelect.SubStringMatch.StartIndex;
                            var length = op.Op.SelectionCriteria.SelectionBarcode.OpSelect.SubStringMatch.Length;

                            // StartIndex is 1-based. Example: for barcode ABC123XYZ, start 4 with
                            // length 3 passes 4+3-1=6 <= 9 and takes 123. Start 8 with length 3
                            // gives 10 > 9, so the whole barcode is compared instead.
                            if (startIndex + length - 1 <= barcode.Length)
                            {
                                var adjustedLength = (barcode.Length - (startIndex - 1) < length)
                                    ? barcode.Length - (startIndex - 1)
                                    : length;

                                newBarcode = new string(barcode.Skip(startIndex - 1).Take(adjustedLength).ToArray());
                            }
                            else
                            {
                                newBarcode = barcode;
                            }

                            if (newBarcode != op.Op.SelectionCriteria.SelectionBarcode.OpSelect.MatchString)
                            {
                                continue;
                            }

                            SelectedOperatingProcedure = op;
                            break;
                        }

                        if (op.Op.SelectionCriteria.SelectionBarcode.OpSelect.DelimiterMatch != null)
                        {
                            var newBarcode = String.Empty;
                            var split = barcode.Split(new string[]
                            {
                                op.Op.SelectionCriteria.SelectionBarcode.OpSelect.DelimiterMatch.Delimiter
                            }, StringSplitOptions.None);
                            // Index is 1-based over the delimiter split. Example: LOT7|B22|C3
                            // split on | with index 2 yields B22. Index 4 exceeds the three parts,
                            // so the whole barcode is compared.
                            if (split.Count() >= op.Op.SelectionCriteria.SelectionBarcode.OpSelect.DelimiterMatch.Index)
                            {
                                newBarcode =
                                    split[op.Op.SelectionCriteria.SelectionBarcode.OpSelect.DelimiterMatch.Index - 1];
                            }
                            else
                            {
                                newBarcode = barcode;
                            }

                            if (newBarcode != op.Op.SelectionCriteria.SelectionBarcode.OpSelect.MatchString)
                            {
                                continue;
                            }

                            SelectedOperatingProcedure = op;
                            break;
                        }

                        // With no substring or delimiter rules, the full barcode must equal a
                        // non-empty match string.
                        if (!op.Op.SelectionCriteria.SelectionBarcode.OpSelect.MatchString.IsNullOrEmpty())
                        {
                            if (barcode == op.Op.SelectionCriteria.SelectionBarcode.OpSelect.MatchString)
                            {
                                SelectedOperatingProcedure = op;
                                break;
                            }
                        }
                    }
                }

                // Fields are filled by the selected procedure's barcode rules. If no procedure
                // matched this scan, that is a procedure chosen earlier. Assigning a different
                // procedure above has already cleared the three boxes.
                if (SelectedOperatingProcedure != null &&
                    SelectedOperatingProcedure.Op.SelectionCriteria != null &&
                    SelectedOperatingProcedure.Op.SelectionCriteria.SelectionBarcode != null)
                {
                    Barcode barcodeMatching = SelectedOperatingProcedure.Op.SelectionCriteria.SelectionBarcode;

                    // Each ticked field is filled by its own rule. A missing rule or
                    // UseFullBarcode copies the whole barcode. Substring and delimiter rules fall
                    // back to the whole barcode when out of range, with the same 1-based positions
                    // as the procedure matching. Unticked fields keep their text.
                    if (BatchIdBarcodePopulateCheckbox.IsChecked)
                    {
                        if (barcodeMatching.BatchId == null || barcodeMatching.BatchId.UseFullBarcode)
                        {
                            BatchIdBoxDecorator.Text = barcode;
                        }
                        else if (barcodeMatching.BatchId.SubStringMatch != null)
                        {
                            var startIndex = barcodeMatching.BatchId.SubStringMatch.StartIndex;
                            var length = barcodeMatching.BatchId.SubStringMatch.Length;

                            if (startIndex + length - 1 <= barcode.Length)
                            {
                                var adjustedLength = (barcode.Length - (startIndex - 1) < length)
                                    ? barcode.Length - (startIndex - 1)
                                    : length;
                                BatchIdBoxDecorator.Text = new string(barcode.Skip(startIndex - 1).Take(adjustedLength).ToArray());
                            }
                            else
                            {
                                BatchIdBoxDecorator.Text = barcode;
                            }
                        }
                        else if (barcodeMatching.BatchId.DelimiterMatch != null)
                        {
                            var split = barcode.Split(new string[] { barcodeMatching.BatchId.DelimiterMatch.Delimiter }, StringSplitOptions.None);
                            if (split.Count() >= barcodeMatching.BatchId.DelimiterMatch.Index)
                            {
                                BatchIdBoxDecorator.Text = split[barcodeMatching.BatchId.DelimiterMatch.Index - 1];
                            }
                            else
                            {
                                BatchIdBoxDecorator.Text = barcode;
                            }
                        }
                    }

                    // The container box follows the same rule order as the batch id.
                    if (ContainerBarcodePopulateCheckbox.IsChecked)
                    {
                        if (barcodeMatching.Container == null || barcodeMatching.Container.UseFullBarcode)
                        {
                            ContainerBoxDecorator.Text = barcode;
                        }
                        else if (barcodeMatching.Container.SubStringMatch != null)
                        {
                            var startIndex = barcodeMatching.Container.SubStringMatch.StartIndex;
                            var length = barcodeMatching.Container.SubStringMatch.Length;

                            if (startIndex + length - 1 <= barcode.Length)
                            {
                                var adjustedLength = (barcode.Length - (startIndex - 1) < length)
                                    ? barcode.Length - (startIndex - 1)
                                    : length;
                                ContainerBoxDecorator.Text = new string(barcode.Skip(startIndex - 1).Take(adjustedLength).ToArray());
                            }
                            else
                            {
                                ContainerBoxDecorator.Text = barcode;
                            }
                        }
                        else if (barcodeMatching.Container.DelimiterMatch != null)
                        {
                            var split = barcode.Split(new string[] { barcodeMatching.Container.DelimiterMatch.Delimiter }, StringSplitOptions.None);
                            if (split.Count() >= barcodeMatching.Container.DelimiterMatch.Index)
                            {
                                ContainerBoxDecorator.Text = split[barcodeMatching.Container.DelimiterMatch.Index - 1];
                            }
                            else
                            {
                                ContainerBoxDecorator.Text = barcode;
                            }
                        }
                    }

                    // The lot id box follows the same rule order.
                    if (LotIdBarcodePopulateCheckbox.IsChecked)
                    {
                        if (barcodeMatching.LotId == null || barcodeMatching.LotId.UseFullBarcode)
                        {
                            SampleLotIdBoxDecorator.Text = barcode;
                        }
                        else if (barcodeMatching.LotId.SubStringMatch != null)
                        {
                            var startIndex = barcodeMatching.LotId.SubStringMatch.StartIndex;
                            var length = barcodeMatching.LotId.SubStringMatch.Length;

                            if (startIndex + length - 1 <= barcode.Length)
                            {
                                var adjustedLength = (barcode.Length - (startIndex - 1) <= length)
                                    ? barcode.Length - (startIndex - 1)
                                    : length;
                                SampleLotIdBoxDecorator.Text = new string(barcode.Skip(startIndex - 1).Take(adjustedLength).ToArray());
                            }
                            else
                            {
                                SampleLotIdBoxDecorator.Text = barcode;
                            }
                        }
                        else if (barcodeMatching.LotId.DelimiterMatch != null)
                        {
                            var split = barcode.Split(new string[] { barcodeMatching.LotId.DelimiterMatch.Delimiter }, StringSplitOptions.None);
                            if (split.Count() >= barcodeMatching.LotId.DelimiterMatch.Index)
                            {
                                SampleLotIdBoxDecorator.Text = split[barcodeMatching.LotId.DelimiterMatch.Index - 1];
                            }
                            else
                            {
                                SampleLotIdBoxDecorator.Text = barcode;
                            }
                        }
                    }
                }
                else if (SelectedOperatingProcedure != null)
                {
                    // A procedure without barcode criteria gets the whole barcode in every ticked
                    // box. When no procedure is selected, the barcode is discarded without a
                    // message.
                    BatchIdBoxDecorator.Text = (BatchIdBarcodePopulateCheckbox.IsChecked)
                        ? barcode
                        : BatchIdBoxDecorator.Text;
                    ContainerBoxDecorator.Text = (ContainerBarcodePopulateCheckbox.IsChecked)
                        ? barcode
                        : ContainerBoxDecorator.Text;
                    SampleLotIdBoxDecorator.Text = (LotIdBarcodePopulateCheckbox.IsChecked)
                        ? barcode
                        : SampleLotIdBoxDecorator.Text;
                }
            }
            else
            {
                // An empty result, whether from no scanner, a caught exception or a blank read,
                // shows the scan error.
                _messageWindows.CymenexMessageCustom(new CymenexMessageParameters(ViewModelStrings.BarcodeScanError,
                    ViewModelStrings.BarcodeScanNoResults, MessageDialogStyle.Affirmative, "Ok"));
            }

            // The busy flag was cleared on the worker thread, so commands are queried again here
            // to turn them back on.
            CommandManager.InvalidateRequerySuggested();
        }

        private void SignMultiLevel1(object o)
        {
            // Level-one multi signing covers selected samples below level 2. If some selected
            // samples are excluded, the user is asked whether to continue with the rest. Example:
            // with three selected and one at level 2, a yes signs the other two.
            var singleSignSamples = _selectedSamples.Where(x => x.SignatureLevel < 2).ToList();

            if (singleSignSamples.Any())
            {
                bool proceed = true;
                if (_selectedSamples.Count != singleSignSamples.Count)
                {
                    proceed =
                        _messageWindows.CymenexMessageYesNo(SampleViewerStrings.MultiSign, SampleViewerStrings.MultiSignError,"");
                }

                if (proceed)
                {
                    SignatureWindow signatureWindow = new SignatureWindow(1)
                    {
                        Height = 330,
                        Width = 220,
                        Owner = Application.Current.MainWindow,
                        WindowStartupLocation = WindowStartupLocation.CenterOwner
                    };

                    if (signatureWindow.ShowSignatureWindow())
                    {
                        var ctx = (SignatureViewModel)signatureWindow.DataContext;
                        // The signer's id is derived from the typed user name. Credentials are
                        // validated once, against the first eligible sample only, before each
                        // sample is signed and reloaded.
                        var userGuid = Sha1Key.GuidFromString(ctx.UserNameDecorator.Text);

                        var workingGroupResult = ComplianceController.Singleton().SignaturesController.
                            ValidateUserForSigningSample(ctx.UserNameDecorator.Text,
                            singleSignSamples.First().Sample.SampleId,
                            Sha1Key.GetHash(ctx.PasswordDecorator.PasswordBox.SecurePassword), 1);

                        if (workingGroupResult.Successful)
                        {
                            foreach (var sample in singleSignSamples)
                            {
                                SampleController.SignSampleLevelOne(sample.Sample, ctx.Reason, ctx.CommentTextBoxDecorator.Text, userGuid);
                                UpdateSample(sample.SampleId);
                            }
                        }
                        else
                        {
                            _messageWindows.CymenexMessageOkay(ComplianceWpfStrings.Info, workingGroupResult.Message, String.Empty);
                        }
                    }
                }
            }
        }

        private void SignMultiLevel2(object o)
        {
            // Level-two multi signing covers selected samples with at least one signature, after
            // the same continue prompt as level one.
            var singleSignSamples = _selectedSamples.Where(x => x.SignatureLevel > 0).ToList();

            if (singleSignSamples.Any())
            {
                bool proceed = true;
                if (_selectedSamples.Count != singleSignSamples.Count)
                {
                    proceed =
                        _messageWindows.CymenexMessageYesNo(SampleViewerStrings.MultiSign, SampleViewerStrings.MultiSignError, "");
                }

                if (proceed)
                {
                    SignatureWindow signatureWindow = new SignatureWindow(2)
                    {
                        Height = 330,
                        Width = 220,
                        Owner = Application.Current.MainWindow,
                        WindowStartupLocation = WindowStartupLocation.CenterOwner
                    };

                    if (signatureWindow.ShowSignatureWindow())
                    {
                        SignatureViewModel ctx = (SignatureViewModel)signatureWindow.DataContext;
                        var userGuid = Sha1Key.GuidFromString(ctx.UserNameDecorator.Text);
                        // Each candidate is reloaded from the database, and samples that already
                        // carry a level-one signature by this user are dropped. If any were
                        // dropped a notice is shown, and signing still goes ahead for the rest.
                        var workingSamples = singleSignSamples.Where(x => SampleController.LoadDbSample(x.SampleId).LevelOneSignatures.All(y => y.User != userGuid)).ToList();
                        
                        if (workingSamples.Count != singleSignSamples.Count)
                        {
                            proceed = _messageWindows.CymenexMessageOkay(SampleViewerStrings.MultiSign, SampleViewerStrings.MultLevelFailure, "");
                        }

                        if (workingSamples.Any())
                        {
                            // Validation uses the first remaining sample and level 2; on failure
                            // the controller's message is shown and nothing is signed.
                            var workingGroupResult = ComplianceController.Singleton().SignaturesController.
                                ValidateUserForSigningSample(ctx.UserNameDecorator.Text,
                                workingSamples.First().Sample.SampleId,
                                Sha1Key.GetHash(ctx.PasswordDecorator.PasswordBox.SecurePassword), 2);

                            if (workingGroupResult.Successful)
                            {
                                foreach (var sample in workingSamples)
                                {
                                    SampleController.SignSampleLevelTwo(sample.Sample, ctx.Reason,
                                        ctx.CommentTextBoxDecorator.Text, userGuid);
                                    UpdateSample(sample.SampleId);
                                }
                            }
                            else
                            {
                                _messageWindows.CymenexMessageOkay(ComplianceWpfStrings.Info,
                                    workingGroupResult.Message, String.Empty);
                            }
                        }
                    }
                }
            }
        }

        public void OpenBatchReportWindow(object o)
        {
            // Builds one row per distinct pair of batch id and procedure label, where the label
            // joins name, version label and version. Samples with an empty batch id are left out.
            // Tuples compare by value, so Distinct merges identical pairs.
            _availableBatches = Samples.Select(x => new Tuple<string, string>(x.Sample.SampleMetaData.BatchId, x.Sample.OperatingProcedure.Name + SampleViewerStrings.OpComboBoxVersionLabel + x.Sample.OperatingProcedure.Version))
                                       .Distinct().Where(x => !x.Item1.IsNullOrEmpty()).ToList()
                                       .Select(x => new Tuple<string, string, DateTimeOffset>(x.Item1, x.Item2, new DateTimeOffset()))
                                       .ToList();

            // Each row's time is the newest DateTime among all samples with that batch id,
            // whatever their procedure. Example: batch B1 run under procedures X and Y gives two
            // rows that both carry B1's latest time. Rows are then ordered newest first.
            _availableBatches = _availableBatches.Select(x => new Tuple<string, string, DateTimeOffset>(x.Item1, x.Item2,
                Samples.Where(y => y.Sample.SampleMetaData.BatchId == x.Item1).Max(y => y.DateTime))).ToList();
            _availableBatches = _availableBatches.OrderByDescending(x => x.Item3).ToList();

            AvailableGridBatchIds = new ObservableCollection<Tuple<string, string, DateTimeOffset>>(_availableBatches);
            // Generation stays off until a row is chosen, and a new search box is wired to filter
            // the rows.
            GenerateBatchReportEnabled = false;
            BatchIdSearchBox = new WpfTextBoxDecorator()
            {
                Watermark = LibraryStrings.NameSearch,
                TextChanged = BatchIdSearchChanged
            };
            _batchReportWindow = new BatchReportWindow
            {
                Owner = Application.Current.MainWindow,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                DataContext = this,
            };
            // The window is modal, so this call blocks until it closes; GenerateBatchReport closes
            // it if it is still loaded.
            ComplianceController.Singleton().ResetTimerListener(_batchReportWindow.Event);
            _batchReportWindow.ShowDialog();
        }

        private void GenerateBatchReport(object o)
        {
            // The batch window is closed before the save dialog opens.
            if (_batchReportWindow != null && _batchReportWindow.IsLoaded)
            {
                _batchReportWindow.Close();
            }

            if (SelectedBatchId != null)
            {
                RecordHandler recordHandler = new RecordHandler();
                var fileName = string.Format("{0}_{1}", SampleViewerStrings.BatchReport, 
                    DateTime.UtcNow.ToString("yy_MM_dd_HH_mm_ss"));

                var saveStatus = recordHandler.SaveReportDialog(new ERR(false), fileName);

                if (!saveStatus.IsAnError)
                {
                    // Before reporting, every loaded sample's stored SignatureLevel is overwritten
                    // with its adapter's Signed value.
                    Samples.ToList().ForEach(x => x.Sample.SignatureLevel = x.Signed);
                    // Samples are picked by batch id and by rebuilding the same name, label and
                    // version string used in OpenBatchReportWindow. Both places must format it
                    // identically for any sample to match.
                    ReportController.Singleton().BatchReport(RecordHandler.LastSaveFilePath,
                        Samples.ToList().Where(x => x.Sample.SampleMetaData.BatchId == SelectedBatchId.Item1  &&
                        String.Format("{0}{1}{2}",x.Sample.OperatingProcedure.Name, SampleViewerStrings.OpComboBoxVersionLabel, 
                        x.Sample.OperatingProcedure.Version) == SelectedBatchId.Item2).Select(
                        x => x.Sample).ToList());
                }
            }
        }

        private void SelectedBatchChanged(object o)
        {
            // Only the first selected row counts; an empty selection gives null and turns
            // generation off.
            SelectedBatchId = ConvertViewItems.CellConvertor<Tuple<string, string, DateTimeOffset>>(o).FirstOrDefault();
            GenerateBatchReportEnabled = SelectedBatchId != null;
            OnNamedPropertyChanged("GenerateBatchReportEnabled");
        }

        private bool BatchIdSearchChanged(string batchIdSearch)
        {
            // Filters on batch id with a lower-cased substring test. Example: searching b1 keeps
            // batches B12 and XB1. A blank or whitespace search leaves AvailableGridBatchIds as it
            // is, and the notification is raised either way.
            if (_availableBatches != null && _availableBatches.Any() && 
                !String.IsNullOrWhiteSpace(BatchIdSearchBox.Text))
            {
                AvailableGridBatchIds = new ObservableCollection<Tuple<string, string, DateTimeOffset>>(
                    _availableBatches.Where(x => x.Item1.ToLower().Contains(
                    BatchIdSearchBox.Text.ToLower())));
            }
            OnNamedPropertyChanged("AvailableGridBatchIds");

            return true;
        }

        /// <summary>
        /// Function for when the lot ID checkbox is checked
        /// </summary>
        /// <returns>returns true. </returns>
        private bool LotIdChecked()
        {
            // The container option excludes the other two. Ticking lot id unticks container but
            // leaves batch id alone.
            if (LotIdBarcodePopulateCheckbox.IsChecked)
            {
                ContainerBarcodePopulateCheckbox.IsChecked = false;
            }
            return true;
        }

        /// <summary>
        /// Function for when the batch ID checkbox is checked
        /// </summary>
        /// <returns>returns true. </returns>
        private bool BatchIdChecked()
        {
            // Ticking batch id likewise unticks only container.
            if (BatchIdBarcodePopulateCheckbox.IsChecked)
            {
                ContainerBarcodePopulateCheckbox.IsChecked = false;
            }

            return true;
        }

        /// <summary>
        /// Function for when the container checkbox is checked
        /// </summary>
        /// <returns>returns true. </returns>
        private bool ContainerChecked()
        {
            // Ticking container unticks both lot id and batch id; unticking any box changes
            // nothing else.
            if (ContainerBarcodePopulateCheckbox.IsChecked)
            {
                BatchIdBarcodePopulateCheckbox.IsChecked = false;
                LotIdBarcodePopulateCheckbox.IsChecked = false;
            }

            return true;
        }
    }
}
