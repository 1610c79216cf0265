using Torratra.Helpers;

namespace WpfComponents.Menus
{
    /// <summary>
    /// The progress of a long task shown in the menu bar: a percentage and what is being done. It shows while the task
    /// runs and hides when it reaches 100 %.
    /// </summary>
    public class ProgressStatus : ViewModelBase
    {
        private double _progress;
        private string _statusText;
        private bool _isVisible;

        public double Progress
        {
            get { return _progress; }
            private set
            {
                _progress = value;
                OnPropertyChanged(nameof(Progress));
            }
        }

        public string StatusText
        {
            get { return _statusText; }
            private set
            {
                _statusText = value;
                OnPropertyChanged(nameof(StatusText));
            }
        }

        public bool IsVisible
        {
            get { return _isVisible; }
            private set
            {
                _isVisible = value;
                OnPropertyChanged(nameof(IsVisible));
            }
        }

        public void UpdateProgress(double percent, string statusText)
        {
            Progress = percent;
            StatusText = statusText;
            IsVisible = percent < 100;
        }
    }
}
