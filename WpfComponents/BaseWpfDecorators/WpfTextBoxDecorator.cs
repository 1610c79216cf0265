using System;
using Torratra.Helpers;

namespace WpfComponents.BaseWpfDecorators
{
    /// <summary>
    /// An editable text (a <see cref="BaseWpfControls.CymenexTextBox" />): a watermark shown while it is empty, an error
    /// message, and the view model's hooks: <see cref="ValidateTextFunc" /> checks each new text (an invalid one shows
    /// <see cref="ValidateTextMessage" />) and <see cref="TextChanged" /> is told of it.
    /// </summary>
    public class WpfTextBoxDecorator : WpfTextDecorator
    {
        private string _watermark;
        private bool _isError;
        private string _errorMessage;
        private bool _enableClearTextButton;

        public WpfTextBoxDecorator()
        {
            base.Text = string.Empty;
            ClearTextCommand = new RelayCommand<object>(param => Text = string.Empty);
        }

        /// <summary>
        /// Gets or sets the text; a new text is validated, then handed to <see cref="TextChanged" />.
        /// </summary>
        public override string Text
        {
            get { return base.Text; }
            set
            {
                base.Text = value ?? string.Empty;
                if (ValidateTextFunc != null)
                {
                    UpdateError(!ValidateTextFunc(base.Text), ValidateTextMessage);
                }

                TextChanged?.Invoke(base.Text);
            }
        }

        public string Watermark
        {
            get { return _watermark; }
            set
            {
                _watermark = value;
                OnPropertyChanged(nameof(Watermark));
            }
        }

        /// <summary>
        /// Gets or sets the check of a new text: false marks it invalid.
        /// </summary>
        public Func<string, bool> ValidateTextFunc { get; set; }

        /// <summary>
        /// Gets or sets the message shown when <see cref="ValidateTextFunc" /> refuses the text.
        /// </summary>
        public string ValidateTextMessage { get; set; }

        /// <summary>
        /// Gets or sets what is called with each new text.
        /// </summary>
        public Func<string, bool> TextChanged { get; set; }

        /// <summary>
        /// Gets or sets whether the text differs from what was loaded (the view model keeps it).
        /// </summary>
        public bool IsDirty { get; set; }

        public bool EnableClearTextButton
        {
            get { return _enableClearTextButton; }
            set
            {
                _enableClearTextButton = value;
                OnPropertyChanged(nameof(EnableClearTextButton));
            }
        }

        /// <summary>
        /// Gets the command of the clear button, which empties the text.
        /// </summary>
        public RelayCommand<object> ClearTextCommand { get; }

        public bool IsError
        {
            get { return _isError; }
            private set
            {
                _isError = value;
                OnPropertyChanged(nameof(IsError));
            }
        }

        public string ErrorMessage
        {
            get { return _errorMessage; }
            private set
            {
                _errorMessage = value;
                OnPropertyChanged(nameof(ErrorMessage));
            }
        }

        public void ClearError()
        {
            UpdateError(false, null);
        }

        /// <summary>
        /// Shows <paramref name="message" /> as the box's error, or clears it.
        /// </summary>
        public void UpdateError(bool isError, string message)
        {
            IsError = isError;
            ErrorMessage = isError ? message : null;
        }
    }
}
