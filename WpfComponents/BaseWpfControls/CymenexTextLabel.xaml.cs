using System.Windows.Controls;

namespace WpfComponents.BaseWpfControls
{
    /// <summary>
    /// A label that shows the <see cref="BaseWpfDecorators.WpfTextDecorator" /> it is given as its DataContext.
    /// </summary>
    public partial class CymenexTextLabel : UserControl
    {
        public CymenexTextLabel()
        {
            InitializeComponent();
        }
    }
}
