/*
 * Window that lists signatures in a SignaturesItemGrid, centred over the application's main window
 * at a fixed 250 by 675 size. Its Event source is registered with ResetTimerListener and raised on
 * key release or mouse movement.
 */
using Controllers;
using MahApps.Metro.Controls;
using Torratra.Common;
using Torratra.DataTypes;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;

namespace ComplianceWpf.WpfObjects
{
    public partial class SignatureViewerWindow : MetroWindow
    {
        public EventSource Event;
        public SignatureViewerWindow(List<SignatureAdapter> signatures)
        {
            InitializeComponent();
            DataContext = new ViewModels.SignatureViewerViewModel(this);
            Owner = Application.Current.MainWindow;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            Height = 250;
            Width = 675;
            // Replacing Content discards whatever content the XAML defined; only the signature
            // grid is shown.
            Content = new SignaturesItemGrid(signatures);
            Event = new EventSource();
            ComplianceController.Singleton().ResetTimerListener(Event);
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
