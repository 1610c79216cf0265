/*
 * Backs the signature viewer window with a bindable title and size, and closes that window when
 * the application raises its auto-logout event.
 */
using System;
using System.Windows;
using ComplianceWpf.WpfObjects;
using Torratra.Common;
using Torratra.Helpers;
using Torratra.Compliance.Resources;
using Controllers;

namespace ComplianceWpf.ViewModels
{
    public class SignatureViewerViewModel : ViewModelBase
    {
        public SignatureViewerViewModel(SignatureViewerWindow sigViewerWindow)
        {
            WindowTitle = ComplianceWpfStrings.Signatures;
            // Subscribes before _sigViewerWindow is stored; the handler closes that field, so it
            // needs the window to be set by the time the event fires.
            AutoLogoutListener(ComplianceController.Singleton().UsersController.AutoLogoutEvent);
            _sigViewerWindow = sigViewerWindow;
        }

        private string _windowTitle;

        public string WindowTitle
        {
            get { return _windowTitle; }
            set { _windowTitle = value; OnPropertyChanged("WindowTitle"); }
        }

        private int _windowWidth;

        public int WindowWidth
        {
            get { return _windowWidth; }
            set { _windowWidth = value; OnPropertyChanged("WindowWidth"); }
        }

        private int _windowHeight;

        public int WindowHeight
        {
            get { return _windowHeight; }
            set { _windowHeight = value; this.OnPropertyChanged("WindowHeight"); }
        }

        private SignatureViewerWindow _sigViewerWindow;

        private void AutoLogoutListener(ThreadedEvent<System.EventArgs> source)
        {
            // A weak subscription lets this view model be collected even though the auto-logout
            // event outlives it.
            WeakEventManager<ThreadedEvent<EventArgs>, EventArgs>.AddHandler(source, "Event", AutoLogoutHandler);
        }

        private void AutoLogoutHandler(object sender, EventArgs e)
        {
            _sigViewerWindow.Close();
        }
    }
}
