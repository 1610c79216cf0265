/*
 * Holds a main-area button's checked state and whether it may be checked, for binding. Each setter
 * raises a change notification even when the value is unchanged. The click command's handler is
 * empty, so a click changes no state here.
 */
using MahApps.Metro.Controls;
using Torratra.Helpers;

namespace Torratra.ViewModels
{
    public class MainAreaButtonViewModel : ViewModelBase
    {
        public MainAreaButtonViewModel()
        {
            ClickCommand = new RelayCommand<object>(ClickCommandHandle);
        }
        public RelayCommand<object> ClickCommand { get; set; }
        private void ClickCommandHandle(object param)
        {

        }

        private bool _isChecked;

        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                _isChecked = value;
                OnPropertyChanged("IsChecked");
            }
        }

        private bool _canCheck;

        public bool CanCheck
        {
            get { return _canCheck; }
            set 
            {
                _canCheck = value;
                OnPropertyChanged("CanCheck");
            }
        }
    }
}
