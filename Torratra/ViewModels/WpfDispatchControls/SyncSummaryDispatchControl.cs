/*
 * Dispatch control for the sync summary page with index 9; it can be entered at any time but left
 * only when its view model allows.
 */
namespace Torratra.ViewModels.WpfDispatchControls
{
    public class SyncSummaryDispatchControl : WpfDispatchControlBase
    {
        public SyncSummaryDispatchControl(string key, object dataContext)
        {
            Configure(key, dataContext);
            UcIndex = 9;
        }

        public override bool BeforeLaunch()
        {
            // none
            return true;
        }

        /// <summary>
        /// The data context must be a non-null SyncSummaryViewModel; while CanLeaveSync is false,
        /// every switch to another page fails and BeforeLeave is not called.
        /// </summary>
        public override bool CanLeave()
        {
            // sync is finished
            return ((SyncSummaryViewModel)_dataContext).CanLeaveSync;
        }

        public override bool BeforeLeave()
        {
            // none
            return true;
        }
    }
}
