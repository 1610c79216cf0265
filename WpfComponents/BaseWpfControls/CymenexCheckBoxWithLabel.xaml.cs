using System.Windows.Controls;

namespace WpfComponents.BaseWpfControls
{
    /// <summary>
    /// A check box with its label, showing the <see cref="BaseWpfDecorators.WpfCheckBoxWithLabelDecorator" /> it is given
    /// as its DataContext.
    /// </summary>
    public partial class CymenexCheckBoxWithLabel : UserControl
    {
        public CymenexCheckBoxWithLabel()
        {
            InitializeComponent();
        }
    }
}
