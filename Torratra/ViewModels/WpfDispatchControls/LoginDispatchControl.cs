/*
 * Dispatch control for the login page with index 0; BeforeLaunch, CanLeave and BeforeLeave all
 * return true, so MainAreaDispatch can always enter or leave it.
 */
namespace Torratra.ViewModels.WpfDispatchControls
{
    public class LoginDispatchControl: WpfDispatchControlBase
    {
        public LoginDispatchControl(string key, object dataContext)
        {
            Configure(key, dataContext);
            UcIndex = 0;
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
