/*
 * Code-behind for a Metro-styled archive window that opens on its first tab and binds to an
 * ArchiveViewModel built from the supplied message windows and the window itself. Every key
 * release or mouse movement over the window raises the public Event source.
 */
using ComplianceWpf.ViewModels;
using MahApps.Metro.Controls;
using Torratra.Common;
using System.Windows;
using System.Windows.Input;

namespace ComplianceWpf.WpfObjects
{
    /// <summary>
    /// Interaction logic for ArchiveViewerWindow.xaml
    /// </summary>
    public partial class ArchiveViewerWindow : MetroWindow
    {
        public EventSource Event;
        public ArchiveViewerWindow(WpfComponents.MessageWindows messageWindows)
        {
            InitializeComponent();
            ArchiveViewerWindow_ArchiveTabControl.SelectedIndex = 0;
            DataContext = new ArchiveViewModel(messageWindows, this);
            Resources = Application.Current.Resources;
            // Event is created after DataContext is set; the handlers use ?. so they do nothing
            // while Event is null.
            Event = new EventSource();
        }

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
