/*
 * Holds the display state of one piece of text. Each setter stores the value and then raises
 * OnPropertyChanged with the property's name, so that bindings to the decorator read the new
 * value.
 */
using System.Windows;
using System.Windows.Media;
using Torratra.Helpers;

namespace WpfComponents.BaseWpfDecorators
{
    /// <summary>
    /// What a piece of text shows (its text, font, colour, visibility and whether it is enabled); a control that shows
    /// it takes the decorator as its DataContext and binds to these members.
    /// </summary>
    public class WpfTextDecorator : ViewModelBase
    {
        /// <summary>
        /// Starts as null, so a bound control shows no text until Text is set.
        /// </summary>
        private string _text;
        private FontWeight _fontWeight = FontWeights.Normal;
        /// <summary>
        /// These defaults are the system message font size and the control text brush, so a
        /// decorator that is never changed looks like ordinary system text.
        /// </summary>
        private double _fontSize = SystemFonts.MessageFontSize;
        private Brush _foreground = SystemColors.ControlTextBrush;
        private Visibility _visibility = Visibility.Visible;
        private bool _enabled = true;

        /// <summary>
        /// Text is virtual, so a derived decorator can replace it. An override that skips this
        /// setter raises no change for Text.
        /// </summary>
        public virtual string Text
        {
            get { return _text; }
            set
            {
                // Setters raise the change even when the value is the same, so setting it again
                // still makes bindings read it anew.
                _text = value;
                OnPropertyChanged(nameof(Text));
            }
        }

        public FontWeight FontWeight
        {
            get { return _fontWeight; }
            set
            {
                _fontWeight = value;
                OnPropertyChanged(nameof(FontWeight));
            }
        }

        public double FontSize
        {
            get { return _fontSize; }
            set
            {
                _fontSize = value;
                OnPropertyChanged(nameof(FontSize));
            }
        }

        public Brush Foreground
        {
            get { return _foreground; }
            set
            {
                _foreground = value;
                OnPropertyChanged(nameof(Foreground));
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

        public bool Enabled
        {
            get { return _enabled; }
            set
            {
                _enabled = value;
                OnPropertyChanged(nameof(Enabled));
            }
        }
    }
}
