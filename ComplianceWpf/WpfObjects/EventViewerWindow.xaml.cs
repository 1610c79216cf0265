/*
 * Code-behind for a user control holding the event XamDataGrid, which it exposes through EventGrid
 * for outside code. Key releases and mouse movements over the control raise the public Event
 * source.
 */
using Torratra.Common;
using System.Windows;
using System.Windows.Input;
using Infragistics.Windows.DataPresenter;
using System.Windows.Controls;

namespace ComplianceWpf.WpfObjects
{
    /// <summary>
    /// Interaction logic for EventViewerWindow.xaml
    /// </summary>
    public partial class EventViewerWindow : UserControl
    {
        public EventSource Event;
        public EventViewerWindow()
        {
            InitializeComponent();
            Resources = Application.Current.Resources;
            Event = new EventSource();
            // EventGrid only holds a reference to the named XAML grid; assigning another grid to
            // it later does not change which grid the control shows.
            EventGrid = EventViewerWindow_EventXamDataGrid;
        }

        public XamDataGrid EventGrid { get; set; }

        private void EventViewerWindow_OnKeyUp(object sender, KeyEventArgs e)
        {
            Event?.Raise();
        }

        private void EventViewerWindow_OnMouseMove(object sender, MouseEventArgs e)
        {
            Event?.Raise();
        }
    }
}
