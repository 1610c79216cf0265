using System.Windows.Controls;

namespace WpfComponents.BaseWpfControls
{
    /// <summary>
    /// A text box that shows the <see cref="BaseWpfDecorators.WpfTextBoxDecorator" /> (or the plain text decorator) it is
    /// given as its DataContext: the text, its watermark, a clear button and the error message.
    /// </summary>
    public partial class CymenexTextBox : UserControl
    {
        public CymenexTextBox()
        {
            InitializeComponent();
        }
    }
}
