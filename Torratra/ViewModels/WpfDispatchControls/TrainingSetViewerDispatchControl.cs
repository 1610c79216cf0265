using Controllers;
using Torratra.ViewModels.LibraryViewModels;

namespace Torratra.ViewModels.WpfDispatchControls
{
    /// <summary>
    /// Dispatch control for the training set viewer page with index 5. Launching hands the view
    /// model the training sets controller and loads data; leaving depends on the view model's Close
    /// result.
    /// </summary>
    public class TrainingSetViewerDispatchControl : WpfDispatchControlBase
    {
        private readonly TrainingSetViewerVm _viewModel;

        public TrainingSetViewerDispatchControl(string key,
                                                object dataContext)
        {
            Configure(key, dataContext);
            UcIndex = 5;

            _viewModel = dataContext as TrainingSetViewerVm;
        }

        public override bool BeforeLaunch()
        {
            if (_viewModel != null)
            {
                var controller = ComplianceController.Singleton().TrainingSetsController;
                _viewModel.Controller = controller;
                _viewModel.InitiateData();
            }

            return true;
        }

        /// <summary>
        /// MainAreaDispatch calls this only when switching to a different control; BeforeLeave runs
        /// only if it returns true.
        /// </summary>
        public override bool CanLeave()
        {
            if (_viewModel != null)
            {
                var controller = ComplianceController.Singleton().TrainingSetsController;
                // The controller is assigned again before Close so Close works against the
                // training sets controller even if it was changed since launch; false keeps this
                // page current.
                _viewModel.Controller = controller;
                return _viewModel.Close();   
            }
            return true;
        }

        public override bool BeforeLeave()
        {
            // none
            return true;
        }
    }
}
