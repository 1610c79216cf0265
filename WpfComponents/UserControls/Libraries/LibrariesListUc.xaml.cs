using System.Windows.Controls;
using System.Windows.Input;
using Torratra.Common;
using Torratra.Helpers;

namespace WpfComponents.UserControls.Libraries
{
    /// <summary>
    /// The training sets that an operating procedure can verify against, of the view model it is given as its DataContext.
    /// <see cref="Event" /> is raised on each key and mouse move, to keep the log-off timer from expiring.
    /// </summary>
    public partial class LibrariesListUc : UserControl
    {
        public EventSource Event;

        public LibrariesListUc()
        {
            InitializeComponent();
            foreach (var layout in XamDataGridLayouts.GetLibrariesDataGridLayouts())
            {
                LibrariesListUc_LibrariesGrid.FieldLayouts.Add(layout);
            }

            Event = new EventSource();
        }

        private void LibrariesListUc_OnKeyUp(object sender, KeyEventArgs e)
        {
            Event?.Raise();
        }

        private void LibrariesListUc_OnMouseMove(object sender, MouseEventArgs e)
        {
            Event?.Raise();
        }
    }
}
