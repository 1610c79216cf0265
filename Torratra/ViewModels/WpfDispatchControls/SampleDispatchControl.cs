/*
 * Dispatch control for the sample page with index 1; all three hooks return true, so
 * MainAreaDispatch never finds a reason to refuse entering or leaving it.
 */
namespace Torratra.ViewModels.WpfDispatchControls
{
    public class SampleDispatchControl : WpfDispatchControlBase
    {
        public SampleDispatchControl(string key, object dataContext)
        {
            Configure(key, dataContext);
            UcIndex = 1;
        }

        public override bool BeforeLaunch()
        {
            // none
            return true;
        }

        public override bool CanLeave()
        {
            // allways
            return true;
        }

        public override bool BeforeLeave()
        {
            // none
            return true;
        }
    }
}
