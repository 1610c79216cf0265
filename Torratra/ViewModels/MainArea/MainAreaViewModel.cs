/*
 * Connects the application's login, logout, sync, service portal and audit trail events to the
 * page navigator. The constructor builds a MainAreaNavigatorViewModel, whose buttons switch pages
 * through MainWpfManager.Instance.MainArea when checked. InitializeEvents then subscribes to the
 * user controller, and the owner calls each Listener method once per event source. Every handler
 * only calls one Set…Visiblity method on Navigator, so the rules for which buttons show and which
 * page opens live in the navigator and the dispatch controls. The UserControl properties are plain
 * holders that this class does not read.
 */
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using MvvmDialogs;

using Controllers;
using Torratra.Common;
using Torratra.ViewModels.Manager;

namespace Torratra.ViewModels.MainArea
{
    /// <summary>
    /// Main Area viewmodel
    /// </summary>
    public class ComplianceMainAreaViewModel : ViewModelBase
    {
        /// <summary>
        /// Navigator view model.
        /// </summary>
        private MainAreaNavigatorViewModel _navigator;

        private readonly IDialogService dialogService;

        /// <summary>
        /// Constructor.
        /// </summary>
        [PreferredConstructor]
        public ComplianceMainAreaViewModel(IDialogService dialogService)
        {
            // The navigator's constructor ends in SetInitLogin, which forces the Login button
            // checked without dispatching, so the view starts with only Login visible and no page
            // switch is requested here.
            Navigator = new MainAreaNavigatorViewModel();
            this.dialogService = dialogService;
        }

        /// <summary>
        /// Initialize Event Delegates.
        /// </summary>
        internal void InitializeEvents()
        {
            // These are ordinary += subscriptions, unlike the weak handlers below, so the
            // controller keeps this view model alive. Calling InitializeEvents twice subscribes
            // twice, and each login or logout then runs its handler twice.
            var usersController = ComplianceController.Singleton().UsersController;
            usersController.SuccessfulLogin.Event += LoginEventOnEvent;
            usersController.LogoutEvent.Event += LogoutEventOnEvent;
        }

        #region MainAreaUsercontrols

        /// <summary>
        /// Login UserControl.
        /// </summary>
        public UserControl LoginUc { get; set; }

        /// <summary>
        /// Samples UserControl.
        /// </summary>
        public UserControl SamplesUc { get; set; }

        /// <summary>
        /// Library Manager UserControl.
        /// </summary>
        public UserControl LibManagerUc { get; set; }

        /// <summary>
        /// Library Viewr UserControl.
        /// </summary>
        public UserControl LibViewerUc { get; set; }

        /// <summary>
        /// Library Samples UserControl.
        /// </summary>
        public UserControl LibSamplesUc { get; set; }

        /// <summary>
        /// TrainingSet Manager UserControl.
        /// </summary>
        public UserControl TrainingSetManagerUc { get; set; }

        /// <summary>
        /// Trainingset Viewer UserControl.
        /// </summary>
        public UserControl TrainingSetViewerUc { get; set; }

        /// <summary>
        /// Trainingset Samples UserControl.
        /// </summary>
        public UserControl TrainingSetSamplesUc { get; set; }

        /// <summary>
        /// OpManager UserControl.
        /// </summary>
        public UserControl OpManagerUc { get; set; }

        /// <summary>
        /// OpViewer UserControl.
        /// </summary>
        public UserControl OpViewerUc { get; set; }

        /// <summary>
        /// SyncSummary UserControl.
        /// </summary>
        public UserControl SyncSummaryUc { get; set; }

        /// <summary>
        /// ServicePortal UserControl.
        /// </summary>
        public UserControl ServicePortalUc { get; set; }

        /// <summary>
        /// AuditTrail UserControl.
        /// </summary>
        public UserControl AuditTrailUc { get; set; }

        #endregion MainAreaUsercontrols



        /// <summary>
        /// LogoutOn on event handler.
        /// </summary>
        /// <param name="sender">Event raiser.</param>
        /// <param name="eventArgs">Event agrguments.</param>
        private void LogoutEventOnEvent(
            object sender,
            System.EventArgs eventArgs)
        {
            // SetLoginVisiblity checks Login through its IsChecked setter, which asks
            // MainAreaDispatch to switch to "Login"; if the current page's CanLeave refuses, the
            // Login button stays unchecked while the other buttons are still hidden and the laser
            // flag cleared.
            Navigator.SetLoginVisiblity();
        }

        /// <summary>
        /// LoginOn on event handler.
        /// </summary>
        /// <param name="sender">Event raiser.</param>
        /// <param name="eventArgs">Event agrguments.</param>
        private void LoginEventOnEvent(
            object sender,
            System.EventArgs eventArgs)
        {
            // A non-null LabManager shows the Libraries, TrainingSet and OperatingProcedure
            // buttons. Checking Aquire inside this call already dispatches "Sample" and unchecks
            // the other group buttons.
            Navigator.SetGroupVisibility(
                ComplianceController.Singleton().UsersController.LabManager != null);
            // If the Aquire check above succeeded, "Sample" is now the current control, so
            // DoSetControl skips CanLeave and only repeats BeforeLaunch and Launch; if it was
            // refused, this is a second attempt. The result is ignored, so the button states are
            // not corrected here.
            MainWpfManager.Instance.MainArea.SetControl("Sample");
        }

        /// <summary>
        /// The weak handler lets the source be collected or outlive this view model without holding
        /// it; the string names the event that AddHandler looks up on the source.
        /// </summary>
        public void SyncListener(EventSource source)
        {
            WeakEventManager<EventSource, System.EventArgs>
                .AddHandler(source, "Event", SyncEventOnEvent);
        }

        private void SyncEventOnEvent(object sender, System.EventArgs eventArgs)
        {
            // SyncSummary is shown before it is checked; if the current page refuses to be left,
            // the button is visible but stays unchecked.
            Navigator.SetSyncVisiblity();
        }

        public void SyncFinishListener(EventSource source)
        {
            WeakEventManager<EventSource, System.EventArgs>
                .AddHandler(source, "Event", SyncFinishOnEvent);
        }

        private void SyncFinishOnEvent(object sender, System.EventArgs eventArgs)
        {
            // Hides SyncSummary and checks Aquire, which goes through the current page's CanLeave,
            // so a sync page that still blocks leaving keeps the view on it with the button
            // hidden.
            Navigator.SetSyncFinishVisiblity();
        }
        

        public void ServicePortalListener(TypedEventSource source)
        {
            WeakEventManager<TypedEventSource, TypedEventArgs<object>>
                .AddHandler(source, "Event", ServicePortalVisiblityChanged);
        }

        private void ServicePortalVisiblityChanged(object sender, TypedEventArgs<object> eventArgs)
        {
            // Data must be a boxed bool, or the unboxing throws. True shows and checks
            // ServicePortal; false hides it and returns to Aquire, showing that button again.
            Navigator.SetServicePortalVisiblity((bool)eventArgs.Data);
        }


        public void OpenAuditTrailListener(EventSource source)
        {
            WeakEventManager<EventSource, System.EventArgs>
                .AddHandler(source, "Event", OpenAuditTrailOnEvent);
        }

        private void OpenAuditTrailOnEvent(object sender, System.EventArgs eventArgs)
        {
            // Shows the AuditTrail button and checks it, which dispatches "AuditTrail" if the
            // current page allows leaving.
            Navigator.SetAuditTrailVisiblity();
        }


        public void LeaveAuditTrailListener(EventSource source)
        {
            WeakEventManager<EventSource, System.EventArgs>
                .AddHandler(source, "Event", LeaveAuditTrailOnEvent);
        }

        private void LeaveAuditTrailOnEvent(object sender, System.EventArgs eventArgs)
        {
            // Only hides the button; the checked state and the page on screen stay as they are.
            Navigator.SetLeaveAuditTrailVisiblity();
        }
        

        /// <summary>
        /// Navigator view model.
        /// </summary>
        public MainAreaNavigatorViewModel Navigator
        {
            get { return _navigator; }
            set
            {
                _navigator = value;
                // Raised so bindings that read Navigator pick up a replacement instance.
                RaisePropertyChanged("Navigator");
            }
        }
    }
}
