using Controllers;
using Torratra.ViewModels.LibraryViewModels;

namespace Torratra.ViewModels.WpfDispatchControls
{
    /// <summary>
    /// Dispatch control for the training set samples page with index 12, mirroring the library
    /// samples control but with the training sets controller; it never blocks navigation.
    /// </summary>
    public class TrainingSetSamplesDispatchControl : WpfDispatchControlBase
    {
        private readonly SamplesListVm _viewModel;

        public TrainingSetSamplesDispatchControl(string key,
                                                 object dataContext)
        {
            Configure(key, dataContext);
            UcIndex = 12;
            // The as-cast leaves the field null for other data context types, in which case launch
            // proceeds without loading data.
            _viewModel = dataContext as SamplesListVm;
        }

        public override bool BeforeLaunch()
        {
            if (_viewModel != null)
            {
                var controller = ComplianceController.Singleton().TrainingSetsController;
                _viewModel.Controller = controller;
                // ForceReload is cleared before InitiateData so the load sees it; this repeats on
                // every launch, even when reselecting the current page.
                controller.ForceReload = false;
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
