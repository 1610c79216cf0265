using System.Collections.Generic;
using System.Threading;

namespace Torratra.ViewModels.Manager
{
    /// <summary>
    /// Dispatcher for Main WPF window.
    /// </summary>
    public sealed class MainWpfManager
    {
        /// <summary>
        /// Instance of main wpf dispatcher.
        /// </summary>
        private static readonly MainWpfManager instance = new MainWpfManager();

        /// <summary>
        /// Instance of main wpf dispatcher.
        /// </summary>
        public static MainWpfManager Instance { get; } = instance;


        /// <summary>
        /// Private constructor: Instance is the only MainWpfManager, and it owns the single
        /// MainAreaDispatch.
        /// </summary>
        private MainWpfManager()
        {

        }

        /// <summary>
        /// Main window control dispacher.
        /// </summary>
        public MainAreaDispatch MainArea { get; private set; } = new MainAreaDispatch();
    }


    /// <summary>
    /// Main area dispatcher.
    /// </summary>
    public class MainAreaDispatch
    {
        /// <summary>
        /// Async context of SynchronizationContext.
        /// </summary>
        private readonly SynchronizationContext _context = SynchronizationContext.Current;

        /// <summary>
        /// Async setter for active control.
        /// </summary>
        private System.Action<int> _setActive = null;

        
        /// <summary>
        /// Read write lock object.
        /// </summary>
        private ReaderWriterLockSlim _lock = new ReaderWriterLockSlim();

        /// <summary>
        /// Control dispatcher.
        /// </summary>
        private Dictionary<string, IWpfDispatchControl> _dispatchControls =
            new Dictionary<string, IWpfDispatchControl>();

        /// <summary>
        /// Current dispatching UserControl.
        /// </summary>
        private IWpfDispatchControl _currentDispatchControl = null;

        /// <summary>
        /// Current dispatching userControl.
        /// </summary>
        public IWpfDispatchControl CurrentDispatchControl
        {
            get
            {
                // The lock guards only the current-control reference.
                _lock.EnterReadLock();
                var retVal = _currentDispatchControl;
                _lock.ExitReadLock();
                return retVal;
            }
            set
            {
                _lock.EnterWriteLock();
                _currentDispatchControl = value;
                _lock.ExitWriteLock();
            }
        }


        /// <summary>
        /// COnstructor by UserControl setter.
        /// </summary>
        /// <param name="setter">Setter for changing the current user control.</param>
        public void Configure(System.Action<int> setter)
        {
            // Must run before any SetControl or ForceSetControl that finds its key, or invoking
            // _setActive throws.
            _setActive = setter;
        }

        /// <summary>
        /// Add element control.
        /// </summary>
        public void AddElement(IWpfDispatchControl control)
        {
            // Registering a key again replaces the earlier control; the last one wins.
            if (_dispatchControls.ContainsKey(control.DispatchKey))
            {
                _dispatchControls[control.DispatchKey] = control;
            }
            else
            {
                _dispatchControls.Add(control.DispatchKey, control);                
            }
        }

        /// <summary>
        /// Set control to nave by dispatchcontrol.
        /// </summary>
        public bool SetControl(string dispatchKey)
        {
            var changed = false;
            // Unknown key: nothing runs and false is returned.
            if (_dispatchControls.ContainsKey(dispatchKey))
            {
                var control = _dispatchControls[dispatchKey];
                // Send runs synchronously on the context captured when MainWpfManager was first
                // initialized, so that has to happen on the UI thread; with a null context this
                // call throws.
                _context.Send(DoSetControl, control);
                // Success is read back after the synchronous Send. Re-selecting the current
                // control returns true even if its BeforeLaunch refuses.
                changed = CurrentDispatchControl == control;
            }
            return changed;
        }

        /// <summary>
        /// Do control setting into control.
        /// </summary>
        /// <param name="state">WpfControl controller.</param>
        private void DoSetControl(object state)
        {
            if (state is IWpfDispatchControl control)
            {
                var toChange = true;
                // Leave checks are skipped when re-selecting the current control, which is then
                // launched again.
                if (CurrentDispatchControl != control)
                {
                    // && binds tighter than ||: with no current control nothing is asked, and
                    // BeforeLeave runs only once CanLeave allows it.
                    toChange = CurrentDispatchControl == null || 
                               CurrentDispatchControl.CanLeave() &&
                               CurrentDispatchControl.BeforeLeave();
                }

                
                // A refusal here keeps the old control current even though its BeforeLeave already
                // ran.
                if (toChange && control.BeforeLaunch())
                {
                    _setActive.Invoke(control.Launch());
                    CurrentDispatchControl = control;
                }
            }
        }


        /// <summary>
        /// Set control to nave by dispatchcontrol.
        /// </summary>
        public void ForceSetControl(string dispatchKey)
        {
            // Skips CanLeave, BeforeLeave and BeforeLaunch and reports nothing; an unknown key is
            // ignored.
            if (_dispatchControls.ContainsKey(dispatchKey))
            {
                var control = _dispatchControls[dispatchKey];
                _context.Send(DoForceSetControl, control);
            }
        }

        /// <summary>
        /// Do control setting into control.
        /// </summary>
        /// <param name="state">WpfControl controller.</param>
        private void DoForceSetControl(object state)
        {
            if (state is IWpfDispatchControl control)
            {
                _setActive.Invoke(control.Launch());
                CurrentDispatchControl = control;
            }
        }
    }
}
