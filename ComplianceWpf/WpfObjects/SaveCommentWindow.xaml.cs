/*
 * Dialog for entering a save comment on a library, operating procedure or sample, each constructor
 * differing only in which object it passes to SaveCommentViewModel. Each constructor also hands
 * its Event source to the controller's ResetTimerListener, and key releases or mouse movements
 * raise that source. ShowCommentWindow decides from system configuration whether the dialog
 * appears at all.
 */
using ComplianceWpf.ViewModels;
using Controllers;
using MahApps.Metro.Controls;
using Torratra.Common;
using Torratra.DataTypes.Library;
using Torratra.DataTypes.OperatingProcedures;
using Torratra.DataTypes.Sample;
using System.Windows;
using System.Windows.Input;

namespace ComplianceWpf.WpfObjects
{
    /// <summary>
    /// Interaction logic for SaveCommentWindow.xaml
    /// </summary>
    public partial class SaveCommentWindow : MetroWindow
    {
        public EventSource Event;

        public SaveCommentWindow(Library lib, bool IsNew)
        {
            InitializeComponent();
            Resources = Application.Current.Resources;
            DataContext = new SaveCommentViewModel(lib, IsNew, this);
            Event = new EventSource();
            ComplianceController.Singleton().ResetTimerListener(Event);
        }

        public SaveCommentWindow(OperatingProcedure op, bool IsNew)
        {
            InitializeComponent();
            Resources = Application.Current.Resources;
            DataContext = new SaveCommentViewModel(op, IsNew, this);
            Event = new EventSource();
            ComplianceController.Singleton().ResetTimerListener(Event);
        }

        public SaveCommentWindow(Sample sample, bool IsNew)
        {
            InitializeComponent();
            Resources = Application.Current.Resources;
            DataContext = new SaveCommentViewModel(sample, IsNew, this);
            Event = new EventSource();
            ComplianceController.Singleton().ResetTimerListener(Event);
        }

        /// <summary>
        /// Returns whether saving should go ahead. When SaveCommentConfiguration is false the
        /// dialog is never shown and the result is true.
        /// </summary>
        public bool ShowCommentWindow()
        {
            if (ComplianceController.Singleton().SystemConfigurationController.SaveCommentConfiguration)
            {
                // ShowDialog blocks until the window closes, so IsSave is read only after the user
                // has finished with the view model.
                ShowDialog();
                return ((SaveCommentViewModel)DataContext).IsSave;
            }

            return true;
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
