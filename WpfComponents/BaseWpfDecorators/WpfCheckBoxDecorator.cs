using System;
using System.Windows;
using Torratra.Helpers;

namespace WpfComponents.BaseWpfDecorators
{
    /// <summary>
    /// A check box's state; <see cref="OnChecked" /> is called each time it changes.
    /// </summary>
    public class WpfCheckBoxDecorator : ViewModelBase
    {
        private bool _isChecked;
        private bool _enabled = true;
        private Visibility _visibility = Visibility.Visible;

        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                if (_isChecked == value)
                {
                    return;
                }

                _isChecked = value;
                OnPropertyChanged(nameof(IsChecked));
                OnChecked?.Invoke();
            }
        }

        public bool Enabled
        {
            get { return _enabled; }
            set
            {
                _enabled = value;
                OnPropertyChanged(nameof(Enabled));
            }
        }

        public Visibility Visibility
        {
            get { return _visibility; }
            set
            {
                _visibility = value;
                OnPropertyChanged(nameof(Visibility));
            }
        }

        /// <summary>
        /// Gets or sets what is called when the box is checked or unchecked.
        /// </summary>
        public Func<bool> OnChecked { get; set; }
    }
}
