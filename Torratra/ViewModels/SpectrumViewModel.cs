/*
 * Keeps a list of spectrum groups and offers relay commands over them: averaging, adding,
 * subtracting and normalize-subtracting spectra, running the Carron algorithm on a group, scoring
 * a current spectrum against a selected library group, and removing groups or spectra picked in a
 * multi-select grid. Each command pairs an action with a can-execute predicate that checks what
 * kind of parameter it was given. AddChild and RemoveChild keep each group's Id equal to its index
 * in Children, and removal by Id depends on that. Averages from both averaging commands collect in
 * one protected "Averages" group. That group is created on first use and added to Children once.
 * Two chart references are set from outside and are redrawn or cleared as the selection changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Torratra.Common;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using Infragistics.Controls.Charts;
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.DataPresenter.Events;
using Torratra.DataTypes;
using Torratra.Helpers;
using Torratra.Processing;
using WpfComponents;
using WpfComponents.BaseWpfDecorators;

namespace Torratra.ViewModels
{
    /// <summary>
    /// Its children are SpectrumGroup objects held in the ItemBase Children collection, which
    /// Groups also exposes.
    /// </summary>
    public class SpectrumViewModel : ItemBase<SpectrumGroup>
    {
        /// <summary>
        /// Shows the okay/cancel confirmations that RemoveSpectrumFromGroup asks before it clears
        /// or removes a group.
        /// </summary>
        private MessageWindows _messageWindows;
        /// <summary>
        /// Source name that every SystemLogger.Exception call in this class logs under.
        /// </summary>
        private const string Logger = "Torratra.ViewModels.SpectrumViewModel";
        /// <summary>
        /// Suffix for the names of groups made by AddLibraryGroup. It goes up by one after each
        /// group, giving New_Group_0, New_Group_1 and so on.
        /// </summary>
        private int _count;
        /// <summary>
        /// Static, so every instance reads and writes one shared value through ProgressBarShown.
        /// </summary>
        private static bool _progressBarShown;
        public SpectrumItem DirectorySpectrumItem;
        public SpectrumGroup DirectorySpectrumGroup;
        /// <summary>
        /// Library group whose spectra CorrelateCurrentItemsAgainstSelectedLibrary scores and
        /// writes MatchScore values into.
        /// </summary>
        private SpectrumGroup _selectedSpectrumGroup;
        private readonly CanExecuteFunctions _canExecuteFunctions = new CanExecuteFunctions();
        /// <summary>
        /// Chooses the New_Library_ or the New_Group_ prefix for groups made by AddLibraryGroup.
        /// </summary>
        private bool _isLibrary;

        /// <summary>
        /// AddSpectra and NormalizeSubtract use the SubtractSpectra predicate, so all three are
        /// enabled only when the parameter is a list of exactly two spectra.
        /// </summary>
        public SpectrumViewModel(bool isLibrary, MessageWindows messageWindows)
        {
            _messageWindows = messageWindows;
            Children = new ObservableCollection<SpectrumGroup>();
            ProgressBarShown = false;
            AverageSelectedSpectrumCommand = new RelayCommand<object>(AverageSelectedSpectrum, CanAverageSelectedSpectrum);
            AverageSpectrumGroupCommand = new RelayCommand<object>(AverageSpectrumGroup, CanAverageSpectrumGroup);
            UpdateSelectedGroupCommand = new RelayCommand<object>(UpdateSelectedGroup, CanUpdateSelectedGroup);
            AddLibraryGroupCommand = new RelayCommand<object>(AddLibraryGroup, CanAddLibraryGroup);
            RemoveSpectrumFromGroupCommand = new RelayCommand<object>(RemoveSpectrumFromGroup, CanRemoveSpectrumFromGroup);
            DisplayReferenceSpectrumCommand = new RelayCommand<object>(DisplayReferenceSpectrum, CanDisplayReferenceSpectrum);
            CarronAlgorithmCommand = new RelayCommand<object>(CarronAlgorithm, CanCarronAlgorithm);
            SubtractSpectraCommand = new RelayCommand<object>(SubtractSpectra, CanSubtractSpectra);
            AddSpectraCommand = new RelayCommand<object>(AddSpectra, CanSubtractSpectra);
            NormalizeSubtractCommand = new RelayCommand<object>(NormalizeSubtract, CanSubtractSpectra);
            CorrelateCurrentItemsAgainstSelectedLibraryCommand = new RelayCommand<object>(CorrelateCurrentItemsAgainstSelectedLibrary, CanCorrelateCurrentItemsAgainstSelectedLibrary);
            _isLibrary = isLibrary;
            // Starts empty rather than null, so the Any() checks in UpdateLibraryChart and the
            // correlation predicate can run before any spectrum is set.
            CurrentSpectrumItems = new List<SpectrumItem>();

        }

        private bool _overlayCurrentCorrelation;


        public bool OverlayCurrentCorrelation
        {
            get => _overlayCurrentCorrelation;
            set
            {
                _overlayCurrentCorrelation = value;
                // Passes a null property name, which bindings take as a change to every property
                // of this object, not just this one.
                OnPropertyChanged(null);
            }
        }

        private bool _overlayLibrary;
        public bool OverlayLibrary
        {
            get => _overlayLibrary;
            set
            {
                _overlayLibrary = value;
                OnPropertyChanged(null);
            }
        }

        /// <summary>
        /// The first item is the spectrum scored against the library, and the last item is the one
        /// overlaid on the library chart.
        /// </summary>
        public List<SpectrumItem> CurrentSpectrumItems { get; set; }

        private string _current;

        /// <summary>
        /// Name of CurrentSpectrumItems[0]. CanCorrelateCurrentItemsAgainstSelectedLibrary writes
        /// it as a side effect each time it returns true.
        /// </summary>
        public string Current
        {
            get => _current;
            set
            {
                _current = value;
                OnPropertyChanged(null);
            }
        }


        public ObservableCollection<SpectrumGroup> Groups => Children;

        /// <summary>
        /// Pairs an unprotected group with its name so both can be bound as one row.
        /// </summary>
        public class UgCollection
        {
            public SpectrumGroup UnprotectedGroup { get; set; }
            public string UnprotectedName { get; set; }
        }

        /// <summary>
        /// Builds a new collection on every read, so a collection already handed out does not
        /// follow later changes to Groups.
        /// </summary>
        public ObservableCollection<UgCollection> UnprotectedGroups
        {
            get
            {
                var unprotectedGroups = new ObservableCollection<UgCollection>();
                foreach (var spectrumGroup in Groups.Where(spectrumGroup => !spectrumGroup.Protected))
                {
                    unprotectedGroups.Add(new UgCollection
                    {
                        UnprotectedGroup = spectrumGroup,
                        UnprotectedName = spectrumGroup.GroupName
                    });
                }

                return unprotectedGroups;
            }
        }

        /// <summary>
        /// Walks a ToList snapshot of Children and returns the names of groups whose Protected flag
        /// is false, again as a new collection per read.
        /// </summary>
        public ObservableCollection<string> UnprotectedGroupNames
        {
            get
            {
                var unprotectedGroupNames = new ObservableCollection<string>();
                foreach (var spectrumGroup in Children.ToList())
                {
                    if (!spectrumGroup.Protected)
                    {
                        unprotectedGroupNames.Add(spectrumGroup.GroupName);
                    }
                }

                return unprotectedGroupNames;
            }
        }

        public bool ProgressBarShown
        {
            get => _progressBarShown;
            set
            {
                // Returns early when the value is unchanged, so no change notification is raised.
                if (_progressBarShown == value)
                {
                    return;
                }

                _progressBarShown = value;
                OnPropertyChanged(null);
            }
        }

        /// <summary>
        /// Only written in this class when the Recent_Acquisitions group is cleared, where it is
        /// set to 0.
        /// </summary>
        public int GroupChildCount
        {
            get;
            set;
        }

        public SpectrumGroup SelectedSpectrumGroup
        {
            get => _selectedSpectrumGroup;
            set
            {
                _selectedSpectrumGroup = value;
                OnPropertyChanged(null);
            }
        }


        /// <summary>
        /// Both charts are set from outside. RemoveSpectrumFromGroup checks them for null, but
        /// UpdateLibraryChart and DisplayReferenceSpectrum use them without checking.
        /// </summary>
        public DataCharts AcquisitionDataChart { get; set; }
        public DataCharts LibraryDataChart { get; set; }
        
        /// <summary>
        /// Redraws the library chart from the grid cells in param. When OverlayLibrary is on, every
        /// selected spectrum is drawn; otherwise only the last one is. For example, with three
        /// selected and the overlay off, only the third is drawn. If nothing is selected, the chart
        /// is left as it was.
        /// </summary>
        public void UpdateLibraryChart(object param)
        {
            try
            {
                var viewSpectrumItems = param.CellConvertor<SpectrumItem>();
                var selectedSpectrumItems = viewSpectrumItems.ToArray();
                if (selectedSpectrumItems.Any())
                {
                    LibraryDataChart.ClearAllSeries();
                    if (OverlayLibrary)
                    {
                        foreach (var selectedSpectrumItem in selectedSpectrumItems)
                        {
                            LibraryDataChart.AddSeries(selectedSpectrumItem, XaxisTitles.Wavenumber, false);
                        }
                    }
                    else
                    {
                        LibraryDataChart.AddSeries(selectedSpectrumItems.Last(), XaxisTitles.Wavenumber, false);
                    }

                    // The current spectrum is overlaid only when OverlayCurrentCorrelation is on
                    // and a current spectrum exists. Otherwise the method ends with just the
                    // library series drawn.
                    if (!OverlayCurrentCorrelation || !CurrentSpectrumItems.Any())
                    {
                        return;
                    }

                    var currentItemClone = new SpectrumItem(CurrentSpectrumItems.Last());
                    // The suffix gives the current spectrum's series a name apart from the library
                    // series drawn beside it.
                    currentItemClone.Name += "_CorrelationItem";
                    LibraryDataChart.AddSeries(currentItemClone, XaxisTitles.Wavenumber, false);
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and not rethrown, so the chart can be left partly redrawn.
                SystemLogger.Exception(Logger, "UpdateLibraryChart",ex);
            }
        }

        /// <summary>
        /// Baselines the first current spectrum if needed, then does the same for each spectrum of
        /// SelectedSpectrumGroup and scores the pair with a Pearson correlation. The score is
        /// rounded to two decimals and stored on the library item itself, not on its baselined
        /// copy. For example, 0.98765 is stored as 0.99.
        /// </summary>
        public void CorrelateCurrentItemsAgainstSelectedLibrary(object param)
        {
            try
            {
                var currentItem = CurrentSpectrumItems[0];
                var currentBaselinedClone = new SpectrumItem(currentItem);
                if (!currentBaselinedClone.Baselined)
                {
                    // The point count comes from the current item, and the result replaces the
                    // intensities of the new item built from it.
                    currentBaselinedClone.Intensities = SpectralMath.Baseline(currentBaselinedClone, currentItem.IntensitiesCount);
                }


                foreach (var library in SelectedSpectrumGroup.Spectra)
                {
                    var matScore = 0.0;
                    var libBaselined = new SpectrumItem(library);
                    if (!library.Baselined)
                    {
                        libBaselined.Intensities = SpectralMath.Baseline(libBaselined, libBaselined.IntensitiesCount);
                    }

                    matScore = ProfilerAlgorithms.PearsonCorrelation(currentBaselinedClone, libBaselined);

                    // Assigned to the group's own spectrum, so the stored MatchScore survives
                    // after the baselined copy is dropped.
                    library.MatchScore = (float)Math.Round(matScore, 2);
                }
            }
            catch (Exception ex)
            {
                 SystemLogger.Exception(Logger, "CorrelateCurrentItemsAgainstSelectedLibrary", ex);
            }
        }
        /// <summary>
        /// Returns true only when there is a non-null first current spectrum and a selected group
        /// with at least one spectrum. An exception is logged and gives false.
        /// </summary>
        public bool CanCorrelateCurrentItemsAgainstSelectedLibrary(object param)
        {
            var correlative = false;
            try
            {
                correlative = CurrentSpectrumItems.Any() && CurrentSpectrumItems[0] != null &&
                              SelectedSpectrumGroup != null
                              && SelectedSpectrumGroup.Spectra.Any();

                if (correlative)
                {
                    Current = CurrentSpectrumItems[0].Name;
                }

            }
            catch (Exception ex)
            {
                SystemLogger.Exception(Logger, "CanCorrelateCurrentItemsAgainstSelectedLibrary", ex);
            }

            return correlative;
        }
        /// <summary>
        /// Combines the two selected spectra through ProfilerAlgorithms.AddSpectra and adds the
        /// result to the first spectrum's parent group. For inputs named S1 and S2, the result is
        /// named S1_plus_S2.
        /// </summary>
        public void AddSpectra(object param)
        {
            var selectedSpectra = param as List<SpectrumItem>;

            var directoryItem = (selectedSpectra)[0].Parent;

            var spectrum = ProfilerAlgorithms.AddSpectra(selectedSpectra[0], selectedSpectra[1]);
            spectrum.Name = selectedSpectra[0].Name + "_plus_" + selectedSpectra[1].Name;

            directoryItem.AddChild(spectrum);
        }
        /// <summary>
        /// Combines the two selected spectra through ProfilerAlgorithms.SubractSpectra, names the
        /// result first_minus_second, and adds it to the first spectrum's parent group.
        /// </summary>
        public void SubtractSpectra(object param)
        {
            var selectedSpectra = param as List<SpectrumItem>;

            var directoryItem = selectedSpectra[0].Parent;

            var spectrum = ProfilerAlgorithms.SubractSpectra(selectedSpectra[0], selectedSpectra[1]);
            spectrum.Name = selectedSpectra[0].Name + "_minus_" + selectedSpectra[1].Name;

            directoryItem.AddChild(spectrum);
        }
        public void NormalizeSubtract(object param)
        {
            var selectedSpectra = param as List<SpectrumItem>;

            var directoryItem = selectedSpectra[0].Parent;

            // The spectra are passed in reverse selection order (second, then first), while the
            // name keeps the first_minus_second order and adds an _SS suffix.
            var spectrum = ProfilerAlgorithms.SubtractionAtAboveMax(selectedSpectra[1], selectedSpectra[0]);
            spectrum.Name = selectedSpectra[0].Name + "_minus_" + selectedSpectra[1].Name + "_SS";

            directoryItem.AddChild(spectrum);
        }
        /// <summary>
        /// Copies the group's spectra into a list, runs the Carron algorithm on them, and appends
        /// the resulting spectrum to that same group. Any parameter that is not a SpectrumGroup is
        /// ignored.
        /// </summary>
        public void CarronAlgorithm(object param)
        {
            var spectrumGroup = new List<SpectrumItem>();
            var directoryItem = param as SpectrumGroup;
            if (directoryItem != null)
            {
                spectrumGroup.AddRange(directoryItem.Spectra);

                var spectrum = ProfilerAlgorithms.CarronAlgorithm(spectrumGroup);

                directoryItem.AddChild(spectrum);
            }
        }
        /// <summary>
        /// Averages every spectrum in the given group into the shared Averages group. The name
        /// takes the Averages count before the add, so with two averages already present the new
        /// one is Average-2.
        /// </summary>
        public void AverageSpectrumGroup(object param)
        {
            var spectrumGroup = param as SpectrumGroup;
            if (spectrumGroup == null)
            {
                return;
            }

            // Created on first use, with a placeholder Id that AddChild replaces when the group
            // joins Children.
            if (_averagesGroup == null)
            {
                _averagesGroup = new SpectrumGroup(-2, "Averages", "N/A", true, true);
            }
            SpectralConvert.AverageSpectrumGroup(spectrumGroup, out var averagedSpectra);

            _averagesGroup.Protected = true;
            averagedSpectra.Intensities = averagedSpectra.Intensities;
            averagedSpectra.Name = "Average-" + _averagesGroup.Count;
            averagedSpectra.AcquireDateTime = DateTime.Now;
            // Records how many spectra the source group held when it was averaged.
            averagedSpectra.Comment = "Average of [" + spectrumGroup.Count + "]";


            _averagesGroup.AddChild(averagedSpectra);

            // Has matches names with trailing spaces trimmed, so the group is appended only while
            // no child is named Averages. Later averages are only added into it.
            if (Has(_averagesGroup.GroupName) == -1)
            {
                AddChild(_averagesGroup);
            }
        }

        /// <summary>
        /// Shared by both averaging commands, so their results are numbered in one sequence.
        /// </summary>
        private SpectrumGroup _averagesGroup;
        /// <summary>
        /// Averages an ad hoc selection. It builds a temporary group, averages it, and stores the
        /// result in the Averages group named the same way as AverageSpectrumGroup. The comment
        /// field is not set here.
        /// </summary>
        public void AverageSelectedSpectrum(object param)
        {
            var selectedItems = param as List<SpectrumItem>;
            var tempGroup =  new SpectrumGroup(-1, "New_Group", "N/A", true, true);
            
            if (_averagesGroup == null)
            {
                _averagesGroup = new SpectrumGroup(-2, "Averages", "N/A", true, true);
            }

            // ReSharper disable once PossibleNullReferenceException
            foreach (var item in selectedItems)
            {
                // Each selected spectrum joins the temporary group as a new SpectrumItem built
                // from it. tempGroup.AddChild therefore works on those new objects rather than on
                // the selected spectra.
                tempGroup.AddChild(new SpectrumItem(item));
            }
            SpectralConvert.AverageSpectrumGroup(tempGroup, out var averagedSpectra);

            _averagesGroup.Protected = true;
            averagedSpectra.Intensities = averagedSpectra.Intensities;
            averagedSpectra.Name = "Average-" + _averagesGroup.Count;
            averagedSpectra.AcquireDateTime = DateTime.Now;

            _averagesGroup.AddChild(averagedSpectra);

            if (Has(_averagesGroup.GroupName) == -1)
            {
                AddChild(_averagesGroup);
            }
        }

        /// <summary>
        /// Sets the new group's Id to the current child count, which is the index it takes once
        /// added. For example, with three children it gets Id 3. A null group is ignored.
        /// </summary>
        public override void AddChild(SpectrumGroup group)
        {
            if (group == null)
            {
                return;
            }

            group.Id = ChildCount();
            Children.Add(group);

            var unused = ChildCount();
        }

        /// <summary>
        /// Removes by index and ignores an out-of-range index. It then renumbers every remaining
        /// group so Ids still equal indices. Removing index 1 from [0,1,2] turns the old Id 2 into
        /// Id 1.
        /// </summary>
        public override void RemoveChild(int childId)
        {
            if (Children == null)
            {
                return;
            }
            if (childId < 0 || childId >= ChildCount())
            {

                return;
            }

            Children.RemoveAt(childId);

            for (var i = 0; i < ChildCount(); i++)
            {
                Child(i).Id = i;
            }
        }

        /// <summary>
        /// Linear search comparing names with trailing whitespace trimmed, so "Averages " matches
        /// "Averages". Returns the first matching index, or -1 if there is none. A null name throws
        /// on TrimEnd.
        /// </summary>
        public int Has(string childName)
        {

            for (var i = 0; i < Groups.Count; i++)
            {
                if (Groups[i].GroupName.TrimEnd() == childName.TrimEnd())
                {
                    return i;
                }
            }

            return -1;

        }

        /// <summary>
        /// Returns null when there is no collection or the index is out of range.
        /// </summary>
        public override SpectrumGroup Child(int childId)
        {
            if (Children == null)
            {
                return null;
            }

            if (childId < 0 || childId >= ChildCount())
            {
                return null;
            }
            return Children[childId];
        }

        /// <summary>
        /// Stores the selected group, then rescores at once if the correlation preconditions hold,
        /// so MatchScore values follow the selection. A placeholder object is passed because
        /// neither method reads its parameter.
        /// </summary>
        public void UpdateSelectedGroup(object param)
        {
            var selectedGroup = param as SpectrumGroup;

            if (selectedGroup != null)
            {
                SelectedSpectrumGroup = selectedGroup;
                if (CanCorrelateCurrentItemsAgainstSelectedLibrary(new object()))
                {
                    CorrelateCurrentItemsAgainstSelectedLibrary(new object());
                }


            }
        }

        /// <summary>
        /// Creates an empty group in the view model passed as param, which may be a different
        /// instance. The name prefix and counter come from this instance.
        /// </summary>
        public void AddLibraryGroup(object param)
        {
            var svm = param as SpectrumViewModel;

            if (svm == null)
            {
                return;
            }
            var newGroup = _isLibrary ? new SpectrumGroup(-1, "New_Library_" + _count, "N/A", true, true) : new SpectrumGroup(-1, "New_Group_" + _count, "N/A", true, true);

            _count++;

            svm.AddChild(newGroup);


        }

        /// <summary>
        /// With exactly one cell selected, a group row clears Recent_Acquisitions or removes any
        /// other group, and a spectrum row removes that spectrum. Charts are cleared in both of
        /// these cases. With several cells, every spectrum row is removed from its parent without a
        /// prompt, group rows are skipped, and the charts are left as they are.
        /// </summary>
        public async void RemoveSpectrumFromGroup(object param)
        {
            
                var multiGridSelItemHolder = param as DataPresenterBase.SelectedItemHolder;

                if (multiGridSelItemHolder == null)
                {
                    return;
                }

                // Placeholder that is replaced when the selected cell holds a group.
                var selGroup = new SpectrumGroup(-1, "New_Group", "N/A", true, true);

                var selectedCellCollection = multiGridSelItemHolder.Cells;
                if (selectedCellCollection.Count == 1)
                {
                    if (selectedCellCollection[0].Record.DataItem is SpectrumGroup)
                    {
                        selGroup = selectedCellCollection[0].Record.DataItem as SpectrumGroup;

                        // Recent_Acquisitions is never removed, only emptied after confirmation.
                        if (selGroup != null)
                            if (selGroup.GroupName == "Recent_Acquisitions")
                                {
                                    GroupChildCount = 0;
                                    // Cancelling returns before anything is cleared.
                                    if (!_messageWindows.CymenexMessageOkayCancel("Remove Group Contents", "Remove all items from '" + selGroup.GroupName + "' group?", ""))
                                    {
                                        return;
                                    }
                            
                                    try
                                    {
                                        selGroup.ClearSpectra();
                                    }
                                    catch (Exception ex)
                                    {
                                        // A failure while clearing is logged with a BadData code,
                                        // and the charts are still cleared afterward.
                                        var err = new ERR();
                                        err.SetError(ErrorCodeEnum.BadData, String.Empty, "RemoveSpectrumFromGroup", "C:\\Users\\devuser\\Documents\\GitHub\\Compliance\\Peak\\ViewModels\\SpectrumViewModel.cs", 519);
                                        err.LogException(ex);
                                    }

                                    if (LibraryDataChart != null)
                                    {
                                        LibraryDataChart.ClearAllSeries();
                                        LibraryDataChart.ClearChartAxes();
                                    }

                                    if (AcquisitionDataChart != null)
                                    {
                                        AcquisitionDataChart.ClearAllSeries();
                                        AcquisitionDataChart.ClearChartAxes();
                                    }
                                    return;
                            }



                        // Asks for confirmation only when the group holds spectra; an empty group
                        // is removed without a prompt.
                        if (selGroup != null)
                        {
                            if (selGroup.Spectra.Count > 0)
                            {
                                if (!_messageWindows.CymenexMessageOkayCancel("Remove Group", "Remove group and all contained items?", ""))
                                {
                                    return;
                                }
                            }
                            // Removal by Id works because AddChild and RemoveChild keep Id equal
                            // to the index in Children.
                            RemoveChild(selGroup.Id);
                        }
                        if (LibraryDataChart != null)
                        {
                            LibraryDataChart.ClearAllSeries();
                            LibraryDataChart.ClearChartAxes();
                        }
                                
                        if (AcquisitionDataChart != null)
                        {
                            AcquisitionDataChart.ClearAllSeries();
                            AcquisitionDataChart.ClearChartAxes();
                        }
                    }
                            
                    else
                    {
                        var selDataItem = selectedCellCollection[0].Record.DataItem as SpectrumItem;

                        if (selDataItem != null)
                        {
                            // Removing the last spectrum of an ordinary group removes the whole
                            // group. Recent_Acquisitions and Averages stay even when emptied.
                            // Otherwise only the spectrum is removed and its group is marked
                            // Modified.
                            if (selDataItem.Parent.Count == 1 && selDataItem.Parent.GroupName != "Recent_Acquisitions" && selDataItem.Parent.GroupName != "Averages")
                            {
                                RemoveChild(selDataItem.Parent.Id);
                            }
                            else
                            {
                                selDataItem.Parent.RemoveChildWithId(selDataItem.Id);
                                selDataItem.Parent.Modified = true;
                            }

                            if (LibraryDataChart != null)
                            {
                                LibraryDataChart.ClearAllSeries();
                                LibraryDataChart.ClearChartAxes();
                            }
                            if (AcquisitionDataChart != null)
                            {
                                AcquisitionDataChart.ClearAllSeries();
                                AcquisitionDataChart.ClearChartAxes();
                            }
                        }
                    }

                }
                else
                {
                    // Multi-row path: rows that are not spectra are skipped, there is no prompt,
                    // and Modified is not set.
                    var rowCount = selectedCellCollection.Count;

                    for (var i = 0; i < rowCount; i++)
                    {

                        var selDataItem = selectedCellCollection[i].Record.DataItem as SpectrumItem;
                        if (selDataItem != null)
                        {
                            selDataItem.Parent.RemoveChildWithId(selDataItem.Id);
                        }


                    }

                }

                // Reached only by paths that do not return early, so the cancelled and
                // Recent_Acquisitions paths skip it.
                GC.Collect();
        }

        /// <summary>
        /// Replaces the acquisition chart's series with the item's reference intensities.
        /// FirstWavenumber is copied only when the item is calibrated; otherwise the new item keeps
        /// its default.
        /// </summary>
        private void DisplayReferenceSpectrum(object param)
        {
            var displayReferenceSpectrum = param as SpectrumItem;

            if (displayReferenceSpectrum == null)
            {
                return;
            }

            AcquisitionDataChart.ClearAllSeries();

            var chartData = new SpectrumItem { Intensities = new List<float>() };
            // Replaces the empty list just created; CanDisplayReferenceSpectrum requires
            // RefIntensities to be non-null.
            chartData.Intensities = displayReferenceSpectrum.RefIntensities;
            if (displayReferenceSpectrum.Calibrated)
            {
                chartData.FirstWavenumber = displayReferenceSpectrum.FirstWavenumber;
            }
            AcquisitionDataChart.AddSeries(chartData, XaxisTitles.Wavenumber, false);
        }

        /// <summary>
        /// Acts only on a string array of file paths; other parameter types are ignored.
        /// </summary>
        public void DragDropSpectrum(object param)
        {
            var spectrumFilePath = param as string[];

            if (spectrumFilePath != null)
            {
                foreach (var filePath in spectrumFilePath)
                {
                    
                }
            }
        }

        #region Commands

        public RelayCommand<object> AverageSelectedSpectrumCommand { get; set; }

        /// <summary>
        /// Enabled only for a list of at least two spectra.
        /// </summary>
        private bool CanAverageSelectedSpectrum(object o)
        {
            if (!((o as List<SpectrumItem>) is List<SpectrumItem> selectedItems) || selectedItems.Count < 2)
            {
                return false;
            }

            return true;
        }

        public RelayCommand<object> AverageSpectrumGroupCommand { get; set; }

        /// <summary>
        /// Enabled only for a group holding at least two spectra.
        /// </summary>
        private bool CanAverageSpectrumGroup(object o)
        {
            if (!((o as SpectrumGroup) is SpectrumGroup selectedGroup) || selectedGroup.Count < 2)
            {
                return false;
            }

            return true;
        }

        public RelayCommand<object> UpdateSelectedGroupCommand { get; set; }

        /// <summary>
        /// Enabled only when the parameter is a SpectrumGroup, so UpdateSelectedGroup's cast
        /// succeeds.
        /// </summary>
        private bool CanUpdateSelectedGroup(object o)
        {
            return o is SpectrumGroup;
        }

        public RelayCommand<object> AddLibraryGroupCommand { get; set; }

        private bool CanAddLibraryGroup(object o)
        {
            return true;
        }

        public RelayCommand<object> RemoveSpectrumFromGroupCommand { get; set; }

        private bool CanRemoveSpectrumFromGroup(object o)
        {
            // Defers to the shared grid check used for multi-select grids.
            return _canExecuteFunctions.CanMultiSelectGridExecute(o, true);
        }

        public RelayCommand<object> DisplayReferenceSpectrumCommand { get; set; }

        private bool CanDisplayReferenceSpectrum(object o)
        {
            // Needs a spectrum whose reference intensities exist.
            if (!(o is SpectrumItem displayReferenceSpectrum))
            {
                return false;
            }

            return displayReferenceSpectrum.RefIntensities != null;
        }

        public RelayCommand<object> CarronAlgorithmCommand { get; set; }

        /// <summary>
        /// Enabled only for a group of more than one spectrum where every spectrum has the first
        /// one's FirstWavenumber and IntensitiesCount. For example, a 512-point spectrum in a group
        /// of 1024-point spectra disables it.
        /// </summary>
        private bool CanCarronAlgorithm(object o)
        {
            if ((o as SpectrumGroup) is SpectrumGroup spectrumGroup && spectrumGroup.Count > 1)
            {
                for (var i = 0; i < spectrumGroup.Spectra.Count; i++)
                {
                    var wavenumber = spectrumGroup.Spectra[0].FirstWavenumber;
                    var intensitiesCount = spectrumGroup.Spectra[0].IntensitiesCount;
                    var currentWavenumber = spectrumGroup.Spectra[i].FirstWavenumber;
                    var currentIntensitiesCount = spectrumGroup.Spectra[i].IntensitiesCount;

                    if (currentWavenumber != wavenumber || currentIntensitiesCount != intensitiesCount)
                    {
                        return false;
                    }
                }
            }
            else
            {
                return false;
            }

            return true;
        }

        public RelayCommand<object> SubtractSpectraCommand { get; set; }

        /// <summary>
        /// Requires exactly two spectra, because the add and subtract actions read indexes 0 and 1.
        /// </summary>
        private bool CanSubtractSpectra(object o)
        {
            if (!((o as List<SpectrumItem>) is List<SpectrumItem> selectedItems) || selectedItems.Count != 2)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Enabled by the CanSubtractSpectra predicate.
        /// </summary>
        public RelayCommand<object> AddSpectraCommand { get; set; }

        /// <summary>
        /// Also enabled by CanSubtractSpectra, so it needs exactly two spectra.
        /// </summary>
        public RelayCommand<object> NormalizeSubtractCommand { get; set; }

        /// <summary>
        /// Enabled by CanCorrelateCurrentItemsAgainstSelectedLibrary, which also refreshes Current.
        /// </summary>
        public RelayCommand<object> CorrelateCurrentItemsAgainstSelectedLibraryCommand { get; set; }

        #endregion


    }
}
