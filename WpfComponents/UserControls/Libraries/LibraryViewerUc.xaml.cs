using System.Windows.Controls;

namespace WpfComponents.UserControls.Libraries
{
    /// <summary>
    /// A library (or training set) of the viewer view model it is given as its DataContext: its details, its samples and
    /// the chart of the selected ones, and the buttons of its commands.
    /// </summary>
    public partial class LibraryViewerUc : UserControl
    {
        public LibraryViewerUc()
        {
            InitializeComponent();
        }
    }
}
