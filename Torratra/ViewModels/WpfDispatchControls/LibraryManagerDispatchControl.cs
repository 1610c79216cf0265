/*
 * The library manager page of the main area, at index 2: before each showing, its view model gets
 * the compliance controller's library controller, set to reload and to open its first tab, and
 * then loads its data.
 */
using Controllers;
using Torratra.ViewModels.LibraryViewModels;

namespace Torratra.ViewModels.WpfDispatchControls
{
    public class LibraryManagerDispatchControl : WpfDispatchControlBase
    {
        private readonly LibraryManagerVm _viewModel;

        public LibraryManagerDispatchControl(string key,
                                             object dataContext)
        {
            Configure(key, dataContext);
            UcIndex = 2;

            _viewModel = dataContext as LibraryManagerVm;
        }

        public override bool BeforeLaunch()
        {
            // A data context of another type leaves the view model null, and the page then shows
            // with nothing prepared.
            if (_viewModel != null)
            {
                _viewModel.Controller = ComplianceController.Singleton().LibraryController;
                // These settings are written on every showing, so none of an earlier visit carries
                // over.
                _viewModel.Controller.ForceReload = true;
                _viewModel.Controller.PreferedTab = 0;

                _viewModel.InitiateData();
            }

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
