/*
 * Dispatch control for the training set manager page with index 4. Before each launch it gives the
 * view model the training sets controller with ForceReload set and PreferedTab 0, then reloads
 * data; it never blocks navigation.
 */
using Controllers;
using Torratra.ViewModels.LibraryViewModels;

namespace Torratra.ViewModels.WpfDispatchControls
{
    public class TrainingSetManagerDispatchControl : WpfDispatchControlBase
    {
        private readonly TrainingSetManagerVm _viewModel;

        public TrainingSetManagerDispatchControl(string key,
                                                 object dataContext)
        {
            Configure(key, dataContext);
            UcIndex = 4;
            
            _viewModel = dataContext as TrainingSetManagerVm;
        }


        public override bool BeforeLaunch()
        {
            if (_viewModel != null)
            {
                _viewModel.Controller = ComplianceController.Singleton().TrainingSetsController;
                // Unlike the two samples controls, which clear ForceReload, this page sets it
                // before InitiateData, and resets the preferred tab to 0 each time it opens.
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
