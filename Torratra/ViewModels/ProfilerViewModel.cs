/*
 * Keeps an editable working copy of a profiler experiment for a WPF view and moves it between the
 * view and the stored profiler settings. Copy loads an experiment into the bindable properties and
 * the position rows. SaveCurrent builds a new experiment from them and replaces any stored
 * experiment with the same name. ExperimentSelected, UndoChanges and DeleteExperiment reload from
 * the stored list, from a snapshot or from a default. Many properties read or write
 * Settings.CurrentExperiment directly, while Name, Averages, IsCalibrated, LocationStep and the
 * rows live only here until saved; several setters also change other flags and the rows, so the
 * order of assignments matters.
 */
using Torratra.Common;
using Torratra.Helpers;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using WpfComponents.BaseWpfDecorators;
using Torratra.DataTypes;
using UserSettings = Torratra.DataTypes.UserSettings;

namespace Torratra.ViewModels
{
    /// <summary>
    /// One bindable row of the position table; each setter stores its value and raises a change
    /// notification under the property's name.
    /// </summary>
    public class ProfilerPosition : ViewModelBase
    {
        private int _number;
        private int _location;
        private double _integrationTime;
        private bool _integrationLocked;

        public int Number
        {
            get { return _number; }
            set
            {
                _number = value;
                OnPropertyChanged("Number");
            }
        }
        public int Location
        {
            get { return _location; }
            set
            {
                _location = value;
                OnPropertyChanged("Location");
            }
        }
        public double IntegrationTime
        {
            get { return _integrationTime; }
            set
            {
                _integrationTime = value;
                OnPropertyChanged("IntegrationTime");
            }
        }
        public bool IntegrationLocked // Locks when reference rather than for each measurement is selected
        {
            get { return _integrationLocked; }
            set
            {
                _integrationLocked = value;
                OnPropertyChanged("IntegrationLocked");
            }
        }

        /// <summary>
        /// IntegrationLocked is left false here; callers set it after construction when the row
        /// must follow the shared static time.
        /// </summary>
        public ProfilerPosition(int number, int location, double integrationTime)
        {
            Number = number;
            Location = location;
            IntegrationTime = integrationTime;
        }
    }

    public class ProfilerViewModel : ViewModelBase
    {
        /// <summary>
        /// Source name passed to SystemLogger, together with the method name, whenever a handler
        /// catches an exception.
        /// </summary>
        private const string _logger = "Torratra.ViewModels.ProfilerViewModel";

        private bool _isEnabled;
        /// <summary>
        /// Collections and the decorator are created before Copy runs, because Copy and the
        /// AboveBelow setter write into Positions and the decorator.
        /// </summary>
        public ProfilerViewModel(UserSettings.ProfilerSettings settings, bool isEnabled = true)
        {
            IsEnabled = isEnabled;

            Settings = settings;

            AdvancedAboveBelowDecorator = new WpfCheckBoxWithLabelDecorator();
            AdvancedAboveBelowDecorator.TextDecorator.Text = "Search Library for Above";
            AdvancedAboveBelowDecorator.TextDecorator.FontWeight = FontWeights.Bold;

            ExperimentNames = new ObservableCollection<string>();
            // The names list mirrors Settings.Experiments in order; DeleteExperiment and
            // SaveCurrent change both together.
            Settings.Experiments.ForEach(n => ExperimentNames.Add(n.Name));

            Positions = new ObservableCollection<ProfilerPosition>();

            // A missing current experiment is replaced with a default one, so the properties that
            // read it always have an object to read.
            if (Settings.CurrentExperiment == null)
                Settings.CurrentExperiment = new UserSettings.ProfilerExperiment();
            // Loads the current experiment into itself through the setters, so values that pass
            // through setter rules are written back into Settings.CurrentExperiment.
            Copy(Settings.CurrentExperiment);
            LastSelectedExperiment = new UserSettings.ProfilerExperiment();
            // Snapshot for UndoChanges, taken after the load so it holds the values as the setters
            // left them.
            LastSelectedExperiment.Copy(Settings.CurrentExperiment);
            // The stored on flag is turned off when the loaded experiment has no rows; with rows,
            // the stored value is kept.
            IsOn = Positions.Count > 0 && Settings.IsOn;

            LaserPowerList = new List<int>() { 1, 2, 3, 4, 5 };

            AddPosition = new RelayCommand<object>(AddToPosition, CanAddPosition);
            DeletePosition = new RelayCommand<object>(RemoveFromPosition, CanDeletePosition);
            ExperimentSelectedCommand = new RelayCommand<object>(ExperimentSelected);
            UndoChangesCommand = new RelayCommand<object>(UndoChanges, CanUndoChanges);

            // Writes the stored flag directly rather than through the AboveBelow setter, so the
            // rows, the reference flags and the decorator visibility are not changed here.
            Settings.CurrentExperiment.AboveBelow = true;
        }

        public UserSettings.ProfilerSettings Settings { get; private set; }

        private bool _isCalibrated;
        public bool IsCalibrated
        {
            get { return _isCalibrated; }
            set
            {
                _isCalibrated = value;
                OnPropertyChanged("IsCalibrated");
            }
        }

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                _isEnabled = value;
                OnPropertyChanged("IsEnabled");
            }
        }

        /// <summary>
        /// Backed by Settings.IsOn, not by a local field.
        /// </summary>
        public bool IsOn
        {
            get { return Settings.IsOn; }
            set
            {
                Settings.IsOn = value;
                OnPropertyChanged("IsOn");
            }
        }

        /// <summary>
        /// Reads and renames Settings.CurrentExperiment; ExperimentSelected uses this name to find
        /// the experiment to load.
        /// </summary>
        public string CurrentExperimentName
        {
            get { return Settings.CurrentExperiment.Name; }
            set 
            {
                Settings.CurrentExperiment.Name = value;
                OnPropertyChanged("CurrentExperimentName");
            }
        }

        private string _name;

        /// <summary>
        /// Name used for saving, kept separate from CurrentExperimentName.
        /// </summary>
        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                // Only space, tab and newline become underscores, so "run 1\t2" becomes "run_1_2";
                // a null value makes Replace throw a NullReferenceException.
                foreach (string script in new[] { " ", "\t", "\n" })
                    _name = _name.Replace(script, "_");
                OnPropertyChanged("Name");
            }
        }

        public bool ReferenceEvery
        {
            get { return false; }
            set
            {
                // Choosing per-measurement references clears the stored ReferenceOnce and unlocks
                // every row, so each row's own integration time can be edited.
                Settings.CurrentExperiment.ReferenceEvery = value;
                if (value)
                {
                    Settings.CurrentExperiment.ReferenceOnce = false;
                    OnNamedPropertyChanged("ReferenceOnce");

                    if (Positions != null)
                    {
                        foreach (var profilerPosition in Positions)
                        {
                            profilerPosition.IntegrationLocked = false;
                        }
                    }
                }

                // Above/below mode pins the stored flag to true, so assigning false while that
                // mode is on leaves it true.
                if (AboveBelow)
                    Settings.CurrentExperiment.ReferenceEvery = true;

                OnPropertyChanged("ReferenceEvery");
            }
        }

        public bool ReferenceOnce
        {
            get { return true; }
            set
            {
                Settings.CurrentExperiment.ReferenceOnce = value;
                // Turning this on outside above/below mode clears the stored ReferenceEvery.
                if (value && !AboveBelow)
                {
                    Settings.CurrentExperiment.ReferenceEvery = false;
                    OnNamedPropertyChanged("ReferenceEvery");
                }
                // In above/below mode the stored flag is forced false. Otherwise the rows follow
                // the value: when it is on and there is at least one row, every row takes
                // StaticIntegrationTime and is locked; when it is off, every row is unlocked.
                if (AboveBelow)
                        Settings.CurrentExperiment.ReferenceOnce = false;
                else if (Positions != null && !AboveBelow)
                {
                    if (value && Positions.Count > 0)
                    {
                        foreach (var profilerPosition in Positions)
                        {
                            profilerPosition.IntegrationTime = StaticIntegrationTime;
                            profilerPosition.IntegrationLocked = true;
                        }
                    }
                    else
                    {
                        foreach (var profilerPosition in Positions)
                        {
                            profilerPosition.IntegrationLocked = false;
                        }
                    }
                }

                OnPropertyChanged("ReferenceOnce");
            }
        }

        public int LaserPower
        {
            get { return Settings.CurrentExperiment.LaserPower; }
            set
            {
                Settings.CurrentExperiment.LaserPower = value;
                OnPropertyChanged("LaserPower");
            }
        }

        private List<int> _laserPowerList;
        public List<int> LaserPowerList
        {
            get { return _laserPowerList; }
            set
            {
                _laserPowerList = value;
                OnPropertyChanged("LaserPowerList");
            }
        }

        public double Threshold
        {
            get { return Settings.CurrentExperiment.Threshold; }
            set
            {
                Settings.CurrentExperiment.Threshold = value;
                OnPropertyChanged("Threshold");
            }
        }

        /// <summary>
        /// Spacing used by AddToPosition; it is neither loaded by Copy nor saved, so it starts at
        /// 0.
        /// </summary>
        private int _locationStep;
        public int LocationStep
        {
            get { return _locationStep; }
            set
            {
                _locationStep = value;
                OnPropertyChanged("LocationStep");
            }
        }

        public double StaticIntegrationTime
        {
            get { return Settings.CurrentExperiment.StaticIntegrationTime; }
            set
            {
                Settings.CurrentExperiment.StaticIntegrationTime = value;
                if (Positions != null && ReferenceOnce)
                {
                    // Only rows more than 0.001 away from the new value are rewritten: with a new
                    // value of 1, a row at 0.2 becomes 1, while a row at 1.0005 is left as is.
                    var modified = Positions.Where(profilerPosition => Math.Abs(profilerPosition.IntegrationTime - Settings.CurrentExperiment.StaticIntegrationTime) > 0.001);
                    foreach (var profilerPosition in modified)
                    {
                        profilerPosition.IntegrationTime = value;
                    }
                }
                OnPropertyChanged("StaticIntegrationTime");
            }
        }

        public bool AboveBelow
        {
            get { return Settings.CurrentExperiment.AboveBelow; }
            set
            {
                Settings.CurrentExperiment.AboveBelow = value;
                // Entering the mode replaces all rows with two fixed ones (numbers 0 and 1,
                // location 20, time 1). It also forces the stored flags to ReferenceEvery on and
                // ReferenceOnce off, then shows the advanced option; Positions must already exist.
                if (Settings.CurrentExperiment.AboveBelow)
                {
                    Positions.Clear();
                    Positions.Add(new ProfilerPosition(0, 20, 1));
                    Positions.Add(new ProfilerPosition(1, 20, 1));
                    Settings.CurrentExperiment.ReferenceEvery = true;
                    OnNamedPropertyChanged("ReferenceEvery");
                    Settings.CurrentExperiment.ReferenceOnce = false;
                    OnNamedPropertyChanged("ReferenceOnce");

                    AdvancedAboveBelowDecorator.CheckBoxDecorator.Visibility = Visibility.Visible;
                    AdvancedAboveBelowDecorator.TextDecorator.Visibility = Visibility.Visible;
                }
                else
                {
                    // Leaving the mode unchecks and hides the advanced option but keeps the
                    // current rows.
                    AdvancedAboveBelowDecorator.CheckBoxDecorator.IsChecked = false;
                    AdvancedAboveBelowDecorator.CheckBoxDecorator.Visibility = Visibility.Collapsed;
                    AdvancedAboveBelowDecorator.TextDecorator.Visibility = Visibility.Collapsed;
                }

                OnPropertyChanged("AboveBelow");
            }
        }

        private int _averages;
        public int Averages
        {
            get { return _averages; }
            set 
            { 
                _averages = value;
                OnPropertyChanged("Averages");
            }
        }

        /// <summary>
        /// Names shown for selection, kept in the same order as Settings.Experiments.
        /// </summary>
        public ObservableCollection<string> ExperimentNames { get; set; }
        public ObservableCollection<ProfilerPosition> Positions { get; set; }
        /// <summary>
        /// Snapshot that UndoChanges restores; it is refreshed on selection and deletion, not on
        /// save.
        /// </summary>
        public UserSettings.ProfilerExperiment LastSelectedExperiment { get; set; }

        private WpfCheckBoxWithLabelDecorator _advancedAboveBelowDecorator;
        public WpfCheckBoxWithLabelDecorator AdvancedAboveBelowDecorator
        {
            get { return _advancedAboveBelowDecorator; }
            set 
            { 
                _advancedAboveBelowDecorator = value;
                OnPropertyChanged("AdvancedAboveBelowDecorator");
            }
        }
        public RelayCommand<object> AddPosition { get; set; }
        /// <summary>
        /// Disabled in above/below mode, where the row set is fixed at two.
        /// </summary>
        private bool CanAddPosition(object o)
        {
            return Positions != null && !AboveBelow;
        }

        public RelayCommand<object> DeletePosition { get; set; }
        /// <summary>
        /// Needs at least one row, since RemoveFromPosition removes the last one.
        /// </summary>
        private bool CanDeletePosition(object o)
        {
            return Positions != null && Positions.Count > 0 && !AboveBelow;
        }

        public RelayCommand<object> ExperimentSelectedCommand { get; set; }
        public RelayCommand<object> UndoChangesCommand { get; set; }
        private bool CanUndoChanges(object o)
        {
            return LastSelectedExperiment != null;
        }

        /// <summary>
        /// Reloads from Settings.CurrentExperiment, which discards unsaved edits to the values held
        /// only in this view model, such as Name and the rows.
        /// </summary>
        public void Initiate()
        {
            Copy(Settings.CurrentExperiment);
        }

        internal void AddToPosition(object param)
        {
            try
            {
                // The new row is numbered by the current count and placed count times LocationStep
                // along; with 3 rows and a step of 15 it gets number 3 and location 45, and 0.2 is
                // its default time.
                var toAdd = new ProfilerPosition(Positions.Count, Positions.Count * LocationStep, 0.2);
                // When references are taken once, the row takes the shared static time and is
                // locked like the others.
                if (ReferenceOnce)
                {
                    toAdd.IntegrationTime = StaticIntegrationTime;
                    toAdd.IntegrationLocked = true;
                }
                Positions.Add(toAdd);
            }
            catch (Exception ex)
            {
                SystemLogger.Exception(_logger, "AddToPosition", ex);
            }
        }

        internal void RemoveFromPosition(object param)
        {
            try
            {
                // Removes the last row; on an empty list RemoveAt(-1) throws
                // ArgumentOutOfRangeException, which is caught and logged.
                Positions.RemoveAt(Positions.Count - 1);
            }
            catch (Exception ex)
            {
                SystemLogger.Exception(_logger, "RemoveFromPosition", ex);
            }
        }

        internal void UndoChanges(object param)
        {
            // Restores the snapshot through Copy, so the setter rules apply again.
            Copy(LastSelectedExperiment);
        }

        /// <summary>
        /// Every value is assigned through its property setter, so the setters' side effects run in
        /// the order written here.
        /// </summary>
        internal void Copy(UserSettings.ProfilerExperiment experiment)
        {
            try
            {
                Name                                    = experiment.Name.CloneObject();
                // The reference setters consult AboveBelow before it is assigned below, so they
                // see the previous mode. When experiment is Settings.CurrentExperiment itself, a
                // true ReferenceEvery clears experiment.ReferenceOnce before it is read.
                ReferenceEvery                          = experiment.ReferenceEvery.CloneObject();
                ReferenceOnce                           = experiment.ReferenceOnce.CloneObject();
                LaserPower                              = experiment.LaserPower.CloneObject();
                Threshold                               = experiment.Threshold.CloneObject();
                StaticIntegrationTime                   = experiment.StaticIntegrationTime.CloneObject();
                // Assigned after the reference flags, so in above/below mode its forcing of
                // ReferenceEvery on and ReferenceOnce off has the final say.
                AboveBelow                              = experiment.AboveBelow.CloneObject();
                IsCalibrated                            = experiment.Calibrated.CloneObject();
                Averages                                = experiment.Averages.CloneObject();
                // Set after AboveBelow, whose off branch unchecks the box, so the experiment's
                // stored value is what remains.
                AdvancedAboveBelowDecorator.CheckBoxDecorator.IsChecked = experiment.AdvancedAboveBelow.CloneObject();

                // Rows are rebuilt from the experiment last, replacing any two rows the AboveBelow
                // setter added; Gimbal becomes Location, and each row's lock follows
                // ReferenceOnce.
                Positions.Clear();
                foreach (var experimentPosition in experiment.Positions)
                {
                    var toAdd = new ProfilerPosition(experimentPosition.PositionNumber.CloneObject(), experimentPosition.Gimbal.CloneObject(), experimentPosition.IntegrationTime.CloneObject())
                    {
                        IntegrationLocked = ReferenceOnce.CloneObject()
                    };
                    Positions.Add(toAdd);
                }
            }
            catch (Exception ex)
            {
                // An exception part way through leaves the properties assigned before it in place.
                SystemLogger.Exception(_logger, "Copy", ex);
            }
        }

        internal void ExperimentSelected(object param)
        {
            try
            {
                // Loads the first stored experiment whose name equals the current experiment name
                // into both the view model and the undo snapshot; an empty name or no match
                // changes nothing.
                if (!string.IsNullOrEmpty(CurrentExperimentName))
                {
                    foreach (var experiment in Settings.Experiments)
                    {
                        if (experiment.Name != CurrentExperimentName)
                            continue;

                        Copy(experiment);
                        LastSelectedExperiment.Copy(experiment);
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                SystemLogger.Exception(_logger, "ExperimentSelected", ex);
            }
        }

        public void DeleteExperiment(object param)
        {
            try
            {
                // A string argument names the experiment to drop and stops once it is removed; any
                // other argument falls back to Name and then reloads from what remains.
                var argument = param as string;
                var experimentName = argument ?? Name;

                // Only the first match is removed, since every path after a removal breaks out of
                // the loop.
                for (int i = 0; i < Settings.Experiments.Count; i++)
                {
                    if (experimentName != Settings.Experiments[i].Name) continue;

                    Settings.Experiments.RemoveAt(i);
                    ExperimentNames.Remove(experimentName);

                    if (argument != null) break;

                    // If experiments remain, the first becomes the loaded, current and snapshot
                    // experiment; if none remain, a default experiment is used for all three.
                    if (Settings.Experiments.Count > 0)
                    {
                        Copy(Settings.Experiments[0]);
                        Settings.CurrentExperiment.Copy(Settings.Experiments[0]);
                        LastSelectedExperiment.Copy(Settings.Experiments[0]);
                        break;
                    }

                    Copy(new UserSettings.ProfilerExperiment());
                    Settings.CurrentExperiment.Copy(new UserSettings.ProfilerExperiment());
                    LastSelectedExperiment.Copy(new UserSettings.ProfilerExperiment());
                    break;
                }
            }
            catch (Exception ex)
            {
                SystemLogger.Exception(_logger, "DeleteExperiment", ex);
            }
        }

        public void SaveCurrent()
        {
            try
            {
                // Saving needs a non-empty Name and at least one row; otherwise nothing happens.
                if (!string.IsNullOrEmpty(Name) && Positions.Count > 0)
                {
                    var toAdd = new UserSettings.ProfilerExperiment
                    {
                        Name                        = Name.CloneObject(),
                        ReferenceEvery              = ReferenceEvery.CloneObject(),
                        ReferenceOnce               = ReferenceOnce.CloneObject(),
                        LaserPower                  = LaserPower.CloneObject(),
                        Threshold                   = Threshold.CloneObject(),
                        AboveBelow                  = AboveBelow.CloneObject(),
                        StaticIntegrationTime       = StaticIntegrationTime.CloneObject(),
                        Calibrated                  = IsCalibrated.CloneObject(),
                        Averages                    = Averages.CloneObject(),
                        AdvancedAboveBelow          = AdvancedAboveBelowDecorator.CheckBoxDecorator.IsChecked.CloneObject()
                    };

                    foreach (var profilerPosition in Positions)
                    {
                        // Location is stored as Gimbal and Number as PositionNumber, the reverse
                        // of the mapping in Copy.
                        var newPosition = new UserSettings.ProfilerExperimentPosition
                        {
                            Gimbal = profilerPosition.Location.CloneObject(),
                            IntegrationTime = profilerPosition.IntegrationTime.CloneObject(),
                            PositionNumber = profilerPosition.Number.CloneObject()
                        };
                        toAdd.Positions.Add(newPosition);
                    }

                    // Passing the name as a string removes any stored experiment with that name
                    // without reloading, so the new one replaces it at the end of the list; with
                    // experiments A and B, saving A leaves B, A.
                    DeleteExperiment(Name);
                    Settings.Experiments.Add(toAdd);
                    Settings.CurrentExperiment.Copy(toAdd);
                    // If an entry was deleted above, its name was also removed from the list, so
                    // the name is appended again at the end and the list stays in step with
                    // Settings.Experiments.
                    if (!ExperimentNames.Contains(Name))
                        ExperimentNames.Add(Name.CloneObject());
                }
            }
            catch (Exception ex)
            {
                SystemLogger.Exception(_logger, "SaveCurrent", ex);
            }
        }
    }
}
