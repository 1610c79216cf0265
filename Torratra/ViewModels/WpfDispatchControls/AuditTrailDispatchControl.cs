/*
 * The audit trail page of the main area, at index 10; it needs no work before it shows, may be
 * left at any time, and asks its event view model to leave the audit trail as it goes.
 */
using ComplianceWpf.ViewModels;

namespace Torratra.ViewModels.WpfDispatchControls
{
    public class AuditTrailDispatchControl : WpfDispatchControlBase
    {
        private readonly EventViewModel _viewModel;

        public AuditTrailDispatchControl(string key,
                                         object dataContext)
        {
            Configure(key, dataContext);
            UcIndex = 10;

            // A data context that is not an EventViewModel leaves this null, and BeforeLeave then
            // lets the page go with no call.
            _viewModel = dataContext as EventViewModel;
        }

        public override bool BeforeLaunch()
        {
            // none: opening the audit trail loads its events
            return true;
        }

        public override bool CanLeave()
        {
            // always
            return true;
        }

        public override bool BeforeLeave()
        {
            // hides the audit trail button again
            return _viewModel == null || _viewModel.LeaveAuditTrail();
        }
    }
}
