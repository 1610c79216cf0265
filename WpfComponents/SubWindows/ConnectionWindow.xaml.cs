using System.Windows.Input;
using MahApps.Metro.Controls;
using Torratra.Common;

namespace WpfComponents.SubWindows
{
    /// <summary>
    /// The connection window of the connection view model it is given as its DataContext: the serial ports to choose
    /// from, refreshed on demand, and the button that connects the instrument on the chosen one.
    /// </summary>
    public partial class ConnectionWindow : MetroWindow
    {
        public EventSource Event;

        public ConnectionWindow()
        {
            InitializeComponent();
            Event = new EventSource();
        }

        private void ConnectionWindow_OnKeyUp(object sender, KeyEventArgs e)
        {
            Event?.Raise();
        }

        private void ConnectionWindow_OnMouseMove(object sender, MouseEventArgs e)
        {
            Event?.Raise();
        }
    }
}
