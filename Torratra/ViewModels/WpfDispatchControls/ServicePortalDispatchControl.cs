/*
 * Dispatch control for the service portal page with index 8; all three hooks return true, so
 * MainAreaDispatch never finds a reason to refuse entering or leaving it.
 */
namespace Torratra.ViewModels.WpfDispatchControls
{
    public class ServicePortalDispatchControl: WpfDispatchControlBase
    {
        public ServicePortalDispatchControl(string key, object dataContext)
        {
            Configure(key, dataContext);
            UcIndex = 8;
        }

        public override bool BeforeLaunch()
        {
            // none
            return true;
        }

        public override bool CanLeave()
        {
            // always
            return true;
        }

        public override bool BeforeLeave()
        {
            // none
            return true;
        }
    }
}
