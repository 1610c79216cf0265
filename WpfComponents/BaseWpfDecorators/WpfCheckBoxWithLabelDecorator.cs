using Torratra.Helpers;

namespace WpfComponents.BaseWpfDecorators
{
    /// <summary>
    /// A check box with its label (a <see cref="BaseWpfControls.CymenexCheckBoxWithLabel" />).
    /// </summary>
    public class WpfCheckBoxWithLabelDecorator : ViewModelBase
    {
        private WpfTextDecorator _textDecorator = new WpfTextDecorator();
        private WpfCheckBoxDecorator _checkBoxDecorator = new WpfCheckBoxDecorator();
        private bool _visible = true;

        public WpfTextDecorator TextDecorator
        {
            get { return _textDecorator; }
            set
            {
                _textDecorator = value;
                OnPropertyChanged(nameof(TextDecorator));
            }
        }

        public WpfCheckBoxDecorator CheckBoxDecorator
        {
            get { return _checkBoxDecorator; }
            set
            {
                _checkBoxDecorator = value;
                OnPropertyChanged(nameof(CheckBoxDecorator));
            }
        }

        /// <summary>
        /// Gets or sets whether the box and its label are shown.
        /// </summary>
        public bool Visible
        {
            get { return _visible; }
            set
            {
                _visible = value;
                OnPropertyChanged(nameof(Visible));
            }
        }
    }
}
