using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Torratra.Helpers;

namespace WpfComponents.BaseWpfDecorators
{
    /// <summary>
    /// A password entry with its label (shown by <see cref="UserControls.Login.PasswordsControl" />). The password stays
    /// in a real <see cref="System.Windows.Controls.PasswordBox" />, which the view model reads; <see cref="Border" />
    /// frames the box and <see cref="Label" /> under it shows an error set by <see cref="SetErrorState" />.
    /// </summary>
    public class WpfPasswordWithLabelDecorator : ViewModelBase
    {
        private WpfTextDecorator _textDecorator = new WpfTextDecorator();
        private Visibility _visibility = Visibility.Visible;

        public WpfPasswordWithLabelDecorator()
        {
            PasswordBox = new PasswordBox();
            Border = new Border { BorderThickness = new Thickness(1), BorderBrush = Brushes.Transparent, IsHitTestVisible = false };
            Label = new Label { Padding = new Thickness(0) };
        }

        public WpfTextDecorator TextDecorator
        {
            get { return _textDecorator; }
            set
            {
                _textDecorator = value;
                OnPropertyChanged(nameof(TextDecorator));
            }
        }

        public PasswordBox PasswordBox { get; }

        /// <summary>
        /// Gets the frame over the password box that takes the error's colour.
        /// </summary>
        public Border Border { get; }

        /// <summary>
        /// Gets the label under the password box that shows the error.
        /// </summary>
        public Label Label { get; }

        public Visibility Visibility
        {
            get { return _visibility; }
            set
            {
                _visibility = value;
                OnPropertyChanged(nameof(Visibility));
            }
        }

        public void SetErrorState(string message, Brush brush)
        {
            Label.Content = message;
            Label.Foreground = brush;
            Border.BorderBrush = brush;
        }

        public void ClearErrorState()
        {
            Label.Content = null;
            Border.BorderBrush = Brushes.Transparent;
        }
    }
}
