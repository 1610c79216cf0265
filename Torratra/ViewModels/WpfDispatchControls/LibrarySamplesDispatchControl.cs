/*
 * Dispatch control for the library samples page. Before launch it hands the list view model the
 * library controller, clears ForceReload and reloads data; it never blocks navigation.
 */
using Controllers;
using Torratra.ViewModels.LibraryViewModels;

namespace Torratra.ViewModels.WpfDispatchControls
{
    public class LibrarySamplesDispatchControl : WpfDispatchControlBase
    {
        private readonly SamplesListVm _viewModel;

        public LibrarySamplesDispatchControl(string key,
                                             object dataContext)
        {
            Configure(key, dataContext);
            UcIndex = 11;

            // The as-cast leaves the field null for any other data context type, and then
            // BeforeLaunch does nothing but still allows the launch.
            _viewModel = dataContext as SamplesListVm;
        }

        
        public override bool BeforeLaunch()
        {
            if (_viewModel != null)
            {
                var controller = ComplianceController.Singleton().LibraryController;
                _viewModel.Controller = controller;
                controller.ForceReload = false;
                // The controller and its flag are set first so InitiateData sees them; this runs
                // on every launch, including reselecting the page that is already current.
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
