using System;
using System.Windows;
using System.Windows.Input;
using MahApps.Metro.Controls;
using Torratra.Common;

namespace WpfComponents.UserControls.Login
{
    /// <summary>
    /// A window that shows a <see cref="CredentialViewModelBase" /> in a <see cref="LoginUC" /> (the password entries only
    /// when asked for); it runs the view model's closed command when it closes, and closes on automatic log-out.
    /// </summary>
    public partial class CredentialWindow : MetroWindow
    {
        public EventSource Event;

        public CredentialWindow(CredentialViewModelBase viewModel, bool showPasswords = true)
        {
            InitializeComponent();
            DataContext = viewModel;
            if (!showPasswords)
            {
                CredentialWindow_LoginUc.LoginUC_PasswordsControl.Visibility = Visibility.Collapsed;
            }

            Event = new EventSource();
            Closed += (sender, e) => viewModel.WindowClosedCommand?.Execute(null);
        }

        public void AutoLogoutListener(ThreadedEvent<EventArgs> source)
        {
            WeakEventManager<ThreadedEvent<EventArgs>, EventArgs>.AddHandler(source, "Event", CloseLoginWindow);
        }

        public void CloseLoginWindow(object sender, EventArgs e)
        {
            Close();
        }

        private void CredentialWindow_OnKeyUp(object sender, KeyEventArgs e)
        {
            Event?.Raise();
        }

        private void CredentialWindow_OnMouseMove(object sender, MouseEventArgs e)
        {
            Event?.Raise();
        }
    }
}
