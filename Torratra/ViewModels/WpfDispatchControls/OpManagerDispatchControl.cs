/*
 * Dispatch control for the operating procedure manager page with index 6; all three hooks return
 * true, so MainAreaDispatch never finds a reason to refuse entering or leaving it.
 */
namespace Torratra.ViewModels.WpfDispatchControls
{
    public class OpManagerDispatchControl : WpfDispatchControlBase
    {
        public OpManagerDispatchControl(string key, object dataContext)
        {
            Configure(key, dataContext);
            UcIndex = 6;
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
