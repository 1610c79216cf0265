/*
 * Dispatch control for the operating procedure viewer page with index 7, the only one here whose
 * leaving depends on its view model.
 */
namespace Torratra.ViewModels.WpfDispatchControls
{
    public class OpViewerDispatchControl : WpfDispatchControlBase
    {
        public OpViewerDispatchControl(string key, object dataContext)
        {
            Configure(key, dataContext);
            UcIndex = 7;
        }

        public override bool BeforeLaunch()
        {
            // none
            return true;
        }

        /// <summary>
        /// The data context must be a non-null OperatingProceduresViewModel, or the cast or call
        /// throws; false keeps this page current and makes SetControl return false.
        /// </summary>
        public override bool CanLeave()
        {
            // only if can close
            return ((OperatingProceduresViewModel)_dataContext).CanCancel();
        }

        public override bool BeforeLeave()
        {
            // none
            return true;
        }
    }
}
