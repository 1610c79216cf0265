using System.Windows.Input;
using MahApps.Metro.Controls;
using Torratra.Common;

namespace WpfComponents.SubWindows
{
    /// <summary>
    /// The batch report window of the samples view model it is given as its DataContext: the batches, filtered by a
    /// search box, and the button that makes the report of the selected one.
    /// </summary>
    public partial class BatchReportWindow : MetroWindow
    {
        public EventSource Event;

        public BatchReportWindow()
        {
            InitializeComponent();
            Event = new EventSource();
        }

        private void BatchReportWindow_OnKeyUp(object sender, KeyEventArgs e)
        {
            Event?.Raise();
        }

        private void BatchReportWindow_OnMouseMove(object sender, MouseEventArgs e)
        {
            Event?.Raise();
        }
    }
}
