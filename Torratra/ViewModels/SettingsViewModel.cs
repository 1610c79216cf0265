/*
 * Edits user settings on three pages (auto-save, acquisition, user interface) and persists them.
 * The constructor gives each page view model the object returned by calling Copy on a new instance
 * with the matching section of the shared UserSettings, so page edits stay out of that object
 * until SaveAllSettings calls Copy back into each section and serializes the whole object to the
 * user-settings file. Page properties pass straight through to their settings object and raise
 * change notifications. The acquisition page keeps continuous and multi modes from both being on.
 */
using MahApps.Metro.Controls.Dialogs;
using Torratra.Common;
using Torratra.DataTypes.UserSettings;
using Torratra.Helpers;
using System.Collections.Generic;
using System.Windows;

namespace Torratra.ViewModels
{
    /// <summary>
    /// Holds the three page view models plus window-level flags for enabling the settings UI,
    /// progress-bar mode and example visibility.
    /// </summary>
    public class SettingsViewModel : ViewModelBase
    {
        /// <summary>
        /// The live settings object; it receives page changes only in SaveAllSettings.
        /// </summary>
        private Torratra.DataTypes.UserSettings.UserSettings _settings;

        private bool _settingsInterfaceEnabled;
        private bool _progressBarIndeterminate;
        private Visibility _exampleVisibility;

        public UserInterfaceSettingsViewModel UserInterfaceSettingsVm { get; }

        public AutoSaveSettingsViewModel AutoSaveSettingsVm { get; private set; }

        public AcquisitionSettingsViewModel AcquisitionSettingsVm { get; private set; }

        /// <summary>
        /// Page view models get separately constructed settings objects, so closing without calling
        /// SaveAllSettings leaves _settings as it was.
        /// </summary>
        public SettingsViewModel(Torratra.DataTypes.UserSettings.UserSettings settings)
        {
            _settings = settings;

            _settingsInterfaceEnabled = true;
            _exampleVisibility = Visibility.Visible;

            AutoSaveSettingsVm = new AutoSaveSettingsViewModel(true, new AutoSaveSettings().Copy(_settings.AutoSaveSettings));
            AcquisitionSettingsVm = new AcquisitionSettingsViewModel(true, new Torratra.DataTypes.UserSettings.AcquisitionSettings().Copy(_settings.AcquisitionSettings));
            UserInterfaceSettingsVm = new UserInterfaceSettingsViewModel(new Torratra.DataTypes.UserSettings.UserInterfaceSettings().Copy(_settings.UserInterfaceSettings));
        }

        /// <summary>
        /// Notifies only when the value actually changes, as do the next two properties.
        /// </summary>
        public bool SettingsInterfaceEnabled
        {
            get { return _settingsInterfaceEnabled; }
            set
            {
                if (_settingsInterfaceEnabled != value)
                {
                    _settingsInterfaceEnabled = value;
                    OnPropertyChanged(nameof(SettingsInterfaceEnabled));
                }
            }
        }

        public bool ProgressBarIndeterminate
        {
            get { return _progressBarIndeterminate; }
            set
            {
                if (_progressBarIndeterminate == value)
                {
                    return;
                }

                _progressBarIndeterminate = value;
                OnPropertyChanged(nameof(ProgressBarIndeterminate));
            }
        }

        public Visibility ExampleVisibility
        {
            get { return _exampleVisibility; }
            set
            {
                if (_exampleVisibility == value)
                {
                    return;
                }

                _exampleVisibility = value;
                OnPropertyChanged(nameof(ExampleVisibility));
            }
        }

        /// <summary>
        /// Copies the edited page objects back into the live sections and writes the whole settings
        /// object as JSON to the UserSettings location.
        /// </summary>
        public void SaveAllSettings()
        {
            // Save any changes changed from the three pages.
            _settings.AutoSaveSettings.Copy(AutoSaveSettingsVm.Settings);
            _settings.AcquisitionSettings.Copy(AcquisitionSettingsVm.AcquisitionSettings);
            _settings.UserInterfaceSettings.Copy(UserInterfaceSettingsVm.Settings);

           JsonTools.SerializeFile(_settings, DataLocations.Load().UserSettings);
        }

        /// <summary>
        /// Wraps an AcquisitionSettings object for binding; every property writes through to it and
        /// notifies on every set, even when unchanged.
        /// </summary>
        public class AcquisitionSettingsViewModel : ViewModelBase
        {
            private bool _isEnabled;

            /// <summary>
            /// isEnabled is assigned through the property, so a change notification is raised
            /// during construction.
            /// </summary>
            public AcquisitionSettingsViewModel(bool isEnabled, DataTypes.UserSettings.AcquisitionSettings acquisitionSettings)
            {
                IsEnabled = isEnabled;

                AcquisitionSettings = acquisitionSettings;

                SetAcquisitionSettingsDefaultsCommand = new RelayCommand<object>(SetAcquisitionSettingsDefaults);
            }

            public bool IsEnabled
            {
                get { return _isEnabled; }
                set
                {
                    _isEnabled = value;
                    OnPropertyChanged(nameof(IsEnabled));
                }
            }

            public DataTypes.UserSettings.AcquisitionSettings AcquisitionSettings { get; private set; }

            public RelayCommand<object> SetAcquisitionSettingsDefaultsCommand { get; set; }

            public double IntegrationTime
            {
                get { return AcquisitionSettings.IntegrationTime; }
                set
                {
                    AcquisitionSettings.IntegrationTime = value;
                    OnPropertyChanged(nameof(IntegrationTime));
                }
            }

            public bool AcquisitionPaneExpanded
            {
                get { return AcquisitionSettings.AcquisitionPaneExpanded; }
                set
                {
                    AcquisitionSettings.AcquisitionPaneExpanded = value;
                    OnPropertyChanged(nameof(AcquisitionPaneExpanded));
                }
            }

            public bool Referencing
            {
                get { return AcquisitionSettings.Referencing; }
                set
                {
                    AcquisitionSettings.Referencing = value;
                    OnPropertyChanged(nameof(Referencing));
                }
            }

            public bool ReferencingOnce
            {
                get { return AcquisitionSettings.ReferenceOnce; }
                set
                {
                    AcquisitionSettings.ReferenceOnce = value;
                    OnPropertyChanged(nameof(ReferencingOnce));
                }
            }

            public bool Baseline
            {
                get { return AcquisitionSettings.Baseline; }
                set
                {
                    AcquisitionSettings.Baseline = value;
                    OnPropertyChanged(nameof(Baseline));
                }
            }

            public bool KeepSpectra
            {
                get { return AcquisitionSettings.KeepSpectra; }
                set
                {
                    AcquisitionSettings.KeepSpectra = value;
                    OnPropertyChanged(nameof(KeepSpectra));
                }
            }

            public bool Matching
            {
                get { return AcquisitionSettings.Matching; }
                set
                {
                    AcquisitionSettings.Matching = value;
                    OnPropertyChanged(nameof(Matching));
                }
            }

            /// <summary>
            /// Turning continuous mode on while multi mode is on also turns off multi mode and
            /// multi-delay mode, notifying both by name.
            /// </summary>
            public bool ContinuousMode
            {
                get { return AcquisitionSettings.ContinuousMode; }
                set
                {
                    AcquisitionSettings.ContinuousMode = value;
                    // Reads the properties after the assignment, so nothing else changes when
                    // continuous mode is being turned off.
                    if (ContinuousMode && MultiMode)
                    {
                        AcquisitionSettings.MultiMode = false;
                        OnNamedPropertyChanged("MultiMode");
                        AcquisitionSettings.MultiDelayMode = false;
                        OnNamedPropertyChanged("MultiDelayMode");
                    }
                    OnPropertyChanged(nameof(ContinuousMode));
                }
            }

            /// <summary>
            /// Turning multi mode on clears continuous mode; multi-delay mode is left as it was.
            /// </summary>
            public bool MultiMode
            {
                get { return AcquisitionSettings.MultiMode; }
                set
                {
                    AcquisitionSettings.MultiMode = value;

                    if (MultiMode && ContinuousMode)
                    {
                        AcquisitionSettings.ContinuousMode = false;
                        OnNamedPropertyChanged("ContinuousMode");
                    }

                    OnPropertyChanged(nameof(MultiMode));
                }
            }

            public bool MultiDelayMode
            {
                get { return AcquisitionSettings.MultiDelayMode; }
                set
                {
                    AcquisitionSettings.MultiDelayMode = value;
                    OnPropertyChanged(nameof(MultiDelayMode));
                }
            }

            public int MultiCount
            {
                get { return AcquisitionSettings.MultiCount; }
                set
                {
                    AcquisitionSettings.MultiCount = value;
                    OnPropertyChanged(nameof(MultiCount));
                }
            }

            public double MultiDelayTime
            {
                get { return AcquisitionSettings.MultiDelayTime; }
                set
                {
                    AcquisitionSettings.MultiDelayTime = value;
                    OnPropertyChanged(nameof(MultiDelayTime));
                }
            }

            public bool AutoIntegration
            {
                get { return AcquisitionSettings.AutoIntegration; }
                set
                {
                    AcquisitionSettings.AutoIntegration = value;
                    OnPropertyChanged(nameof(AutoIntegration));
                }
            }

            public bool RasterPower
            {
                get { return AcquisitionSettings.RasterPower; }
                set
                {
                    AcquisitionSettings.RasterPower = value;
                    OnPropertyChanged(nameof(RasterPower));
                }
            }

            public int LaserPower
            {
                get { return AcquisitionSettings.LaserPower; }
                set
                {
                    AcquisitionSettings.LaserPower = value;
                    OnPropertyChanged(nameof(LaserPower));
                }
            }

            /// <summary>
            /// Resets every acquisition value by copying from a newly constructed default
            /// AcquisitionSettings into the same object.
            /// </summary>
            private void SetAcquisitionSettingsDefaults(object param)
            {
                AcquisitionSettings.Copy(new Torratra.DataTypes.UserSettings.AcquisitionSettings());

                // A null property name tells bindings that every property may have changed, so all
                // fields reread the defaults.
                OnPropertyChanged(null);
            }
        }

        /// <summary>
        /// Exposes the tablet-mode flag and derives button sizes from it; the sizes are held in
        /// fields, not in the settings object.
        /// </summary>
        public class UserInterfaceSettingsViewModel : ViewModelBase
        {
            private int _buttonWidth;          
            private int _buttonHeight;

            public Torratra.DataTypes.UserSettings.UserInterfaceSettings Settings { get; }

            public UserInterfaceSettingsViewModel(Torratra.DataTypes.UserSettings.UserInterfaceSettings userInterfaceSettings)
            {
                Settings = userInterfaceSettings;
                Update();
            }

            /// <summary>
            /// Tablet mode gives 60 by 120 buttons, otherwise 30 by 100; the constructor calls this
            /// so initial sizes match the stored flag.
            /// </summary>
            private void Update()
            {
                ButtonHeight = Settings.TabletMode ? 60 : 30;
                ButtonWidth = Settings.TabletMode ? 120 : 100;
            }

            public bool TabletMode
            {
                get { return Settings.TabletMode; }
                set
                {
                    Settings.TabletMode = value;
                    // Sizes are recomputed before TabletMode is notified, so bindings see matching
                    // dimensions.
                    Update();
                    OnPropertyChanged(nameof(TabletMode));
                }
            }

            public int ButtonWidth
            {
                get { return _buttonWidth; }
                set
                {
                    _buttonWidth = value;
                    OnPropertyChanged(nameof(ButtonWidth));
                }
            }

            public int ButtonHeight
            {
                get { return _buttonHeight; }
                set
                {
                    _buttonHeight = value;
                    OnPropertyChanged(nameof(ButtonHeight));
                }
            }
        }

        /// <summary>
        /// Wraps AutoSaveSettings for binding, with reset-to-defaults and directory-picking
        /// commands.
        /// </summary>
        public class AutoSaveSettingsViewModel : ViewModelBase
        {
            private bool _isEnabled;

            public AutoSaveSettingsViewModel(bool isEnabled, AutoSaveSettings settings)
            {
                IsEnabled = isEnabled;

                Settings = settings;

                SetAutoSaveDefaultsCommand = new RelayCommand<object>(SetAutoSaveDefaults);
                ChooseDirectoryCommand = new RelayCommand<object>(ChooseDirectory);
            }

            /// <summary>
            /// Assigned after IsEnabled in the constructor; every AutoSave property reads and
            /// writes through this object.
            /// </summary>
            public AutoSaveSettings Settings { get; private set; }

            public bool IsEnabled
            {
                get { return _isEnabled; }
                set
                {
                    _isEnabled = value;
                    OnPropertyChanged(nameof(IsEnabled));
                }
            }

            public string AutoSavePrefix
            {
                get { return Settings.Prefix; }
                set
                {
                    Settings.Prefix = value;
                    OnPropertyChanged(nameof(AutoSavePrefix));
                }
            }

            public bool AutoSaveOnChecked
            {
                get { return Settings.AutoSaveOn; }
                set
                {
                    Settings.AutoSaveOn = value;
                    OnPropertyChanged(nameof(AutoSaveOnChecked));
                }
            }

            public int AutoSavePostfix
            {
                get { return Settings.Postfix; }
                set
                {
                    Settings.Postfix = value;
                    OnPropertyChanged(nameof(AutoSavePostfix));
                }
            }

            public string AutoSaveFileType
            {
                get { return Settings.FileType; }
                set
                {
                    Settings.FileType = value;
                    OnPropertyChanged(nameof(AutoSaveFileType));
                }
            }

            public int AutoSaveZerosPadding
            {
                get { return Settings.ZerosPadding; }
                set
                {
                    Settings.ZerosPadding = value;
                    OnPropertyChanged(nameof(AutoSaveZerosPadding));
                }
            }

            public string AutoSaveDirectory
            {
                get { return Settings.SaveDirectory; }
                set
                {
                    Settings.SaveDirectory = value;
                    OnPropertyChanged(nameof(AutoSaveDirectory));
                }
            }

            public List<string> FileTypes
            {
                // Created on first read when nothing has been assigned, with the four built-in
                // file type choices.
                get { return _fileTypes ?? (_fileTypes = new List<string> { "RMN", "SPC", "ASCII", "*ALL" }); }
                set
                {
                    _fileTypes = value;
                    OnPropertyChanged(nameof(FileTypes));
                }
            }

            private List<string> _fileTypes;

            public RelayCommand<object> SetAutoSaveDefaultsCommand { get; set; }

            public RelayCommand<object> ChooseDirectoryCommand { get; set; }

            /// <summary>
            /// Copies a newly constructed default AutoSaveSettings into the current object, then
            /// refreshes all bindings with a null name.
            /// </summary>
            private void SetAutoSaveDefaults(object param)
            {
                Settings.Copy(new AutoSaveSettings());

                OnPropertyChanged(null);
            }

            /// <summary>
            /// Goes through AutoSaveDirectory so the new path is written to Settings and notified.
            /// </summary>
            private void ChooseDirectory(object param)
            {
                AutoSaveDirectory = Records.RecordHandler.ChooseDirectoryDialog();
            }
        }
    }
}
