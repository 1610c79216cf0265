using System;

using Torratra.Helpers;
using Torratra.ViewModels.Manager;

namespace Torratra.ViewModels.MainArea
{
    /// <summary>
    /// MainMenu Buttons view model.
    /// </summary>
    public class MainAreaButtonViewModel : ViewModelBase
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="cleckStateChanged">Callback to handle checked changed.</param>
        public MainAreaButtonViewModel(Func<Guid, bool, bool> cleckStateChanged)
        {
            _cleckStateChanged = cleckStateChanged;
            // Fresh per instance; GroupStateChanged compares it to tell the button that was
            // checked apart from the rest.
            Key = Guid.NewGuid();
            // With an empty dispatch key, setting IsChecked only stores the value and never
            // navigates or calls the callback.
            DispatchKey = string.Empty;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="cleckStateChanged">Callback to handle checked changed.</param>
        /// <param name="dispatchKey">Main Area dispatch key.</param>
        public MainAreaButtonViewModel(Func<Guid, bool, bool> cleckStateChanged, string dispatchKey) :
            this(cleckStateChanged)
        {
            DispatchKey = dispatchKey;
        }

        /// <summary>
        /// State changed callback function.
        /// </summary>
        private readonly Func<Guid, bool, bool> _cleckStateChanged;

        /// <summary>
        /// Key to identify the button.
        /// </summary>
        public Guid Key { get; private set; }

        /// <summary>
        /// Sets the isChecked value without recalling nvoke  method..
        /// </summary>
        /// <param name="isChecked">New State.</param>
        public void NoEventCheck(bool isChecked)
        {
            // Bypasses the IsChecked setter, so there is no navigation and no callback; the group
            // callback uses this so it is not re-entered.
            _isChecked = isChecked;
            OnNamedPropertyChanged("IsChecked");
        }

        /// <summary>
        /// Check state of the button.
        /// </summary>
        private bool _isChecked;

		/// <summary>
		/// Check state of the button.
		/// </summary>
		public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                _isChecked = value;
                // Only a true value with a key navigates; unchecking is stored as is and never
                // reaches the callback.
                if (_isChecked
                    && !string.IsNullOrEmpty(DispatchKey) )
                {
                    
                    if (!MainWpfManager.Instance.MainArea.SetControl(DispatchKey))
                    {
                        // The switch was refused or the key is unknown, so the check is undone;
                        // the notification below still fires and the bound view reverts.
                        _isChecked = false;
                    }
                    else
                    {
                        // Runs only after a successful switch; the returned bool is ignored here.
                        _cleckStateChanged.Invoke(Key, _isChecked);
                    }
                }
                OnPropertyChanged("IsChecked");
            }
        }

        /// <summary>
        /// Force the value on the checked state.
        /// </summary>
        /// <param name="isChecked"></param>
        public void ForceChecked(bool isChecked)
        {
            // Same effect as NoEventCheck: sets the state without asking MainArea to switch
            // controls.
            _isChecked = isChecked;
            OnNamedPropertyChanged("IsChecked");
        }

        /// <summary>
        /// Visibility state of the button.
        /// </summary>
        private bool _isVisible;
        /// <summary>
        /// Visibility state of the button.
        /// </summary>
        public bool IsVisible
        {
            get { return _isVisible; }
            set
            {
                _isVisible = value;
                OnPropertyChanged("IsVisible");
            }
        }

        /// <summary>
        /// Main Area dispatch key.
        /// </summary>
        public string DispatchKey { get; set; }
    }
}
