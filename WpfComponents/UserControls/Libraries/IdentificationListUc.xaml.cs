using System.Windows.Controls;
using System.Windows.Input;
using Torratra.Common;
using Torratra.Helpers;

namespace WpfComponents.UserControls.Libraries
{
    /// <summary>
    /// The libraries that an operating procedure can identify against, of the view model it is given as its DataContext.
    /// <see cref="Event" /> is raised on each key and mouse move, to keep the log-off timer from expiring.
    /// </summary>
    public partial class IdentificationListUc : UserControl
    {
        public EventSource Event;

        public IdentificationListUc()
        {
            InitializeComponent();
            foreach (var layout in XamDataGridLayouts.GetLibrariesDataGridLayouts())
            {
                IdentificationListUc_LibrariesGrid.FieldLayouts.Add(layout);
            }

            Event = new EventSource();
        }

        private void IdentificationListUc_OnKeyUp(object sender, KeyEventArgs e)
        {
            Event?.Raise();
        }

        private void IdentificationListUc_OnMouseMove(object sender, MouseEventArgs e)
        {
            Event?.Raise();
        }
    }
}
