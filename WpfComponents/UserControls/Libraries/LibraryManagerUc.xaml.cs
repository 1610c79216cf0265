using System.Windows.Controls;
using Torratra.Helpers;

namespace WpfComponents.UserControls.Libraries
{
    /// <summary>
    /// The libraries (or training sets) of the manager view model it is given as its DataContext, with the buttons of
    /// its commands.
    /// </summary>
    public partial class LibraryManagerUc : UserControl
    {
        public LibraryManagerUc()
        {
            InitializeComponent();
            foreach (var layout in XamDataGridLayouts.GetLibrariesDataGridLayouts())
            {
                LibraryManagerUc_LibrariesGrid.FieldLayouts.Add(layout);
            }
        }
    }
}
