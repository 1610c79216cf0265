using System;
using System.Collections.Generic;
using System.Windows;

using Torratra.Helpers;
using Torratra.Common;

namespace Torratra.ViewModels.MainArea
{
    /// <summary>
    /// Main move navigator viewmodel.
    /// </summary>
    public class MainAreaNavigatorViewModel : ViewModelBase 
    {
        #region Navigation pages


        /// <summary>
        /// List of group menues, which have mutual naviagation.
        /// </summary>
        private readonly List<MainAreaButtonViewModel> _group;

        /// <summary>
        /// Login page.
        /// </summary>
        private MainAreaButtonViewModel _login;

        /// <summary>
        /// Aquire page.
        /// </summary>
        private MainAreaButtonViewModel _aquire;

        /// <summary>
        /// OperatingProcedure page.
        /// </summary>
        private MainAreaButtonViewModel _operatingProcedure;

        /// <summary>
        /// Library page.
        /// </summary>
        private MainAreaButtonViewModel _libraries;

        /// <summary>
        /// TrainingSet page.
        /// </summary>
        private MainAreaButtonViewModel _trainingSet;

        /// <summary>
        /// SyncSummary page.
        /// </summary>
        private MainAreaButtonViewModel _syncSummary;


        /// <summary>
        /// ServicePortal page.
        /// </summary>
        private MainAreaButtonViewModel _servicePortal;


        /// <summary>
        /// AuditTrail page.
        /// </summary>
        private MainAreaButtonViewModel _auditTrail;


        /// <summary>
        /// Main Navigator constructor.
        /// </summary>
        public MainAreaNavigatorViewModel()
        {
            // Login has its own callback and stays out of _group, so checking a group button never
            // unchecks Login.
            Login = new MainAreaButtonViewModel(LoginStateChanged, "Login");

            // Every button added below is unchecked by GroupStateChanged whenever another member
            // is checked.
            _group = new List<MainAreaButtonViewModel>();

            Aquire = new MainAreaButtonViewModel(GroupStateChanged, "Sample");
            _group.Add(Aquire);
            OperatingProcedure = new MainAreaButtonViewModel(GroupStateChanged, "OPSelect");
            _group.Add(OperatingProcedure);
            Libraries = new MainAreaButtonViewModel(GroupStateChanged, "LibrarySelect");
            _group.Add(Libraries);
            TrainingSet = new MainAreaButtonViewModel(GroupStateChanged, "ModelSelect");
            _group.Add(TrainingSet);
            SyncSummary = new MainAreaButtonViewModel(GroupStateChanged, "SyncSummary");
            _group.Add(SyncSummary);
            ServicePortal = new MainAreaButtonViewModel(GroupStateChanged, "ServicePortal");
            _group.Add(ServicePortal);
            AuditTrail = new MainAreaButtonViewModel(GroupStateChanged, "AuditTrail");
            _group.Add(AuditTrail);

            // Login is marked selected with ForceChecked, so construction never calls SetControl.
            SetInitLogin();
        }
        #endregion Navigation pages


        #region Navigation buttons

        /// <summary>
        /// Login button.
        /// </summary>
        public MainAreaButtonViewModel Login
        {
            get { return _login; }
            set
            {
                _login = value; OnPropertyChanged("Login");
            }
        }


        /// <summary>
        /// Aquire button.
        /// </summary>
        public MainAreaButtonViewModel Aquire
        {
            get { return _aquire; }
            set
            {
                _aquire = value; OnPropertyChanged("Aquire");
            }
        }

        /// <summary>
        /// OperatingProcedure button.
        /// </summary>
        public MainAreaButtonViewModel OperatingProcedure
        {
            get { return _operatingProcedure; }
            set
            {
                _operatingProcedure = value; OnPropertyChanged("OperatingProcedure");
            }
        }

        /// <summary>
        /// Library button.
        /// </summary>
        public MainAreaButtonViewModel Libraries
        {
            get { return _libraries; }
            set
            {
                _libraries = value; OnPropertyChanged("Libraries");
            }
        }


        /// <summary>
        /// TrainingSet button.
        /// </summary>
        public MainAreaButtonViewModel TrainingSet
        {
            get { return _trainingSet; }
            set
            {
                _trainingSet = value; OnPropertyChanged("TrainingSet");
            }
        }


        /// <summary>
        /// SyncSummay button.
        /// </summary>
        public MainAreaButtonViewModel SyncSummary
        {
            get { return _syncSummary; }
            set
            {
                _syncSummary = value; OnPropertyChanged("SyncSummary");
            }
        }

        /// <summary>
        /// ServicePortay button.
        /// </summary>
        public MainAreaButtonViewModel ServicePortal
        {
            get { return _servicePortal; }
            set
            {
                _servicePortal = value; OnPropertyChanged("ServicePortal");
            }
        }


        /// <summary>
        /// AuditTrail button.
        /// </summary>
        public MainAreaButtonViewModel AuditTrail
        {
            get { return _auditTrail; }
            set
            {
                _auditTrail = value; OnPropertyChanged("AuditTrail");
            }
        }


        /// <summary>
        /// Laser firing state.
        /// </summary>
        private bool _isLaserFiring;

        /// <summary>
        /// Laser Firing state.
        /// </summary>
        public bool IsLaserFiring
        {
            get { return _isLaserFiring; }
            set
            {
                _isLaserFiring = value;
                OnPropertyChanged("IsLaserFiring");
            }
        }
        

        #endregion Navigation buttons

        #region Navigation button states
        /// <summary>
        /// Sets the navigation group visible.
        /// </summary>
        public void SetGroupVisibility(bool isLabManager)
        {
            Login.IsVisible = false;

            // Goes through the setter: navigates to "Sample" and, if that succeeds, unchecks the
            // other group buttons. If the current control refuses to be left, Aquire stays
            // unchecked.
            Aquire.IsChecked = true;
            Aquire.IsVisible = true;
            // Libraries, TrainingSet and OperatingProcedure are shown only for lab managers.
            Libraries.IsVisible = isLabManager;
            TrainingSet.IsVisible = isLabManager;
            OperatingProcedure.IsVisible = isLabManager;

            SyncSummary.IsVisible = false;

            ServicePortal.IsVisible = false;
            AuditTrail.IsVisible = false;
        }

        /// <summary>
        /// Sets the login visible.
        /// </summary>
        public void SetInitLogin()
        {
            Login.IsVisible = true;
            // ForceChecked skips navigation, unlike SetLoginVisiblity, which goes through the
            // setter.
            Login.ForceChecked(true);

            Aquire.IsVisible = false;
            Libraries.IsVisible = false;
            TrainingSet.IsVisible = false;
            OperatingProcedure.IsVisible = false;
            SyncSummary.IsVisible = false;
            IsLaserFiring = false;

            ServicePortal.IsVisible = false;
            AuditTrail.IsVisible = false;
        }


        /// <summary>
        /// STes the login visiblity.
        /// </summary>
        public void SetLoginVisiblity()
        {
            Login.IsVisible = true;
            // Navigates to "Login"; the current control's CanLeave or BeforeLeave can refuse,
            // leaving Login unchecked while the buttons below are still hidden.
            Login.IsChecked = true;


            Aquire.IsVisible = false;
            Libraries.IsVisible = false;
            TrainingSet.IsVisible = false;
            OperatingProcedure.IsVisible = false;
            SyncSummary.IsVisible = false;
            IsLaserFiring = false;

            ServicePortal.IsVisible = false;
            AuditTrail.IsVisible = false;
        }

        /// <summary>
        /// Sets the sync summary visiblity.
        /// </summary>
        public void SetSyncVisiblity()
        {
            SyncSummary.IsVisible = true;
            // Checking navigates to "SyncSummary"; on refusal the button is visible but unchecked.
            SyncSummary.IsChecked = true;
        }

        /// <summary>
        /// Set sync finish visiblity.
        /// </summary>
        public void SetSyncFinishVisiblity()
        {
            SyncSummary.IsVisible = false;
            // Checking Aquire navigates away, which the current control may refuse; SyncSummary is
            // hidden either way.
            Aquire.IsChecked = true;
        }



        /// <summary>
        /// Sets the audit trail visiblity.
        /// </summary>
        public void SetAuditTrailVisiblity()
        {
            AuditTrail.IsVisible = true;
            AuditTrail.IsChecked = true;
        }

        /// <summary>
        /// Hides the audit trail.
        /// </summary>
        public void SetLeaveAuditTrailVisiblity()
        {
            // Only hides the button; the checked state and the active control stay as they are.
            AuditTrail.IsVisible = false;
        }

        
        /// <summary>
        /// Showing checks and navigates to "ServicePortal"; hiding sends the user back to Aquire
        /// and makes it visible.
        /// </summary>
        public void SetServicePortalVisiblity(bool isVisible)
        {
            ServicePortal.IsVisible = isVisible;
            if (isVisible)
            {
                ServicePortal.IsChecked = true;
            }
            else
            {
                Aquire.IsChecked = true;
                Aquire.IsVisible = true;
            }
        }
        #endregion Navigation button states

        #region Callbacks
        /// <summary>
        /// Method called when Login check state changed.
        /// </summary>
        /// <param name="key">Button identificator.</param>
        /// <param name="isChecked">State of the check.</param>
        /// <returns>True if the call was handled, no the button can not change check state.</returns>
        private bool LoginStateChanged(
            Guid key,
            bool isChecked)
        {
            // Accepts every change; Login has no peers to uncheck.
            return true;
        }

        /// <summary>
        /// Method called when any group menu check state changed.
        /// </summary>
        /// <param name="key">Button identificator.</param>
        /// <param name="isChecked">State of the check.</param>
        /// <returns>True if the call was handled, no the button can not change check state.</returns>
        private bool GroupStateChanged(
            Guid key,
            bool isChecked)
        {
            // Only the setter calls this, and only with isChecked true, so every other member ends
            // up unchecked. Example: checking Libraries unchecks the other six group buttons and
            // leaves Libraries as it is.
            _group.ForEach((n) => { SetButtonChecked(n, key, isChecked); });

            return true;
        }
   
        private static bool SetButtonChecked(
            MainAreaButtonViewModel button,
            Guid key,
            bool isChecked)
        {
            if (!button.Key.Equals(key))
            {
                // NoEventCheck avoids the setter, so unchecking peers cannot navigate or call back
                // into this method.
                button.NoEventCheck(!isChecked);
            }
            // The result is discarded by the ForEach lambda.
            return true;
        }
        #endregion Callbacks


        /// <summary>
        /// LaserFiring change event cliient is signed to event.
        /// </summary>
        /// <param name="source">Event source.</param>
        public void LaserFiringListner(TypedEventSource source)
        {
            // WeakEventManager holds the handler weakly, so the source does not keep this view
            // model alive. "Event" must name the event on TypedEventSource; each call adds another
            // subscription.
            WeakEventManager<TypedEventSource, TypedEventArgs<object>>
                .AddHandler(source, "Event", LaserFiringHandler);
        }

        /// <summary>
        /// Event handler for Laser Fired event.
        /// </summary>
        /// <param name="source">Sender.</param>
        /// <param name="eventArgs">Event arguments.</param>
        private void LaserFiringHandler(object source, TypedEventArgs<object> eventArgs)
        {
            // Data must be a boxed bool; any other payload throws InvalidCastException.
            IsLaserFiring = (bool)eventArgs.Data;
        }

    }
}
