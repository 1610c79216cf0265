/*
 * Wraps a DrsSettings object for data binding. Each setting property reads from and writes
 * straight to that object and raises PropertyChanged, so edits in the view land in the instance
 * passed to the constructor. IsEnabled and ProfilerModes are kept in the view model itself.
 */
using System.Collections.Generic;
using Torratra.DataTypes.UserSettings;
using Torratra.Helpers;

namespace Torratra.ViewModels
{
    public class DrsViewModel : ViewModelBase
    {
        private bool _isEnabled;
        private List<string> _profilerModes;

        public DrsViewModel(DrsSettings settings, bool isEnabled = true) {
            IsEnabled = isEnabled;
            Settings = settings;
            // Order matters: index 0 must be liquids and index 1 solids to agree with ModesIndex.
            ProfilerModes = new List<string> { "Liquids Mode", "Solids Mode" };
        }

        /// <summary>
        /// Must be non-null, since every setting getter dereferences it.
        /// </summary>
        public DrsSettings Settings { get; private set; }

        public bool IsEnabled {
            get { return _isEnabled; }
            set {
                _isEnabled = value;
                OnPropertyChanged("IsEnabled");
            }
        }

        public bool IsOn {
            get { return Settings.IsOn; }
            set {
                Settings.IsOn = value;
                OnPropertyChanged("IsOn");
            }
        }

        /// <summary>
        /// Maps the boolean to a list index, e.g. IsSolidMode true gives 1; the setter stores true
        /// only for 1, so 0 or -1 (no selection) both store false.
        /// </summary>
        public int ModesIndex {
            get { return Settings.IsSolidMode ? 1 : 0; }
            set {
                Settings.IsSolidMode = value == 1;
                OnPropertyChanged("ModesIndex");
            }
        }

        public double IntegrationTime {
            get { return Settings.IntegrationTime; }
            set {
                Settings.IntegrationTime = value;
                OnPropertyChanged("IntegrationTime");
            }
        }

        public int NumberSamples {
            get { return Settings.NumberSamples; }
            set {
                Settings.NumberSamples = value;
                OnPropertyChanged("NumberSamples");
            }
        }

        public double Threshold {
            get { return Settings.Threshold; }
            set {
                Settings.Threshold = value;
                OnPropertyChanged("Threshold");
            }
        }

        public List<string> ProfilerModes {
            get { return _profilerModes; }
            set {
                _profilerModes = value;
                OnPropertyChanged("ProfilerModes");
            }
        }
    }
}
