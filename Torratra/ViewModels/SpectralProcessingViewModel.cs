/*
 * This view model runs spectral processing on spectra chosen in the acquisitions view: baseline
 * correction, Savitzky-Golay smoothing, absorbance of two spectra, mixture analysis against local
 * library spectra, SSE over library spectra, and setting the laser temperature of a connected
 * spectrometer. Baseline and SavitzkyGolaySmooth each take the first selected item into
 * CurrentItem, keep their result in CurrentBaselinedItem or ProcessedItem, and redraw
 * AcquisitionDataChart. ApplyBaseline and ApplySmooth call those methods first and then save the
 * kept result as an .rmn record beside the source file. AcquisitionDataChart is never set here, so
 * it must be assigned before any drawing command runs.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Infragistics.Controls.Charts;
using Torratra.Common;
using Torratra.DataTypes;
using Torratra.Helpers;
using Torratra.Processing;
using Torratra.Records;
using WpfComponents.BaseWpfDecorators;

namespace Torratra.ViewModels
{
    public class SpectralProcessingViewModel : ViewModelBase
    {
        #region Private Variables

        /// <summary>
        /// Source of the selected spectra; every preview, apply and can-execute method reads its
        /// GetSelectedItems.
        /// </summary>
        private AcquisitionsViewModel _acquisitionsVm;
        private SpectrumViewModel _spectrumVm;
        /// <summary>
        /// Text read back from the spectrometer after a set, with the trailing prompt removed.
        /// </summary>
        private string _currentLdTemp;

        /// <summary>
        /// Requested laser temperature that SetLaserTemp formats into the "ldtemp" command.
        /// </summary>
        private float _ldTemp;
        private readonly SpectrometerViewModel _spectrometerVm;
        /// <summary>
        /// Source name passed to SystemLogger.Exception by every catch block here.
        /// </summary>
        private const string Logger = "Torratra.ViewModels.SpectralProcessingViewModel";

        private int _baselineWidth;
        private bool _overlayOriginal;
        private bool _overlayBaseline;
        private int _points;
        private int _polynomialOrder;
        /// <summary>
        /// Flat list of library spectrum references rebuilt by LoadLocalLibraries. It stays null
        /// until a load finds at least one group.
        /// </summary>
        private List<SpectrumItem> _loadedLocalLibraries;
        private ObservableCollection<MixtureResult> _mixtureResults;
        private double _threshold;
        private double _sensitivity;
        private double _correlationTolerance;
        private int _selectedTabIndex;
        /// <summary>
        /// Holder of the library groups used by mixture analysis, SSE and CanRunMixtureAnalysis.
        /// </summary>
        private SpectrumViewModel _localLibraryVm;
        private int _iterationsValue;
        private bool _normalizeSse;
        private bool _smoothSse;

        #endregion

        #region Commands

        /// <summary>
        /// Commands are wired before the defaults are set. CanBaseline gates the baseline,
        /// smooth-apply and smooth-preview commands, so all three are enabled only when at least
        /// one acquisition is selected. The setters only store and notify, so they can run before
        /// the view models below are assigned.
        /// </summary>
        public SpectralProcessingViewModel(SpectrumViewModel spectrumVm, SpectrumViewModel localLibraryVm,
            SpectrometerViewModel spectrometerVm, AcquisitionsViewModel acquisitionsVm)
        {
            BaselineCommand = new RelayCommand<object>(Baseline, CanBaseline);
            ExitCommand = new RelayCommand<object>(Exit);
            ApplyBaselineCommand = new RelayCommand<object>(ApplyBaseline, CanApplyBaseline);
            ApplySmoothCommand = new RelayCommand<object>(ApplySmooth, CanBaseline);
            SmoothCommand = new RelayCommand<object>(SavitzkyGolaySmooth, CanBaseline);
            RunMixtureAnalysisCommand = new RelayCommand<List<SpectrumItem>>(RunMixtureAnalysis, CanRunMixtureAnalysis);
            AbsorbanceCommand = new RelayCommand<List<SpectrumItem>>(Absorbance);
            SetLaserTempCommand = new RelayCommand<object>(SetLaserTemp, CanSetLaserTemp);
            // No can-execute predicate is given, so this command is always enabled. Sse checks for
            // library spectra itself.
            RunSseCommand = new RelayCommand<object>(Sse);
            // Defaults: baseline width 115, 5 smoothing points with polynomial order 3, threshold
            // and sensitivity 0.95, correlation tolerance -1, and 2000 SSE iterations.
            BaselineWidth = 115;
            OverlayOriginal = false;
            OverlayBaseline = false;
            Points = 5;
            PolynomialOrder = 3;
            Sensitivity = 0.95;
            Threshold = 0.95;
            CorrelationTolerance = -1;
            SelectedTabIndex = 0;
            
            _localLibraryVm = localLibraryVm;
            IterationsValue = 2000;
            _spectrumVm = spectrumVm;
            _spectrometerVm = spectrometerVm;
            _acquisitionsVm = acquisitionsVm;
        }
        
        /// <summary>
        /// Sends "ldtemp &lt;value&gt;", then sends a bare "ldtemp" query and shows that reply. The
        /// reply to the first command is discarded. The second await runs only after the first
        /// finishes, so the value read back comes after the set.
        /// </summary>
        private async void SetLaserTemp(object param)
        {
            // string.Format uses the current culture, so a LdTemp of 25.5 is sent as "ldtemp 25.5"
            // or with a comma, depending on the machine's culture.
            await _spectrometerVm.Spectrometer.BaseSendCommandGetStdTerminatedResponse(new ERR(false), string.Format("ldtemp {0}", LdTemp));
            var response = await _spectrometerVm.Spectrometer.BaseSendCommandGetStdTerminatedResponse(new ERR(false), "ldtemp");
            // Item2 holds the reply text. The "\r\n\r\n>" terminator is stripped so only the value
            // is shown.
            CurrentLdTemp = response.Item2.Replace("\r\n\r\n>", string.Empty);
        }
        
        private bool CanSetLaserTemp(object o)
        {
            // Enabled only while a spectrometer view model exists, reports a connection and has a
            // Spectrometer object.
            return _spectrometerVm != null && _spectrometerVm.IsConnected && _spectrometerVm.Spectrometer != null;
        }

        #endregion

        #region Declarations and Initializations

        /// <summary>
        /// Used to Set Max Iterations in SSE
        /// </summary>
        public int IterationsValue
        {
            get { return _iterationsValue; }
            set 
            { 
                _iterationsValue = value;
                OnPropertyChanged("IterationsValue");
            }
        }

        /// <summary>
        /// Chart shared by all drawing methods. Exit is the only method that checks it for null.
        /// </summary>
        public DataCharts AcquisitionDataChart { get; set; }

        /// <summary>
        /// Used to Set the Baseline Width
        /// </summary>
        public int BaselineWidth
        {
            get { return _baselineWidth; }
            set
            {
                _baselineWidth = value;
                OnPropertyChanged("BaselineWidth");
            }
        }

        /// <summary>
        /// Used For Showing Both Original Spectra and Its Baseline
        /// </summary>
        public bool OverlayOriginal
        {
            get { return _overlayOriginal; }
            set
            {
                _overlayOriginal = value;
                OnPropertyChanged("OverlayOriginal");
            }
        }

        /// <summary>
        /// Used For Showing Baseline Only (not original spectra)
        /// </summary>
        public bool OverlayBaseline
        {
            get { return _overlayBaseline; }
            set
            {
                _overlayBaseline = value;
                OnPropertyChanged("OverlayBaseline");
            }
        }

        /// <summary>
        /// Set by Baseline; ApplyBaseline saves a copy of it.
        /// </summary>
        internal SpectrumItem CurrentBaselinedItem { get; set; }
        /// <summary>
        /// The spectrum most recently taken from the selection by Baseline or SavitzkyGolaySmooth.
        /// Exit redraws it, and it is not cleared between runs.
        /// </summary>
        internal SpectrumItem CurrentItem { get; set; }
        /// <summary>
        /// Smoothed spectrum from SavitzkyGolaySmooth, copied and saved by ApplySmooth.
        /// </summary>
        internal SpectrumItem ProcessedItem { get; set; }

        /// <summary>
        /// Used to Set the Number of Points for Smoothing
        /// </summary>
        public int Points
        {
            get { return _points; }
            set 
            { 
                _points = value;
                OnPropertyChanged("Points");
            }
        }

        /// <summary> 
        /// Used to Set the Polynomial Order for Savitzky Golay Smoothing
        /// </summary>
        public int PolynomialOrder
        {
            get { return _polynomialOrder; }
            set 
            { 
                _polynomialOrder = value;
                OnPropertyChanged("PolynomialOrder");
            }
        }

        /// <summary>
        /// Used to Show the Mixture Analysis Results to the UI
        /// </summary>
        public ObservableCollection<MixtureResult> MixtureResults
        {
            get { return _mixtureResults; }
            set
            {
                _mixtureResults = value;
                OnPropertyChanged("MixtureResults");
            }
        }

        /// <summary>
        /// Used to Set the Index for the SpectralProcessing Tab
        /// </summary>
        public int SelectedTabIndex
        {
            get { return _selectedTabIndex; }
            set
            {
                _selectedTabIndex = value;
                OnPropertyChanged("SelectedTabIndex");
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Shows Absorption of Two Spectra
        /// </summary>
        /// <param name="param"></param>
        private void Absorbance(List<SpectrumItem> param)
        {
            // Runs only for exactly two spectra; any other count does nothing. The first spectrum
            // supplies the parent and the first wavenumber, and the second is passed as the second
            // argument to SpectralMath.Absorbance.
            if (param.Any() && param.Count == 2)
            {
                var result = SpectralMath.Absorbance(param[0].Intensities, param[1].Intensities);
                // An empty result leaves both the chart and the tree unchanged.
                if (result.Any())
                {
                    var temp = new SpectrumItem
                    {
                        Parent = param[0].Parent,
                        Name = string.Format("Absorbance from {0} and {1}", param[0].Name, param[1].Name),
                        Intensities = result,
                        FirstWavenumber = param[0].FirstWavenumber
                    };

                    // After clearing, the absorbance series is the only one on the chart, so
                    // Series[0] on the next lines is that series.
                    AcquisitionDataChart.ClearAllSeries();
                    AcquisitionDataChart.AddSeries(temp, XaxisTitles.Wavenumber);
                    AcquisitionDataChart.Chart.Series[0].Brush = Brushes.Olive;
                    // The new item is added to the tree under the first spectrum's parent but is
                    // not written to disk.
                    temp.Parent.AddChild(temp);
                }
            }
        }

        /// <summary>
        /// Is done when closing Spectral Processing Panel
        /// </summary>
        internal void Exit(object param)
        {
            try
            {
                // Puts the chart back to the unprocessed spectrum that the last preview used. If
                // no preview ever ran, CurrentItem is null and the chart is left alone. Errors are
                // logged and not rethrown.
                if (CurrentItem != null && CurrentItem.Intensities.Any() && AcquisitionDataChart != null)
                {
                    AcquisitionDataChart.ClearAllSeries();
                    AcquisitionDataChart.AddSeries(CurrentItem, XaxisTitles.Wavenumber);
                }
            }
            catch (Exception e)
            {
                SystemLogger.Exception(Logger, "Exit", e);
            }
        }

        /// <summary>
        /// Applies (smoothes) the data points for the intensities of the currently chosen spectrum and saves to DB and Tree
        /// </summary>
        internal async void ApplySmooth(object param)
        {
            // Smoothing is recomputed with the current Points and PolynomialOrder instead of
            // reusing an older preview, so the saved data matches the settings on screen.
            SavitzkyGolaySmooth(param); // get ProcessedItem to save from
            var spectrumItems = _acquisitionsVm.GetSelectedItems();
            if (spectrumItems != null && spectrumItems.Any() && ProcessedItem != null && spectrumItems[0] != null)
            {
                // The copy gets the current UTC time, and its Comment records the source name,
                // e.g. "Original_S1".
                var saveItem = new SpectrumItem(ProcessedItem)
                {
                    AcquireDateTime = DateTime.UtcNow,
                    Comment = string.Format("Original_{0}", spectrumItems[0].Name),
                    Path = ProcessedItem.Path
                };

                //  Save        
                if (!string.IsNullOrEmpty(saveItem.Path))
                {
                    // The record is written next to the source file under the item's name. For
                    // example, source "data\S1.rmn" with the default settings gives
                    // "data\S1_SG_Smoothed_Points5_PolyOrder3.rmn". With no path, nothing is
                    // saved, but the item is still added under the first selected spectrum's
                    // parent in the tree.
                    var directory = Path.GetDirectoryName(saveItem.Path);
                    var saveFile = new RecordHandler();
                    saveItem.Path = Path.Combine(directory, string.Format("{0}.rmn", saveItem.Name));
                    // The static LastSaveFilePath is updated before saving, so other code reading
                    // it sees this file.
                    RecordHandler.LastSaveFilePath = saveItem.Path;
                    saveFile.ObjectToSave = saveItem;
                    saveFile.SelectedSaveFormat = RecordTypes.Rmn;
                    await saveFile.SaveFile(new ERR(false), false);
                }
                //  Add To Treeview
                spectrumItems[0].Parent.AddChild(saveItem);
            }
        }

        /// <summary>
        /// Smooths the selected spectrum with Savitzky Golay and draws the result
        /// </summary>
        internal void SavitzkyGolaySmooth(object param)
        {
            // Only the first selected spectrum is smoothed, even when several are selected.
            var spectrumItems = _acquisitionsVm.GetSelectedItems();
            if (spectrumItems != null && spectrumItems.Any() && spectrumItems[0] != null)
            {
                CurrentItem = spectrumItems[0];
                // Points is passed in two argument positions and the final argument is true. The
                // residual smoothing in RunMixtureAnalysis passes false there.
                var result = Smoothing.SavitzkyGolay(CurrentItem, Points, Points, 0, PolynomialOrder, CurrentItem.Intensities.Count, true);
                // A fresh item receives the smoothed values through CopyDoubles. Its Parent is not
                // set, so ApplySmooth adds it using the selection's parent instead.
                ProcessedItem = new SpectrumItem { };
                ProcessedItem.CopyDoubles(result);
                
                //  Draw Smoothed Result
                ProcessedItem.Name = string.Format("{0}_SG_Smoothed_Points{1}_PolyOrder{2}", CurrentItem.Name, Points, PolynomialOrder);
                ProcessedItem.Path = CurrentItem.Path;
                ProcessedItem.FirstWavenumber = CurrentItem.FirstWavenumber;
                // The preview replaces everything on the chart with the smoothed spectrum alone.
                AcquisitionDataChart.ClearAllSeries();
                AcquisitionDataChart.AddSeries(ProcessedItem, XaxisTitles.Wavenumber);
            }
        }
        
        /// <summary>
        /// Applies a baseline algorithm to data
        /// </summary>
        internal void Baseline(object param)
        {
            // Exceptions from selection, baseline math or drawing are logged and swallowed, so a
            // failed preview leaves the earlier CurrentItem and CurrentBaselinedItem in place.
            try
            {
                var spectrumItems = _acquisitionsVm.GetSelectedItems();
                if (spectrumItems != null && spectrumItems.Any() && spectrumItems[0] != null)
                {
                    CurrentItem = spectrumItems[0];
                    // The name carries the width, e.g. "S1_BASELINED_115". Baselined is flagged
                    // true, and the source's parent and path are copied so ApplyBaseline can save
                    // it next to the source.
                    CurrentBaselinedItem = new SpectrumItem
                    {
                        Name = CurrentItem.Name + "_BASELINED_" + BaselineWidth,
                        FirstWavenumber = CurrentItem.FirstWavenumber,
                        Baselined = true,
                        Parent = CurrentItem.Parent,
                        Path = CurrentItem.Path,
                        Intensities = SpectralMath.Baseline(CurrentItem, CurrentItem.IntensitiesCount, BaselineWidth)
                    };

                    //  Draw the baseline results
                    if (OverlayOriginal)
                    {
                        // With OverlayOriginal set, the original is drawn first and the baselined
                        // spectrum second. Otherwise only the baselined spectrum is shown.
                        AcquisitionDataChart.ClearAllSeries();
                        AcquisitionDataChart.AddSeries(CurrentItem, XaxisTitles.Wavenumber);
                        AcquisitionDataChart.AddSeries(CurrentBaselinedItem, XaxisTitles.Wavenumber);
                    }
                    else
                    {
                        AcquisitionDataChart.ClearAllSeries();
                        AcquisitionDataChart.AddSeries(CurrentBaselinedItem, XaxisTitles.Wavenumber);
                    }
                }
            }
            catch (Exception e)
            {
                SystemLogger.Exception(Logger, "Baseline", e);
            }
           
        }

        /// <summary>
        /// Saves the Baselined Spectrum and Adds it to the Tree
        /// </summary>
        internal async void ApplyBaseline(object param)
        {
            try
            {
                // The argument is ignored by Baseline. The call refreshes CurrentBaselinedItem
                // from the current selection and BaselineWidth before saving.
                Baseline(new object()); // get CurrentBaselinedItem to save from
                if (CurrentItem != null)
                {
                    //  Save the Baselined spectra
                    var saveItem = new SpectrumItem(CurrentBaselinedItem){AcquireDateTime = DateTime.UtcNow};
                    // Same save rule as ApplySmooth: an .rmn file named after the item, in the
                    // source's directory. The item joins the tree under the source's parent
                    // whether or not a path existed.
                    if (!string.IsNullOrEmpty(saveItem.Path))
                    {
                        var directory = Path.GetDirectoryName(saveItem.Path);
                        var saveFile = new RecordHandler();
                        saveItem.Path = Path.Combine(directory, string.Format("{0}.rmn", saveItem.Name));
                        RecordHandler.LastSaveFilePath = saveItem.Path;
                        saveFile.ObjectToSave = saveItem;
                        saveFile.SelectedSaveFormat = RecordTypes.Rmn;
                        await saveFile.SaveFile(new ERR(false), false);
                    }
                    //  Add To Treeview
                    CurrentItem.Parent.AddChild(saveItem);
                }
            }
            catch (Exception e)
            {
                // Failures during save are logged under the name "SaveBaseline" and not rethrown.
                // Because the method is async void, this catch is the only place they are seen.
                SystemLogger.Exception(Logger, "SaveBaseline", e);
            }
        }

        #region Mixture Analysis / SSE
        
        private void RunMixtureAnalysis(List<SpectrumItem> param)
        {
            // Libraries are reloaded on every run, so spectra added to the library view since the
            // last run are included.
            LoadLocalLibraries();
            if (_loadedLocalLibraries.Any())
            {
                var acquisitions = param;
                if (acquisitions != null && acquisitions.Any())
                {
                    AcquisitionDataChart.ClearAllSeries();
                    // Only the first spectrum passed in is analysed as the sample. The double
                    // settings are narrowed to float for MixtureAnalysis.
                    var sampleSpectrum = acquisitions[0];
                    var decon = new MixtureAnalysis(sampleSpectrum, _loadedLocalLibraries, (float) Threshold, (float) Sensitivity,
                        (float) CorrelationTolerance);
                    var result = decon.RamanDeconvolution();

                    //  Create Observable List
                    MixtureResults = new ObservableCollection<MixtureResult>();
                    // Each row pairs CompoundNames[i] with Concentrations[i], and every row
                    // carries the same ReducedLibrarySize.
                    for (int i = 0; i < result.CompoundNames.Count; i++)
                    {
                        MixtureResults.Add(new MixtureResult(result.CompoundNames[i], result.Concentrations[i],
                            result.ReducedLibrarySize));
                    }


                    // When ResidualIndex is 1, the last concentration entry is shown as the
                    // residual's share. The residual spectrum is then smoothed with fixed values
                    // (4 points, order 3), added under the sample's parent and drawn purple. With
                    // any other index, the chart stays empty after the clear above.
                    if (result.ResidualIndex == 1)
                    {
                        MixtureResults.Add(new MixtureResult("Residual",
                            result.Concentrations[result.Concentrations.Count() - 1], result.ReducedLibrarySize));
                        const int points = 4;
                        const int polyOrder = 3;
                        var residualResult = new SpectrumItem
                        {
                            Name = "Residual",
                            Intensities = result.Residual,
                            FirstWavenumber = acquisitions[0].FirstWavenumber
                        };
                        var smoothed = Smoothing.SavitzkyGolay(residualResult, points, points, 0, polyOrder,
                            residualResult.Intensities.Count, false);
                        residualResult.CopyDoubles(smoothed);
                        acquisitions[0].Parent.AddChild(residualResult);
                        AcquisitionDataChart.AddSeries(residualResult, XaxisTitles.Wavenumber);
                        // The chart was cleared at the start of the run, so the residual is
                        // Series[0].
                        AcquisitionDataChart.Chart.Series[0].Brush = Brushes.Purple;
                    }
                }
            }
            else
            {
                // When no library spectra are found, results from any earlier run are cleared
                // along with the chart before the message is shown.
                if (MixtureResults != null)
                    MixtureResults.Clear();
                AcquisitionDataChart.ClearAllSeries();
                MessageBox.Show("No Spectra Were Found in Libraries.");
            }
        }

        private void Sse(object param)
        {
            //  Get Libraries
            LoadLocalLibraries();
            
            if (_loadedLocalLibraries != null && _loadedLocalLibraries.Any())
            {
                // Clean up From Last Run
                AcquisitionDataChart.ClearAllSeries();

                // copy the library spectra so the originals are left unchanged
                var loadedLibraries = new List<SpectrumItem>();
                // Only intensities and the first wavenumber are carried into the copies; names and
                // other fields are not.
                foreach (var localSpectra in _loadedLocalLibraries)
                {
                    SpectrumItem tempItem = new SpectrumItem
                    {
                        Intensities = DeepClone.CloneObject(localSpectra.Intensities),
                        FirstWavenumber = localSpectra.FirstWavenumber
                    };
                    loadedLibraries.Add(tempItem);
                }

                // SSE receives the iteration limit and the normalize and smooth flags. The
                // RamanSpec from SseDrive becomes the new spectrum.
                var sseResults = new SSE(loadedLibraries, IterationsValue, NormalizeSse, SmoothSse).SseDrive();
                var sseItem = new SpectrumItem
                {
                    Name = "SSE Result",
                    AcquireDateTime = DateTime.UtcNow,
                    Intensities = sseResults.RamanSpec,
                    FirstWavenumber = loadedLibraries[0].FirstWavenumber
                };
                // The result goes into the first group of the main spectrum view model and is
                // drawn, but it is not written to disk. It uses the first library spectrum's first
                // wavenumber.
                _spectrumVm.Groups[0].AddChild(sseItem);
                AcquisitionDataChart.AddSeries(sseItem, XaxisTitles.Wavenumber);
                AcquisitionDataChart.Chart.Series[0].Brush = Brushes.Purple;
            }
        }

        /// <summary>
        /// Flattens every group's spectra into one list, in group order, holding references rather
        /// than copies. If Groups is null or empty, the field is not replaced, so earlier contents
        /// remain.
        /// </summary>
        private void LoadLocalLibraries()
        {
            //  Load local libraries
            var loadedGroups = _localLibraryVm.Groups;
            if (loadedGroups != null && loadedGroups.Any())
            {
                _loadedLocalLibraries = new List<SpectrumItem>();
                foreach (var localGroups in loadedGroups)
                {
                    foreach (var localSpectra in localGroups.Spectra)
                    {
                        _loadedLocalLibraries.Add(localSpectra);
                    }
                }
            }
        }

        #endregion
        #endregion

        #region Commands

        /// <summary>
        /// Sets the Laser Temperature and Reads It Back
        /// </summary>
        public RelayCommand<object> SetLaserTempCommand { get; set; }

        /// <summary>
        /// This command overlays the baseline on the same graph as 
        /// the raw acquisition
        /// </summary>
        public RelayCommand<object> BaselineCommand { get; set; }

        /// <summary>
        /// True only when the selection is non-empty. An exception from GetSelectedItems is logged
        /// and treated as false, which disables the commands that use this predicate.
        /// </summary>
        internal bool CanBaseline(object o)
        {
            var result = false;
            try
            {
                if (_acquisitionsVm.GetSelectedItems().Any())
                    result = true;
            }
            catch (Exception e)
            {
                SystemLogger.Exception(Logger, "CanBaseline", e);
            }
            return result;
        }

        /// <summary>
        /// Used to Show Absorbance of two selected Spectra in Acquisitions </summary>
        public RelayCommand<List<SpectrumItem>> AbsorbanceCommand { get; set; }

        public RelayCommand<object> ExitCommand { get; set; }
        public RelayCommand<object> ApplyBaselineCommand { get; set; }
        public RelayCommand<object> ApplySmoothCommand { get; set; }

        /// <summary>
        /// Same test as CanBaseline, but an exception is rethrown after logging instead of
        /// disabling the command.
        /// </summary>
        internal bool CanApplyBaseline(object o)
        {
            try
            {
                return _acquisitionsVm.GetSelectedItems().Any();
            }
            catch (Exception e)
            {
                SystemLogger.Exception(Logger, "CanSaveBaseline", e);
                throw;
            }
        }

        /// <summary>
        /// This command call a method whose primary task is to overlay the smoothed
        /// result on top of the acquired raw spectrum
        /// </summary>
        public RelayCommand<object> SmoothCommand { get; set; }

        /// <summary>
        /// Runs Mixture Analysis
        /// </summary>
        public RelayCommand<List<SpectrumItem>> RunMixtureAnalysisCommand { get; set; }

        /// <summary>
        /// Perform Spectral Subtraction
        /// </summary>
        public RelayCommand<object> RunSseCommand { get; set; }

        /// <summary>
        /// Used For Mixture Analysis to Determine if a "pure component" is present or not
        /// in mixture
        /// </summary>
        public double Threshold
        {
            get { return _threshold; }
            set
            {
                _threshold = value;
                OnPropertyChanged("Threshold");
            }
        }

        /// <summary> 
        /// Used For Mixture Analysis To Determine How We Should Recalculate The New Sample
        /// </summary>
        public double Sensitivity
        {
            get { return _sensitivity; }
            set
            {
                _sensitivity = value;
                OnPropertyChanged("Sensitivity");
            }
        }

        /// <summary> 
        /// Used For Mixture Analysis To Determine If We Should Remove Molecules From Library
        /// Works Towards Tolerance -1 to 0
        /// </summary>
        public double CorrelationTolerance
        {
            // Passed to MixtureAnalysis as its third tuning value after Threshold and Sensitivity.
            // The default is -1.
            get { return _correlationTolerance; }
            set
            {
                _correlationTolerance = value;
                OnPropertyChanged("CorrelationTolerance");
            }
        }

        /// <summary>
        /// Sets current LD Temp
        /// </summary>
        public float LdTemp
        {
            get { return _ldTemp; }
            set
            {
                _ldTemp = value;
                OnPropertyChanged("LdTemp");
            }
        }

        /// <summary>
        /// Gets Current LD Temp
        /// </summary>
        public string CurrentLdTemp
        {
            get { return _currentLdTemp; }
            // Written by SetLaserTemp with the spectrometer's reply.
            set { _currentLdTemp = value; OnPropertyChanged("CurrentLdTemp"); }
        }

        /// <summary>
        /// Used For SSE where we need to normalize and do SG Smoothing for acquisitions and libraries first
        /// </summary>
        public bool NormalizeSse
        {
            get { return _normalizeSse; }
            set { _normalizeSse = value; OnPropertyChanged("NormalizeSse"); }
        }

        /// <summary>
        /// Used For SSE where we need to normalize and do SG Smoothing for acquisitions and libraries first
        /// </summary>
        public bool SmoothSse
        {
            get { return _smoothSse; }
            set { _smoothSse = value; OnPropertyChanged("SmoothSse"); }
        }

        /// <summary>
        /// Enabled when the library view model has at least one group. Groups with no spectra still
        /// enable it, and RunMixtureAnalysis reports that case with a message.
        /// </summary>
        private bool CanRunMixtureAnalysis(object o)
        {
            return _localLibraryVm != null && _localLibraryVm.Groups.Any();
        }

        #endregion
    }

    /// <summary>
    /// One row in the mixture results list: a compound name or "Residual", its concentration from
    /// the deconvolution, and the reduced library size of that run.
    /// </summary>
    public class MixtureResult
    {
        public MixtureResult(string name, float result, int libSize)
        {
            Name = name;
            Result = result;
            LibSize = libSize;
        }

        public string Name { get; set; }
        public float Result { get; set; }
        public int LibSize { get; set; }
    }
}
