/*
 * Drives the WPF screens that list, edit, sign, import and export sample libraries. The data
 * source is left to a derived class through the abstract Controller and the InitiateData,
 * SetActiveToFirst and SetActiveToId hooks. Grid selections arrive through relay commands and set
 * the shared state _currentLibrary, _currentLibraries and _currentSamples; the *Enabled properties
 * read this state, and the save, delete and signature actions act on it. Editing starts with
 * NewLibrary or EditViewLibrary, which copy a library into the text box decorators and
 * LibrarySamples, and SaveCurrentLib writes them back through the controller.
 * LibrarySampleDataChart and a current library must be set before the edit and text-change paths
 * run, since both are used without a null check.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using Torratra.Common;
using Torratra.DataTypes;
using Torratra.Helpers;
using WpfComponents.BaseWpfDecorators;
using Torratra.DataTypes.Library;
using Controllers;
using WpfComponents.SubWindows;
using Sample = Torratra.DataTypes.Sample;

namespace Torratra.ViewModels
{
  /// <summary>
  /// A derived class picks the concrete controller and decides how library lists are loaded and how
  /// a row is made active. Everything else here is shared between the library and training-set
  /// screens.
  /// </summary>
  public abstract class LibraryViewModelBase : ViewModelBase
  {
    /// <summary>
    /// This class calls it after a successful save, save-as, delete, import, signature or
    /// withdrawal, after a confirmed Close, and on the refresh event, so it is expected to reload
    /// the lists from the controller.
    /// </summary>
    public abstract void InitiateData();
    /// <summary>
    /// Called by UpdateChart when it selects the first sample by itself because nothing was
    /// selected.
    /// </summary>
    public abstract void SetActiveToFirst();
    /// <summary>
    /// Called by AddSelectedSamples with the id of the row now at the top of LibrarySamples.
    /// </summary>
    public abstract void SetActiveToId(Guid id);

    /// <summary>
    /// Only the three-argument constructor assigns this, so it stays null when the parameterless
    /// constructor is used on its own.
    /// </summary>
    protected WpfComponents.MessageWindows MessageWindows { get; private set; }

    /// <summary>
    /// Used in this class only to show the progress dialog during an import.
    /// </summary>
    private readonly MvvmDialogs.IDialogService _dialogService;
    // object kind of wrong here, but the samples is now a part of the library.
    protected LibrarySample _currentSample;
    /// <summary>
    /// Holds the samples selected in the sample grid, which are the series drawn on the chart.
    /// UpdateChart leaves the chart empty while this is null.
    /// </summary>
    protected List<LibrarySample> _currentSamples;

    /// <summary>
    /// Kept between SaveAsLibrary and SaveAs so that SaveAs can read the typed name and close the
    /// dialog.
    /// </summary>
    private WpfComponents.UserControls.Libraries.SaveAsLibraryViewModel _saveAsVm;

    /// <summary>
    /// The library being edited, or the first selected row. It is replaced by grid selection,
    /// right-click, NewLibrary and nothing else in this class.
    /// </summary>
    private LibraryAdapter _currentLibrary;
    /// <summary>
    /// The rows selected in the library grid; delete, export and the edit/delete enable properties
    /// work from this list.
    /// </summary>
    private List<LibraryAdapter> _currentLibraries;

    /// <summary>
    /// Rows picked in the popup sample grid and waiting to be added by AddSelectedSamples.
    /// </summary>
    private List<Sample.SampleAdapter> _samplesToAddList;

    /// <summary>
    /// Null until LaunchSampleListWindow first runs, and recreated on each launch.
    /// </summary>
    private GenericPopupWindow _samplesWindow;

    /// <summary>
    /// Assigned from outside this class; the add, edit and delete sample paths call its ViewModel
    /// without checking for null.
    /// </summary>
    internal WpfComponents.BaseWpfControls.DataChartsUc LibrarySampleDataChart;
    internal Infragistics.Windows.DataPresenter.XamDataGrid LibrarySampleDataGrid;

    /// <summary>
    /// Written only as a side effect of the SaveEnabled getter.
    /// </summary>
    private string _cantSaveMessage;
    /// <summary>
    /// True when the library opened for editing has any signature; this makes SaveEnabled report
    /// READONLY.
    /// </summary>
    private bool _readOnly;
    /// <summary>
    /// Set after a successful SaveCurrentLib so that the next Close does not ask about discarding
    /// changes; Close resets it every time.
    /// </summary>
    private bool _isSaveOperation;

    private string _modeText;
    private bool _isCreateMode;
    private bool _canAdd;
    private bool _canDelete;
    private bool _isDirty;
    private ObservableCollection<LibraryAdapter> _libraries;
    private ObservableCollection<LibraryAdapter> _dataGridLibraries;
    private ObservableCollection<LibrarySample> _librarySamples;
    /// <summary>
    /// The full list of samples that may be offered, supplied from outside this class.
    /// </summary>
    private ObservableCollection<Sample.SampleAdapter> _samplesAvailableList;
    /// <summary>
    /// The samples in SamplesAvailableList that are not already in the library. This is the
    /// unfiltered source that each filter pass starts from.
    /// </summary>
    private ObservableCollection<Sample.SampleAdapter> _samplesPossibleToAdd;
    /// <summary>
    /// The filtered view of _samplesPossibleToAdd shown in the popup grid; every filter change
    /// replaces the whole collection.
    /// </summary>
    private ObservableCollection<Sample.SampleAdapter> _gridSamplesToAdd;
    private int _selectedTab;
    private bool _addCancelEnabled;
    private DateTime _toDate;
    private DateTime _fromDate;

    /// <summary>
    /// Code here tests its runtime type against TrainingSetsController and LibraryController to
    /// choose messages and the signature API.
    /// </summary>
    protected abstract ILibraryController Controller { get; }

    /// <summary>
    /// Tells the MvvmLight SimpleIoc container to use this constructor when it builds the view
    /// model.
    /// </summary>
    [GalaSoft.MvvmLight.Ioc.PreferredConstructor]
    protected LibraryViewModelBase()
    {
      _isCreateMode = false;
      // Goes through the property setter, so a change notification is raised even during
      // construction.
      IsDirty = false;
      BaselineData = false;
      _selectedTab = 0;
      SampleToAddList = new List<Sample.SampleAdapter>();
      Libraries = new ObservableCollection<LibraryAdapter>();
      DataGridLibraries = new ObservableCollection<LibraryAdapter>();
      _currentLibraries = new List<LibraryAdapter>();

      // The inputs must exist before anything reads their Text, including the SaveEnabled getter.
      InitLabels();
      InitInputs();
      InitRelayCommands();
      LibrarySamples = new ObservableCollection<LibrarySample>();
      // Default minimum sample count for a save; a derived class may raise it.
      MinLibraryCount = 1;
      AutoLogoutListener(ComplianceController.Singleton().UsersController.AutoLogoutEvent); // if automatically logged out, close the samples window
      UserLoginListener(ComplianceController.Singleton().UsersController.LoginEvent); // if this user logged in, update archive visibility
    }

    /// <summary>
    /// Runs the parameterless constructor first, then stores the services. engJson becomes
    /// EngineeringMode, which is passed inverted to Import and Export.
    /// </summary>
    protected LibraryViewModelBase(
         WpfComponents.MessageWindows messageWindows, MvvmDialogs.IDialogService dialogService, bool engJson)
      : this()
    {
      _dialogService = dialogService;
      MessageWindows = messageWindows;
      EngineeringMode = engJson;
    }

    public System.Windows.Controls.UserControl ViewerUc { get; set; }
    public System.Windows.Controls.UserControl ManagerUc { get; set; }
    public System.Windows.Controls.UserControl SamplesUc { get; set; }

    public bool EngineeringMode { get; set; }

    /// <summary>
    /// Set to false in the constructor and not read anywhere in this class.
    /// </summary>
    protected bool BaselineData { get; set; }
    /// <summary>
    /// Compared with LibrarySamples.Count in SaveEnabled; with the default of 1, an empty sample
    /// list blocks saving.
    /// </summary>
    protected int MinLibraryCount { get; set; }

    #region Labels

    public WpfTextDecorator CurrentLibraryNameLabel { get; private set; }
    public WpfTextDecorator TrainingSampleNameLabel { get; private set; }
    public WpfTextDecorator CurrentLibraryVersionLabel { get; private set; }
    public WpfTextDecorator CurrentLibraryLastModifiedLabel { get; private set; }
    public WpfTextDecorator CurrentLibraryGuidLabel { get; private set; }
    public WpfTextDecorator CurrentLibraryDescriptionLabel { get; private set; }
    public WpfTextDecorator SelectedLibraryLabel { get; set; }

    /// <summary>
    /// Builds fixed-caption labels from the localized library strings. SelectedLibraryLabel gets no
    /// text here and its setter is public so others can fill it.
    /// </summary>
    private void InitLabels()
    {
      CurrentLibraryNameLabel = new WpfTextDecorator
      {
        Text = WpfComponents.WpfStrings.LibraryStrings.NAME,
        FontWeight = FontWeights.Normal
      };

      TrainingSampleNameLabel = new WpfTextDecorator
      {
        Text = WpfComponents.WpfStrings.LibraryStrings.SampleName,
        FontWeight = FontWeights.Normal
      };

      CurrentLibraryDescriptionLabel = new WpfTextDecorator
      {
        Text = WpfComponents.WpfStrings.LibraryStrings.DESCRIPTION,
        FontWeight = FontWeights.Normal
      };

      CurrentLibraryLastModifiedLabel = new WpfTextDecorator
      {
        Text = WpfComponents.WpfStrings.LibraryStrings.LAST_MODIFIED,
        FontWeight = FontWeights.Normal
      };
      CurrentLibraryGuidLabel = new WpfTextDecorator
      {
        Text = WpfComponents.WpfStrings.LibraryStrings.Guid,
        FontWeight = FontWeights.Normal
      };
      CurrentLibraryVersionLabel = new WpfTextDecorator
      {
        Text = WpfComponents.WpfStrings.LibraryStrings.VERSION,
        FontWeight = FontWeights.Normal
      };
      SelectedLibraryLabel = new WpfTextDecorator
      {
        FontWeight = FontWeights.Normal
      };
    }

    #endregion

    #region Inputs

    /// <summary>
    /// Name, sample-name and description are editable boxes that track their own IsDirty flag.
    /// Version, last-modified and id are display-only text decorators.
    /// </summary>
    public WpfTextBoxDecorator CurrentLibraryNameBox { get; private set; }
    public WpfTextBoxDecorator TrainingSampleNameBox { get; private set; }
    public WpfTextDecorator CurrentLibraryVersionBox { get; private set; }
    public WpfTextDecorator CurrentLibraryLastModifiedBox { get; private set; }
    public WpfTextBoxDecorator CurrentLibraryDescriptionBox { get; private set; }
    public WpfTextDecorator CurrentLibraryGuidBox { get; private set; }

    /// <summary>
    /// Each editable box's TextChanged handler compares the new text with the stored value on
    /// _currentLibrary and re-raises SaveEnabled. The name box is also checked with the
    /// generic-name validation rule.
    /// </summary>
    private void InitInputs()
    {
      CurrentLibraryNameBox = new WpfTextBoxDecorator
      {
        Text = string.Empty,
        Watermark = WpfComponents.WpfStrings.LibraryStrings.NAME,
        TextChanged = NameTextChanged,
        ValidateTextFunc = Compliance.Rules.ValidateGenericName,
        ValidateTextMessage = Compliance.Resources.ComplianceWpfStrings.InvalidEntry
      };

      TrainingSampleNameBox = new WpfTextBoxDecorator
      {
        Text = string.Empty,
        TextChanged = SampleNameTextChanged,
        Watermark = WpfComponents.WpfStrings.LibraryStrings.SampleName,
      };

      CurrentLibraryVersionBox = new WpfTextDecorator
      {
        Text = string.Empty
      };

      CurrentLibraryLastModifiedBox = new WpfTextDecorator
      {
        Text = string.Empty
      };

      CurrentLibraryGuidBox = new WpfTextDecorator
      {
        Text = string.Empty
      };

      CurrentLibraryDescriptionBox = new WpfTextBoxDecorator
      {
        Text = string.Empty,
        TextChanged = CommentTextChanged
      };
    }
    #endregion

    #region Relay Commands
    
    /// <summary>
    /// InitRelayCommands builds each of these with only an execute delegate. Button enabling is
    /// driven by the separate *Enabled properties, not by the commands.
    /// </summary>
    public RelayCommand<object> WindowClosedCommand { get; set; }
    public RelayCommand<object> SelectedSamplesChangedCommand { get; set; }
    public RelayCommand<object> AddSelectedSamplesCommand { get; set; }
    public RelayCommand<object> ClearSelectedSamplesCommand { get; set; }
    public RelayCommand<object> SelectedLibrariesChangedCommand { get; set; }
    public RelayCommand<object> SelectedRightClickChangedCommand { get; set; }
    public RelayCommand<object> AddSampleFromDatabaseCommand { get; set; }
    public RelayCommand<object> SaveCurrentLibraryCommand { get; set; }
    public RelayCommand<object> DeleteSelectedCommand { get; set; }
    public RelayCommand<object> CloseCommand { get; set; }
    public RelayCommand<object> ViewLibrarySignaturesCommand { get; set; }
    public RelayCommand<object> SignLibraryLevelOneCommand { get; set; }
    public RelayCommand<object> SignLibraryLevelTwoCommand { get; set; }
    public RelayCommand<object> WithdrawLibrarySignaturesCommand { get; set; }
    public RelayCommand<object> NewLibraryCommand { get; set; }
    public RelayCommand<object> EditViewLibraryCommand { get; set; }
    public RelayCommand<object> DeleteSelectedLibCommand { get; set; }
    public RelayCommand<object> SaveAsLibraryCommand { get; set; }
    public RelayCommand<object> ImportLibraryDataCommand { get; set; }
    public RelayCommand<object> ExportLibraryCommand { get; set; }
    public RelayCommand<object> ResetSampleFiltersCommand { get; set; }

    /// <summary>
    /// Uses the non-short-circuit | operator, so both sides are always evaluated. It is true when
    /// the admin-only-archive setting is off or an admin is present, and it is re-raised by
    /// UserLoginHandler.
    /// </summary>
    public bool ArchiveVisible
    {
      get
      {
        return
          ComplianceController.Singleton().SystemConfigurationController.PasswordConfiguration.AdminOnlyArchive ==
          false |
          ComplianceController.Singleton().UsersController.Admin != null;
      }
    }
    #endregion

    #region ViewModel Properties

    /// <summary>
    /// Set only from the IsCreateMode setter.
    /// </summary>
    public string ModeText
    {
      get { return _modeText; }
      set
      {
        _modeText = value;
        OnPropertyChanged("ModeText");
      }
    }
    
    /// <summary>
    /// true selects the EDIT_LIBRARY string for ModeText and false selects NEW_LIBRARY.
    /// </summary>
    public bool IsCreateMode
    {
      get { return _isCreateMode; }
      set
      {
        _isCreateMode = value;
        ModeText = _isCreateMode ? WpfComponents.WpfStrings.LibraryStrings.EDIT_LIBRARY : WpfComponents.WpfStrings.LibraryStrings.NEW_LIBRARY;
        OnPropertyChanged("IsCreateMode");
      }
    }

    public bool CanAdd
    {
      get { return _canAdd; }
      set
      {
        _canAdd = value;
        OnPropertyChanged("CanAdd");
      }
    }

    public bool CanDelete
    {
      get { return _canDelete; }
      set
      {
        _canDelete = value;
        OnPropertyChanged("CanDelete");
      }
    }

    /// <summary>
    /// Marks changes to the sample list (adds and removes). Text edits are tracked by each box's
    /// own IsDirty flag.
    /// </summary>
    public bool IsDirty
    {
      get { return _isDirty; }
      set
      {
        _isDirty = value;
        OnPropertyChanged("IsDirty");
      }
    }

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

    public ObservableCollection<LibrarySample> LibrarySamples
    {
      get { return _librarySamples; }
      set
      {
        _librarySamples = value;
        OnPropertyChanged("LibrarySamples");
      }
    }

    public LibraryAdapter CurrentLibrary => _currentLibrary;

    /// <summary>
    /// Replaced as a whole by SelectedSamplesChanged and cleared by WindowClose.
    /// </summary>
    public List<Sample.SampleAdapter> SampleToAddList
    {
      get { return _samplesToAddList; }
      set
      {
        _samplesToAddList = value;
        OnPropertyChanged("SampleToAddList");
      }
    }

    public ObservableCollection<Sample.SampleAdapter> SamplesAvailableList
    {
      get { return _samplesAvailableList; }
      set
      {
        _samplesAvailableList = value;
        OnPropertyChanged("SamplesAvailableList");
      }
    }

    public ObservableCollection<Sample.SampleAdapter> GridSamplesToAdd
    {
      get { return _gridSamplesToAdd; }
      set
      {
        _gridSamplesToAdd = value;
        OnPropertyChanged("GridSamplesToAdd");
      }
    }

    /// <summary>
    /// Reset to the first tab by NewLibrary and EditViewLibrary.
    /// </summary>
    public int SelectedTab
    {
      get { return _selectedTab; }
      set
      {
        _selectedTab = value;
        OnPropertyChanged("SelectedTab");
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

   /// <summary>
   /// Enables the popup's add button. It goes false when the popup opens and follows whether any
   /// rows are picked.
   /// </summary>
   public bool AddCancelEnabled
    {
      get { return _addCancelEnabled; }
      set
      {
        _addCancelEnabled = value;
        OnPropertyChanged("AddCancelEnabled");
      }
    }

    /// <summary>
    /// This getter has a side effect: it recomputes CantSaveMessage through a chain of checks, and
    /// each later failing check overwrites the earlier message, so the last failure wins. For
    /// example, in create mode with a LibraryController, 0 samples and a blank name, the message
    /// becomes NotEnoughLibrarySample and then NeedsName, and the getter returns false. When not in
    /// create mode and no library is current, neither branch runs and the previous message decides
    /// the result.
    /// </summary>
    public bool SaveEnabled
    {
      get
      {
        if (IsCreateMode)
        {
          if (Controller is TrainingSetsController)
          {
            // For training sets the sample count is checked first, and a blank sample name then
            // overrides it.
            CantSaveMessage = LibrarySamples.Count >= MinLibraryCount ? null : WpfComponents.WpfStrings.LibraryStrings.NotEnoughtTrainSample;

            CantSaveMessage = !string.IsNullOrWhiteSpace(TrainingSampleNameBox.Text) ? CantSaveMessage : WpfComponents.WpfStrings.LibraryStrings.NeedSampleName;
          }
          else
          {
            CantSaveMessage = LibrarySamples.Count >= MinLibraryCount ? null : WpfComponents.WpfStrings.LibraryStrings.NotEnoughLibrarySample; 

            // More than 2000 samples overrides the count result; for example, 2001 samples gives
            // ToManySamples.
            CantSaveMessage = LibrarySamples.Count > 2000
              ? WpfComponents.WpfStrings.LibraryStrings.ToManySamples
              : CantSaveMessage;
          }
          // both required
          CantSaveMessage = !string.IsNullOrWhiteSpace(CurrentLibraryNameBox.Text) ? CantSaveMessage : WpfComponents.WpfStrings.LibraryStrings.NeedsName;
        }
        else if (_currentLibrary != null)
        {
          if (Controller is TrainingSetsController)
          {
            CantSaveMessage = LibrarySamples.Count >= MinLibraryCount ? null : WpfComponents.WpfStrings.LibraryStrings.NotEnoughtTrainSample;
            // In edit mode a training set also needs a change in the sample-name box, the
            // description box or the sample list; otherwise the message is NoChanges.
            CantSaveMessage = TrainingSampleNameBox.IsDirty || CurrentLibraryDescriptionBox.IsDirty || IsDirty ? CantSaveMessage : WpfComponents.WpfStrings.LibraryStrings.NoChanges;
            CantSaveMessage = !string.IsNullOrWhiteSpace(TrainingSampleNameBox.Text) ? CantSaveMessage : WpfComponents.WpfStrings.LibraryStrings.NeedSampleName;
          }
          else
          {
            CantSaveMessage = LibrarySamples.Count >= MinLibraryCount ? null : WpfComponents.WpfStrings.LibraryStrings.NotEnoughLibrarySample;
            CantSaveMessage = LibrarySamples.Count > 2000
              ? WpfComponents.WpfStrings.LibraryStrings.ToManySamples
              : CantSaveMessage;
            // For libraries only the description box and the sample-list flag count as changes;
            // the name box's dirty flag is not consulted here.
            CantSaveMessage = CurrentLibraryDescriptionBox.IsDirty || IsDirty ? CantSaveMessage : WpfComponents.WpfStrings.LibraryStrings.NoChanges;
          }
          // A signed library opened for editing reports READONLY, whatever the earlier checks
          // found.
          CantSaveMessage = _readOnly ? WpfComponents.WpfStrings.LibraryStrings.READONLY : CantSaveMessage;
        }
        // True exactly when no check left a message.
        return !(CantSaveMessage != null);
      }
    }

   /// <summary>
   /// SignatureLevel 0 means unsigned, so the signature list can be viewed once any signature
   /// exists.
   /// </summary>
   public bool ViewLibrarySigsEnabled
    {
      get { return _currentLibrary != null && _currentLibrary.SignatureLevel > 0; }
    }

    public bool SignLibraryLevelOneEnabled
    {
      // Level one may be applied while the level is below 2, given the controller's permission.
      get { return _currentLibrary != null && Controller.CanSignLevelOne() && _currentLibrary.SignatureLevel < 2; }
      }

    public bool SignLibraryLevelTwoEnabled
    {
      get
      {
        // Level two needs an existing signature (level above 0) and the controller's permission.
        return _currentLibrary != null && Controller.CanSignLevelTwo() && _currentLibrary.SignatureLevel > 0;
      }
    }

    public bool WithdrawLibrarySignaturesEnabled
    {
      get
      {
        return _currentLibrary != null && _currentLibrary.SignatureLevel > 0 && Controller.CanWithdrawSignatures();
      }
    }

    public bool EditViewLibraryEnabled
    {
      get { return _currentLibraries != null && _currentLibraries.Any(); }
    }

    /// <summary>
    /// Only an unsigned current library counts as deletable here.
    /// </summary>
    public bool DeleteLibraryEnabled
    {
      get { return _currentLibrary != null && _currentLibrary.SignatureLevel == 0; }
    }

    public bool DeleteSelectedEnabled
    {
      get { return _currentSamples != null && _currentSamples.Any(); }
    }

    /// <summary>
    /// True when at least one selected library is unsigned, because DeleteSelectedLib deletes only
    /// unsigned libraries when signed ones are mixed in.
    /// </summary>
    public bool DeleteLibSelectedEnabled
    {
      get
      {
        if (_currentLibraries != null && _currentLibraries.Any())
          return _currentLibraries.Where(x => x.SignatureLevel == 0).Any();
        return false;
      }
    }
    /// <summary>
    /// Each set re-runs the popup filters at once, before the change notification is raised.
    /// </summary>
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
        _fromDate = value;
        ApplySampleListFilters();
        OnPropertyChanged("FromDate");
      }
    }
    public WpfTextBoxDecorator SampleNameSearchBox { get; set; }
    #endregion

    /// <summary>
    /// WeakEventManager keeps only a weak reference to this view model, so the login event source
    /// does not keep it alive.
    /// </summary>
    private void UserLoginListener(ThreadedEvent<EventArgs> source)
    {
      WeakEventManager<ThreadedEvent<EventArgs>, EventArgs>.AddHandler(source, "Event", UserLoginHandler);
    }

    #region private methods

    private void InitRelayCommands()
    {
      SelectedSamplesChangedCommand = new RelayCommand<object>(SelectedSamplesChanged);
      AddSelectedSamplesCommand = new RelayCommand<object>(AddSelectedSamples);
      WindowClosedCommand = new RelayCommand<object>(WindowClose);
      AddSampleFromDatabaseCommand = new RelayCommand<object>(AddSampleFromDatabase);
      SaveCurrentLibraryCommand = new RelayCommand<object>(SaveCurrentLibrary);
      CloseCommand = new RelayCommand<object>(Close);
      ViewLibrarySignaturesCommand = new RelayCommand<object>(ViewLibrarySignatures);
      SignLibraryLevelOneCommand = new RelayCommand<object>(SignLibraryLevelOne);
      SignLibraryLevelTwoCommand = new RelayCommand<object>(SignLibraryLevelTwo);
      WithdrawLibrarySignaturesCommand = new RelayCommand<object>(WithdrawLibrarySignatures);
      NewLibraryCommand = new RelayCommand<object>(NewLibrary);
      EditViewLibraryCommand = new RelayCommand<object>(EditViewLibrary);
      SaveAsLibraryCommand = new RelayCommand<object>(SaveAsLibrary);
      ImportLibraryDataCommand = new RelayCommand<object>(ImportLibraryData);
      ExportLibraryCommand = new RelayCommand<object>(ExportLibrary);
      DeleteSelectedCommand = new RelayCommand<object>(DeleteSelectedSample);
      DeleteSelectedLibCommand = new RelayCommand<object>(DeleteSelectedLib);
      SelectedLibrariesChangedCommand = new RelayCommand<object>(UpdateSelectedLibraries);
      SelectedRightClickChangedCommand = new RelayCommand<object>(SelectedRightClickChanged);
      ResetSampleFiltersCommand = new RelayCommand<object>(ResetSampleListFilters);
    }

    private void UserLoginHandler(object sender, EventArgs e)
    {
      OnNamedPropertyChanged("ArchiveVisible");
    }

    /// <summary>
    /// Asks once, then asks the controller to remove each selected sample. Only samples the
    /// controller accepts are removed from both the grid collection and the library's own Samples
    /// list, and only those set IsDirty. Once the selection is cleared, UpdateChart plots the first
    /// remaining sample.
    /// </summary>
    private void DeleteSelectedSample(object obj)
    {
      if (_currentSamples != null && _currentSamples.Any())
      {
        if (DeleteSampleQuestion())
        {
          foreach (var sample in _currentSamples)
          {
            if (Controller.RemoveSample(_currentLibrary.Library, sample.SampleId))
            {
              IsDirty = true;
              LibrarySamples.Remove(sample);
              _currentLibrary.Library.Samples.Remove(sample);
            }
          }
          _currentSamples.Clear();
          UpdateChart();
          UpdateSampleButtonsEnabled();
        }
      }
    }

    /// <summary>
    /// Virtual so a derived class can replace the confirmation, for example to skip it.
    /// </summary>
    protected virtual bool DeleteSampleQuestion()
    {
      return MessageWindows.MksMessageOkayCancel(
        WpfComponents.WpfStrings.WpfDialogStrings.LibraryDeleteSample, WpfComponents.WpfStrings.WpfDialogStrings.LibraryDeleteSampleQuestion, string.Empty);
    }

    /// <summary>
    /// If any selected library is signed, the prompt still appears, but only the unsigned ones are
    /// deleted. For example, selecting A (unsigned) and B (level 1) deletes only A. With no signed
    /// rows, every selected library is deleted. Both paths clear the selection and reload.
    /// </summary>
    private void DeleteSelectedLib(object obj)
    {
      if (_currentLibraries.Where(x => x.SignatureLevel > 0).Any())
      {
        if (QuestionDelete(_currentLibraries))
        {
          foreach (var output in _currentLibraries.Where(x => x.SignatureLevel == 0).ToList())
          {
            Controller.Delete(output.Library);
          }
          _currentLibraries.Clear();
          InitiateData();
        }
      }
      else if (QuestionDelete(_currentLibraries))
      {
        foreach (var output in _currentLibraries)
        {
          Controller.Delete(output.Library);
        }
        _currentLibraries.Clear();
        InitiateData();
      }
    }

    /// <summary>
    /// Hides the popup rather than closing it, and drops the pending picks.
    /// </summary>
    private void WindowClose(object obj)
    {
      _samplesWindow.Hide();
      SampleToAddList.Clear();
    }
    /// <summary>
    /// Each picked sample goes through the controller, and each one it returns is inserted at index
    /// 0, so the last one added ends up on top. For example, picks A then B leave B first, and B
    /// becomes the single charted and active sample. First() requires LibrarySamples to hold at
    /// least one item.
    /// </summary>
    private void AddSelectedSamples(object obj)
    {
      foreach (var sample in SampleToAddList)
      {
        var output = Controller.AddSample(_currentLibrary.Library, sample.Sample);
        if (output != null)
        {
          LibrarySamples.Insert(0, output);
          IsDirty = true;
          _currentSample = null;
          UpdateSampleButtonsEnabled();
        }
      }
      LibrarySampleDataChart.ViewModel.ClearAllSeries();

      _currentSamples = new List<LibrarySample> { LibrarySamples.First() };
      _currentSample = _currentSamples.First();
      LibrarySampleDataChart.ViewModel.AddSeries(_currentSamples);
      SetActiveToId(LibrarySamples.First().SampleId);
      _samplesWindow.Close();
    }

    /// <summary>
    /// A null parameter is ignored, which keeps the previous picks.
    /// </summary>
    private void SelectedSamplesChanged(object param)
    {
      if (param != null)
      {
        SampleToAddList = ConvertViewItems.CellConvertor<Sample.SampleAdapter>(param);
        AddCancelEnabled = SampleToAddList.Any();
      }
    }

    /// <summary>
    /// The first selected row becomes the current library, and LibrarySamples is rebuilt as a copy
    /// of its samples. An empty selection clears _currentLibraries but leaves _currentLibrary as it
    /// was.
    /// </summary>
    private void UpdateSelectedLibraries(object param)
    {
      if (param != null)
      {
        _currentLibraries = ConvertViewItems.CellConvertor<LibraryAdapter>(param);
        if (_currentLibraries.Any())
        {
          _currentLibrary = _currentLibraries.First();
          LibrarySamples = new ObservableCollection<LibrarySample>(_currentLibrary.Library.Samples);
          UpdateLibManagerButtonEnabled();
        }
      }
    }

    private void AddSampleFromDatabase(object param)
    {
      LaunchSampleListWindow();
      UpdateSampleButtonsEnabled();
    }

    /// <summary>
    /// Builds a modal popup that uses this view model as its data context and fills the grid with
    /// available samples that are not already in the library, matched by SampleId.
    /// </summary>
    private void LaunchSampleListWindow()
    {
      _samplesWindow = new GenericPopupWindow(this)
      {
        Owner = Application.Current.MainWindow,
        MinWidth = 800,
        MaxHeight = 500,
        Title = ViewModelStrings.DATABASE_SAMPLES,
        IsMinButtonEnabled = false,
        IsCloseButtonEnabled = true,
        WindowStartupLocation = WindowStartupLocation.CenterOwner,
        DataContext = this,
        ShowInTaskbar = false,
        SizeToContent = SizeToContent.WidthAndHeight,
        Resources = Application.Current.Resources
      };
    
      var samplesUc = new WpfComponents.UserControls.Libraries.SamplesListUc { DataContext = this };
      ComplianceController.Singleton().ResetTimerListener(samplesUc.Event);

      GridSamplesToAdd = new ObservableCollection<Sample.SampleAdapter>();
      _samplesPossibleToAdd = new ObservableCollection<Sample.SampleAdapter>();
      // The flag is reset after each outer pass so that one match does not exclude the following
      // samples.
      var add = true;
      foreach (var sample in SamplesAvailableList)
      {
        foreach (var item in LibrarySamples)
        {
          if (item.SampleId == sample.Sample.SampleId)
          {
            add = false;
          }
        }
        if (add)
        {
          _samplesPossibleToAdd.Add(sample);
          GridSamplesToAdd.Add(sample);
        }
        add = true;
      }
      // The search box has to exist before ToDate and FromDate are set, because their setters run
      // the filter, which reads its Text.
      SampleNameSearchBox = new WpfTextBoxDecorator
      {
        Watermark = WpfComponents.WpfStrings.LibraryStrings.NameSearch,
        TextChanged = SearchStringChanged,
      };
      // ToDate is set before FromDate, so FromDate is the same or later; the date range stays
      // inactive and the grid starts unfiltered.
      ToDate = DateTime.Now;
      FromDate = DateTime.Now;
      GridSamplesToAdd.OrderBy(x => x.Sample.ComplianceMetaData.Created);

      _samplesWindow.Content = samplesUc;
      AddCancelEnabled = false;
      // Blocks until the popup closes, either through AddSelectedSamples, the auto-logout handler
      // or the window's own close button.
      _samplesWindow.ShowDialog();
    }

    /// <summary>
    /// Hook for derived classes; returning false stops the save with no message from this class.
    /// </summary>
    protected virtual bool PreSaveSteps()
    {
      return true;
    }

    /// <summary>
    /// Shown when the chosen name is already used by a library in Libraries.
    /// </summary>
    protected virtual void FailedSaveMessage()
    {
      MessageWindows.MksMessageOkay(WpfComponents.WpfStrings.WpfDialogStrings.LibraryInvalidName,
      WpfComponents.WpfStrings.WpfDialogStrings.LibraryExists, string.Empty);
    }

    protected virtual void SaveCurrentLibrary(object param)
    {
     SaveCurrentLib();
    }

    /// <summary>
    /// Returns true only when the comment dialog is confirmed, the name is non-blank, PreSaveSteps
    /// passes and the controller reports success. In create mode the name is copied first so the
    /// comment window is opened with the new name. On success the save flag is set and the lists
    /// reload.
    /// </summary>
    protected bool SaveCurrentLib()
    {
      if (IsCreateMode)
      {
        _currentLibrary.Library.Name = CurrentLibraryNameBox.Text;
      }
      var comment = new ComplianceWpf.WpfObjects.SaveCommentWindow(_currentLibrary.Library, IsCreateMode)
      {
        Owner = Application.Current.MainWindow,
        WindowStartupLocation = WindowStartupLocation.CenterOwner
      };

      if (comment.ShowCommentWindow() && SetCurrentFromUi())
      {
        var output = PreSaveSteps();
        if (output)
        {
          // The typed comment is stored on the controller. An empty comment logs
          // LibraryCreated_2000 or LibraryUpdated_2007, and a non-empty one logs
          // AddedCommentSaved.
          Controller.CurrentComment = (comment.DataContext as ComplianceWpf.ViewModels.SaveCommentViewModel).DescriptionBox.Text;
          if (IsCreateMode)
          {
            // The name has already been trimmed by SetCurrentFromUi, and the comparison with
            // existing names is exact and case-sensitive, so "Lib" and "lib" both pass.
            if (!Libraries.Where(x => x.Name == _currentLibrary.Library.Name).Any())
              output = Controller.Create(_currentLibrary.Library, Controller.CurrentComment != string.Empty ? EventAction.AddedCommentSaved : EventAction.LibraryCreated_2000, 0);
            else
            {
              output = false;
              FailedSaveMessage();
            }
          }
          else
          {
            output = Controller.Update(_currentLibrary.Library,
              Controller.CurrentComment != string.Empty ? EventAction.AddedCommentSaved : EventAction.LibraryUpdated_2007);
          }

          if (output)
          {
            _isSaveOperation = true;
            InitiateData();
            return true;
          }
        }
      }
      else
      {
        // Reached when the comment dialog is cancelled or the name is blank. A failure further on
        // leaves the flag unchanged.
        _isSaveOperation = false;
      }
      return false;
    }

    /// <summary>
    /// Writes the edit boxes back into the current library and stamps the current time and the
    /// logged-in user as author. A blank name returns false and copies nothing. Name and
    /// description are trimmed but the training-set sample name is not.
    /// </summary>
    private bool SetCurrentFromUi()
    {
      var name = CurrentLibraryNameBox.Text.Trim();
      if (!String.IsNullOrWhiteSpace(name))
      {
        _currentLibrary.Library.Name = name;
        _currentLibrary.Library.Description = CurrentLibraryDescriptionBox.Text.Trim();
        _currentLibrary.Library.TrainingSetSampleName = TrainingSampleNameBox.Text;
        _currentLibrary.Library.ComplianceMetaData.LastModified = new GlobalDateTime(true).UnixTime;
        _currentLibrary.Library.ComplianceMetaData.Author = new User
        {
          UserGuid = ComplianceController.Singleton().CurrentUser.UserId.ToString(),
          UserName = ComplianceController.Singleton().CurrentUser.UserName,
          FullName = ComplianceController.Singleton().CurrentUser.FullName,
          GroupId = ComplianceController.Singleton().CurrentUser.GroupId
        };
        return true;
      }
      return false;
    }

    protected virtual bool DiscardChanges()
    {
      return MessageWindows.MksMessageOkayCancel(WpfComponents.WpfStrings.WpfDialogStrings.LibraryNotSaved,
          WpfComponents.WpfStrings.WpfDialogStrings.LibraryModifiedDiscardQuestion + "\n\n" +
          WpfComponents.WpfStrings.WpfDialogStrings.DiscardChanges, string.Empty);
    }

    protected virtual void Close(object param)
    {
      Close();
    }

    /// <summary>
    /// Asks about discarding only when there was no save just before and SaveEnabled reports a
    /// valid pending change; changes that SaveEnabled rejects close without a prompt. Returns false
    /// when the user keeps editing, and in that case nothing is reloaded.
    /// </summary>
    public bool Close()
    {
      var output = true;
 
      if(!_isSaveOperation && SaveEnabled)
      {
        output = DiscardChanges();
      }
      _isSaveOperation = false;
      if (output)
      {
        InitiateData();
      }
      return output;
    }

    /// <summary>
    /// A null selection is treated as a failure and shows the export-failed message.
    /// </summary>
    private void ExportLibrary(object param)
    {
      var output = false;
      if (_currentLibraries != null)
      {
        output = Controller.Export(_currentLibraries, !EngineeringMode);
      }
      if (!output)
      {
        MessageWindows.MksMessageOkay(ViewModelStrings.EXPORT, ViewModelStrings.EXPORT_FAILED, string.Empty);
      }
    }

    /// <summary>
    /// async void command handler. Import and insertion run on pool threads, and the code after
    /// each await resumes on the WPF dispatcher thread, so the dialogs and InitiateData run on the
    /// UI thread. The progress dialog appears only when Import returned at least one library. The
    /// error flag of the last result decides between reload and message, so an empty import without
    /// an error still reloads.
    /// </summary>
    private async void ImportLibraryData(object param)
    {
      var libraries = new Tuple<List<Library>, ERR>(new List<Library>(), new ERR(false) { IsAnError = true });

      await System.Threading.Tasks.Task.Factory.StartNew(() =>
      {
        libraries = Controller.Import(!EngineeringMode);
      });

      if (libraries.Item1.Count > 0)
      {
        //async block. progress message box
        var messageViewModel = new MessageWindowViewModel()
        {
          IsIndeterminate = true,
          TitleDecorator = new WpfTextDecorator
          {
            Text = Controller is TrainingSetsController ? ViewModelStrings.TRAININGSET_IMPORT : ViewModelStrings.LIBRARY_IMPORT,
            FontWeight = FontWeights.Bold,
            FontSize = 20
          },
          MessageDecorator = new WpfTextDecorator
          {
            Text = Controller is TrainingSetsController ? ViewModelStrings.TRAININGSET_IMPORT_MESSAGE : ViewModelStrings.LIBRARY_IMPORT_MESSAGE,
            FontWeight = FontWeights.Normal,
            FontSize = 14
          },
          AffirmativeVisibility = false,
          ProgressVisible = true
        };
        _dialogService.Show(this, messageViewModel);

        await System.Threading.Tasks.Task.Factory.StartNew(() =>
        {
          libraries = Controller.InsertLibraries(libraries);
        });
        //async block
        messageViewModel.CloseDialog();
      }
      //ui back on same thread
      if (!libraries.Item2.IsAnError)
      {
        InitiateData();
      }
      else
      {
        MessageWindows.MksMessageOkay(ViewModelStrings.IMPORT, $"{ViewModelStrings.IMPORT_FAILED}: {libraries.Item2.ErrorMessage}", string.Empty);
      }
    }

    private void SaveAsLibrary(object param)
    {
      _saveAsVm = new WpfComponents.UserControls.Libraries.SaveAsLibraryViewModel(Application.Current.MainWindow)
      {
        ButtonCommand = new RelayCommand<object>(SaveAs)
      };
      _saveAsVm.CreateAndLanuchWindow();
    }

    /// <summary>
    /// Copies the boxes into the current library (its result is ignored), then checks the new
    /// trimmed name against Libraries. On confirmation it changes the current library object in
    /// place: new Guid, new name, version 1, and then Create. The Create result is not checked
    /// before the reload and before the dialog closes.
    /// </summary>
    private void SaveAs(object obj)
    {
      SetCurrentFromUi();
      if (!Libraries.Where(x => x.Name == _saveAsVm.UserNameDecorator.Text.Trim()).Any())
      {
        var lib = new Library();
        lib.Name = _saveAsVm.UserNameDecorator.Text.Trim();
        // A throwaway Library carrying only the new name is passed so that the comment window
        // shows it.
        var comment = new ComplianceWpf.WpfObjects.SaveCommentWindow(lib, true)
        {
          Owner = Application.Current.MainWindow,
          WindowStartupLocation = WindowStartupLocation.CenterOwner
        };

        if (comment.ShowCommentWindow())
        {
          _currentLibrary.Library.Id = Guid.NewGuid();
          _currentLibrary.Library.Name = _saveAsVm.UserNameDecorator.Text.Trim();
          //set back to init version 1
          _currentLibrary.Library.Version = 1;
          Controller.CurrentComment = (comment.DataContext as ComplianceWpf.ViewModels.SaveCommentViewModel).DescriptionBox.Text;
          Controller.Create(_currentLibrary.Library, Controller.CurrentComment != string.Empty ? EventAction.AddedCommentSaved : EventAction.LibraryCreated_2000, 0);
          InitiateData();
          _saveAsVm.CloseWindow();
        }
      }
      else
      {
        FailedSaveMessage();
      }
    }

    /// <summary>
    /// Chooses the warning text by whether any of the given libraries is signed; both variants add
    /// the CanAffectOp note.
    /// </summary>
    protected virtual bool QuestionDelete(List<LibraryAdapter> libraryAdapters)
    {
      bool output;
      if (libraryAdapters.Any(x => x.SignatureLevel != 0))
      {
        output = MessageWindows.MksMessageOkayCancel(WpfComponents.WpfStrings.WpfDialogStrings.LibraryDelete,
          WpfComponents.WpfStrings.WpfDialogStrings.LibraryDeleteUnsigned + "\n\n" + WpfComponents.WpfStrings.WpfDialogStrings.CanAffectOp, string.Empty);
      }
      else
      {
        output = MessageWindows.MksMessageOkayCancel(WpfComponents.WpfStrings.WpfDialogStrings.LibraryDelete,
          WpfComponents.WpfStrings.WpfDialogStrings.LibraryDeleteQuestion + "\n\n" + WpfComponents.WpfStrings.WpfDialogStrings.CanAffectOp, string.Empty);
      }
      return output;
    }

    /// <summary>
    /// Requires _currentLibrary to be set. A signed library opens read-only through _readOnly,
    /// which SaveEnabled reads.
    /// </summary>
    protected virtual void EditViewLibrary(object param)
    {
      IsCreateMode = false;
      IsDirty = false;
      SelectedTab = 0;
      UpdateLibraryToEdit();
      _readOnly = _currentLibrary.SignatureLevel > 0;
      UpdateSampleButtonsEnabled();
    }

    /// <summary>
    /// The right-clicked row becomes the only selection, and a null parameter empties it. All the
    /// library enable properties are re-raised because they read these fields.
    /// </summary>
    private void SelectedRightClickChanged(object param)
    {
      _currentLibrary = (LibraryAdapter)param;
      _currentLibraries.Clear();
      if (_currentLibrary != null)
      {
        _currentLibraries.Add(_currentLibrary);
      }
      OnNamedPropertyChanged("ViewLibrarySigsEnabled");
      OnNamedPropertyChanged("SignLibraryLevelOneEnabled");
      OnNamedPropertyChanged("SignLibraryLevelTwoEnabled");
      OnNamedPropertyChanged("WithdrawLibrarySignaturesEnabled");
      OnNamedPropertyChanged("DeleteLibraryEnabled");
      OnNamedPropertyChanged("DeleteLibSelectedEnabled");
      OnNamedPropertyChanged("EditViewLibraryEnabled");
    }

    /// <summary>
    /// Wraps a fresh Library with null extra adapter arguments, so the boxes show that Library's
    /// default values.
    /// </summary>
    internal virtual void NewLibrary(object param)
    {
      IsCreateMode = true;
      IsDirty = false;
      SelectedTab = 0;
      _currentLibrary = new LibraryAdapter(new Library(), null, null);
      UpdateLibraryToEdit();
      UpdateSampleButtonsEnabled();
    }

    /// <summary>
    /// Pushes the current library into the display boxes and copies its samples into
    /// LibrarySamples. Resetting _currentSamples to an empty list makes UpdateChart select and plot
    /// the first sample if there is one.
    /// </summary>
    private void UpdateLibraryToEdit()
    {
      CurrentLibraryNameBox.Text = _currentLibrary.Library.Name;
      TrainingSampleNameBox.Text = _currentLibrary.Library.TrainingSetSampleName;
      CurrentLibraryVersionBox.Text = _currentLibrary.Library.Version.ToString();
      CurrentLibraryDescriptionBox.Text = _currentLibrary.Library.Description;
      CurrentLibraryLastModifiedBox.Text = new GlobalDateTime(_currentLibrary.Library.ComplianceMetaData.LastModified).ToString();
      CurrentLibraryGuidBox.Text = _currentLibrary.Library.Id.ToString();
      LibrarySamples = new ObservableCollection<LibrarySample>(_currentLibrary.Library.Samples);
      _currentSamples = new List<LibrarySample>();
      LibrarySampleDataChart.ViewModel.ClearAllSeries();
      UpdateChart();
    }

    /// <summary>
    /// Any controller that is not a LibraryController is cast to TrainingSetsController. The
    /// fetched signatures are mapped into adapters and shown in a modal viewer.
    /// </summary>
    private void ViewLibrarySignatures(object param)
    {
      var library = param as LibraryAdapter;
      if (library != null)
      {
        List<DataTypes.VirtualObjects.DbBaseSignature> signatures;
        if (Controller is LibraryController)
        {
          signatures = (Controller as LibraryController).GetAllSignatures(library.Library.Id);
        }
        else
        {
          signatures = (Controller as TrainingSetsController).GetAllSignatures(library.Library.Id);
        }

        var signatureList = signatures.Select(dbBaseSignature => new SignatureAdapter(dbBaseSignature.Level,
          dbBaseSignature.Created,
          dbBaseSignature.User,
          dbBaseSignature.UserName,
          dbBaseSignature.Reason,
          dbBaseSignature.Comment)).ToList();
        var signatureViewer = new ComplianceWpf.WpfObjects.SignatureViewerWindow(signatureList);

        signatureViewer.ShowDialog();
      }
    }

    /// <summary>
    /// Opens the signature prompt at the Unsigned level. If it is confirmed, the typed credentials,
    /// with the password as a SecureString, go to the matching controller, and the lists reload
    /// whatever that call reports.
    /// </summary>
    private void WithdrawLibrarySignatures(object param)
    {
      var library = param as LibraryAdapter;
      if (library != null)
      {
        var signatureWindow = new ComplianceWpf.WpfObjects.SignatureWindow(DataTypes.Enums.Level.Unsigned)
        {
          Height = 330,
          Width = 220,
          Owner = Application.Current.MainWindow,
          WindowStartupLocation = WindowStartupLocation.CenterOwner
        };

        if (signatureWindow.ShowSignatureWindow())
        {
          var signatureVm = (ComplianceWpf.ViewModels.SignatureViewModel)signatureWindow.DataContext;

          if (Controller is LibraryController)
          {
            (Controller as LibraryController).WithdrawSignatures(signatureVm.UserNameDecorator.Text,
              signatureVm.Reason,
              signatureVm.CommentTextBoxDecorator.Text,
              library.Library.Id,
              signatureVm.PasswordDecorator.PasswordBox.SecurePassword,
              MessageWindows);
          }
          else
          {
            (Controller as TrainingSetsController).WithdrawSignatures(signatureVm.UserNameDecorator.Text,
              signatureVm.Reason,
              signatureVm.CommentTextBoxDecorator.Text,
              library.Library.Id,
              signatureVm.PasswordDecorator.PasswordBox.SecurePassword,
              MessageWindows);
          }
          InitiateData();
        }
      }
    }

    /// <summary>
    /// Same flow as level one, but the prompt and the controller call use the SignedRel level.
    /// </summary>
    private void SignLibraryLevelTwo(object param)
    {
      var library = param as LibraryAdapter;
      if (library != null)
      {
        var signatureWindow = new ComplianceWpf.WpfObjects.SignatureWindow(DataTypes.Enums.Level.SignedRel)
        {
          Height = 330,
          Width = 220,
          Owner = Application.Current.MainWindow,
          WindowStartupLocation = WindowStartupLocation.CenterOwner
        };

        if (signatureWindow.ShowSignatureWindow())
        {
          var signatureVm = (ComplianceWpf.ViewModels.SignatureViewModel)signatureWindow.DataContext;
          if (Controller is LibraryController)
          {
            (Controller as LibraryController).ApplySignature(signatureVm.UserNameDecorator.Text,
              signatureVm.Reason,
              signatureVm.CommentTextBoxDecorator.Text,
              library.Library.Id,
              signatureVm.PasswordDecorator.PasswordBox.SecurePassword,
              DataTypes.Enums.Level.SignedRel,
              MessageWindows);
          }
          else
          {
            (Controller as TrainingSetsController).ApplySignature(signatureVm.UserNameDecorator.Text,
              signatureVm.Reason,
              signatureVm.CommentTextBoxDecorator.Text,
              library.Library.Id,
              signatureVm.PasswordDecorator.PasswordBox.SecurePassword,
              DataTypes.Enums.Level.SignedRel,
              MessageWindows);
          }
          InitiateData();
        }
      }
    }

    /// <summary>
    /// Opens the SignedOne signature prompt; a confirmed prompt passes user, reason, comment,
    /// library id and password to the controller, which reports through MessageWindows, and the
    /// lists reload afterwards.
    /// </summary>
    private void SignLibraryLevelOne(object param)
    {
      var library = param as LibraryAdapter;
      if (library != null)
      {
        var signatureWindow = new ComplianceWpf.WpfObjects.SignatureWindow(DataTypes.Enums.Level.SignedOne)
        {
          Height = 330,
          Width = 220,
          Owner = Application.Current.MainWindow,
          WindowStartupLocation = WindowStartupLocation.CenterOwner
        };

        if (signatureWindow.ShowSignatureWindow())
        {
          var signatureVm = (ComplianceWpf.ViewModels.SignatureViewModel)signatureWindow.DataContext;
          if (Controller is LibraryController)
          {
            (Controller as LibraryController).ApplySignature(signatureVm.UserNameDecorator.Text,
              signatureVm.Reason,
              signatureVm.CommentTextBoxDecorator.Text,
              library.Library.Id,
              signatureVm.PasswordDecorator.PasswordBox.SecurePassword,
              DataTypes.Enums.Level.SignedOne,
              MessageWindows);
          }
          else
          {
            (Controller as TrainingSetsController).ApplySignature(signatureVm.UserNameDecorator.Text,
              signatureVm.Reason,
              signatureVm.CommentTextBoxDecorator.Text,
              library.Library.Id,
              signatureVm.PasswordDecorator.PasswordBox.SecurePassword,
              DataTypes.Enums.Level.SignedOne,
              MessageWindows);
          }
          InitiateData();
        }
      }
    }

    /// <summary>
    /// Libraries is emptied in place, but DataGridLibraries is replaced with null, so bindings to
    /// it see no collection until the next load.
    /// </summary>
    public void ClearData()
    {
      Libraries.Clear();
      DataGridLibraries = null;
      UpdateLibManagerButtonEnabled();
    }

    /// <summary>
    /// Marks the box dirty when the text differs from the stored name, and always returns true so
    /// the text is accepted.
    /// </summary>
    private bool NameTextChanged(string val)
    {
      CurrentLibraryNameBox.IsDirty = val != _currentLibrary.Library.Name;
      OnNamedPropertyChanged("SaveEnabled");
      return true;
    }

    private bool CommentTextChanged(string val)
    {
      CurrentLibraryDescriptionBox.IsDirty = val != _currentLibrary.Library.Description;
      OnNamedPropertyChanged("SaveEnabled");
      return true;
    }

    private bool SampleNameTextChanged(string val)
    {
      TrainingSampleNameBox.IsDirty = val != _currentLibrary.Library.TrainingSetSampleName;
      OnNamedPropertyChanged("SaveEnabled");
      return true;
    }

    /// <summary>
    /// Re-raises the library-grid enable properties, whose getters read the current selection.
    /// </summary>
    private void UpdateLibManagerButtonEnabled()
    {
      OnNamedPropertyChanged("EditViewLibraryEnabled");
      OnNamedPropertyChanged("DeleteLibraryEnabled");
      OnNamedPropertyChanged("DeleteLibSelectedEnabled");
    }

    /// <summary>
    /// Re-raises the save and sample-delete enable properties; raising SaveEnabled also makes it
    /// recompute CantSaveMessage.
    /// </summary>
    private void UpdateSampleButtonsEnabled()
    {
      OnNamedPropertyChanged("SaveEnabled");
      OnNamedPropertyChanged("DeleteSelectedEnabled");
    }

    /// <summary>
    /// If samples are selected, they are plotted. If none are selected but the library has samples,
    /// the first one is selected, plotted and made active. Always returns true.
    /// </summary>
    protected bool UpdateChart()
    {
      LibrarySampleDataChart.ViewModel.ClearAllSeries();
      if (_currentSamples != null && _currentSamples.Any())
      {
        LibrarySampleDataChart.ViewModel.AddSeries(_currentSamples);
      }
      else if (_currentSamples != null && LibrarySamples.Any())
      {
        _currentSamples.Add(LibrarySamples.First());
        _currentSample = _currentSamples.First();
        LibrarySampleDataChart.ViewModel.AddSeries(_currentSamples);
        SetActiveToFirst();
      }
      return true;
    }

    /// <summary>
    /// Public so that callers can wire any refresh event to a full reload; the handler is held
    /// weakly.
    /// </summary>
    public void RefreshItemsListerner(ThreadedEvent<EventArgs> source)
    {
      WeakEventManager<ThreadedEvent<EventArgs>, EventArgs>.AddHandler(source, "Event", RefreshItemsHandler);
    }

    private void RefreshItemsHandler(object sender, EventArgs args)
    {
      InitiateData();
    }

    private void AutoLogoutListener(ThreadedEvent<EventArgs> source)
    {
      WeakEventManager<ThreadedEvent<EventArgs>, EventArgs>.AddHandler(source, "Event", AutoLogoutHandler);
    }

    /// <summary>
    /// Closes the popup if one has been created; it is never shown again after that, only rebuilt.
    /// </summary>
    private void AutoLogoutHandler(object sender, EventArgs e)
    {
      if(_samplesWindow != null)
      {
        _samplesWindow.Close();
      }
    }

    /// <summary>
    /// Rebuilds the grid from the unfiltered list each time, then narrows it. The date range
    /// applies only when ToDate is later than FromDate, keeping samples created strictly between
    /// the two in Unix seconds. For example, FromDate a week ago and ToDate now keeps samples
    /// created during that week. The name filter is a case-insensitive substring match. Nothing
    /// happens before the popup has been built.
    /// </summary>
    private void ApplySampleListFilters()
    {
      if (GridSamplesToAdd != null && _samplesPossibleToAdd.Any())
      {
        GridSamplesToAdd = new ObservableCollection<Sample.SampleAdapter>(_samplesPossibleToAdd);
        if (ToDate.Ticks - FromDate.Ticks > 0)
        {
          GridSamplesToAdd = new ObservableCollection<Sample.SampleAdapter>(
           GridSamplesToAdd.Where(x => x.Sample.ComplianceMetaData.Created < new DateTimeOffset(ToDate).ToUnixTimeSeconds() &&
            x.Sample.ComplianceMetaData.Created > new DateTimeOffset(FromDate).ToUnixTimeSeconds()));
        }

        if (!string.IsNullOrWhiteSpace(SampleNameSearchBox.Text))
        {
          GridSamplesToAdd = new ObservableCollection<Sample.SampleAdapter>(
           GridSamplesToAdd.Where(x => x.Name.ToLower().Contains(SampleNameSearchBox.Text.ToLower())));
        }
      }
    }

    bool SearchStringChanged(string searchString)
    {
      ApplySampleListFilters();
      return true;
    }

    /// <summary>
    /// Setting ToDate before FromDate to the current time leaves FromDate the same or later, so the
    /// date filter is switched off along with the name filter.
    /// </summary>
    void ResetSampleListFilters(object o)
    {
      SampleNameSearchBox.Text = string.Empty;
      ToDate = DateTime.Now;
      FromDate = DateTime.Now;
    }
    #endregion
  }
}
