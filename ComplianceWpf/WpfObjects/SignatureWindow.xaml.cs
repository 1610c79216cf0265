/*
 * Dialog for a signature step, bound either to a caller-supplied view model or to a
 * SignatureViewModel built from a level. Both of those constructors move focus to the first
 * focusable control once loaded and register their Event source with ResetTimerListener.
 */
using ComplianceWpf.ViewModels;
using Controllers;
using MahApps.Metro.Controls;
using Torratra.Common;
using System.Windows;
using System.Windows.Input;

namespace ComplianceWpf.WpfObjects
{
    /// <summary>
    /// Interaction logic for SignatureWindow.xaml
    /// </summary>
    public partial class SignatureWindow : MetroWindow
    {
        public EventSource Event;
        /// <summary>
        /// The parameterless constructor leaves Event null, so the key and mouse handlers do
        /// nothing for a window built this way.
        /// </summary>
        public SignatureWindow()
        {
            InitializeComponent();
            Resources = Application.Current.Resources;
        }

        public SignatureWindow(object viewModel) : this()
        {
            DataContext = viewModel;
            Loaded += (sender, e) =>
            {
                // Deferred to Loaded because focus cannot move before the visual tree exists; Next
                // focuses the first tab stop.
                MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            };
            Event = new EventSource();
            ComplianceController.Singleton().ResetTimerListener(Event);
        }

        public SignatureWindow(int level) : this()
        {
            DataContext = new SignatureViewModel(level, this);
            Loaded += (sender, e) =>
            {
                MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            };
            Event = new EventSource();
            ComplianceController.Singleton().ResetTimerListener(Event);
        }

        /// <summary>
        /// DataContext must be a SignatureViewModel, otherwise the cast throws; the result is read
        /// once ShowDialog returns.
        /// </summary>
        public bool ShowSignatureWindow()
        {
            ShowDialog();
            return ((SignatureViewModel)DataContext).isApply;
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
