/*
 * Backs the operating-procedure manager and viewer controls. It lists procedures from the shared
 * OpController and lets the user create, edit, copy, archive, sign, withdraw signatures, sync,
 * import, export and report on them. Only one procedure, held in _currentOp, is edited at a time.
 * NewOp or EditOp set the _editing and _readOnly flags, and UpdateUi resets every bound field; for
 * an edit or save-as it then copies the stored procedure into those fields. SaveCurrentOp or
 * SaveAsCurrentOp show a comment dialog, and SaveOp writes the fields back into _currentOp.Op and
 * saves through the controller. CanSaveOp gates saving and isEditDirty compares the fields with
 * the stored procedure, so a field added to the editor needs matching code in UpdateUi, SaveOp and
 * isEditDirty.
 */
using CommonServiceLocator;
using MvvmDialogs;
using Controllers;
using Torratra.DataTypes;
using Torratra.DataTypes.Library;
using Torratra.DataTypes.OperatingProcedures;
using Torratra.DataTypes.Sample;
using Torratra.Helpers;
using Torratra.ViewModels.Manager;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Media;
using WpfComponents;
using WpfComponents.BaseWpfDecorators;
using WpfComponents.UserControls.Libraries;
using WpfComponents.WpfStrings;
using ComplianceWpf.ViewModels;
using System.Collections;
using System.Windows;
using WpfComponents.SubWindows;
using WpfComponents.UserControls.OperatingProcedures;
using ComplianceWpf;
using Torratra.Common;
using System.Windows.Input;
using Torratra.Instruments.Devices;
using Torratra.Compliance.ORM;
using Compliance = Torratra.Compliance;
using Torratra.DataTypes.Records;
using System.Windows.Documents;

namespace Torratra.ViewModels
{
    public class OperatingProceduresViewModel : ViewModelBase
    {
        /// <summary>
        /// Barcode substring start positions are 1-based. The Update methods subtract 1 before
        /// calling Substring, so the default of 1 starts at the first character of the barcode.
        /// </summary>
        private const int _SELECTION_DEFAULT_POSITION = 1;
        /// <summary>
        /// Default substring length. With the default position of 1, a barcode "ABCDEFGH" previews
        /// as "ABCDE".
        /// </summary>
        private const int _SELECTION_DEFAULT_LENGTH = 5;
        /// <summary>
        /// Default delimited segment, also 1-based. Segment 1 reads element 0 of the array produced
        /// by splitting the barcode.
        /// </summary>
        private const int _BARCODE_DEFAULT_SEGMENT = 1;

        /// <summary>
        /// Holds one minus the confidence level shown in the UI, and SelectedConfidenceInterval
        /// converts in both directions. InitUi replaces this starting value by setting
        /// SelectedConfidenceInterval to .99, which leaves about 0.01 here. SaveOp stores this
        /// complement, rounded to three decimals, in the procedure's Verification.
        /// </summary>
        double _confidenceInterval = .05;

        /// <summary>
        /// Identification threshold bound through ThresholdValue. SaveOp writes it rounded to two
        /// decimals, and isEditDirty rounds it the same way before comparing, so small
        /// floating-point differences do not count as edits.
        /// </summary>
        double _thresholdValue = .85;

        private readonly IDialogService _dialogService;
        /// <summary>
        /// The library or training-set popup that is currently open. The Add and close handlers
        /// close it, and AutoLogoutHandler closes it when an automatic logout fires.
        /// </summary>
        private GenericPopupWindow _samplesWindow;
        private ObservableCollection<OpAdapter> _opGuidItems;
        private readonly MessageWindows _messageWindows;
        private SaveAsOpViewModel _saveAsOpViewModel;
        /// <summary>
        /// Filled only by the OpController property getter. Methods that call _opController
        /// directly use whatever instance that getter last fetched from the compliance singleton.
        /// </summary>
        private OpController _opController;
        /// <summary>
        /// Bound text explaining why Save is disabled. CanSaveOp rewrites it on every evaluation
        /// and clears it to null when the data is valid.
        /// </summary>
        private string _cantSaveMessage;
        private WpfCheckBoxWithLabelDecorator _verificationCheckboxDecorator;
        private WpfCheckBoxWithLabelDecorator _identificationCheckboxDecorator;
        private WpfTextDecorator _confidenceIntervalDecorator;
        private WpfTextDecorator _thresholdIntervalDecorator;
        private WpfTextDecorator _trainingSetDecorator;
        private ObservableCollection<LibraryAdapter> _selectedTrainingSet;
        private WpfTextDecorator _identificationSetDecorator;
        /// <summary>
        /// The one training set highlighted in the training-set popup. AddSelectedTrainingSample
        /// turns it into the single entry of SelectedTrainingSet.
        /// </summary>
        private LibraryAdapter _selectedTrainingSpectrum;
        /// <summary>
        /// Libraries highlighted in the editor's identification list, which RemoveSelectedLibraries
        /// deletes from SelectedIndentificationSpectra. That second collection is the one SaveOp
        /// writes into the procedure.
        /// </summary>
        private ObservableCollection<LibraryAdapter> _selectedLibraries;
        /// <summary>
        /// Libraries highlighted in the editor's mixture list, which RemoveSelectedMixtureLibs
        /// deletes from SelectedMixtureMatchSpectra.
        /// </summary>
        private ObservableCollection<LibraryAdapter> _selectedMixtureLibs;
        private bool _trainingAddClearEnabled;
        private ObservableCollection<LibraryAdapter> _selectedIndentificationSpectra;
        /// <summary>
        /// Rows highlighted in the identification popup. They replace
        /// SelectedIndentificationSpectra only when the user presses Add.
        /// </summary>
        private ObservableCollection<LibraryAdapter> _selectedIdentificationToAdd;
        private ObservableCollection<LibraryAdapter> _selectedMixtureMatchSpectra;
        /// <summary>
        /// Rows highlighted in the mixture popup. They replace SelectedMixtureMatchSpectra only
        /// when the user presses Add.
        /// </summary>
        private ObservableCollection<LibraryAdapter> _selectedMixtureToAdd;
        private bool _identificationAddClearEnabled;
        /// <summary>
        /// Set whenever the training set is replaced or removed, and cleared by UpdateUi.
        /// isEditDirty reads it because the stored Verification cannot show which adapter the user
        /// picked.
        /// </summary>
        private bool _VerificationSampleChanged;
        /// <summary>
        /// Set by any add or remove on the identification list and cleared by UpdateUi. isEditDirty
        /// treats it as a change even if the same libraries were picked again.
        /// </summary>
        private bool _IdentificationSampleChanged;
        /// <summary>
        /// Same role as the identification flag, for the mixture list.
        /// </summary>
        private bool _mixtureMatchSampleChanged;
        private ObservableCollection<LibraryAdapter> _trainingSetsAvailableList;
        private ObservableCollection<LibraryAdapter> _availableAndStandardIdentList;
        private WpfTextDecorator _nameLabel;
        private WpfTextDecorator _prefixLabel;
        private WpfTextDecorator _laserPowerLabel;
        private WpfTextDecorator _integrationTimeLabel;
        private WpfTextDecorator _autoIntegrationCheckboxLabel;
        private WpfTextDecorator _descriptionLabel;
        private WpfTextBoxDecorator _nameBox;
        private WpfTextBoxDecorator _prefixBox;
        private int _laserPower;
        private float _integrationTime;
        private bool _autoIntegrationEnabled;
        private WpfTextBoxDecorator _descriptionBox;
        /// <summary>
        /// True while an existing procedure is being edited, false for a new one. It decides
        /// whether CanSaveOp checks for changes or for a name, which event action SaveOp records,
        /// and whether SaveOp skips the check for an existing Guid.
        /// </summary>
        private bool _editing;
        /// <summary>
        /// True only for the duration of SaveAsCurrentOp. It makes UpdateUi load its fields from
        /// _currentOp instead of starting a blank procedure.
        /// </summary>
        private bool _isSaveAsOp;
        /// <summary>
        /// Set by SaveOp after a save attempt so the next CanCancel skips the discard prompt once.
        /// CanCancel always clears it.
        /// </summary>
        private bool _isSaveOperation;
        /// <summary>
        /// True when the procedure opened by EditOp carries a signature. CanSaveOp then always
        /// returns false and shows the read-only message.
        /// </summary>
        private bool _readOnly;
        private WpfTextBoxDecorator _barCodeText;
        private WpfCheckBoxWithLabelDecorator _opSelectSubstringCheckboxDecorator;
        private int _opSelectStartPosition;
        private int _opSelectStartLength;
        private WpfTextDecorator _opSelectExample;
        private WpfTextBoxDecorator _opSelectDelimiter;
        private WpfCheckBoxWithLabelDecorator _opSelectDelimiterCheckboxDecorator;
        private int _opSelectDelimiterCount;
        private WpfTextBoxDecorator _opSelectMatchStringBox;
        private WpfCheckBoxWithLabelDecorator _batchFullStringCheckboxDecorator;
        private WpfCheckBoxWithLabelDecorator _batchSubstringCheckboxDecorator;
        private int _barcodeBatchStartPosition;
        private int _barcodeBatchStartLength;
        private WpfTextDecorator _barcodeBatchExample;
        private WpfTextBoxDecorator _barcodeBatchDelimiter;
        private WpfCheckBoxWithLabelDecorator _batchStringDelimiterCheckboxDecorator;
        private int _barcodeBatchDelimiterCount;
        private WpfCheckBoxWithLabelDecorator _containerFullStringCheckboxDecorator;
        private WpfCheckBoxWithLabelDecorator _containerSubstringCheckboxDecorator;
        private int _barcodecontainerStartPosition;
        private int _barcodecontainerStartLength;
        private WpfTextDecorator _barcodecontainerExample;
        private WpfTextBoxDecorator _barcodecontainerDelimiter;
        private WpfCheckBoxWithLabelDecorator _containerStringDelimiterCheckboxDecorator;
        private int _barcodecontainerDelimiterCount;
        private WpfCheckBoxWithLabelDecorator _lotIdSubstringCheckboxDecorator;
        private int _lotIdStartPosition;
        private int _lotIdStartLength;
        private WpfTextDecorator _lotIdExample;
        private WpfCheckBoxWithLabelDecorator _lotIdFullStringCheckboxDecorator;
        private WpfCheckBoxWithLabelDecorator _lotIdDelimiterCheckboxDecorator;
        private int _lotIdDelimiterCount;
        private WpfTextBoxDecorator _lotIdDelimiter;
        private bool _isEdit;
        private WpfCheckBoxWithLabelDecorator _mixtureAnalysisCheckbox;
        private ObservableCollection<LibraryAdapter> _availableAndStandardMixture;
        private int _averages;
        private WpfTextDecorator _averagesLabel;
        private WpfTextDecorator _smartTipLabel;
        private ObservableCollection<SmartTipInfo> _smartTipAvailableList;
        private SmartTipInfo _smartTipSelected;
        private bool _nameEditEnabled;
        private int _selectedTab;
        /// <summary>
        /// Current selection in the procedure list. The constructor starts it as an empty list, and
        /// the selection handlers replace or refill it. EditOpEnabled, ArchiveEnabled, ArchiveOp
        /// and Export read it.
        /// </summary>
        private List<OpAdapter> _selectedOperatingProcedures;

        public RelayCommand<object> SelectedLibrariesToRemoveChangedCommand { get; set; }
        public RelayCommand<object> SelectTrainingSetCommand { get; set; }
        public RelayCommand<object> WithdrawSignaturesCommand { get; set; }
        public RelayCommand<object> ViewSignaturesCommand { get; set; }
        public RelayCommand<object> SaveAsCommand { get; set; }
        public RelayCommand<object> SignOp1Command { get; set; }
        public RelayCommand<object> SignOp2Command { get; set; }
        public RelayCommand<object> ArchiveOpCommand { get; set; }
        public RelayCommand<object> SaveCurrentOpCommand { get; set; }
        public RelayCommand<object> ScanBarcodeCommand { get; set; }

        private readonly Window _mainWindow;

        /// <summary>
        /// CanExecute for SaveCurrentOpCommand, so WPF calls it repeatedly while the editor is
        /// open. Besides deciding validity, it refreshes the four barcode example previews on each
        /// call.
        /// </summary>
        private bool CanSaveOp(object o)
        {
            // Recompute the previews so they follow edits to BarCodeText even when no position,
            // length or count setter has run.
            var validData = false;
            UpdateLotId();
            UpdateBatchName();
            UpdateOpSelectExample();
            UpdateContainerName();

            // An edit is saveable only when something differs from the stored procedure. A new
            // procedure only needs a non-empty name.
            if (_editing)
            {
                validData = isEditDirty();
                CantSaveMessage = validData ? null : OPStrings.NoChanges;
            }
            else
            {
                validData = DataTypesExtensions.IsNullOrEmpty(NameBox.Text) == false;
                CantSaveMessage = validData ? null : OPStrings.OpNeedsName;
            }
            // Each enabled analysis needs its list. When several checks fail, the message from the
            // last failing check stays. Example: identification checked with no libraries and
            // verification checked with no training set shows the verification message.
            if (IdentificationCheckboxDecorator.CheckBoxDecorator.IsChecked && SelectedIndentificationSpectra.Count <= 0)
            {
                CantSaveMessage = OPStrings.IdentificationRequiresLibrary;
                validData = false;
            }
            if (MixtureAnalysisCheckboxDecorator.CheckBoxDecorator.IsChecked && SelectedMixtureMatchSpectra.Count <= 0)
            {
                CantSaveMessage = OPStrings.MixtureIdentificationRequiresLibrary;
                validData = false;
            }
            if (VerificationCheckboxDecorator.CheckBoxDecorator.IsChecked && SelectedTrainingSet.Count <= 0)
            {
                CantSaveMessage = OPStrings.VerificationRequiresTrainingSet;
                validData = false;
            }
            // Selecting the procedure by barcode substring or segment is pointless without a
            // string to compare against, so a match string is required whenever either mode is on.
            if (OpSelectDelimiterCheckboxDecorator.CheckBoxDecorator.IsChecked || OpSelectSubstringCheckboxDecorator.CheckBoxDecorator.IsChecked)
            {
                if (DataTypesExtensions.IsNullOrEmpty(OpSelectMatchStringBox.Text))
                {
                    CantSaveMessage = OPStrings.MustHaveOpSelectMatchString;
                    validData = false;
                }
            }

            // Read-only replaces any other message and forces a false result, even when the data
            // is otherwise valid.
            CantSaveMessage = _readOnly ? OPStrings.ReadOnly : CantSaveMessage;
            return validData && !_readOnly;
        }

        public RelayCommand<object> ResetAcquisitionDefaultsCommand { get; set; }

        public RelayCommand<object> LoadCustomSpectralSubtractionCommand { get; set; }

        public RelayCommand<object> SavePearsonModelCommand { get; set; }
        
        public RelayCommand<object> NewOpCommand { get; set; }
        
        public RelayCommand<object> EditOpCommand { get; set; }
        public RelayCommand<object> CancelOpEditCommand { get; set; }

        public RelayCommand<object> SetOpToSyncCommand { get; set; }

        public RelayCommand<object> LaunchTrainingSampleSelectionCommand { get; set; }
        public RelayCommand<object> LaunchIndentificationSamplesSelectionCommand { get; set; }

        public RelayCommand<object> LaunchMixtureLibsSelectionCommand { get; set; }

        public RelayCommand<object> SelectedIdentificationChangedCommand { get; set; }

        public RelayCommand<object> SelectedMixtureLibsToRemoveChangedCommand { get; set; }

        public RelayCommand<object> AddSelectedIdentificationCommand { get; set; }
        public RelayCommand<object> AddSelectedSamplesCommand { get; set; }
        public RelayCommand<object> WindowClosedCommand { get; set; }
        public RelayCommand<object> SelectedSamplesChangedCommand { get; set; }
        public RelayCommand<object> SelectedOperatingProceduresChangedCommand { get; set; }
        public RelayCommand<object> SelectedRightClickChangedCommand { get; set; }
        public RelayCommand<object> RemoveSelectedLibrariesCommand { get; set; }
        public RelayCommand<object> RemoveSelectedMixtureLibrariesCommand { get; set; }
        public RelayCommand<object> RemoveSelectedTrainingSetCommand { get; set; }
        
        public RelayCommand<object> ImportOperatingProcedure { get; set; }
        public RelayCommand<object> ExportOperatingProcedure { get; set; }
        public RelayCommand<object> GenerateReportCommand { get; set; }

        /// <summary>
        /// True when at least one procedure is selected. It relies on the constructor having
        /// replaced the null list with an empty one.
        /// </summary>
        private bool OpSelected(object o)
        {
            return SelectedOperatingProcedures.Count > 0;
        }

        /// <summary>
        /// InitUi must run before InitRelayCommands and the listeners. It creates every decorator
        /// that CanSaveOp and the Update methods read.
        /// </summary>
        public OperatingProceduresViewModel(Window mainWindow, MessageWindows messageWindows, IDialogService dialogService)
        {
            _mainWindow = mainWindow;
            _messageWindows = messageWindows;
            _dialogService = dialogService;
            InitUi();
            InitRelayCommands();
            // Starts the selection empty so the selection handlers and ArchiveOp can call Clear,
            // Add and Any without a null check.
            SelectedOperatingProcedures = new List<OpAdapter>();
            // Both subscriptions go through WeakEventManager, so the compliance singleton's events
            // keep no strong reference to this view model.
            UserLoginListener(ComplianceController.Singleton().UsersController.LoginEvent);
            AutoLogoutListener(ComplianceController.Singleton().UsersController.AutoLogoutEvent);
        }

        public UserControl OpManagerUc { get; set; }

        public UserControl OpViewerUc { get; set; }

        public ObservableCollection<LibraryAdapter> SelectedLibraries
        {
            get { return _selectedLibraries; }
            set
            {
                _selectedLibraries = value;
                OnPropertyChanged("SelectedLibraries");
            }
        }

        public ObservableCollection<LibraryAdapter> SelectedMixtureLibraries
        {
            get { return _selectedMixtureLibs; }
            set
            {
                _selectedMixtureLibs = value;
                OnPropertyChanged("SelectedMixtureLibraries");
            }
        }

        public ObservableCollection<LibraryAdapter> SelectedIndentificationSpectra
        {
            get { return _selectedIndentificationSpectra; }
            set
            {
                _selectedIndentificationSpectra = value;
                OnPropertyChanged("SelectedIndentificationSpectra");
            }
        }

        public ObservableCollection<LibraryAdapter> SelectedMixtureMatchSpectra
        {
            get { return _selectedMixtureMatchSpectra; }
            set
            {
                _selectedMixtureMatchSpectra = value;
                OnPropertyChanged("SelectedMixtureMatchSpectra");
            }
        }

        public bool IsEdit
        {
            get { return _isEdit; }
            set
            {
                _isEdit = value;
                OnPropertyChanged("IsEdit");
            }
        }

        public SpectrometerViewModel SpectrometerVm { get; set; }
        /// <summary>
        /// Reads the controller from the compliance singleton on every access and caches it in
        /// _opController as a side effect.
        /// </summary>
        private OpController OpController
        {
            get
            {
                return _opController = ComplianceController.Singleton().OpController;
            }
        }

        public string CantSaveMessage
        {
            get { return _cantSaveMessage; }
            set
            {
                _cantSaveMessage = value;
                OnPropertyChanged("CantSaveMessage");
            }
        }

        public bool IdentificationAddClearEnabled
        {
            get { return _identificationAddClearEnabled; }
            set
            {
                _identificationAddClearEnabled = value;
                OnPropertyChanged("IdentificationAddClearEnabled");
            }
        }

        public bool TrainingAddClearEnabled
        {
            get { return _trainingAddClearEnabled; }
            set
            {
                _trainingAddClearEnabled = value;
                OnPropertyChanged("TrainingAddClearEnabled");
            }
        }

        public WpfCheckBoxWithLabelDecorator VerificationCheckboxDecorator
        {
            get { return _verificationCheckboxDecorator; }
            set
            {
                _verificationCheckboxDecorator = value;
                OnPropertyChanged("VerificationCheckboxDecorator");
            }
        }

        public WpfCheckBoxWithLabelDecorator IdentificationCheckboxDecorator
        {
            get { return _identificationCheckboxDecorator; }
            set
            {
                _identificationCheckboxDecorator = value;
                OnPropertyChanged("IdentificationCheckboxDecorator");
            }
        }

        public WpfCheckBoxWithLabelDecorator MixtureAnalysisCheckboxDecorator
        {
            get { return _mixtureAnalysisCheckbox; }
            set
            {
                _mixtureAnalysisCheckbox = value;
                OnPropertyChanged("MixtureAnalysisCheckboxDecorator");
            }
        }

        public WpfTextDecorator ConfidenceIntervalDecorator
        {
            get { return _confidenceIntervalDecorator; }
            set
            {
                _confidenceIntervalDecorator = value;
                OnPropertyChanged("ConfidenceIntervalDecorator");
            }
        }

        public WpfTextDecorator ThresholdIntervalDecorator
        {
            get { return _thresholdIntervalDecorator; }
            set
            {
                _thresholdIntervalDecorator = value;
                OnPropertyChanged("ThresholdIntervalDecorator");
            }
        }

        public WpfTextDecorator TrainingSetDecorator
        {
            get { return _trainingSetDecorator; }
            set
            {
                _trainingSetDecorator = value;
                OnPropertyChanged("TrainingSetDecorator");
            }
        }

        public WpfTextDecorator IdentificationSetDecorator
        {
            get { return _identificationSetDecorator; }
            set
            {
                _identificationSetDecorator = value;
                OnPropertyChanged("IdentificationSetDecorator");
            }
        }

        public ObservableCollection<LibraryAdapter> SelectedTrainingSet
        {
            get { return _selectedTrainingSet; }
            set
            {
                _selectedTrainingSet = value;
                OnPropertyChanged("SelectedTrainingSet");
            }
        }

        public ObservableCollection<LibraryAdapter> SamplesAvailableList { get; set; }

        public ObservableCollection<LibraryAdapter> TrainingSetsAvailableList
        {
            get { return _trainingSetsAvailableList; }
            set
            {
                _trainingSetsAvailableList = value;
                OnPropertyChanged("TrainingSetsAvailableList");
            }
        }

        public ObservableCollection<LibraryAdapter> AvailableAndStandardIdentList
        {
            get { return _availableAndStandardIdentList; }
            set
            {
                _availableAndStandardIdentList = value;
                OnPropertyChanged("AvailableAndStandardIdentList");
            }
        }

        public ObservableCollection<LibraryAdapter> AvailableAndStandardMixtureList
        {
            get { return _availableAndStandardMixture; }
            set
            {
                _availableAndStandardMixture = value;
                OnPropertyChanged("AvailableAndStandardMixtureList");
            }
        }

        /// <summary>
        /// Exposes the confidence level while the field stores its complement. Example: setting .95
        /// stores about 0.05, and reading returns 1 minus the stored value.
        /// </summary>
        public double SelectedConfidenceInterval
        {
            get { return 1d - _confidenceInterval; }
            set
            {
                _confidenceInterval = 1d - value;
                OnPropertyChanged("SelectedConfidenceInterval");
            }
        }

        public List<double> AvailableConfidenceIntervals { get; set; }

        public double ThresholdValue
        {
            get { return _thresholdValue; }
            set
            {
                _thresholdValue = value;
                OnPropertyChanged("ThresholdValue");
            }
        }

        public bool EngineeringMode { get; set; }

        public WpfTextDecorator NameLabel
        {
            get { return _nameLabel; }
            set
            {
                _nameLabel = value;
                OnPropertyChanged("NameLabel");
            }
        }

        public WpfTextDecorator PrefixLabel
        {
            get { return _prefixLabel; }
            set
            {
                _prefixLabel = value;
                OnPropertyChanged("PrefixLabel");
            }
        }

        public WpfTextDecorator CurrentOpVersionLabel { get; private set; }

        public WpfTextDecorator CurrentOpVersionBox { get; private set; }

        public WpfTextDecorator CurrentOpLastModifiedLabel { get; private set; }

        public WpfTextDecorator CurrentOpLastModifiedBox { get; private set; }

        public WpfTextDecorator CurrentOpGuidLabel { get; private set; }

        public WpfTextDecorator CurrentOpGuidBox { get; private set; }

        public WpfTextDecorator LaserPowerLabel
        {
            get { return _laserPowerLabel; }
            set
            {
                _laserPowerLabel = value;
                OnPropertyChanged("LaserPowerLabel");
            }
        }

        public WpfTextDecorator IntegrationTimeLabel
        {
            get { return _integrationTimeLabel; }
            set
            {
                _integrationTimeLabel = value;
                OnPropertyChanged("IntegrationTimeLabel");
            }
        }

        public WpfTextDecorator AutoIntegrationCheckboxLabel
        {
            get { return _autoIntegrationCheckboxLabel; }
            set
            {
                _autoIntegrationCheckboxLabel = value;
                OnPropertyChanged("AutoIntegrationCheckboxLabel");
            }
        }

        public WpfTextDecorator DescriptionLabel
        {
            get { return _descriptionLabel; }
            set
            {
                _descriptionLabel = value;
                OnPropertyChanged("DescriptionLabel");
            }
        }

        public WpfTextBoxDecorator NameBox
        {
            get { return _nameBox; }
            set
            {
                _nameBox = value;
                OnPropertyChanged("NameBox");
            }
        }

        public WpfTextBoxDecorator PrefixBox
        {
            get { return _prefixBox; }
            set
            {
                _prefixBox = value;
                OnPropertyChanged("PrefixBox");
            }
        }

        public int LaserPower
        {
            get { return _laserPower; }
            set
            {
                _laserPower = value;
                OnPropertyChanged("LaserPower");
            }
        }

        public float IntegrationTime
        {
            get { return _integrationTime; }
            set
            {
                _integrationTime = value;
                OnPropertyChanged("IntegrationTime");
            }
        }

        public bool AutoIntegrationEnabled
        {
            // Shares one field with IntegrationEnabled, and both report false when IsEdit is
            // false. A read-only procedure therefore shows neither control as enabled, whatever
            // the stored setting is.
            get { return _autoIntegrationEnabled && IsEdit; }
            set
            {
                _autoIntegrationEnabled = value;
                // Raises change for the twin property too, because setting either one flips the
                // other's value.
                OnNamedPropertyChanged("IntegrationEnabled");
                OnPropertyChanged("AutoIntegrationEnabled");
            }
        }

        public bool IntegrationEnabled
        {
            // Logical inverse of AutoIntegrationEnabled, apart from the IsEdit gate: setting it
            // true turns auto integration off.
            get { return !_autoIntegrationEnabled && IsEdit; }
            set
            {
                _autoIntegrationEnabled = !value;
                OnNamedPropertyChanged("AutoIntegrationEnabled");
                OnPropertyChanged("IntegrationEnabled");
            }
        }

        public WpfTextBoxDecorator DescriptionBox
        {
            get { return _descriptionBox; }
            set
            {
                _descriptionBox = value;
                OnPropertyChanged("DescriptionBox");
            }
        }

        public WpfTextBoxDecorator BarCodeText
        {
            get { return _barCodeText; }
            set
            {
                _barCodeText = value;
                OnPropertyChanged("BarCodeText");
            }
        }

        public WpfCheckBoxWithLabelDecorator OpSelectSubstringCheckboxDecorator
        {
            get { return _opSelectSubstringCheckboxDecorator; }
            set
            {
                _opSelectSubstringCheckboxDecorator = value;
                OnPropertyChanged("OpSelectSubstringCheckboxDecorator");
            }
        }

        /// <summary>
        /// Each position, length and count setter in this group reruns the matching Update method,
        /// so its example preview follows the spinner value immediately.
        /// </summary>
        public int OpSelectStartPosition
        {
            get { return _opSelectStartPosition; }
            set
            {
                _opSelectStartPosition = value;
                OnPropertyChanged("OpSelectStartPosition");
                UpdateOpSelectExample();
            }
        }

        public int OpSelectStartLength
        {
            get { return _opSelectStartLength; }
            set
            {
                _opSelectStartLength = value;
                OnPropertyChanged("OpSelectStartLength");
                UpdateOpSelectExample();
            }
        }

        public WpfTextDecorator OpSelectExample
        {
            get { return _opSelectExample; }
            set
            {
                _opSelectExample = value;
                OnPropertyChanged("OpSelectExample");
            }
        }

        public WpfCheckBoxWithLabelDecorator OpSelectDelimiterCheckboxDecorator
        {
            get { return _opSelectDelimiterCheckboxDecorator; }
            set
            {
                _opSelectDelimiterCheckboxDecorator = value;
                OnPropertyChanged("OpSelectDelimiterCheckboxDecorator");
            }
        }

        public WpfTextBoxDecorator OpSelectDelimiter
        {
            get { return _opSelectDelimiter; }
            set
            {
                _opSelectDelimiter = value;
                OnPropertyChanged("OpSelectDelimiter");
            }
        }

        public int OpSelectDelimiterCount
        {
            get { return _opSelectDelimiterCount; }
            set
            {
                _opSelectDelimiterCount = value;
                OnPropertyChanged("OpSelectDelimiterCount");
                UpdateOpSelectExample();
            }
        }

        public WpfTextBoxDecorator OpSelectMatchStringBox
        {
            get { return _opSelectMatchStringBox; }
            set
            {
                _opSelectMatchStringBox = value;
                OnPropertyChanged("OpSelectMatchStringBox");
            }
        }

        public WpfCheckBoxWithLabelDecorator BatchIdFullStringCheckboxDecorator
        {
            get { return _batchFullStringCheckboxDecorator; }
            set
            {
                _batchFullStringCheckboxDecorator = value;
                OnPropertyChanged("BatchIdFullStringCheckboxDecorator");
            }
        }

        public WpfCheckBoxWithLabelDecorator BatchIdSubstringCheckboxDecorator
        {
            get { return _batchSubstringCheckboxDecorator; }
            set
            {
                _batchSubstringCheckboxDecorator = value;
                OnPropertyChanged("BatchIdSubstringCheckboxDecorator");
            }
        }

        /// <summary>
        /// Batch-id substring start, 1-based like the other positions. Setting it refreshes
        /// BarcodeBatchIdExample through UpdateBatchName.
        /// </summary>
        public int BarcodeBatchIdPosition
        {
            get { return _barcodeBatchStartPosition; }
            set
            {
                _barcodeBatchStartPosition = value;
                OnPropertyChanged("BarcodeBatchIdPosition");
                UpdateBatchName();
            }
        }

        public int BarcodeBatchIdStartLength
        {
            get { return _barcodeBatchStartLength; }
            set
            {
                _barcodeBatchStartLength = value;
                OnPropertyChanged("BarcodeBatchIdStartLength");
                UpdateBatchName();
            }
        }

        public WpfTextDecorator BarcodeBatchIdExample
        {
            get { return _barcodeBatchExample; }
            set
            {
                _barcodeBatchExample = value;
                OnPropertyChanged("BarcodeBatchIdExample");
            }
        }

        public WpfCheckBoxWithLabelDecorator BatchIdStringDelimiterCheckboxDecorator
        {
            get { return _batchStringDelimiterCheckboxDecorator; }
            set
            {
                _batchStringDelimiterCheckboxDecorator = value;
                OnPropertyChanged("BatchIdStringDelimiterCheckboxDecorator");
            }
        }

        public WpfTextBoxDecorator BarcodeBatchIdDelimiter
        {
            get { return _barcodeBatchDelimiter; }
            set
            {
                _barcodeBatchDelimiter = value;
                OnPropertyChanged("BarcodeBatchIdDelimiter");
            }
        }

        public int BarcodeBatchDelimiterCount
        {
            get { return _barcodeBatchDelimiterCount; }
            set
            {
                _barcodeBatchDelimiterCount = value;
                OnPropertyChanged("BarcodeBatchDelimiterCount");
                UpdateBatchName();
            }
        }

        public WpfCheckBoxWithLabelDecorator ContainerFullStringCheckboxDecorator
        {
            get { return _containerFullStringCheckboxDecorator; }
            set
            {
                _containerFullStringCheckboxDecorator = value;
                OnPropertyChanged("ContainerFullStringCheckboxDecorator");
            }
        }

        public WpfCheckBoxWithLabelDecorator ContainerSubstringCheckboxDecorator
        {
            get { return _containerSubstringCheckboxDecorator; }
            set
            {
                _containerSubstringCheckboxDecorator = value;
                OnPropertyChanged("ContainerSubstringCheckboxDecorator");
            }
        }

        /// <summary>
        /// Container substring start, 1-based. Setting it refreshes BarcodeContainerExample through
        /// UpdateContainerName.
        /// </summary>
        public int BarcodeContainerPosition
        {
            get { return _barcodecontainerStartPosition; }
            set
            {
                _barcodecontainerStartPosition = value;
                OnPropertyChanged("BarcodeContainerPosition");
                UpdateContainerName();
            }
        }

        public int BarcodeContainerStartLength
        {
            get { return _barcodecontainerStartLength; }
            set
            {
                _barcodecontainerStartLength = value;
                OnPropertyChanged("BarcodeContainerStartLength");
                UpdateContainerName();
            }
        }

        public WpfTextDecorator BarcodeContainerExample
        {
            get { return _barcodecontainerExample; }
            set
            {
                _barcodecontainerExample = value;
                OnPropertyChanged("BarcodeContainerExample");
            }
        }

        public WpfCheckBoxWithLabelDecorator ContainerStringDelimiterCheckboxDecorator
        {
            get { return _containerStringDelimiterCheckboxDecorator; }
            set
            {
                _containerStringDelimiterCheckboxDecorator = value;
                OnPropertyChanged("ContainerStringDelimiterCheckboxDecorator");
            }
        }

        public WpfTextBoxDecorator BarcodeContainerDelimiter
        {
            get { return _barcodecontainerDelimiter; }
            set
            {
                _barcodecontainerDelimiter = value;
                OnPropertyChanged("BarcodeContainerDelimiter");
            }
        }

        public int BarcodeContainerDelimiterCount
        {
            get { return _barcodecontainerDelimiterCount; }
            set
            {
                _barcodecontainerDelimiterCount = value;
                OnPropertyChanged("BarcodeContainerDelimiterCount");
                UpdateContainerName();
            }
        }

        public WpfCheckBoxWithLabelDecorator LotIdFullStringCheckboxDecorator
        {
            get { return _lotIdFullStringCheckboxDecorator; }
            set
            {
                _lotIdFullStringCheckboxDecorator = value;
                OnPropertyChanged("LotIdFullStringCheckboxDecorator");
            }
        }

        public WpfCheckBoxWithLabelDecorator LotIdSubstringCheckboxDecorator
        {
            get { return _lotIdSubstringCheckboxDecorator; }
            set
            {
                _lotIdSubstringCheckboxDecorator = value;
                OnPropertyChanged("LotIdSubstringCheckboxDecorator");
            }
        }

        /// <summary>
        /// Lot-id substring start, 1-based. Setting it refreshes LotIdExample through UpdateLotId.
        /// </summary>
        public int LotIdStartPosition
        {
            get { return _lotIdStartPosition; }
            set
            {
                _lotIdStartPosition = value;
                OnPropertyChanged("LotIdStartPosition");
                UpdateLotId();
            }
        }

        public int LotIdStartLength
        {
            get { return _lotIdStartLength; }
            set
            {
                _lotIdStartLength = value;
                OnPropertyChanged("LotIdStartLength");
                UpdateLotId();
            }
        }

        public WpfTextDecorator LotIdExample
        {
            get { return _lotIdExample; }
            set
            {
                _lotIdExample = value;
                OnPropertyChanged("LotIdExample");
            }
        }

        public WpfCheckBoxWithLabelDecorator LotIdDelimiterCheckboxDecorator
        {
            get { return _lotIdDelimiterCheckboxDecorator; }
            set
            {
                _lotIdDelimiterCheckboxDecorator = value;
                OnPropertyChanged("LotIdDelimiterCheckboxDecorator");
            }
        }

        public WpfTextBoxDecorator LotIdDelimiter
        {
            get { return _lotIdDelimiter; }
            set
            {
                _lotIdDelimiter = value;
                OnPropertyChanged("LotIdDelimiter");
            }
        }

        public int LotIdDelimiterCount
        {
            get { return _lotIdDelimiterCount; }
            set
            {
                _lotIdDelimiterCount = value;
                OnPropertyChanged("LotIdDelimiterCount");
                UpdateLotId();
            }
        }

        /// <summary>
        /// Edit is enabled when anything is selected. UpDateOPManagerButtonEnabled raises change
        /// for it, because the view cannot observe the plain list.
        /// </summary>
        public bool EditOpEnabled
        {
            get { return _selectedOperatingProcedures != null && _selectedOperatingProcedures.Any(); }
        }

        /// <summary>
        /// True when at least one selected procedure is unsigned (signature level 0). ArchiveOp
        /// archives only those unsigned entries when signed ones are mixed in.
        /// </summary>
        public bool ArchiveEnabled
        {
            get
            {
                if (_selectedOperatingProcedures != null && _selectedOperatingProcedures.Any())
                {
                    return _selectedOperatingProcedures.Any(x => x.SignatureLevel == 0);
                }
                return false;
            }
        }

        /// <summary>
        /// Level-one signing is offered unless the current procedure is already at level 2.
        /// </summary>
        public bool CanSignLevelOne
        {
            get { return _currentOp != null && _currentOp.SignatureLevel != 2; }
        }

        /// <summary>
        /// Level-two signing needs an existing signature, so a level of 0 hides it.
        /// </summary>
        public bool CanSignLevelTwo
        {
            get { return _currentOp != null && _currentOp.SignatureLevel > 0; }
        }

        /// <summary>
        /// Archive is visible to everyone unless the password configuration restricts it to admins.
        /// In that case an admin must be logged in. RefreshItemsHandler re-raises this property
        /// after each login.
        /// </summary>
        public bool ArchiveVisible
        {
            get
            {
                if (!ComplianceController.Singleton().SystemConfigurationController.PasswordConfiguration.AdminOnlyArchive)
                {
                    return true;
                }
                return ComplianceController.Singleton().UsersController.Admin != null;
            }
        }

        /// <summary>
        /// Builds every decorator once, in an order the property setters depend on. The position,
        /// length and count setters call Update methods that read the checkbox decorators and
        /// BarCodeText, so those are created first.
        /// </summary>
        private void InitUi()
        {
            OpManagerUc = new OperatingProcedureManagerUc { DataContext = this };
            OpViewerUc = new OperatingProcedureViewerUc { DataContext = this };
            // These four confidence levels are the only values UpdateUi restores from a stored
            // procedure. Any other stored value falls back to .99.
            AvailableConfidenceIntervals = new List<double> { .99, .975, .95, .9 };
            OnNamedPropertyChanged("AvailableConfidenceIntervals");
            SelectedConfidenceInterval = .99;
            ThresholdValue = .85;
            AutoIntegrationCheckboxLabel = new WpfTextDecorator { FontWeight = FontWeights.Normal, Text = ViewModelStrings.AUTO_INTEGRATION };
            AutoIntegrationEnabled = false;
            IntegrationTimeLabel = new WpfTextDecorator { FontWeight = FontWeights.Normal, Text = ViewModelStrings.INTEGRATION_TIME };
            IntegrationTime = 0.2f;
            LaserPowerLabel = new WpfTextDecorator { FontWeight = FontWeights.Normal, Text = ViewModelStrings.LASER_POWER_LEVEL };
            LaserPower = 5;
            AveragesLabel = new WpfTextDecorator { FontWeight = FontWeights.Normal, Text = ViewModelStrings.AVERAGES };
            Averages = 1;
            SmartTipLabel = new WpfTextDecorator { FontWeight = FontWeights.Normal, Text = ViewModelStrings.SMART_TIP };
            // The first entry is the no-attachment tip. ResetAcquisitionDefaults and UpdateUi
            // reset the selection by index 0, so it must stay first.
            SmartTipAvailableList = new ObservableCollection<SmartTipInfo>();
            SmartTipSelected = new SmartTipInfo(AttachmentTipTypes.NoAttachment);
            SmartTipAvailableList.Add(SmartTipSelected);
            SmartTipAvailableList.Add(new SmartTipInfo(AttachmentTipTypes.RATTip));
            SmartTipAvailableList.Add(new SmartTipInfo(AttachmentTipTypes.FibinaceTip));
            SmartTipAvailableList.Add(new SmartTipInfo(AttachmentTipTypes.RedVialSolutionAdapter));
            SmartTipAvailableList.Add(new SmartTipInfo(AttachmentTipTypes.BluteVialSolutionAdapter));
            SmartTipAvailableList.Add(new SmartTipInfo(AttachmentTipTypes.GreenVialSolutionAdapter));
            PrefixLabel = new WpfTextDecorator { FontWeight = FontWeights.Normal, Text = ViewModelStrings.DEFAULT_SAMPLE_NAME };
            PrefixBox = new WpfTextBoxDecorator();
            // UpdateUi recreates this decorator and the identification and mixture decorators,
            // which leaves every checkbox unchecked before a procedure is loaded.
            VerificationCheckboxDecorator = new WpfCheckBoxWithLabelDecorator
            {
                TextDecorator =
                {
                    Text = ViewModelStrings.VERIFICATION,
                    FontWeight = FontWeights.Normal
                }
            };

            IdentificationCheckboxDecorator = new WpfCheckBoxWithLabelDecorator
            {
                TextDecorator =
                {
                    Text = ViewModelStrings.IDENTIFICATION,
                    FontWeight = FontWeights.Normal
                }
            };
            MixtureAnalysisCheckboxDecorator = new WpfCheckBoxWithLabelDecorator
            {
                TextDecorator =
                {
                    Text = ViewModelStrings.MixtureIdentification
                }
            };
            NameLabel = new WpfTextDecorator { FontWeight = FontWeights.Normal, Text = ViewModelStrings.OP_NAME };
            // Name and description both use the generic-name validator. The name also feeds the
            // Guid that SaveOp derives, so the text entered here determines the procedure's
            // identity.
            NameBox = new WpfTextBoxDecorator
            {
                ValidateTextFunc = Compliance.Rules.ValidateGenericName,
                ValidateTextMessage = Compliance.Resources.ComplianceWpfStrings.InvalidEntry
            };
            DescriptionLabel = new WpfTextDecorator { FontWeight = FontWeights.Normal, Text = ViewModelStrings.DESCRIPTION };
            DescriptionBox = new WpfTextBoxDecorator
            {
                ValidateTextFunc = Compliance.Rules.ValidateGenericName,
                ValidateTextMessage = Compliance.Resources.ComplianceWpfStrings.InvalidEntry
            };

            CurrentOpVersionLabel = new WpfTextDecorator { FontWeight = FontWeights.Normal, Text = OPStrings.Version };
            CurrentOpVersionBox = new WpfTextDecorator();
            CurrentOpLastModifiedLabel = new WpfTextDecorator { FontWeight = FontWeights.Normal, Text = OPStrings.LastModified };
            CurrentOpLastModifiedBox = new WpfTextDecorator();
            CurrentOpGuidLabel = new WpfTextDecorator { FontWeight = FontWeights.Normal, Text = OPStrings.Guid };
            CurrentOpGuidBox = new WpfTextDecorator();
            ConfidenceIntervalDecorator = new WpfTextDecorator { Text = ViewModelStrings.CONFIDENCE_INTERVAL, FontWeight = FontWeights.Normal };
            TrainingSetDecorator = new WpfTextDecorator { Text = ViewModelStrings.SELECTED_TRAINING_SET, FontWeight = FontWeights.Normal, Foreground = Brushes.DarkGray };
            _selectedTrainingSet = new ObservableCollection<LibraryAdapter>();
            ThresholdIntervalDecorator = new WpfTextDecorator { Text = ViewModelStrings.PEARSON_CORRELATION, FontWeight = FontWeights.Normal };
            IdentificationSetDecorator = new WpfTextDecorator { Text = ViewModelStrings.SELECTED_LIBRARIES, FontWeight = FontWeights.Normal, Foreground = Brushes.DarkGray };
            BarCodeText = new WpfTextBoxDecorator();
            // Each rule checkbox has an OnChecked hook that unchecks its siblings and refreshes
            // the preview, which keeps at most one extraction mode active per barcode field.
            OpSelectSubstringCheckboxDecorator = new WpfCheckBoxWithLabelDecorator
            {
                TextDecorator = { Text = ViewModelStrings.Substring, FontWeight = FontWeights.Normal },
                CheckBoxDecorator = { OnChecked = OpSelectSubOnChecked }
            };
            OpSelectDelimiterCheckboxDecorator = new WpfCheckBoxWithLabelDecorator
            {
                TextDecorator = { Text = ViewModelStrings.Delimiter, FontWeight = FontWeights.Normal },
                CheckBoxDecorator = { OnChecked = OpSelectDelimiterOnChecked }

            };
            BatchIdFullStringCheckboxDecorator = new WpfCheckBoxWithLabelDecorator
            {
                TextDecorator = { Text = ViewModelStrings.FullString, FontWeight = FontWeights.Normal },
                CheckBoxDecorator = { OnChecked = SampleNameFullOnChecked }

            };
            BatchIdSubstringCheckboxDecorator = new WpfCheckBoxWithLabelDecorator
            {
                TextDecorator = { Text = ViewModelStrings.Substring, FontWeight = FontWeights.Normal },
                CheckBoxDecorator = { OnChecked = SampleNameSubOnChecked }

            };
            BatchIdStringDelimiterCheckboxDecorator = new WpfCheckBoxWithLabelDecorator
            {
                TextDecorator = { Text = ViewModelStrings.Delimiter, FontWeight = FontWeights.Normal },
                CheckBoxDecorator = { OnChecked = SampleNameDelimiterOnChecked }

            };
            ContainerFullStringCheckboxDecorator = new WpfCheckBoxWithLabelDecorator
            {
                TextDecorator = { Text = ViewModelStrings.FullString, FontWeight = FontWeights.Normal },
                CheckBoxDecorator = { OnChecked = ContainerFullOnChecked }

            };
            ContainerSubstringCheckboxDecorator = new WpfCheckBoxWithLabelDecorator
            {
                TextDecorator = { Text = ViewModelStrings.Substring, FontWeight = FontWeights.Normal },
                CheckBoxDecorator = { OnChecked = ContainerSubOnChecked }

            };
            ContainerStringDelimiterCheckboxDecorator = new WpfCheckBoxWithLabelDecorator
            {
                TextDecorator = { Text = ViewModelStrings.Delimiter, FontWeight = FontWeights.Normal },
                CheckBoxDecorator = { OnChecked = ContainerDelimiterOnChecked }

            };
            LotIdFullStringCheckboxDecorator = new WpfCheckBoxWithLabelDecorator
            {
                TextDecorator = { Text = ViewModelStrings.FullString, FontWeight = FontWeights.Normal },
                CheckBoxDecorator = { OnChecked = LotIdFullOnChecked }

            };
            LotIdSubstringCheckboxDecorator = new WpfCheckBoxWithLabelDecorator
            {
                TextDecorator = { Text = ViewModelStrings.Substring, FontWeight = FontWeights.Normal },
                CheckBoxDecorator = { OnChecked = LotIdSubOnChecked }

            };
            LotIdDelimiterCheckboxDecorator = new WpfCheckBoxWithLabelDecorator
            {
                TextDecorator = { Text = ViewModelStrings.Delimiter, FontWeight = FontWeights.Normal },
                CheckBoxDecorator = { OnChecked = LotIdDelimiterOnChecked }
            };




            // While none of the rule boxes is checked, the Update methods triggered by these
            // setters change nothing. The example decorators can therefore be created after the
            // positions are set.
            OpSelectStartPosition = _SELECTION_DEFAULT_POSITION;
            OpSelectStartLength = _SELECTION_DEFAULT_LENGTH;
            OpSelectExample = new WpfTextDecorator { Text = ViewModelStrings.ExOpSelect, FontWeight = FontWeights.Normal };
            OpSelectDelimiter = new WpfTextBoxDecorator() { FontWeight = FontWeights.Normal };
            OpSelectDelimiterCount = _BARCODE_DEFAULT_SEGMENT;
            OpSelectMatchStringBox = new WpfTextBoxDecorator();

            BarcodeBatchIdPosition = _SELECTION_DEFAULT_POSITION;
            BarcodeBatchIdStartLength = _SELECTION_DEFAULT_LENGTH;
            BarcodeBatchIdExample = new WpfTextDecorator { Text = ViewModelStrings.ExSampleName, FontWeight = FontWeights.Normal };
            BarcodeBatchIdDelimiter = new WpfTextBoxDecorator() { FontWeight = FontWeights.Normal };
            BarcodeBatchDelimiterCount = _BARCODE_DEFAULT_SEGMENT;

            BarcodeContainerPosition = _SELECTION_DEFAULT_POSITION;
            BarcodeContainerStartLength = _SELECTION_DEFAULT_LENGTH;
            BarcodeContainerExample = new WpfTextDecorator { Text = ViewModelStrings.ExContainer, FontWeight = FontWeights.Normal };
            BarcodeContainerDelimiter = new WpfTextBoxDecorator() { FontWeight = FontWeights.Normal };
            BarcodeContainerDelimiterCount = _BARCODE_DEFAULT_SEGMENT;

            LotIdStartPosition = _SELECTION_DEFAULT_POSITION;
            LotIdStartLength = _SELECTION_DEFAULT_LENGTH;
            LotIdExample = new WpfTextDecorator { Text = ViewModelStrings.ExLotId, FontWeight = FontWeights.Normal };
            LotIdDelimiter = new WpfTextBoxDecorator() { FontWeight = FontWeights.Normal };
            LotIdDelimiterCount = _BARCODE_DEFAULT_SEGMENT;

            // Called with NameEditEnabled still false, so the name box keeps its empty text and
            // only receives the watermark.
            ResetAcquisitionDefaults(new object());
        }

        /// <summary>
        /// Only ScanBarcodeCommand has a CanExecute here. SaveCurrentOpCommand gets CanSaveOp when
        /// NewOp or EditOp create it, and the popup commands are assigned just before each popup
        /// opens.
        /// </summary>
        private void InitRelayCommands()
        {
            SelectTrainingSetCommand = new RelayCommand<object>(SelectTrainingSet);
            ArchiveOpCommand = new RelayCommand<object>(ArchiveOp);
            NewOpCommand = new RelayCommand<object>(NewOp);
            EditOpCommand = new RelayCommand<object>(EditOp);
            CancelOpEditCommand = new RelayCommand<object>(CancelOpEdit);
            SignOp1Command = new RelayCommand<object>(SignLevelOne);
            SignOp2Command = new RelayCommand<object>(SignLevelTwo);
            SaveAsCommand = new RelayCommand<object>(SaveAs);
            ViewSignaturesCommand = new RelayCommand<object>(ViewSignatures);
            WithdrawSignaturesCommand = new RelayCommand<object>(WithdrawSignatures);
            SetOpToSyncCommand = new RelayCommand<object>(SetOpToSync);
            LaunchIndentificationSamplesSelectionCommand = new RelayCommand<object>(LaunchIdentificationSamplesListWindow);
            LaunchTrainingSampleSelectionCommand = new RelayCommand<object>(LaunchTrainingSampleListWindow);
            LaunchMixtureLibsSelectionCommand = new RelayCommand<object>(LaunchMixtureWindow);
            ResetAcquisitionDefaultsCommand = new RelayCommand<object>(ResetAcquisitionDefaults);
            SelectedLibrariesToRemoveChangedCommand = new RelayCommand<object>(SelectedLibrariesChanged);
            SelectedMixtureLibsToRemoveChangedCommand = new RelayCommand<object>(SelectedMixtureLibrariesChanged);
            RemoveSelectedLibrariesCommand = new RelayCommand<object>(RemoveSelectedLibraries);
            RemoveSelectedMixtureLibrariesCommand = new RelayCommand<object>(RemoveSelectedMixtureLibs);
            RemoveSelectedTrainingSetCommand = new RelayCommand<object>(RemoveSelectedTrainingSet);
            ImportOperatingProcedure = new RelayCommand<object>(Import);
            ExportOperatingProcedure = new RelayCommand<object>(Export);
            SelectedOperatingProceduresChangedCommand = new RelayCommand<object>(SelectedOperatingProceduresChanged);
            SelectedRightClickChangedCommand = new RelayCommand<object>(SelectedRightClickChanged);
            GenerateReportCommand = new RelayCommand<object>(GenerateReport);
            ScanBarcodeCommand = new RelayCommand<object>(ScanBarcode, CanScanBarcode);
    }

        private void SelectedOperatingProceduresChanged(object param)
        {

            // The grid passes its selected items, which CellConvertor turns into adapters. The
            // first one becomes _currentOp. An empty selection leaves _currentOp pointing at the
            // previous procedure.
            _selectedOperatingProcedures = ConvertViewItems.CellConvertor<OpAdapter>(param);
            if (_selectedOperatingProcedures.Any())
            {
                _currentOp = _selectedOperatingProcedures.First();
            }
            // The view binds to computed properties that cannot observe the list, so their change
            // notifications are raised by hand.
            UpDateOPManagerButtonEnabled();
        }

        /// <summary>
        /// A right-click replaces the whole selection with the clicked row, so menu actions such as
        /// Archive apply to that row alone. A non-adapter parameter leaves the selection empty.
        /// </summary>
        private void SelectedRightClickChanged(object param)
        {
            _currentOp = param as OpAdapter;
            _selectedOperatingProcedures.Clear();
            if (_currentOp != null)
            {
                _selectedOperatingProcedures.Add(_currentOp);
            }

            UpDateOPManagerButtonEnabled();
            // The signing menu entries depend on _currentOp, which a right-click can change
            // without a normal selection change.
            OnNamedPropertyChanged("CanSignLevelOne");
            OnNamedPropertyChanged("CanSignLevelTwo");
        }

        /// <summary>
        /// Clearing the training set marks verification as changed, so isEditDirty reports the edit
        /// even though SelectedTrainingSet is now just empty.
        /// </summary>
        private void RemoveSelectedTrainingSet(object obj)
        {
            _VerificationSampleChanged = true;
            SelectedTrainingSet = new ObservableCollection<LibraryAdapter>();
        }


        /// <summary>
        /// Removes each highlighted library from the procedure's identification list and flags the
        /// change for isEditDirty. The flag is set even when nothing is highlighted.
        /// </summary>
        private void RemoveSelectedLibraries(object obj)
        {
            if (SelectedLibraries != null)
            {
                _IdentificationSampleChanged = true;
                foreach (var library in SelectedLibraries)
                {
                    SelectedIndentificationSpectra.Remove(library);
                }
            }
        }

        /// <summary>
        /// Mixture counterpart of RemoveSelectedLibraries. It works on the highlighted mixture rows
        /// and SelectedMixtureMatchSpectra.
        /// </summary>
        private void RemoveSelectedMixtureLibs(object o)
        {
            if (SelectedMixtureLibraries != null)
            {
                _mixtureMatchSampleChanged = true;
                foreach (var library in SelectedMixtureLibraries)
                {
                    SelectedMixtureMatchSpectra.Remove(library);
                }
            }
        }

        /// <summary>
        /// The list control passes its SelectedItems as an IList. The items are copied into a new
        /// collection so that later removals from the procedure list do not change the collection
        /// being looped over.
        /// </summary>
        private void SelectedLibrariesChanged(object obj)
        {
            if (obj != null)
            {
                var items = (IList)obj;
                SelectedLibraries = new ObservableCollection<LibraryAdapter>();
                foreach (LibraryAdapter sample in items)
                {
                    SelectedLibraries.Add(sample);
                }
            }
        }

        /// <summary>
        /// Copies the highlighted mixture rows in the same way as SelectedLibrariesChanged.
        /// </summary>
        private void SelectedMixtureLibrariesChanged(object obj)
        {
            if (obj != null)
            {
                var items = (IList)obj;
                SelectedMixtureLibraries = new ObservableCollection<LibraryAdapter>();
                foreach (LibraryAdapter sample in items)
                {
                    SelectedMixtureLibraries.Add(sample);
                }
            }
        }

        /// <summary>
        /// Restores acquisition defaults. The name is cleared only while it is editable, so an
        /// existing procedure opened by EditOp keeps its locked name.
        /// </summary>
        private void ResetAcquisitionDefaults(object obj)
        {
            NameBox.Watermark = ViewModelStrings.DEFAULT_OP_NAME;
            if (NameEditEnabled)
            {
                NameBox.Text = "";
            }
            PrefixBox.Text = "";
            LaserPower = 5;
            IntegrationTime = 0.2f;
            Averages = 1;  //No Averaging
            AutoIntegrationEnabled = false; //checkbox
            DescriptionBox.Text = string.Empty;
            SmartTipSelected = SmartTipAvailableList[0]; //No tip
        }

        private void SelectTrainingSet(object obj)
        {
            _messageWindows.MksMessageOkay(ViewModelStrings.SELECT_TRAINING_SET, "", "");
        }

        /// <summary>
        /// Asks for credentials in a signature window and then has the controller withdraw the
        /// signatures on this procedure's Guid and version. The list reloads whether or not the
        /// dialog was confirmed.
        /// </summary>
        private void WithdrawSignatures(object param)
        {
            var opAdapter = param as OpAdapter;
            if (opAdapter != null)
            {
                // Constructed with 0 where the signing methods pass a user-level value.
                var signatureViewModel = new ComplianceWpf.WpfObjects.SignatureWindow(0)
                {
                    Height = 330,
                    Width = 220,
                    Owner = Application.Current.MainWindow,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                };

                // The controller is called only when the dialog returns true. The typed user name,
                // reason, comment and secure password come from the window's SignatureViewModel.
                if (signatureViewModel.ShowSignatureWindow())
                {
                    var sigViewModel = (ComplianceWpf.ViewModels.SignatureViewModel)signatureViewModel.DataContext;
                    _opController.
                        WithdrawSignatures(sigViewModel.UserNameDecorator.Text,
                        sigViewModel.Reason,
                        sigViewModel.CommentTextBoxDecorator.Text,
                        opAdapter.Op.Guid,
                        opAdapter.Op.Version,
                        sigViewModel.PasswordDecorator.PasswordBox.SecurePassword,
                        _messageWindows);
                }

                // Reloads the list so the new signature level appears in the grid and in the
                // button states.
                updateOpGuidItems();
            }
        }

        /// <summary>
        /// Reads every signature stored for the procedure's Guid and version, maps each to a
        /// SignatureAdapter, and shows them in a modal viewer.
        /// </summary>
        private void ViewSignatures(object param)
        {
            OpAdapter opAdapter = param as OpAdapter;
            if (opAdapter != null)
            {
                var signatureViewModel =
                    new ComplianceWpf.WpfObjects.SignatureViewerWindow(OpController.GetAllSignatures(opAdapter.Op.Guid, opAdapter.Op.Version)
                                                                            .Select(dbBaseSignature => new SignatureAdapter(dbBaseSignature.Level, dbBaseSignature.Created, dbBaseSignature.User, dbBaseSignature.UserName, dbBaseSignature.Reason, dbBaseSignature.Comment))
                                                                                .ToList());
                signatureViewModel.ShowDialog();
            }
        }

        /// <summary>
        /// First step of save-as. It reserves a new adapter, puts a copy of the chosen procedure
        /// into it, and opens the name dialog. SaveAsCurrentOp runs when that dialog's button is
        /// pressed.
        /// </summary>
        private void SaveAs(object param)
        {
            var opAdapter = param as OpAdapter;
            // Loads a fresh adapter for a new random Guid at version 1 before the parameter is
            // checked, so _currentOp is replaced even when no procedure was passed.
            _currentOp = OpController.Load(Guid.NewGuid(), 1, true);
            if (opAdapter != null)
            {
                var operatingProcedure = new OperatingProcedure();
                // Copy fills a separate OperatingProcedure, so edits made during save-as do not
                // touch the source adapter's procedure.
                operatingProcedure.Copy(opAdapter.Op);
                _currentOp.Op = operatingProcedure;

                // The dialog's button is wired to SaveAsCurrentOp, and its name box reuses the
                // generic-name validator that the main name box uses.
                _saveAsOpViewModel = new SaveAsOpViewModel(_mainWindow)
                {
                    ButtonCommand = new RelayCommand<object>(SaveAsCurrentOp)
                };
                _saveAsOpViewModel.UserNameDecorator.ValidateTextFunc = Compliance.Rules.ValidateGenericName;
                _saveAsOpViewModel.UserNameDecorator.ValidateTextMessage = Compliance.Resources.ComplianceWpfStrings.InvalidEntry;
                _saveAsOpViewModel.CreateAndLanuchWindow();
            }
        }

        /// <summary>
        /// Applies a level-one signature at the Chemist user level after the signature window is
        /// confirmed, then reloads the list.
        /// </summary>
        private void SignLevelOne(object param)
        {

            var opAdapter = param as OpAdapter;
            if (opAdapter != null)
            {
                var signatureViewModel = new ComplianceWpf.WpfObjects.SignatureWindow((int)(WpfComponents.Enums.UserLevels.Chemist))
                {
                    Height = 330,
                    Width = 220,
                    Owner = Application.Current.MainWindow,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                };

                if (signatureViewModel.ShowSignatureWindow())
                {
                    var sigViewModel = (ComplianceWpf.ViewModels.SignatureViewModel)signatureViewModel.DataContext;
                    _opController.
                        ApplySignature(
                        sigViewModel.UserNameDecorator.Text,
                        sigViewModel.Reason,
                        sigViewModel.CommentTextBoxDecorator.Text,
                        opAdapter.Op.Guid,
                        opAdapter.Op.Version,

                        sigViewModel.PasswordDecorator.PasswordBox.SecurePassword,
                        (int)WpfComponents.Enums.UserLevels.Chemist,
                        _messageWindows);
                }

                updateOpGuidItems();
            }
        }

        /// <summary>
        /// Same flow as SignLevelOne, at the TechnicalSpecialist user level.
        /// </summary>
        private void SignLevelTwo(object param)
        {
            var opAdapter = param as OpAdapter;
            if (opAdapter != null)
            {
                var signatureViewModel = new ComplianceWpf.WpfObjects.SignatureWindow((int)(WpfComponents.Enums.UserLevels.TechnicalSpecialist))
                {
                    Height = 330,
                    Width = 220,
                    Owner = Application.Current.MainWindow,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                };

                if (signatureViewModel.ShowSignatureWindow())
                {
                    var sigViewModel = (ComplianceWpf.ViewModels.SignatureViewModel)signatureViewModel.DataContext;
                    _opController.
                        ApplySignature(
                        sigViewModel.UserNameDecorator.Text,
                        sigViewModel.Reason,
                        sigViewModel.CommentTextBoxDecorator.Text,
                        opAdapter.Op.Guid,
                        opAdapter.Op.Version,
                        sigViewModel.PasswordDecorator.PasswordBox.SecurePassword,
                        (int)WpfComponents.Enums.UserLevels.TechnicalSpecialist,
                        _messageWindows);
                }

                updateOpGuidItems();
            }
        }


        /// <summary>
        /// Archives the selected procedures after confirmation. If any of them is signed, the
        /// question changes and only the unsigned ones are archived.
        /// </summary>
        private void ArchiveOp(object obj)
        {
            // Any non-zero signature level counts as signed. Example: selecting levels 0, 1 and 0
            // archives the two level-0 entries after the unsigned-only prompt.
            if (_selectedOperatingProcedures.Any(x =>
            {
                return x.SignatureLevel != 0;
            }))
            {
                if (_messageWindows.MksMessageOkayCancel(ViewModelStrings.ARCHIVE_OP, ViewModelStrings.OpDeleteUnsingedQuestion, ""))
                {

                    // ToList snapshots the unsigned entries before archiving. updateOpGuidItems
                    // runs only after the loop.
                    foreach (var opAdapter in _selectedOperatingProcedures.Where(x =>
                    {
                        return x.SignatureLevel == 0;
                    }).ToList())
                    {
                        _opController.Archive(opAdapter.Op.Guid, opAdapter.Op.Version);
                    }
                    updateOpGuidItems();
                }
            }
            else
            {
                // All selected procedures are unsigned here, so each one is archived with its Guid
                // and version.
                if (_messageWindows.MksMessageOkayCancel(ViewModelStrings.ARCHIVE_OP, ViewModelStrings.ARCHIVE_OP_QUESTION, ""))
                {
                    foreach (var opAdapter in _selectedOperatingProcedures)
                    {
                        _opController.Archive(opAdapter.Op.Guid, opAdapter.Op.Version);
                    }
                    updateOpGuidItems();
                }
            }
        }



        /// <summary>
        /// Reloads the list and re-evaluates archive visibility whenever a user logs in. The
        /// handler is held weakly.
        /// </summary>
        private void UserLoginListener(ThreadedEvent<EventArgs> source)
        {
            WeakEventManager<ThreadedEvent<EventArgs>, EventArgs>.AddHandler(source, "Event", RefreshItemsHandler);
        }

        /// <summary>
        /// Public hook for other event sources. It attaches the same refresh handler weakly.
        /// </summary>
        public void RefreshItemsListerner(ThreadedEvent<EventArgs> source)
        {
            WeakEventManager<ThreadedEvent<EventArgs>, EventArgs>.AddHandler(source, "Event", RefreshItemsHandler);
        }

        /// <summary>
        /// ArchiveVisible depends on who is logged in, so it is re-raised before the list is
        /// reloaded.
        /// </summary>
        private void RefreshItemsHandler(object sender, EventArgs args)
        {
            OnNamedPropertyChanged("ArchiveVisible");
            updateOpGuidItems();
        }

        /// <summary>
        /// Second step of save-as. It loads the editor from the copied procedure, builds a new
        /// procedure carrying only the typed name, asks for a save comment, and lets SaveOp fill
        /// the remaining fields from the editor.
        /// </summary>
        private void SaveAsCurrentOp(object param)
        {
            _isSaveAsOp = true;
            // While _isSaveAsOp is true, UpdateUi copies _currentOp, which SaveAs set to the copy,
            // into every field.
            UpdateUi();

            // The new procedure starts empty except for the trimmed name. Everything else reaches
            // it from the editor fields during SaveOp.
            var opAdapter = OpController.Load(Guid.NewGuid(), 1, true);
            opAdapter.Op = new OperatingProcedure();
            opAdapter.Op.Name = _saveAsOpViewModel.UserNameDecorator.Text.Trim();
            var saveDialog = new ComplianceWpf.WpfObjects.SaveCommentWindow(opAdapter.Op, true)
            {
                Owner = Application.Current.MainWindow,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };
            // _currentOp switches to the new procedure only after the comment dialog is confirmed.
            // On cancel it keeps pointing at the copy.
            if (saveDialog.ShowCommentWindow())
            {
                _currentOp = opAdapter;
                _opController.CurrentComment = ((SaveCommentViewModel)saveDialog.DataContext).DescriptionBox.Text;
                // The save-as window closes only on success. A name that already exists keeps it
                // open so the user can type another.
                if (SaveOp().Successful)
                {
                    _saveAsOpViewModel.CloseWindow();
                }
            }
            // Cleared on every exit path, so a later UpdateUi behaves normally.
            _isSaveAsOp = false;
        }

        /// <summary>
        /// Execute handler of SaveCurrentOpCommand. It asks for a save comment, stores it on the
        /// controller and calls SaveOp.
        /// </summary>
        private void SaveCurrentOp(object param)
        {
            // For a new procedure the typed name is copied first so the comment window can show
            // it. An edit keeps the stored name, because the name box is locked.
            if (_editing == false)
            {
                _currentOp.Op.Name = NameBox.Text;
            }
            // The flag is true for a new procedure, matching the value SaveAsCurrentOp passes.
            var saveDialog = new ComplianceWpf.WpfObjects.SaveCommentWindow(_currentOp.Op, !_editing)
            {
                Owner = Application.Current.MainWindow,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };
            if (saveDialog.ShowCommentWindow())
            {
                _opController.CurrentComment = ((SaveCommentViewModel)saveDialog.DataContext).DescriptionBox.Text;
                _currentOp.Op.Name = NameBox.Text;
                // SaveOp trims Op.Name itself. Trimming the box keeps the visible text equal to
                // what gets stored.
                NameBox.Text = NameBox.Text.Trim();
                SaveOp();
                // Editing ends after any confirmed save attempt, whatever SaveOp returned.
                _editing = false;
            }
        }

        /// <summary>
        /// Copies every editor field into _currentOp.Op and saves it through the controller. A new
        /// procedure whose derived Guid already exists is refused with INVALID_NAME.
        /// </summary>
        private RetVal SaveOp()
        {
            // The name is trimmed before the Guid is derived, so " Assay" and "Assay" produce the
            // same Guid.
            _currentOp.Op.Name = _currentOp.Op.Name.Trim();
            _currentOp.Op.Description = DescriptionBox.Text;
            // The Guid is derived from the name, so two procedures with the same name get the same
            // Guid. OperatingProcedureExists can therefore detect a duplicate name.
            _currentOp.Op.Guid = Sha1Key.GuidFromString(_currentOp.Op.Name);
            _currentOp.Op.AcquisitionMethod.LaserPower = LaserPower;
            _currentOp.Op.AcquisitionMethod.IntegrationTime = IntegrationTime;
            _currentOp.Op.AcquisitionMethod.AutoIntegration = AutoIntegrationEnabled;
            _currentOp.Op.AcquisitionMethod.InternalAverages = Averages;
            _currentOp.Op.AcquisitionMethod.SmartTip = SmartTipSelected.TipCode;
            // MetaData is replaced rather than updated, so only the prefix survives from the
            // editor.
            _currentOp.Op.MetaData = new DataTypes.OperatingProcedures.MetaData
            {
                Prefix = PrefixBox.Text
            };
            // The timestamp and author are taken at save time from the user logged in now, not
            // from the original author.
            _currentOp.Op.ComplianceMetaData.LastModified = new GlobalDateTime(true).UnixTime;
            _currentOp.Op.ComplianceMetaData.Author = new Torratra.DataTypes.User
            {
                UserGuid = ComplianceController.Singleton().CurrentUser.UserId.ToString(),
                UserName = ComplianceController.Singleton().CurrentUser.UserName,
                FullName = ComplianceController.Singleton().CurrentUser.FullName,
                GroupId = ComplianceController.Singleton().CurrentUser.GroupId,
            };

            // Identification is stored only when it is both checked and non-empty. Otherwise it is
            // set to null, which is the state UpdateUi and isEditDirty treat as off.
            if (IdentificationCheckboxDecorator.CheckBoxDecorator.IsChecked && SelectedIndentificationSpectra != null && SelectedIndentificationSpectra.Count > 0)
            {
                if (_currentOp.Op.Identification == null)
                {
                    _currentOp.Op.Identification = new Identification();
                }
                // Each adapter becomes a GuidVersion of its library id and version. The display
                // name is copied along.
                _currentOp.Op.Identification.Libraries = SelectedIndentificationSpectra.Select(x =>
                {
                    return new GuidVersion(x.Library.Id, x.Library.Version)
                    {
                        Name = x.Name
                    };
                }).Where(x =>
                {
                    // Drops the placeholders that UpdateUi inserts for libraries that no longer
                    // exist, so saving removes those dead references.
                    return x.Name != OPStrings.LibDNE;
                }).ToList();
                _currentOp.Op.Identification.Threshold = Math.Round(ThresholdValue, 2);
            }
            else
            {
                _currentOp.Op.Identification = null;
            }

            // Same rule for mixture libraries. A list that is unchecked or empty is stored as
            // null.
            if (MixtureAnalysisCheckboxDecorator.CheckBoxDecorator.IsChecked && SelectedMixtureMatchSpectra != null && SelectedMixtureMatchSpectra.Count > 0)
            {
                if (_currentOp.Op.MixtureLibraries == null)
                {
                    _currentOp.Op.MixtureLibraries = new List<GuidVersion>();
                }
                _currentOp.Op.MixtureLibraries = SelectedMixtureMatchSpectra.Select(x =>
                {
                    return new GuidVersion(x.Library.Id, x.Library.Version)
                    {
                        Name = x.Name
                    };
                }).Where(x =>
                {
                    return x.Name != OPStrings.LibDNE;
                }).ToList();
            }
            else
            {
                _currentOp.Op.MixtureLibraries = null;
            }

            // Verification is replaced by a new object. If the chosen set is the missing-model
            // placeholder, it stays with default values and no training set.
            if (VerificationCheckboxDecorator.CheckBoxDecorator.IsChecked && SelectedTrainingSet.Count > 0)
            {
                _currentOp.Op.Verification = new Verification();
                if (SelectedTrainingSet.FirstOrDefault().Library.Name != OPStrings.ModelDNE)
                {
                    _currentOp.Op.Verification.TrainingSet = SelectedTrainingSet.FirstOrDefault().Library.Id;
                    _currentOp.Op.Verification.TrainingSetName = SelectedTrainingSet.FirstOrDefault().Library.Name;
                    _currentOp.Op.Verification.Version = SelectedTrainingSet.FirstOrDefault().Version;
                    _currentOp.Op.Verification.SampleName = SelectedTrainingSet.FirstOrDefault().Library.TrainingSetSampleName;
                    // Stores the complement of the confidence level. Example: .95 selected gives
                    // 0.05 here after rounding to three decimals.
                    _currentOp.Op.Verification.ConfidenceInterval = Math.Round(_confidenceInterval, 3);
                }
            }
            else
            {
                _currentOp.Op.Verification = null;
            }
            // Selection criteria are saved only when the barcode text or at least one rule
            // checkbox is set. Otherwise they are null.
            if (!isBarcodeEmpty())
            {
                _currentOp.Op.SelectionCriteria = new SelectionCriteria();
                _currentOp.Op.SelectionCriteria.SelectionBarcode = new DataTypes.OperatingProcedures.Barcode();

                // Only the checked mode of each field is written. Mutual exclusion in the
                // OnChecked hooks means at most one of the substring and delimiter modes is
                // present.
                if (OpSelectSubstringCheckboxDecorator.CheckBoxDecorator.IsChecked)
                {
                    _currentOp.Op.SelectionCriteria.SelectionBarcode.OpSelect.SubStringMatch = new SubStringMatch();
                    _currentOp.Op.SelectionCriteria.SelectionBarcode.OpSelect.SubStringMatch.StartIndex = OpSelectStartPosition;
                    _currentOp.Op.SelectionCriteria.SelectionBarcode.OpSelect.SubStringMatch.Length = OpSelectStartLength;
                }
                if (OpSelectDelimiterCheckboxDecorator.CheckBoxDecorator.IsChecked)
                {
                    _currentOp.Op.SelectionCriteria.SelectionBarcode.OpSelect.DelimiterMatch = new DelimiterMatch();
                    _currentOp.Op.SelectionCriteria.SelectionBarcode.OpSelect.DelimiterMatch.Delimiter = OpSelectDelimiter.Text;
                    _currentOp.Op.SelectionCriteria.SelectionBarcode.OpSelect.DelimiterMatch.Index = OpSelectDelimiterCount;
                }
                // The match string is trimmed on save, while isEditDirty compares the untrimmed
                // box text against the trimmed stored value.
                _currentOp.Op.SelectionCriteria.SelectionBarcode.OpSelect.MatchString = OpSelectMatchStringBox.Text.Trim();

                if (BatchIdFullStringCheckboxDecorator.CheckBoxDecorator.IsChecked)
                {
                    _currentOp.Op.SelectionCriteria.SelectionBarcode.BatchId.UseFullBarcode = true;
                }
                if (BatchIdSubstringCheckboxDecorator.CheckBoxDecorator.IsChecked)
                {
                    _currentOp.Op.SelectionCriteria.SelectionBarcode.BatchId.SubStringMatch = new SubStringMatch();
                    _currentOp.Op.SelectionCriteria.SelectionBarcode.BatchId.SubStringMatch.StartIndex = BarcodeBatchIdPosition;
                    _currentOp.Op.SelectionCriteria.SelectionBarcode.BatchId.SubStringMatch.Length = BarcodeBatchIdStartLength;
                }
                if (BatchIdStringDelimiterCheckboxDecorator.CheckBoxDecorator.IsChecked)
                {
                    _currentOp.Op.SelectionCriteria.SelectionBarcode.BatchId.DelimiterMatch = new DelimiterMatch();
                    _currentOp.Op.SelectionCriteria.SelectionBarcode.BatchId.DelimiterMatch.Delimiter = BarcodeBatchIdDelimiter.Text;
                    _currentOp.Op.SelectionCriteria.SelectionBarcode.BatchId.DelimiterMatch.Index = BarcodeBatchDelimiterCount;
                }
                if (ContainerFullStringCheckboxDecorator.CheckBoxDecorator.IsChecked)
                {
                    _currentOp.Op.SelectionCriteria.SelectionBarcode.Container.UseFullBarcode = true;
                }
                if (ContainerSubstringCheckboxDecorator.CheckBoxDecorator.IsChecked)
                {
                    _currentOp.Op.SelectionCriteria.SelectionBarcode.Container.SubStringMatch = new SubStringMatch();
                    _currentOp.Op.SelectionCriteria.SelectionBarcode.Container.SubStringMatch.StartIndex = BarcodeContainerPosition;
                    _currentOp.Op.SelectionCriteria.SelectionBarcode.Container.SubStringMatch.Length = BarcodeContainerStartLength;
                }
                if (ContainerStringDelimiterCheckboxDecorator.CheckBoxDecorator.IsChecked)
                {
                    _currentOp.Op.SelectionCriteria.SelectionBarcode.Container.DelimiterMatch = new DelimiterMatch();
                    _currentOp.Op.SelectionCriteria.SelectionBarcode.Container.DelimiterMatch.Delimiter = BarcodeContainerDelimiter.Text;
                    _currentOp.Op.SelectionCriteria.SelectionBarcode.Container.DelimiterMatch.Index = BarcodeContainerDelimiterCount;
                }
                if (LotIdFullStringCheckboxDecorator.CheckBoxDecorator.IsChecked)
                {
                    _currentOp.Op.SelectionCriteria.SelectionBarcode.LotId.UseFullBarcode = true;
                }
                if (LotIdSubstringCheckboxDecorator.CheckBoxDecorator.IsChecked)
                {
                    _currentOp.Op.SelectionCriteria.SelectionBarcode.LotId.SubStringMatch = new SubStringMatch();
                    _currentOp.Op.SelectionCriteria.SelectionBarcode.LotId.SubStringMatch.StartIndex = LotIdStartPosition;
                    _currentOp.Op.SelectionCriteria.SelectionBarcode.LotId.SubStringMatch.Length = LotIdStartLength;
                }
                if (LotIdDelimiterCheckboxDecorator.CheckBoxDecorator.IsChecked)
                {
                    _currentOp.Op.SelectionCriteria.SelectionBarcode.LotId.DelimiterMatch = new DelimiterMatch();
                    _currentOp.Op.SelectionCriteria.SelectionBarcode.LotId.DelimiterMatch.Delimiter = LotIdDelimiter.Text;
                    _currentOp.Op.SelectionCriteria.SelectionBarcode.LotId.DelimiterMatch.Index = LotIdDelimiterCount;
                }
                // The lot-id match string is the current preview text, so it is whatever
                // UpdateLotId last derived from the sample barcode.
                _currentOp.Op.SelectionCriteria.SelectionBarcode.LotId.MatchString = LotIdExample.Text;
                _currentOp.Op.SelectionCriteria.SelectionBarcode.BarCode = BarCodeText.Text;
            }
            else
            {
                _currentOp.Op.SelectionCriteria = null;
            }

            var saved = new RetVal(true);
            // A new procedure is saved only if its Guid is unused. An edit always saves, since its
            // name and therefore its Guid are unchanged.
            if (OpController.OperatingProcedureExists(_currentOp.Op.Guid) == false || _editing)
            {
                _opController.UpdateControllerOperatingProcedure(_currentOp.Op);
                // Wraps the controller's result and presets the failure message. OpSaveResult
                // reads Message only when Successful is false.
                saved = new RetVal(_opController.SaveCurrent(_editing ? EventAction.UpdateOperatingProcedure : EventAction.CreateOperatingProcedure)) { Message = ViewModelStrings.SAVE_FAILURE };
                updateOpGuidItems();
                // Marks the save so the next CanCancel does not ask to discard changes.
                _isSaveOperation = true;
                // Returns to the procedure list and drops the Save command whatever SaveCurrent
                // returned. NewOp or EditOp must run again before another save.
                MainWpfManager.Instance.MainArea.SetControl("OPSelect");
                SaveCurrentOpCommand = null;
            }
            else
            {
                // Duplicate name. The view stays in the editor with its Save command so the user
                // can rename.
                saved.Successful = false;
                saved.Message = ViewModelStrings.INVALID_NAME;
            }

            // Shows the matching message for a failure, or reloads the list on success.
            OpSaveResult(saved);
            // Raised on both branches so the view picks up a nulled or unchanged Save command.
            OnNamedPropertyChanged("SaveCurrentOpCommand");

            return saved;
        }

        /// <summary>
        /// Maps the failure message to a dialog. A failed result whose message is neither
        /// INVALID_NAME nor SAVE_FAILURE shows nothing.
        /// </summary>
        private void OpSaveResult(RetVal saved)
        {
            if (saved.Successful)
            {
                updateOpGuidItems();
            }
            else
            {
                if (saved.Message.Equals(ViewModelStrings.INVALID_NAME))
                {
                    _messageWindows.MksMessageOkay(ViewModelStrings.INVALID_NAME, ViewModelStrings.OP_NAME_ALREADY_EXISTS, "");
                }
                else if (saved.Message.Equals(ViewModelStrings.SAVE_FAILURE))
                {
                    _messageWindows.MksMessageOkay(ViewModelStrings.SAVE_FAILURE, ViewModelStrings.OP_SAVE_FAILURE, "");
                }
            }
        }

        /// <summary>
        /// Opens a blank, editable procedure. The Save command is recreated with CanSaveOp as its
        /// guard, and the name box is unlocked.
        /// </summary>
        private void NewOp(object param)
        {
            _editing = false;
            _readOnly = false;
            IsEdit = !_readOnly;
            SaveCurrentOpCommand = new RelayCommand<object>(SaveCurrentOp, CanSaveOp);
            OnNamedPropertyChanged("SaveCurrentOpCommand");
            // With _editing and _isSaveAsOp both false, UpdateUi creates a fresh procedure under a
            // new random Guid.
            UpdateUi();

            MainWpfManager.Instance.MainArea.SetControl("OPEdit");
            // Set after UpdateUi, whose ResetAcquisitionDefaults call would otherwise see the
            // previous lock state when deciding whether to clear the name.
            NameEditEnabled = true;
            SelectedTab = 0;
        }

        /// <summary>
        /// Resets every editor field and collection, reloads the library lists, and then either
        /// copies _currentOp.Op into the fields (edit or save-as) or starts a new procedure. The
        /// version, Guid and last-modified boxes are filled in both cases.
        /// </summary>
        private void UpdateUi()
        {
            SelectedConfidenceInterval = .99;
            ThresholdValue = .85;
            AutoIntegrationEnabled = false;
            IntegrationTime = 0.2f;
            LaserPower = 5;
            Averages = 1;
            SmartTipSelected = SmartTipAvailableList[0];
            // Decorators are replaced rather than cleared, so bindings receive new objects through
            // property change.
            PrefixBox = new WpfTextBoxDecorator();
            _VerificationSampleChanged = false;
            _IdentificationSampleChanged = false;
            _mixtureMatchSampleChanged = false;
            // New checkbox decorators start unchecked. The load below checks only the analyses
            // present in the stored procedure.
            VerificationCheckboxDecorator = new WpfCheckBoxWithLabelDecorator
            {
                TextDecorator =
                {
                    Text = ViewModelStrings.VERIFICATION,
                    FontWeight = FontWeights.Normal
                }
            };
            MixtureAnalysisCheckboxDecorator = new WpfCheckBoxWithLabelDecorator
            {
                TextDecorator =
                {
                    Text = ViewModelStrings.MixtureIdentification
                }
            };
            IdentificationCheckboxDecorator = new WpfCheckBoxWithLabelDecorator
            {
                TextDecorator =
                {
                    Text = ViewModelStrings.IDENTIFICATION,
                    FontWeight = FontWeights.Normal
                }
            };
            NameBox = new WpfTextBoxDecorator
            {
                ValidateTextFunc = Compliance.Rules.ValidateGenericName,
                ValidateTextMessage = Compliance.Resources.ComplianceWpfStrings.InvalidEntry
            };
            DescriptionBox = new WpfTextBoxDecorator
            {
                ValidateTextFunc = Compliance.Rules.ValidateGenericName,
                ValidateTextMessage = Compliance.Resources.ComplianceWpfStrings.InvalidEntry
            };
            SelectedTrainingSet = new ObservableCollection<LibraryAdapter>();

            // Runs after the NameBox and DescriptionBox are recreated, so the watermark and
            // cleared text land on the new decorators.
            ResetAcquisitionDefaults(new object());
            ResetBarcodeDefaults();
            SelectedIndentificationSpectra = new ObservableCollection<LibraryAdapter>();
            SelectedMixtureMatchSpectra = new ObservableCollection<LibraryAdapter>();
            SelectedTrainingSet = new ObservableCollection<LibraryAdapter>();

            // The mixture list starts as a copy of the identification list, and
            // AddLicensedLibraries then adds licensed libraries missing from either.
            AvailableAndStandardIdentList = new ObservableCollection<LibraryAdapter>(GetAllLibraries());
            AvailableAndStandardMixtureList = new ObservableCollection<LibraryAdapter>(AvailableAndStandardIdentList);

            AddLicensedLibraries();

            if (_editing || _isSaveAsOp)
            {
                // Each stored library id is looked up in the available list. An id that is no
                // longer available gets a placeholder named LibDNE, so the user can see it and
                // SaveOp drops it.
                if (_currentOp.Op.Identification != null && _currentOp.Op.Identification.Libraries.Any())
                {
                    IdentificationCheckboxDecorator.CheckBoxDecorator.IsChecked = true;
                    ThresholdValue = _currentOp.Op.Identification.Threshold;

                    var identLibraries = new ObservableCollection<LibraryAdapter>();
                    foreach (var libraryGuid in _currentOp.Op.Identification.Libraries)
                    {
                        var matchedLib = AvailableAndStandardIdentList.FirstOrDefault(x =>
                        {
                            return x.Library.Id.Equals(libraryGuid.Id);
                        });
                        if (matchedLib != null)
                        {
                            identLibraries.Add(matchedLib);
                        }
                        else
                        {
                            identLibraries.Add(new LibraryAdapter(new Library { Name = OPStrings.LibDNE }, null, null));
                        }
                    }

                    SelectedIndentificationSpectra = identLibraries;
                }

                // Mixture libraries are restored the same way, against the mixture list.
                if (_currentOp.Op.MixtureLibraries != null && _currentOp.Op.MixtureLibraries.Any())
                {
                    MixtureAnalysisCheckboxDecorator.CheckBoxDecorator.IsChecked = true;
                    var identLibraries = new ObservableCollection<LibraryAdapter>();
                    foreach (var libraryGuid in _currentOp.Op.MixtureLibraries)
                    {
                        var matchedLib = AvailableAndStandardMixtureList.FirstOrDefault(x =>
                        {
                            return x.Library.Id.Equals(libraryGuid.Id);
                        });
                        if (matchedLib != null)
                        {
                            identLibraries.Add(matchedLib);
                        }
                        else
                        {
                            identLibraries.Add(new LibraryAdapter(new Library { Name = OPStrings.LibDNE }, null, null));
                        }
                    }

                    SelectedMixtureMatchSpectra = identLibraries;
                }

                // Verification counts as present only with a non-empty training-set Guid, which
                // excludes the default object SaveOp writes for a missing model.
                if (_currentOp.Op.Verification != null && _currentOp.Op.Verification.TrainingSet != Guid.Empty)
                {
                    VerificationCheckboxDecorator.CheckBoxDecorator.IsChecked = true;
                    // The stored complement is converted back and accepted only if it is one of
                    // the four offered levels. Example: stored 0.05 restores .95, while an
                    // unlisted value restores .99.
                    SelectedConfidenceInterval = AvailableConfidenceIntervals.Contains(1 - Math.Round(_currentOp.Op.Verification.ConfidenceInterval, 3))
                        ? 1 - Math.Round(_currentOp.Op.Verification.ConfidenceInterval, 3)
                        : .99;
                    SelectedTrainingSet = new ObservableCollection<LibraryAdapter>();

                    // A training set that no longer exists is shown as the ModelDNE placeholder.
                    // SaveOp then writes Verification without a training set.
                    var matchedTrainingSet = GetAllTrainingSets().FirstOrDefault(ts => ts.Library.Id.Equals(_currentOp.Op.Verification.TrainingSet));
                    if (matchedTrainingSet != null)
                    {
                        SelectedTrainingSet.Add(matchedTrainingSet);
                    }
                    else
                    {
                        SelectedTrainingSet.Add(new LibraryAdapter(new Library { Name = OPStrings.ModelDNE }, null, null));
                    }
                }
                #region Selection Criteria
                // Checkbox states are restored from which match objects exist. Positions, lengths
                // and delimiters are copied only for the modes that are present.
                if (_currentOp.Op.SelectionCriteria != null)
                {
                    BarCodeText.Text = _currentOp.Op.SelectionCriteria.SelectionBarcode.BarCode;
                    OpSelectDelimiterCheckboxDecorator.CheckBoxDecorator.IsChecked = _currentOp.Op.SelectionCriteria.SelectionBarcode.OpSelect.DelimiterMatch != null;
                    OpSelectSubstringCheckboxDecorator.CheckBoxDecorator.IsChecked = _currentOp.Op.SelectionCriteria.SelectionBarcode.OpSelect.SubStringMatch != null;
                    if (OpSelectSubstringCheckboxDecorator.CheckBoxDecorator.IsChecked)
                    {
                        OpSelectStartPosition = _currentOp.Op.SelectionCriteria.SelectionBarcode.OpSelect.SubStringMatch.StartIndex;
                        OpSelectStartLength = _currentOp.Op.SelectionCriteria.SelectionBarcode.OpSelect.SubStringMatch.Length;
                    }
                    if (OpSelectDelimiterCheckboxDecorator.CheckBoxDecorator.IsChecked)
                    {
                        OpSelectDelimiter.Text = _currentOp.Op.SelectionCriteria.SelectionBarcode.OpSelect.DelimiterMatch.Delimiter;
                        OpSelectDelimiterCount = _currentOp.Op.SelectionCriteria.SelectionBarcode.OpSelect.DelimiterMatch.Index;
                    }
                    OpSelectMatchStringBox.Text = _currentOp.Op.SelectionCriteria.SelectionBarcode.OpSelect.MatchString;

                    BatchIdStringDelimiterCheckboxDecorator.CheckBoxDecorator.IsChecked = _currentOp.Op.SelectionCriteria.SelectionBarcode.BatchId.DelimiterMatch != null;
                    BatchIdFullStringCheckboxDecorator.CheckBoxDecorator.IsChecked = _currentOp.Op.SelectionCriteria.SelectionBarcode.BatchId.UseFullBarcode;
                    BatchIdSubstringCheckboxDecorator.CheckBoxDecorator.IsChecked = _currentOp.Op.SelectionCriteria.SelectionBarcode.BatchId.SubStringMatch != null;
                    if (BatchIdSubstringCheckboxDecorator.CheckBoxDecorator.IsChecked)
                    {
                        BarcodeBatchIdPosition = _currentOp.Op.SelectionCriteria.SelectionBarcode.BatchId.SubStringMatch.StartIndex;
                        BarcodeBatchIdStartLength = _currentOp.Op.SelectionCriteria.SelectionBarcode.BatchId.SubStringMatch.Length;
                    }
                    if (BatchIdStringDelimiterCheckboxDecorator.CheckBoxDecorator.IsChecked)
                    {
                        BarcodeBatchIdDelimiter.Text = _currentOp.Op.SelectionCriteria.SelectionBarcode.BatchId.DelimiterMatch.Delimiter;
                        BarcodeBatchDelimiterCount = _currentOp.Op.SelectionCriteria.SelectionBarcode.BatchId.DelimiterMatch.Index;
                    }
                    ContainerStringDelimiterCheckboxDecorator.CheckBoxDecorator.IsChecked = _currentOp.Op.SelectionCriteria.SelectionBarcode.Container.DelimiterMatch != null;
                    ContainerFullStringCheckboxDecorator.CheckBoxDecorator.IsChecked = _currentOp.Op.SelectionCriteria.SelectionBarcode.Container.UseFullBarcode;
                    ContainerSubstringCheckboxDecorator.CheckBoxDecorator.IsChecked = _currentOp.Op.SelectionCriteria.SelectionBarcode.Container.SubStringMatch != null;
                    if (ContainerSubstringCheckboxDecorator.CheckBoxDecorator.IsChecked)
                    {
                        BarcodeContainerPosition = _currentOp.Op.SelectionCriteria.SelectionBarcode.Container.SubStringMatch.StartIndex;
                        BarcodeContainerStartLength = _currentOp.Op.SelectionCriteria.SelectionBarcode.Container.SubStringMatch.Length;
                    }
                    if (ContainerStringDelimiterCheckboxDecorator.CheckBoxDecorator.IsChecked)
                    {
                        BarcodeContainerDelimiter.Text = _currentOp.Op.SelectionCriteria.SelectionBarcode.Container.DelimiterMatch.Delimiter;
                        BarcodeContainerDelimiterCount = _currentOp.Op.SelectionCriteria.SelectionBarcode.Container.DelimiterMatch.Index;
                    }
                    LotIdDelimiterCheckboxDecorator.CheckBoxDecorator.IsChecked = _currentOp.Op.SelectionCriteria.SelectionBarcode.LotId.DelimiterMatch != null;
                    LotIdFullStringCheckboxDecorator.CheckBoxDecorator.IsChecked = _currentOp.Op.SelectionCriteria.SelectionBarcode.LotId.UseFullBarcode;
                    LotIdSubstringCheckboxDecorator.CheckBoxDecorator.IsChecked = _currentOp.Op.SelectionCriteria.SelectionBarcode.LotId.SubStringMatch != null;
                    if (LotIdSubstringCheckboxDecorator.CheckBoxDecorator.IsChecked)
                    {
                        LotIdStartPosition = _currentOp.Op.SelectionCriteria.SelectionBarcode.LotId.SubStringMatch.StartIndex;
                        LotIdStartLength = _currentOp.Op.SelectionCriteria.SelectionBarcode.LotId.SubStringMatch.Length;
                    }
                    if (LotIdDelimiterCheckboxDecorator.CheckBoxDecorator.IsChecked)
                    {
                        LotIdDelimiter.Text = _currentOp.Op.SelectionCriteria.SelectionBarcode.LotId.DelimiterMatch.Delimiter;
                        LotIdDelimiterCount = _currentOp.Op.SelectionCriteria.SelectionBarcode.LotId.DelimiterMatch.Index;
                    }

                    // The setters already refreshed most previews, but fields with no setter call,
                    // such as a full-string mode or the barcode text, need an explicit refresh.
                    UpdateLotId();
                    UpdateBatchName();
                    UpdateContainerName();
                    UpdateOpSelectExample();
                }
                #endregion

                LaserPower = _currentOp.Op.AcquisitionMethod.LaserPower;
                IntegrationTime = _currentOp.Op.AcquisitionMethod.IntegrationTime;
                Averages = _currentOp.Op.AcquisitionMethod.InternalAverages;
                // Yields null when the stored tip code matches none of the six listed tips.
                SmartTipSelected = SmartTipAvailableList.FirstOrDefault(n => n.TipCode == _currentOp.Op.AcquisitionMethod.SmartTip);
                AutoIntegrationEnabled = _currentOp.Op.AcquisitionMethod.AutoIntegration;
                NameBox.Text = _currentOp.Op.Name;
                DescriptionBox.Text = _currentOp.Op.Description;
                PrefixBox.Text = _currentOp.Op.MetaData.Prefix;
            }
            else
            {
                // A new procedure gets a random Guid at version 1. SaveOp later replaces the Guid
                // with the one derived from its name.
                _currentOp = OpController.Load(Guid.NewGuid(), 1, true);
                _currentOp.Op = new OperatingProcedure();
            }

            CurrentOpVersionBox.Text = _currentOp.Version.ToString();
            CurrentOpGuidBox.Text = _currentOp.Op.Guid.ToString();
            CurrentOpLastModifiedBox.Text = (new GlobalDateTime(_currentOp.Op.ComplianceMetaData.LastModified)).ToString();
        }

        private OpAdapter _currentOp;

        /// <summary>
        /// Opens the chosen procedure in the editor. The stored version is loaded, signed
        /// procedures are made read-only, and the name box is locked because the name determines
        /// the Guid.
        /// </summary>
        private void EditOp(object param)
        {
            var opAdapter = param as OpAdapter;
            if (opAdapter != null)
            {
                MainWpfManager.Instance.MainArea.SetControl("OPEdit");
                _editing = true;
                SaveCurrentOpCommand = new RelayCommand<object>(SaveCurrentOp, CanSaveOp);
                OnNamedPropertyChanged("SaveCurrentOpCommand");
                // The stored version is loaded again by Guid and version rather than reusing the
                // list's adapter, so the editor works on its own object.
                _currentOp = OpController.Load(opAdapter.Op.Guid, opAdapter.Version, false);
                // Any status other than Unsigned makes the editor read-only, which disables
                // integration controls through IsEdit and saving through CanSaveOp.
                _readOnly = _currentOp.Signed != DataTypesStrings.Unsigned;
                IsEdit = !_readOnly;
                UpdateUi();


                NameEditEnabled = false;
                SelectedTab = 0;
            }
        }

        private void CancelOpEdit(object param)
        {
            // Clears the Save command and the edit flag only if the main area reports that the
            // switch to the list succeeded.
            if (MainWpfManager.Instance.MainArea.SetControl("OPSelect"))
            {
                SaveCurrentOpCommand = null;
                _editing = false;
                OnNamedPropertyChanged("SaveCurrentOpCommand");
            }
        }

        /// <summary>
        /// Decides whether leaving the editor may proceed. After a save it always agrees.
        /// Otherwise, if CanSaveOp says there is something valid to save, the user must confirm
        /// discarding it. A confirmed or unneeded prompt reloads the list.
        /// </summary>
        public bool CanCancel()
        {
            bool userConfirmation = true;
            if (!_isSaveOperation)
            {
                // CanSaveOp returns false for read-only procedures, unchanged edits and unnamed
                // new procedures, so none of those prompts.
                if (CanSaveOp(new object()))
                {
                    userConfirmation = _messageWindows.MksMessageOkayCancel(WpfDialogStrings.OPNotSaved, WpfDialogStrings.OPModifiedDiscardQuestion + "\n\n" + WpfDialogStrings.DiscardChanges, "");
                }
            }
            // Cleared on every call, so a save suppresses only the first prompt that follows it.
            _isSaveOperation = false;
            if (userConfirmation)
            {
                updateOpGuidItems();
            }
            return userConfirmation;
        }

        /// <summary>
        /// Loads the clicked procedure into the controller and sets its sync flag from the
        /// adapter's Sync value.
        /// </summary>
        private void SetOpToSync(object param)
        {
            var opAdapter = param as OpAdapter;
            _currentOp = opAdapter;
            OpController.Load(_currentOp.Op.Guid, _currentOp.Version, false);
            OpController.UpdateControllerOperatingProcedure(_currentOp.Op);
            _opController.SetOperatingProcedureToSync(opAdapter.Sync);
        }


        /// <summary>
        /// Opens a modal popup listing all training sets. The shared popup commands are wired to
        /// the training-set handlers first, and the add and selection commands are cleared again
        /// once the popup closes.
        /// </summary>
        private void LaunchTrainingSampleListWindow(object param)
        {
            AddSelectedSamplesCommand = new RelayCommand<object>(AddSelectedTrainingSample);
            WindowClosedCommand = new RelayCommand<object>(WindowClosedTrainingSample);
            SelectedSamplesChangedCommand = new RelayCommand<object>(SelectionTrainingSampleChanged);
            // Add stays disabled until SelectionTrainingSampleChanged sees a highlighted row.
            TrainingAddClearEnabled = false;

            SamplesAvailableList = new ObservableCollection<LibraryAdapter>(GetAllTrainingSets());

            _samplesWindow = new GenericPopupWindow(this)
            {
                Owner = Application.Current.MainWindow,
                Width = 540,
                Height = 500,
                MinWidth = 540,
                MinHeight = 500,
                IsMinButtonEnabled = false,
                IsCloseButtonEnabled = true,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                Title = ViewModelStrings.TRAINING_SETS,
                DataContext = this,
                Resources = Application.Current.Resources

            };

            var ucSpectra = new LibrariesListUc { DataContext = this };
            // Registers the popup's event with the compliance controller's timer reset.
            ComplianceController.Singleton().ResetTimerListener(ucSpectra.Event);
            _samplesWindow.Content = ucSpectra;

            // ShowDialog blocks until the popup closes, so the two lines after it run only when
            // the user has finished.
            _samplesWindow.ShowDialog();
            AddSelectedSamplesCommand = null;
            SelectedSamplesChangedCommand = null;
        }

        /// <summary>
        /// Reuses the identification popup and its command names, but wires them to the mixture
        /// handlers and refreshes the mixture list. The assignments before the popup opens decide
        /// which list Add fills.
        /// </summary>
        private void LaunchMixtureWindow(object o)
        {
            AddSelectedIdentificationCommand = new RelayCommand<object>(AddSelectedMixtureLibs);
            WindowClosedCommand = new RelayCommand<object>(WindowClosedIdentificationSamples);
            SelectedIdentificationChangedCommand = new RelayCommand<object>(SelectedMixtureSamplesChanged);
            // Reloads the libraries and then adds licensed ones, so the popup reflects the current
            // database.
            AvailableAndStandardMixtureList = new ObservableCollection<LibraryAdapter>(GetAllLibraries());
            IdentificationAddClearEnabled = false;
            AddLicensedLibraries();
            _samplesWindow = new GenericPopupWindow(this)
            {
                Owner = Application.Current.MainWindow,
                Width = 540,
                Height = 500,
                MinWidth = 540,
                MinHeight = 500,
                IsMinButtonEnabled = false,
                IsCloseButtonEnabled = true,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                Title = ViewModelStrings.LIBRARIES,
                DataContext = this,
                Resources = Application.Current.Resources
            };
            var ucSpectra = new IdentificationListUc { DataContext = this };
            ComplianceController.Singleton().ResetTimerListener(ucSpectra.Event);
            _samplesWindow.Content = ucSpectra;

            _samplesWindow.ShowDialog();
        }

        /// <summary>
        /// Opens the same popup for identification libraries, wiring the shared commands to the
        /// identification handlers.
        /// </summary>
        private void LaunchIdentificationSamplesListWindow(object param)
        {
            AddSelectedIdentificationCommand = new RelayCommand<object>(AddSelectedIdentificationSamples);
            WindowClosedCommand = new RelayCommand<object>(WindowClosedIdentificationSamples);
            SelectedIdentificationChangedCommand = new RelayCommand<object>(SelectionIdentificationSamplesChanged);
            AvailableAndStandardIdentList = new ObservableCollection<LibraryAdapter>(GetAllLibraries());
            IdentificationAddClearEnabled = false;
            AddLicensedLibraries();

            _samplesWindow = new GenericPopupWindow(this)
            {
                Owner = Application.Current.MainWindow,
                Width = 540,
                Height = 500,
                MinWidth = 540,
                MinHeight = 500,
                IsMinButtonEnabled = false,
                IsCloseButtonEnabled = true,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                Title = ViewModelStrings.LIBRARIES,
                DataContext = this,
                Resources = Application.Current.Resources
            };
            var ucSpectra = new IdentificationListUc { DataContext = this };
            ComplianceController.Singleton().ResetTimerListener(ucSpectra.Event);
            _samplesWindow.Content = ucSpectra;

            _samplesWindow.ShowDialog();
        }

        private void AddSelectedTrainingSample(object param)
        {
            _VerificationSampleChanged = true;
            // Verification uses a single training set, so the collection is replaced by one
            // holding only the highlighted row. The change flag is set for isEditDirty.
            SelectedTrainingSet = new ObservableCollection<LibraryAdapter> { _selectedTrainingSpectrum };
            _samplesWindow.Close();
        }

        private void WindowClosedTrainingSample(object param)
        {
            _samplesWindow.Close();
        }

        private void SelectionTrainingSampleChanged(object param)
        {
            if (param != null)
            {
                // Only the first highlighted row is kept. An empty selection gives null, which
                // disables Add.
                _selectedTrainingSpectrum = new ObservableCollection<LibraryAdapter>(ConvertViewItems.CellConvertor<LibraryAdapter>(param)).FirstOrDefault();
                TrainingAddClearEnabled = (_selectedTrainingSpectrum != null);
            }
        }

        /// <summary>
        /// Replaces the procedure's identification list with the popup selection. It does not merge
        /// with it.
        /// </summary>
        private void AddSelectedIdentificationSamples(object param)
        {
            _IdentificationSampleChanged = true;
            SelectedIndentificationSpectra = new ObservableCollection<LibraryAdapter>(_selectedIdentificationToAdd);
            _samplesWindow.Close();
        }

        /// <summary>
        /// Replaces the procedure's mixture list with the popup selection.
        /// </summary>
        private void AddSelectedMixtureLibs(object param)
        {
            _mixtureMatchSampleChanged = true;
            SelectedMixtureMatchSpectra = new ObservableCollection<LibraryAdapter>(_selectedMixtureToAdd);
            _samplesWindow.Close();
        }

        /// <summary>
        /// Disables the popup's Add button before closing, so the next popup starts disabled.
        /// </summary>
        private void WindowClosedIdentificationSamples(object param)
        {
            IdentificationAddClearEnabled = false; //disable Add Clear button in popup window
            _samplesWindow.Close();
        }

        /// <summary>
        /// Records the highlighted identification rows and enables Add only when there is at least
        /// one.
        /// </summary>
        private void SelectionIdentificationSamplesChanged(object param)
        {
            if (param != null)
            {
                _selectedIdentificationToAdd = new ObservableCollection<LibraryAdapter>(ConvertViewItems.CellConvertor<LibraryAdapter>(param));
                IdentificationAddClearEnabled = _selectedIdentificationToAdd.Any();
            }
        }

        /// <summary>
        /// Mixture version of the selection handler. It reuses IdentificationAddClearEnabled
        /// because both lists appear in the same popup control.
        /// </summary>
        private void SelectedMixtureSamplesChanged(object param)
        {
            if (param != null)
            {
                _selectedMixtureToAdd = new ObservableCollection<LibraryAdapter>(ConvertViewItems.CellConvertor<LibraryAdapter>(param));
                IdentificationAddClearEnabled = _selectedMixtureToAdd.Any();
            }
        }

        /// <summary>
        /// Clears the barcode and every rule checkbox, then restores default positions, lengths and
        /// segments. The example and text-box decorators are recreated.
        /// </summary>
        private void ResetBarcodeDefaults()
        {
            BarCodeText.Text = "";
            OpSelectSubstringCheckboxDecorator.CheckBoxDecorator.IsChecked = false;
            OpSelectDelimiterCheckboxDecorator.CheckBoxDecorator.IsChecked = false;
            BatchIdFullStringCheckboxDecorator.CheckBoxDecorator.IsChecked = false;
            BatchIdSubstringCheckboxDecorator.CheckBoxDecorator.IsChecked = false;
            BatchIdStringDelimiterCheckboxDecorator.CheckBoxDecorator.IsChecked = false;
            ContainerFullStringCheckboxDecorator.CheckBoxDecorator.IsChecked = false;
            ContainerSubstringCheckboxDecorator.CheckBoxDecorator.IsChecked = false;
            ContainerStringDelimiterCheckboxDecorator.CheckBoxDecorator.IsChecked = false;
            LotIdFullStringCheckboxDecorator.CheckBoxDecorator.IsChecked = false;
            LotIdSubstringCheckboxDecorator.CheckBoxDecorator.IsChecked = false;
            LotIdDelimiterCheckboxDecorator.CheckBoxDecorator.IsChecked = false;

            OpSelectStartPosition = _SELECTION_DEFAULT_POSITION;
            OpSelectStartLength = _SELECTION_DEFAULT_LENGTH;
            OpSelectExample = new WpfTextDecorator { Text = ViewModelStrings.ExOpSelect, FontWeight = FontWeights.Normal };
            OpSelectDelimiter = new WpfTextBoxDecorator() { FontWeight = FontWeights.Normal };
            OpSelectDelimiterCount = _BARCODE_DEFAULT_SEGMENT;
            OpSelectMatchStringBox = new WpfTextBoxDecorator();

            BarcodeBatchIdPosition = _SELECTION_DEFAULT_POSITION;
            BarcodeBatchIdStartLength = _SELECTION_DEFAULT_LENGTH;
            // These example texts come from OPStrings, while InitUi uses the ViewModelStrings
            // examples for the same fields.
            BarcodeBatchIdExample = new WpfTextDecorator { Text = OPStrings.BatchEx, FontWeight = FontWeights.Normal };
            BarcodeBatchIdDelimiter = new WpfTextBoxDecorator() { FontWeight = FontWeights.Normal };
            BarcodeBatchDelimiterCount = _BARCODE_DEFAULT_SEGMENT;

            BarcodeContainerPosition = _SELECTION_DEFAULT_POSITION;
            BarcodeContainerStartLength = _SELECTION_DEFAULT_LENGTH;
            BarcodeContainerExample = new WpfTextDecorator { Text = OPStrings.ContainerEx, FontWeight = FontWeights.Normal };
            BarcodeContainerDelimiter = new WpfTextBoxDecorator() { FontWeight = FontWeights.Normal };
            BarcodeContainerDelimiterCount = _BARCODE_DEFAULT_SEGMENT;

            LotIdStartPosition = _SELECTION_DEFAULT_POSITION;
            LotIdStartLength = _SELECTION_DEFAULT_LENGTH;
            LotIdExample = new WpfTextDecorator { Text = OPStrings.LotIdEx, FontWeight = FontWeights.Normal };
            LotIdDelimiter = new WpfTextBoxDecorator() { FontWeight = FontWeights.Normal };
            LotIdDelimiterCount = _BARCODE_DEFAULT_SEGMENT;

        }

        /// <summary>
        /// Checking delimiter mode unchecks full and substring modes and shows the whole barcode as
        /// the example until a count or delimiter setter refreshes it.
        /// </summary>
        private bool LotIdDelimiterOnChecked()
        {
            if (LotIdDelimiterCheckboxDecorator.CheckBoxDecorator.IsChecked)
            {
                LotIdFullStringCheckboxDecorator.CheckBoxDecorator.IsChecked = LotIdSubstringCheckboxDecorator.CheckBoxDecorator.IsChecked = false;
                LotIdExample.Text = BarCodeText.Text;
            }

            return true;
        }

        /// <summary>
        /// Substring mode for the lot id. UpdateLotId replaces the whole-barcode example with the
        /// 1-based substring.
        /// </summary>
        private bool LotIdSubOnChecked()
        {
            if (LotIdSubstringCheckboxDecorator.CheckBoxDecorator.IsChecked)
            {
                LotIdFullStringCheckboxDecorator.CheckBoxDecorator.IsChecked = LotIdDelimiterCheckboxDecorator.CheckBoxDecorator.IsChecked = false;
                LotIdExample.Text = BarCodeText.Text;
                UpdateLotId();
            }

            return true;
        }

        private bool LotIdFullOnChecked()
        {
            if (LotIdFullStringCheckboxDecorator.CheckBoxDecorator.IsChecked)
            {
                LotIdSubstringCheckboxDecorator.CheckBoxDecorator.IsChecked = LotIdDelimiterCheckboxDecorator.CheckBoxDecorator.IsChecked = false;
                LotIdExample.Text = BarCodeText.Text;
                UpdateLotId();
            }

            return true;
        }

        /// <summary>
        /// The container and batch hooks follow the same pattern: checking one mode unchecks the
        /// other two and refreshes the preview. Unchecking leaves the others alone.
        /// </summary>
        private bool ContainerDelimiterOnChecked()
        {
            if (ContainerStringDelimiterCheckboxDecorator.CheckBoxDecorator.IsChecked)
            {
                ContainerFullStringCheckboxDecorator.CheckBoxDecorator.IsChecked = ContainerSubstringCheckboxDecorator.CheckBoxDecorator.IsChecked = false;
                UpdateContainerName();
            }

            return true;
        }

        private bool ContainerSubOnChecked()
        {
            if (ContainerSubstringCheckboxDecorator.CheckBoxDecorator.IsChecked)
            {
                ContainerFullStringCheckboxDecorator.CheckBoxDecorator.IsChecked = ContainerStringDelimiterCheckboxDecorator.CheckBoxDecorator.IsChecked = false;
                UpdateContainerName();
            }

            return true;
        }

        private bool ContainerFullOnChecked()
        {
            if (ContainerFullStringCheckboxDecorator.CheckBoxDecorator.IsChecked)
            {
                ContainerSubstringCheckboxDecorator.CheckBoxDecorator.IsChecked = ContainerStringDelimiterCheckboxDecorator.CheckBoxDecorator.IsChecked = false;
                UpdateContainerName();
            }

            return true;
        }

        /// <summary>
        /// The procedure-select rule has only two modes, so each hook clears just the other one.
        /// </summary>
        private bool OpSelectSubOnChecked()
        {
            if (OpSelectSubstringCheckboxDecorator.CheckBoxDecorator.IsChecked)
            {
                OpSelectDelimiterCheckboxDecorator.CheckBoxDecorator.IsChecked = false;
                UpdateOpSelectExample();
            }

            return true;
        }

        private bool OpSelectDelimiterOnChecked()
        {
            if (OpSelectDelimiterCheckboxDecorator.CheckBoxDecorator.IsChecked)
            {
                OpSelectSubstringCheckboxDecorator.CheckBoxDecorator.IsChecked = false;
                UpdateOpSelectExample();
            }

            return true;
        }

        private bool SampleNameDelimiterOnChecked()
        {
            if (BatchIdStringDelimiterCheckboxDecorator.CheckBoxDecorator.IsChecked)
            {
                BatchIdFullStringCheckboxDecorator.CheckBoxDecorator.IsChecked = BatchIdSubstringCheckboxDecorator.CheckBoxDecorator.IsChecked = false;
                UpdateBatchName();
            }

            return true;
        }

        private bool SampleNameSubOnChecked()
        {
            if (BatchIdSubstringCheckboxDecorator.CheckBoxDecorator.IsChecked)
            {
                BatchIdFullStringCheckboxDecorator.CheckBoxDecorator.IsChecked = BatchIdStringDelimiterCheckboxDecorator.CheckBoxDecorator.IsChecked = false;
                UpdateBatchName();
            }

            return true;
        }

        private bool SampleNameFullOnChecked()
        {
            if (BatchIdFullStringCheckboxDecorator.CheckBoxDecorator.IsChecked)
            {
                BatchIdSubstringCheckboxDecorator.CheckBoxDecorator.IsChecked = BatchIdStringDelimiterCheckboxDecorator.CheckBoxDecorator.IsChecked = false;
                UpdateBatchName();
            }

            return true;
        }

        /// <summary>
        /// Derives the procedure-select preview from the sample barcode with the active mode. With
        /// neither mode checked, the preview is left unchanged.
        /// </summary>
        private void UpdateOpSelectExample()
        {
            if (OpSelectSubstringCheckboxDecorator.CheckBoxDecorator.IsChecked)
            {
                // Positions are 1-based. Example: barcode "ABC123XYZ" (9 characters), position 4
                // and length 3 give 6 ≤ 9, so Substring(3, 3) yields "123".
                if ((OpSelectStartPosition - 1 + OpSelectStartLength) <= BarCodeText.Text.Length)
                {
                    OpSelectExample.Text = BarCodeText.Text.Substring(OpSelectStartPosition - 1, OpSelectStartLength);
                }
                else
                {
                    // The length runs past the end, so the rest is taken. Example: position 8 and
                    // length 5 give Substring(7, 2), which yields "YZ". Position 10 starts beyond
                    // the text and gives an empty string.
                    if (OpSelectStartPosition - 1 < BarCodeText.Text.Length)
                    {
                        OpSelectExample.Text = BarCodeText.Text.Substring(OpSelectStartPosition - 1,
                            BarCodeText.Text.Length - OpSelectStartPosition + 1);
                    }
                    else
                    {
                        OpSelectExample.Text = string.Empty;
                    }
                }
                
            }
            else if (OpSelectDelimiterCheckboxDecorator.CheckBoxDecorator.IsChecked)
            {
                // Each character of the delimiter text is its own separator. Example: "LOT-42-A"
                // split on "-" with count 2 gives "42", and count 4 gives an empty string because
                // only three parts exist. An empty delimiter makes Split break on whitespace.
                var searchArray = BarCodeText.Text.Split(OpSelectDelimiter.Text.ToCharArray());
                if (searchArray.Length >= OpSelectDelimiterCount)
                {
                    OpSelectExample.Text = searchArray[OpSelectDelimiterCount - 1];
                }
                else
                {
                    OpSelectExample.Text = string.Empty;
                }
            }
        }

        /// <summary>
        /// Same extraction as UpdateOpSelectExample, with a full-string mode checked first that
        /// copies the barcode unchanged.
        /// </summary>
        private void UpdateContainerName()
        {
            if (ContainerFullStringCheckboxDecorator.CheckBoxDecorator.IsChecked)
            {
                BarcodeContainerExample.Text = BarCodeText.Text;
            }
            else
            {
                if (ContainerSubstringCheckboxDecorator.CheckBoxDecorator.IsChecked)
                {                   
                    if ((BarcodeContainerPosition - 1 + BarcodeContainerStartLength) <= BarCodeText.Text.Length)
                    {
                        BarcodeContainerExample.Text = BarCodeText.Text.Substring(BarcodeContainerPosition - 1,BarcodeContainerStartLength);
                    }
                    else
                    {
                        if (BarcodeContainerPosition - 1 < BarCodeText.Text.Length)
                        {
                            BarcodeContainerExample.Text = BarCodeText.Text.Substring(BarcodeContainerPosition - 1,
                                BarCodeText.Text.Length - BarcodeContainerPosition + 1);
                        }
                        else
                        {
                            BarcodeContainerExample.Text = string.Empty;
                        }
                    }
                }
                else if (ContainerStringDelimiterCheckboxDecorator.CheckBoxDecorator.IsChecked)
                {
                    var searchArray = BarCodeText.Text.Split(BarcodeContainerDelimiter.Text.ToCharArray());
                    if (searchArray.Length >= BarcodeContainerDelimiterCount)
                    {
                        BarcodeContainerExample.Text = searchArray[BarcodeContainerDelimiterCount - 1];
                    }
                    else
                    {
                        BarcodeContainerExample.Text = string.Empty;
                    }
                }
            }
        }

        /// <summary>
        /// Batch-id preview, using the same full, 1-based substring and delimited-segment rules as
        /// the container preview.
        /// </summary>
        private void UpdateBatchName()
        {
            if (BatchIdFullStringCheckboxDecorator.CheckBoxDecorator.IsChecked)
            {
                BarcodeBatchIdExample.Text = BarCodeText.Text;
            }
            else
            {
                if (BatchIdSubstringCheckboxDecorator.CheckBoxDecorator.IsChecked)
                {
                    if ((BarcodeBatchIdPosition - 1 + BarcodeBatchIdStartLength) <= BarCodeText.Text.Length)
                    {
                        BarcodeBatchIdExample.Text = BarCodeText.Text.Substring(BarcodeBatchIdPosition - 1,BarcodeBatchIdStartLength);
                    }
                    else
                    {
                        if (BarcodeBatchIdPosition - 1 < BarCodeText.Text.Length)
                        {
                            BarcodeBatchIdExample.Text = BarCodeText.Text.Substring(BarcodeBatchIdPosition - 1,
                                BarCodeText.Text.Length - BarcodeBatchIdPosition + 1);
                        }
                        else
                        {
                            BarcodeBatchIdExample.Text = string.Empty;
                        }
                    }
                }
                else if (BatchIdStringDelimiterCheckboxDecorator.CheckBoxDecorator.IsChecked)
                {
                    var searchArray = BarCodeText.Text.Split(BarcodeBatchIdDelimiter.Text.ToCharArray());
                    if (searchArray.Length >= BarcodeBatchDelimiterCount)
                    {
                        BarcodeBatchIdExample.Text = searchArray[BarcodeBatchDelimiterCount - 1];
                    }
                    else
                    {
                        BarcodeBatchIdExample.Text = string.Empty;
                    }
                }
            }
        }

        /// <summary>
        /// Lot-id preview with the same three modes. Its result is also what SaveOp stores as the
        /// lot-id match string.
        /// </summary>
        private void UpdateLotId()
        {
            if (LotIdFullStringCheckboxDecorator.CheckBoxDecorator.IsChecked)
            {
                LotIdExample.Text = BarCodeText.Text;
            }
            else
            {
                if (LotIdSubstringCheckboxDecorator.CheckBoxDecorator.IsChecked)
                {
                    if ((LotIdStartPosition - 1 + LotIdStartLength) <= BarCodeText.Text.Length)
                    {
                        LotIdExample.Text = BarCodeText.Text.Substring(LotIdStartPosition - 1, LotIdStartLength);
                    }
                    else
                    {
                        if (LotIdStartPosition - 1 < BarCodeText.Text.Length)
                        {
                            LotIdExample.Text = BarCodeText.Text.Substring(LotIdStartPosition - 1,
                                BarCodeText.Text.Length - LotIdStartPosition + 1);
                        }
                        else
                        {
                            LotIdExample.Text = string.Empty;
                        }
                    }
                }
                else if (LotIdDelimiterCheckboxDecorator.CheckBoxDecorator.IsChecked)
                {
                    var searchArray = BarCodeText.Text.Split(LotIdDelimiter.Text.ToCharArray());
                    if (searchArray.Length >= LotIdDelimiterCount)
                    {
                        LotIdExample.Text = searchArray[LotIdDelimiterCount - 1];
                    }
                    else
                    {
                        LotIdExample.Text = string.Empty;
                    }
                }
            }
        }

        #region is op dirty 
        /// <summary>
        /// Compares each editor field with the stored procedure and returns true at the first
        /// difference. Order: acquisition settings, the three analyses, then the barcode rules
        /// field by field.
        /// </summary>
        private bool isEditDirty()
        {
            // Any acquisition or metadata difference counts. Integration time is a float compared
            // with exact inequality, and a null SmartTipSelected would fail here.
            if (_currentOp.Op.MetaData.Prefix != PrefixBox.Text || //check prefix
                _currentOp.Op.Description != DescriptionBox.Text || //check description
                _currentOp.Op.AcquisitionMethod.LaserPower != LaserPower || //check laserPower
                _currentOp.Op.AcquisitionMethod.IntegrationTime != IntegrationTime ||  //check IntegrationTime
                _currentOp.Op.AcquisitionMethod.AutoIntegration != AutoIntegrationEnabled || //check IntegrationEnabled
                _currentOp.Op.AcquisitionMethod.InternalAverages != Averages || //check Averages
                _currentOp.Op.AcquisitionMethod.SmartTip != SmartTipSelected.TipCode) //check SmartTip
            {
                return true;
            }

            // The inequality is true when the checkbox matches the stored presence, that is,
            // checked with Identification present or unchecked with it null. A mismatch means the
            // user toggled it, which counts as a change.
            if (IdentificationCheckboxDecorator.CheckBoxDecorator.IsChecked != (_currentOp.Op.Identification == null))
            {
                if (_currentOp.Op.Identification != null)
                {
                    // With identification on in both, only a threshold change (rounded to two
                    // decimals) or any list edit counts.
                    if (_currentOp.Op.Identification.Threshold != Math.Round(ThresholdValue, 2) ||  //check threshold
                        _IdentificationSampleChanged)
                    {
                        return true;
                    }
                }
            }
            else //something changed if true
            {
                return true;
            }

            // Same consistency test for mixture. With both present, only a list edit counts,
            // because mixture has no threshold.
            if (MixtureAnalysisCheckboxDecorator.CheckBoxDecorator.IsChecked != (_currentOp.Op.MixtureLibraries == null))
            {
                if (_currentOp.Op.MixtureLibraries != null && _mixtureMatchSampleChanged)
                {

                    return _mixtureMatchSampleChanged;
                }
            }
            else
            {
                return true;
            }

            if (VerificationCheckboxDecorator.CheckBoxDecorator.IsChecked != (_currentOp.Op.Verification == null))
            {
                // Compares the stored complement with the current one at three decimals. Example:
                // stored 0.01 and .95 selected (0.05) counts as a change.
                if (_currentOp.Op.Verification != null && (_currentOp.Op.Verification.ConfidenceInterval != Math.Round(_confidenceInterval, 3) || _VerificationSampleChanged))
                {
                    return true;
                }
            }
            else
            {
                return true;
            }

            // True when both sides agree: the stored criteria are null exactly when the editor has
            // no barcode and no rule. A disagreement means rules were added or all removed.
            if ((_currentOp.Op.SelectionCriteria == null) == isBarcodeEmpty()) //check selectionCriteria
            {
                if (_currentOp.Op.SelectionCriteria != null)
                {
                    // From here each field is compared: mode presence first, then its positions,
                    // lengths, delimiters or counts.
                    if (BarCodeText.Text != _currentOp.Op.SelectionCriteria.SelectionBarcode.BarCode)
                    {
                        return true;
                    }

                    if (OpSelectSubstringCheckboxDecorator.CheckBoxDecorator.IsChecked != (_currentOp.Op.SelectionCriteria.SelectionBarcode.OpSelect.SubStringMatch != null))
                        return true;
                    if (_currentOp.Op.SelectionCriteria.SelectionBarcode.OpSelect.SubStringMatch != null)
                    {
                        if (_currentOp.Op.SelectionCriteria.SelectionBarcode.OpSelect.SubStringMatch.StartIndex != OpSelectStartPosition
                            || _currentOp.Op.SelectionCriteria.SelectionBarcode.OpSelect.SubStringMatch.Length != OpSelectStartLength)
                        {
                            return true;
                        }
                    }
                    if (OpSelectDelimiterCheckboxDecorator.CheckBoxDecorator.IsChecked != (_currentOp.Op.SelectionCriteria.SelectionBarcode.OpSelect.DelimiterMatch != null))
                    {
                        return true;
                    }
                    if (_currentOp.Op.SelectionCriteria.SelectionBarcode.OpSelect.DelimiterMatch != null)
                    {
                        if (_currentOp.Op.SelectionCriteria.SelectionBarcode.OpSelect.DelimiterMatch.Delimiter != OpSelectDelimiter.Text
                            || _currentOp.Op.SelectionCriteria.SelectionBarcode.OpSelect.DelimiterMatch.Index != OpSelectDelimiterCount)
                        {
                            return true;
                        }
                    }
                    if (OpSelectMatchStringBox.Text != _currentOp.Op.SelectionCriteria.SelectionBarcode.OpSelect.MatchString)
                    {
                        return true;
                    }

                    if (BatchIdFullStringCheckboxDecorator.CheckBoxDecorator.IsChecked != _currentOp.Op.SelectionCriteria.SelectionBarcode.BatchId.UseFullBarcode)
                    {
                        return true;
                    }
                    if (BatchIdSubstringCheckboxDecorator.CheckBoxDecorator.IsChecked != (_currentOp.Op.SelectionCriteria.SelectionBarcode.BatchId.SubStringMatch != null))
                    {
                        return true;
                    }
                    if (_currentOp.Op.SelectionCriteria.SelectionBarcode.BatchId.SubStringMatch != null)
                    {
                        if (_currentOp.Op.SelectionCriteria.SelectionBarcode.BatchId.SubStringMatch.StartIndex != BarcodeBatchIdPosition
                            || _currentOp.Op.SelectionCriteria.SelectionBarcode.BatchId.SubStringMatch.Length != BarcodeBatchIdStartLength)
                        {
                            return true;
                        }
                    }
                    if (BatchIdStringDelimiterCheckboxDecorator.CheckBoxDecorator.IsChecked != (_currentOp.Op.SelectionCriteria.SelectionBarcode.BatchId.DelimiterMatch != null))
                    {
                        return true;
                    }
                    if (_currentOp.Op.SelectionCriteria.SelectionBarcode.BatchId.DelimiterMatch != null)
                    {
                        if (_currentOp.Op.SelectionCriteria.SelectionBarcode.BatchId.DelimiterMatch.Delimiter != BarcodeBatchIdDelimiter.Text
                            || _currentOp.Op.SelectionCriteria.SelectionBarcode.BatchId.DelimiterMatch.Index != BarcodeBatchDelimiterCount)
                        {
                            return true;
                        }
                    }

                    if (ContainerFullStringCheckboxDecorator.CheckBoxDecorator.IsChecked != _currentOp.Op.SelectionCriteria.SelectionBarcode.Container.UseFullBarcode)
                    {
                        return true;
                    }
                    if (ContainerSubstringCheckboxDecorator.CheckBoxDecorator.IsChecked != (_currentOp.Op.SelectionCriteria.SelectionBarcode.Container.SubStringMatch != null))
                    {
                        return true;
                    }
                    if (_currentOp.Op.SelectionCriteria.SelectionBarcode.Container.SubStringMatch != null)
                    {
                        if (_currentOp.Op.SelectionCriteria.SelectionBarcode.Container.SubStringMatch.StartIndex != BarcodeContainerPosition
                            || _currentOp.Op.SelectionCriteria.SelectionBarcode.Container.SubStringMatch.Length != BarcodeContainerStartLength)
                        {
                            return true;
                        }
                    }
                    if (ContainerStringDelimiterCheckboxDecorator.CheckBoxDecorator.IsChecked != (_currentOp.Op.SelectionCriteria.SelectionBarcode.Container.DelimiterMatch != null))
                    {
                        return true;
                    }
                    if (_currentOp.Op.SelectionCriteria.SelectionBarcode.Container.DelimiterMatch != null)
                    {
                        if (_currentOp.Op.SelectionCriteria.SelectionBarcode.Container.DelimiterMatch.Delimiter != BarcodeContainerDelimiter.Text
                                || _currentOp.Op.SelectionCriteria.SelectionBarcode.Container.DelimiterMatch.Index != BarcodeContainerDelimiterCount)
                        {
                            return true;
                        }
                    }

                    if (LotIdFullStringCheckboxDecorator.CheckBoxDecorator.IsChecked != _currentOp.Op.SelectionCriteria.SelectionBarcode.LotId.UseFullBarcode)
                    {
                        return true;
                    }
                    if (LotIdSubstringCheckboxDecorator.CheckBoxDecorator.IsChecked != (_currentOp.Op.SelectionCriteria.SelectionBarcode.LotId.SubStringMatch != null))
                    {
                        return true;
                    }
                    if (_currentOp.Op.SelectionCriteria.SelectionBarcode.LotId.SubStringMatch != null)
                    {
                        if (_currentOp.Op.SelectionCriteria.SelectionBarcode.LotId.SubStringMatch.StartIndex != LotIdStartPosition
                            || _currentOp.Op.SelectionCriteria.SelectionBarcode.LotId.SubStringMatch.Length != LotIdStartLength)
                        {
                            return true;
                        }
                    }
                    if (LotIdDelimiterCheckboxDecorator.CheckBoxDecorator.IsChecked != (_currentOp.Op.SelectionCriteria.SelectionBarcode.LotId.DelimiterMatch != null))
                    {
                        return true;
                    }
                    if (_currentOp.Op.SelectionCriteria.SelectionBarcode.LotId.DelimiterMatch != null
                        && (_currentOp.Op.SelectionCriteria.SelectionBarcode.LotId.DelimiterMatch.Delimiter != LotIdDelimiter.Text
                                || _currentOp.Op.SelectionCriteria.SelectionBarcode.LotId.DelimiterMatch.Index != LotIdDelimiterCount))
                    {
                        return true;
                    }

                }
            }
            else //something changed if true
            {
                return true;
            }
            //nothing changed
            return false;
        }

        /// <summary>
        /// True only when the barcode text is empty and all eleven rule checkboxes are unchecked.
        /// One checked box is enough for SaveOp to store selection criteria.
        /// </summary>
        private bool isBarcodeEmpty()
        {
            return (DataTypesExtensions.IsNullOrEmpty(BarCodeText.Text)
                   && !OpSelectSubstringCheckboxDecorator.CheckBoxDecorator.IsChecked
                   && !OpSelectDelimiterCheckboxDecorator.CheckBoxDecorator.IsChecked
                   && !BatchIdFullStringCheckboxDecorator.CheckBoxDecorator.IsChecked
                   && !BatchIdSubstringCheckboxDecorator.CheckBoxDecorator.IsChecked
                   && !BatchIdStringDelimiterCheckboxDecorator.CheckBoxDecorator.IsChecked
                   && !ContainerFullStringCheckboxDecorator.CheckBoxDecorator.IsChecked
                   && !ContainerSubstringCheckboxDecorator.CheckBoxDecorator.IsChecked
                   && !ContainerStringDelimiterCheckboxDecorator.CheckBoxDecorator.IsChecked
                   && !LotIdFullStringCheckboxDecorator.CheckBoxDecorator.IsChecked
                   && !LotIdSubstringCheckboxDecorator.CheckBoxDecorator.IsChecked
                   && !LotIdDelimiterCheckboxDecorator.CheckBoxDecorator.IsChecked);
        }
        #endregion

        public int Averages
        {
            get { return _averages; }
            set
            {
                _averages = value;
                OnPropertyChanged("Averages");
            }
        }

        public WpfTextDecorator AveragesLabel
        {
            get { return _averagesLabel; }
            set
            {
                _averagesLabel = value;
                OnPropertyChanged("AveragesLabel");
            }
        }

        public WpfTextDecorator SmartTipLabel
        {
            get { return _smartTipLabel; }
            set
            {
                _smartTipLabel = value;
                OnPropertyChanged("SmartTipLabel");
            }
        }

        public ObservableCollection<SmartTipInfo> SmartTipAvailableList
        {
            get { return _smartTipAvailableList; }
            set
            {
                _smartTipAvailableList = value;
                OnPropertyChanged("SmartTipAvailableList");
            }
        }

        public SmartTipInfo SmartTipSelected
        {
            get { return _smartTipSelected; }
            set
            {
                _smartTipSelected = value;
                OnPropertyChanged("SmartTipSelected");
            }
        }

        public bool NameEditEnabled
        {
            get { return _nameEditEnabled; }
            set
            {
                _nameEditEnabled = value;
                OnPropertyChanged("NameEditEnabled");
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

        /// <summary>
        /// Adds every licensed library to both available lists unless a library with the same Id is
        /// already there. Adapters built here carry null for their second and third constructor
        /// arguments.
        /// </summary>
        public void AddLicensedLibraries()
        {
            foreach (var licLib in ComplianceController.Singleton().Database.LicenseLibraryQuery.GetAll())
            {
                var licensedLib = new Library();
                licensedLib.Id = licLib.LibraryId;
                licensedLib.Name = licLib.LibraryName;
                // The stored version is text; a value that is not an integer makes Int32.Parse
                // throw and stops the loop.
                licensedLib.Version = Int32.Parse(licLib.VersionNumber);

                // Both lists are checked separately, since the mixture list can be reloaded on its
                // own in LaunchMixtureWindow.
                if (AvailableAndStandardIdentList.All(x => x.Library.Id != licensedLib.Id))
                {
                    AvailableAndStandardIdentList.Add(new LibraryAdapter(licensedLib, null, null));
                }
                if (AvailableAndStandardMixtureList.All(x => x.Library.Id != licensedLib.Id))
                {
                    AvailableAndStandardMixtureList.Add(new LibraryAdapter(licensedLib, null, null));
                }
            }
        }

        /// <summary>
        /// Exports the selected procedures and shows a failure message when the controller returns
        /// false. The flag passed is the inverse of EngineeringMode.
        /// </summary>
        private void Export(object param)
        {
            bool isValid = false;
            if (SelectedOperatingProcedures != null)
            {
                isValid = OpController.Export(SelectedOperatingProcedures, !EngineeringMode);
            }

            if (!isValid)
            {
                _messageWindows.MksMessageOkay(ViewModelStrings.EXPORT, ViewModelStrings.EXPORT_FAILED, "");
            }
        }

        /// <summary>
        /// Imports procedures on a background task, inserts them under a progress dialog, and
        /// reloads the list unless the result reports an error.
        /// </summary>
        private async void Import(object param)
        {
            // The default result is an error with no procedures, so it is reported as a failure if
            // the background task leaves it unassigned.
            var operatingProcedures = new Tuple<List<OperatingProcedure>, ERR>(new List<OperatingProcedure>(), new ERR { IsAnError = true });
            await Task.Factory.StartNew(() =>
            {
                operatingProcedures = OpController.Import(!EngineeringMode);
            });

            // The progress dialog and insert run only when the import returned at least one
            // procedure. The error flag from the import step is still checked afterwards.
            if (operatingProcedures.Item1.Count > 0)
            {
                var messageViewModel = new MessageWindowViewModel
                {
                    IsIndeterminate = true,
                    TitleDecorator = new WpfTextDecorator { Text = ViewModelStrings.OP_IMPORT, FontWeight = FontWeights.Bold, FontSize = 20 },
                    MessageDecorator = new WpfTextDecorator { Text = ViewModelStrings.OP_IMPORT_MESSAGE, FontWeight = FontWeights.Normal, FontSize = 14 },
                    AffirmativeVisibility = false,
                    ProgressVisible = true
                };
                // The dialog is shown without blocking, so the insert task runs while it is open,
                // and CloseDialog removes it afterwards.
                _dialogService.Show(this, messageViewModel);
                await Task.Factory.StartNew(() =>
                {
                    operatingProcedures = OpController.InsertOperatingProcedures(operatingProcedures);
                });
                messageViewModel.CloseDialog();
            }

            // Success reloads the list. Failure shows the controller's error message after the
            // failure prefix.
            if (!operatingProcedures.Item2.IsAnError)
            {
                updateOpGuidItems();
            }
            else
            {
                _messageWindows.MksMessageOkay(
                    ViewModelStrings.IMPORT,
                    string.Format("{0}: {1}", ViewModelStrings.IMPORT_FAILED, operatingProcedures.Item2.ErrorMessage),
                    "");
            }
        }

        public List<OpAdapter> SelectedOperatingProcedures
        {
            get { return _selectedOperatingProcedures; }
            set { _selectedOperatingProcedures = value; }
        }

        /// <summary>
        /// Rebuilds OpGuidItems from the controller and refreshes the Edit and Archive button
        /// states. The property getter fetches the controller each time.
        /// </summary>
        public void updateOpGuidItems()
        {
            if (OpController != null)
            {
                OpGuidItems = new ObservableCollection<OpAdapter>(OpController.GetAll());
                UpDateOPManagerButtonEnabled();
            }
        }

        public ObservableCollection<OpAdapter> OpGuidItems
        {
            get { return _opGuidItems; }
            set
            {
                _opGuidItems = value;
                OnPropertyChanged("OpGuidItems");
            }
        }

        /// <summary>
        /// Raises change for the two computed button properties that depend on the selection.
        /// </summary>
        private void UpDateOPManagerButtonEnabled()
        {
            OnNamedPropertyChanged("EditOpEnabled");
            OnNamedPropertyChanged("ArchiveEnabled");
        }

        /// <summary>
        /// Refreshes the procedure's training-set and library names and versions from the current
        /// controllers, then generates a report with its signatures. These updates change the
        /// adapter's procedure object in place.
        /// </summary>
        private void GenerateReport(object param)
        {
            var opAdapter = param as OpAdapter;
            if (opAdapter != null)
            {
                List<SignatureAdapter> signatures =
                OpController.GetAllSignatures(opAdapter.Op.Guid, opAdapter.Op.Version)
                                   .Select(
                                       dbBaseSignature =>
                                           new SignatureAdapter(dbBaseSignature.Level, dbBaseSignature.Created,
                                               dbBaseSignature.User, dbBaseSignature.UserName, dbBaseSignature.Reason, dbBaseSignature.Comment)
                                   )
                                   .ToList();
                // An existing training set supplies its current name and version. A missing one is
                // reported as the ModelDNE placeholder at version 1.
                if (opAdapter.Op.Verification != null)
                {
                    if (OpController.TrainingReferenceExist(opAdapter.Op.Verification.TrainingSet))
                    {
                        var currentTrainSet = ComplianceController.Singleton().TrainingSetsController.Load(opAdapter.Op.Verification.TrainingSet);
                        opAdapter.Op.Verification.TrainingSetName = currentTrainSet.Name;
                        opAdapter.Op.Verification.Version = currentTrainSet.Version;
                    }
                    else
                    {
                        opAdapter.Op.Verification.TrainingSetName = OPStrings.ModelDNE;
                        opAdapter.Op.Verification.Version = 1;
                    }
                }
                if (opAdapter.Op.Identification != null)
                {
                    foreach (var libaryGuidVer in opAdapter.Op.Identification.Libraries)
                    {
                        if (OpController.LibReferenceExist(libaryGuidVer.Id))
                        {
                            // Entries with version -1 keep their stored name and version. Others
                            // take the current library's values.
                            if (libaryGuidVer.Version != -1)
                            {
                                var currentLibrary = ComplianceController.Singleton().LibraryController.Load(libaryGuidVer.Id);
                                libaryGuidVer.Name = currentLibrary.Name;
                                libaryGuidVer.Version = currentLibrary.Version;
                            }
                        }
                        else
                        {
                            // A library that no longer exists is reported as the LibDNE
                            // placeholder at version 1.
                            libaryGuidVer.Name = OPStrings.LibDNE;
                            libaryGuidVer.Version = 1;
                        }
                    }
                }
                if (opAdapter.Op.MixtureLibraries != null)
                {
                    foreach (var libaryGuidVer in opAdapter.Op.MixtureLibraries)
                    {
                        if (OpController.LibReferenceExist(libaryGuidVer.Id))
                        {
                            if (libaryGuidVer.Version != -1)
                            {
                                var currentLibrary = ComplianceController.Singleton().LibraryController.Load(libaryGuidVer.Id);
                                libaryGuidVer.Name = currentLibrary.Name;
                                libaryGuidVer.Version = currentLibrary.Version;
                            }
                        }
                        else
                        {
                            libaryGuidVer.Name = OPStrings.LibDNE;
                            libaryGuidVer.Version = 1;
                        }
                    }
                }

                OpController.GenerateReport(signatures, opAdapter.Op);
            }
        }

        /// <summary>
        /// Subscribes weakly to the auto-logout event so an open popup can be closed.
        /// </summary>
        private void AutoLogoutListener(ThreadedEvent<EventArgs> source)
        {
            WeakEventManager<ThreadedEvent<EventArgs>, EventArgs>.AddHandler(source, "Event", AutoLogoutHandler);
        }

        /// <summary>
        /// Closing the popup makes its ShowDialog call return, so the Launch method's cleanup runs
        /// as well.
        /// </summary>
        private void AutoLogoutHandler(object sender, EventArgs e)
        {
            if (_samplesWindow != null)
            {
                _samplesWindow.Close();
            }
        }

        /// <summary>
        /// Loads every library adapter through the singleton's library controller. UpdateUi and the
        /// popups call it for fresh data.
        /// </summary>
        private List<LibraryAdapter> GetAllLibraries()
        {
            return ComplianceController.Singleton().LibraryController.LoadAll();
        }

        private List<LibraryAdapter> GetAllTrainingSets()
        {
            return ComplianceController.Singleton().TrainingSetsController.LoadAll();
        }

        /// <summary>
        /// Scanning needs a connected spectrometer that is not busy. ScanBarcode sets IsDeviceBusy,
        /// which disables the command for the duration of the scan.
        /// </summary>
        private bool CanScanBarcode(object o)
        {
            return SpectrometerVm.Spectrometer != null
                   && (SpectrometerVm.Spectrometer.IsConnected && !SpectrometerVm.IsDeviceBusy);
        }

        /// <summary>
        /// Reads a barcode from the device on a background task and copies it into BarCodeText. All
        /// four previews are refreshed, and an empty response shows a scan error dialog.
        /// </summary>
        private async void ScanBarcode(object o)
        {
            // The acquisition is cast to Linux. A missing spectrometer or an acquisition of
            // another type leaves norfork null, so the scan returns an empty string and the error
            // dialog appears.
            var linux = SpectrometerVm.Spectrometer?._iAcquisition as Linux;
            NorthFork norfork = linux?.NorthFork;

            SpectrometerVm.IsDeviceBusy = true;
            string barcode = string.Empty;
            await Task.Run(() =>
            {
                // A null device or null response both become an empty string, so the check below
                // needs only one test.
                barcode = norfork?.ScanBarcode().Response ?? string.Empty;
                SpectrometerVm.IsDeviceBusy = false;
            });
            SpectrometerVm.IsDeviceBusy = false;

            // Only a non-empty result replaces the sample barcode, so a failed scan keeps the
            // previous text and previews.
            if (!DataTypesExtensions.IsNullOrEmpty(barcode))
            {
                BarCodeText.Text = barcode;
                UpdateLotId();
                UpdateBatchName();
                UpdateContainerName();
                UpdateOpSelectExample();
                OnNamedPropertyChanged("CanScanBarcode");
            }
            else
            {
                _messageWindows.MksMessageCustom(new MksMessageParameters(
                    message: ViewModelStrings.BarcodeScanError,
                    title: ViewModelStrings.BarcodeScanNoResults,
                    messageDialogStyle: MahApps.Metro.Controls.Dialogs.MessageDialogStyle.Affirmative
                ));
            }
            // Asks WPF to re-query every CanExecute, so the scan button re-enables after
            // IsDeviceBusy changes off the UI thread.
            CommandManager.InvalidateRequerySuggested();
        }
    }
}
