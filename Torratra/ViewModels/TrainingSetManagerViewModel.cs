/*
 * Manages training-set libraries on top of LibraryViewModelBase, loading them from the training
 * sets controller, showing their samples in a viewer grid and chart, and moving between the
 * ModelSelect and ModelEdit screens. The full constructor builds the viewer and manager user
 * controls with their own view models and shares the viewer's grid and chart with this class.
 * Selecting samples in the grid or right-clicking one updates the current sample list and redraws
 * the chart. Saving needs at least six samples and a generated model, which is stored on the
 * library. Reports combine the library with the operating procedures that verify against it and
 * with its signatures.
 */
using GalaSoft.MvvmLight.Ioc;
using Infragistics.Windows.DataPresenter;
using IxbeRo.DataTypes;
using Torratra.Records;
using Torratra.DataTypes;
using Torratra.DataTypes.Signatures;
using Torratra.DataTypes.Library;
using Torratra.Helpers;
using Torratra.ViewModels.LibraryViewModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using WpfComponents;
using WpfComponents.BaseWpfDecorators;
using WpfComponents.UserControls;
using WpfComponents.UserControls.Libraries;
using Torratra.DataTypes.OperatingProcedures;
using Torratra.ViewModels.ComplianceViewModels;
using MvvmDialogs;
using System.Windows;
using Torratra.ViewModels.Manager;
using WpfComponents.WpfStrings;
using System.Windows.Controls;
using Torratra.DataTypes.VirtualObjects;

namespace Torratra.ViewModels
{
    public class TrainingSetManagerViewModel : LibraryViewModelBase
    {
        /// <summary>
        /// SimpleIoc uses this empty constructor, which leaves the user controls, grid, chart and
        /// commands unset; only the parameterised constructor builds them.
        /// </summary>
        [PreferredConstructor]
        public TrainingSetManagerViewModel()
        {
        }

        public TrainingSetManagerViewModel(MessageWindows messageWindows, IDialogService dialogService, bool engJson) : base(messageWindows, dialogService, engJson)
        {
            var trainingSetViewerUc = new WpfComponents.UserControls.Libraries.TrainingSetViewerUc();

            // EngineeringMode is read after the base constructor has run with engJson, so the
            // manager starts with the same mode.
            var _manager = new TrainingSetManagerVm(messageWindows, dialogService)
            {
                EngineeringMode = EngineeringMode
            };

            ManagerUc = new TrainingSetManagerUc
            {
                DataContext = _manager
            };

            // The chart comes from the viewer control. Normalize and overlay are hidden, overlay
            // is forced on, and UpdateChart becomes the chart's overlay function.
            LibrarySampleDataChart = trainingSetViewerUc.DataChart;
            LibrarySampleDataChart.ViewModel.NormalizeCheckbox.Visible = false;
            LibrarySampleDataChart.ViewModel.OverlayCheckbox.Visible = false;
            LibrarySampleDataChart.ViewModel.OverlayCheckbox.CheckBoxDecorator.IsChecked = true;
            LibrarySampleDataChart.ViewModel.OverlayFunc = UpdateChart;
            var _viewer = new TrainingSetViewerVm(messageWindows, dialogService, LibrarySampleDataChart.ViewModel);
            trainingSetViewerUc.DataContext = _viewer;

            // The viewer view model and this class hold the same grid instance, so
            // SetActiveToFirst, SetActiveToId and UnselectAll act on what the viewer shows.
            _viewer.LibrarySampleDataGrid = trainingSetViewerUc.DataGrid;
            LibrarySampleDataGrid = trainingSetViewerUc.DataGrid;
            ViewerUc = trainingSetViewerUc;

            SelectedSamplesTSChangedCommand = new RelayCommand<object>(SelectedSamplesChanged);
            RightClickSelectionChangedCommand = new RelayCommand<object>(RightClickSelectionChanged);

            GenerateReportCommand = new RelayCommand<object>(GenerateTrainingSetReport);

            // 6 spectra in a training set should be a sufficient minimum. Can lead to cases where there are 5 spectra in the training set and it will fail, not a problem
            MinLibraryCount = 6;

            // CloseTarget uses the same ModelEdit key that NewLibrary and EditViewLibrary pass to
            // SetControl.
            var samplesListVm = new SamplesListVm
            {
                CloseTarget = "ModelEdit"
            };

            SamplesUc = new SamplesListUc();
            SamplesUc.DataContext = samplesListVm;
        }


        /// <summary>
        /// A null parameter keeps the previous selection. An empty conversion replaces the sample
        /// list but leaves _currentSample at its old value. DeleteSelectedEnabled is announced
        /// again in both cases.
        /// </summary>
        private void SelectedSamplesChanged(object param)
        {
            if (param != null)
            {
                _currentSamples = param.CellConvertor<LibrarySample>();

                if (_currentSamples.Any())
                {
                    _currentSample = _currentSamples.First();
                }

                UpdateChart();
            }

            OnNamedPropertyChanged("DeleteSelectedEnabled");
        }

        /// <summary>
        /// The list is cleared before the null check, so a right click with no sample leaves
        /// nothing selected and the chart is not redrawn.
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

        /// <summary>
        /// With 5 samples this stops at the minimum-range message and returns false. With 6 or more
        /// the model is generated, and only a passing result marks the library dirty, stores the
        /// JSON model and returns true.
        /// </summary>
        protected override bool PreSaveSteps()
        {
            bool passed = false;

            if (CurrentLibrary.Library.Samples.Count >= MinLibraryCount)
            {
                var result = TrainingSetController.GeneratePValueModel(CurrentLibrary.Library); // generate model
                if (result.Pass)
                {
                    IsDirty = true;
                    CurrentLibrary.Library.TrainingSetModel = result.JsonModel; // save model on CurrentLibrary
                    passed = true;
                }
                else
                {
                    // The generator's error text is formatted into the failure message shown to
                    // the user.
                    MessageWindows.CymenexMessageOkay(WpfComponents.WpfStrings.WpfDialogStrings.ModelGenerationFailed, String.Format(WpfComponents.WpfStrings.WpfDialogStrings.ModelGenerationFailureMessage, result.ErrorMessage), "");
                }
            }
            else
            {
                MessageWindows.CymenexMessageOkay(WpfComponents.WpfStrings.WpfDialogStrings.ModelGenerationFailed, WpfComponents.WpfStrings.WpfDialogStrings.ModelGenerationFailureMinRange, "");
            }

            return passed;
        }

        protected override Controllers.ILibraryController Controller => Controllers.ComplianceController.Singleton().TrainingSetsController;

        /// <summary>
        /// Typed view of Controller for training-set-only calls such as model generation and
        /// signature lookup.
        /// </summary>
        public Controllers.TrainingSetsController TrainingSetController => Controller as Controllers.TrainingSetsController;

        /// <summary>
        /// Clears old data, then gives the grid a fresh collection and appends each loaded library
        /// to the drop-down list.
        /// </summary>
        public override void InitiateData()
        {
            ClearData();

            var libraryList = Controller.LoadAll();
            // Populate grid
            DataGridLibraries = new ObservableCollection<LibraryAdapter>(libraryList);

            // Populate drop down list
            if (libraryList != null && libraryList.Any())
            {
                foreach (var library in libraryList)
                    Libraries.Add(library);
            }


        }

        public RelayCommand<object> SelectedSamplesTSChangedCommand { get; private set; }
        public RelayCommand<object> RightClickSelectionChangedCommand { get; private set; }

        protected override void FailedSaveMessage()
        {
            MessageWindows.CymenexMessageOkay(WpfComponents.WpfStrings.WpfDialogStrings.TrainingInvalidName, WpfComponents.WpfStrings.WpfDialogStrings.TrainingExists, "");
        }

        /// <summary>
        /// Returns the user's OK/Cancel answer, where OK means the unsaved changes are discarded.
        /// </summary>
        protected override bool DiscardChanges()
        {
            return MessageWindows.CymenexMessageOkayCancel(WpfComponents.WpfStrings.WpfDialogStrings.TrainingNotSaved, WpfComponents.WpfStrings.WpfDialogStrings.TrainingModifiedDiscardQuestion + "\n\n" + WpfComponents.WpfStrings.WpfDialogStrings.DiscardChanges, "");
        }

        /// <summary>
        /// The question text depends on whether any selected library has a signature level other
        /// than NoSignature; both versions append the same CanAffectOp note.
        /// </summary>
        protected override bool QuestionDelete(List<LibraryAdapter> libraryAdapters)
        {
            bool delete = false;

            if (libraryAdapters.Any(x => x.SignatureLevel != SignatureLevels.NoSignature))
            {
                delete = MessageWindows.CymenexMessageOkayCancel(WpfComponents.WpfStrings.WpfDialogStrings.TraingingDelete, WpfComponents.WpfStrings.WpfDialogStrings.TrainingDeleteUnsignedQuestion + "\n\n" + WpfComponents.WpfStrings.WpfDialogStrings.CanAffectOp, "");
            }
            else
            {
                delete = MessageWindows.CymenexMessageOkayCancel(WpfComponents.WpfStrings.WpfDialogStrings.TraingingDelete, WpfComponents.WpfStrings.WpfDialogStrings.TrainingDeleteQuestion + "\n\n" + WpfComponents.WpfStrings.WpfDialogStrings.CanAffectOp, "");
            }

            return delete;
        }

        protected override bool DeleteSampleQuestion()
        {
            return MessageWindows.CymenexMessageOkayCancel(WpfComponents.WpfStrings.WpfDialogStrings.TrainingDeleteSample, WpfComponents.WpfStrings.WpfDialogStrings.TrainingDeleteSampleQuestion, "");
        }

        public override void SetActiveToFirst()
        {
            UnselectAll();

            // After all active flags are cleared, the first record of the sample grid becomes
            // active and the grid takes keyboard focus.
            LibrarySampleDataGrid.Records[0].IsActive = true;
            LibrarySampleDataGrid.Focus();
        }

        public override void SetActiveToId(Guid id)
        {
            UnselectAll();

            // Each record's data item is cast to LibrarySampleDevice to compare SampleId. If
            // several match, only the first becomes active; if none match, nothing is active but
            // the grid still gets focus.
            var records = LibrarySampleDataGrid.Records.Where(x => ((LibrarySampleDevice)((x as DataRecord).DataItem as LibrarySample)).SampleId == id).ToList();
            if (records != null && records.Count > 0)
            {
                records.First().IsActive = true;
            }

            LibrarySampleDataGrid.Focus();
        }

        public void UnselectAll()
        {
            foreach (var record in LibrarySampleDataGrid.Records)
            {
                record.IsActive = false;
            }
        }

        /// <summary>
        /// Navigation to ModelEdit happens after the base handling of the new library.
        /// </summary>
        internal override void NewLibrary(object param)
        {
            base.NewLibrary(param);

            MainWpfManager.Instance.MainArea.SetControl("ModelEdit");
        }

        /// <summary>
        /// When editing is disabled nothing happens, including navigation.
        /// </summary>
        protected override void EditViewLibrary(object param)
        {
            if (EditViewLibraryEnabled)
            {
                base.EditViewLibrary(param);

                MainWpfManager.Instance.MainArea.SetControl("ModelEdit");
            }
        }

        /// <summary>
        /// Closing only navigates back to ModelSelect; it neither saves nor prompts.
        /// </summary>
        protected override void Close(object param)
        {
            MainWpfManager.Instance.MainArea.SetControl("ModelSelect");
        }

        /// <summary>
        /// The view stays on the edit screen when SaveCurrentLib reports failure.
        /// </summary>
        protected override void SaveCurrentLibrary(object param)
        {
            if (SaveCurrentLib())
            {
                MainWpfManager.Instance.MainArea.SetControl("ModelSelect");
            }
        }

        public RelayCommand<object> GenerateReportCommand { get; set; }

        private void GenerateTrainingSetReport(object o)
        {
            LibraryAdapter selectedLib = (o as LibraryAdapter);

            if (selectedLib != null)
            {
                RecordHandler saveReport = new RecordHandler();
                // The name is the library name, the version label, a dash, the version, the
                // training set label and a local timestamp. The hh part is a 12-hour hour with no
                // AM/PM marker.
                string saveFile = string.Format("{0}_{1}-{2}_{3}_{4}", selectedLib.Name, OPStrings.Version, selectedLib.Version, LibraryStrings.TrainingSet, DateTime.Now.ToString("MM-dd-yyyy_hh-mm-ss"));

                // The report is produced only when the save dialog result is not an error, and it
                // is written to RecordHandler.LastSaveFilePath.
                if (saveReport.SaveReportDialog(new ERR(false), saveFile).IsAnError == false)
                {
                    // All operating procedures are loaded, then narrowed to those whose
                    // Verification names this library's Id as training set.
                    List<DataTypes.OperatingProcedures.OperatingProcedure> procedures = ((IEnumerable<DataTypes.OperatingProcedures.OpAdapter>)((Torratra.DataTypes.Records.OpRecordBase)Controllers.ComplianceController.Singleton().OpController).GetAll()).Select(x => x.Op).ToList();
                    procedures = procedures.Where(x => x.Verification != null && x.Verification.TrainingSet == selectedLib.Library.Id).ToList();
                    // Signatures stored for the library are converted to BaseSignature for the
                    // report.
                    List<BaseSignature> signatures = ((Controllers.TrainingSetsController)this.Controller).GetAllSignatures(selectedLib.Library.Id).Select((DbBaseSignature x) => x.ToBaseSignature()).ToList();
                    Controllers.ReportController.Singleton().TrainingSetReport(RecordHandler.LastSaveFilePath, selectedLib.Library, procedures, signatures);
                }
            }
        }
    }
}
