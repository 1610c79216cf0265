using System.Linq;
using System.Windows;
using Torratra.Helpers;

namespace WpfComponents.BaseWpfDecorators
{
    /// <summary>
    /// A message shown in a <see cref="MessageWindow" /> through the dialog service: a title, a message, a progress bar
    /// while work goes on, and an OK button. <see cref="CloseDialog" /> closes the window.
    /// </summary>
    public class MessageWindowViewModel : ViewModelBase
    {
        private bool _isIndeterminate;
        private WpfTextDecorator _titleDecorator = new WpfTextDecorator();
        private WpfTextDecorator _messageDecorator = new WpfTextDecorator();
        private bool _affirmativeVisibility = true;
        private bool _progressVisible;

        public MessageWindowViewModel()
        {
            AffirmativeCommand = new RelayCommand<object>(param => CloseDialog());
        }

        public bool IsIndeterminate
        {
            get { return _isIndeterminate; }
            set
            {
                _isIndeterminate = value;
                OnPropertyChanged(nameof(IsIndeterminate));
            }
        }

        public WpfTextDecorator TitleDecorator
        {
            get { return _titleDecorator; }
            set
            {
                _titleDecorator = value;
                OnPropertyChanged(nameof(TitleDecorator));
            }
        }

        public WpfTextDecorator MessageDecorator
        {
            get { return _messageDecorator; }
            set
            {
                _messageDecorator = value;
                OnPropertyChanged(nameof(MessageDecorator));
            }
        }

        /// <summary>
        /// Gets or sets whether the OK button is shown.
        /// </summary>
        public bool AffirmativeVisibility
        {
            get { return _affirmativeVisibility; }
            set
            {
                _affirmativeVisibility = value;
                OnPropertyChanged(nameof(AffirmativeVisibility));
            }
        }

        public bool ProgressVisible
        {
            get { return _progressVisible; }
            set
            {
                _progressVisible = value;
                OnPropertyChanged(nameof(ProgressVisible));
            }
        }

        public RelayCommand<object> AffirmativeCommand { get; }

        /// <summary>
        /// Closes the window that shows this message.
        /// </summary>
        public void CloseDialog()
        {
            var application = Application.Current;
            application?.Dispatcher.Invoke(() =>
            {
                foreach (var window in application.Windows.OfType<MessageWindow>().Where(window => window.DataContext == this).ToList())
                {
                    window.Close();
                }
            });
        }
    }
}
