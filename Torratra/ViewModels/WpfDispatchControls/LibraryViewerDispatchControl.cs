/*
 * The library viewer page of the main area, at index 3. Both before it shows and when asked
 * whether it may be left, its view model is given the compliance controller's library controller;
 * it then loads its data, or its Close result decides whether the page may go.
 */
using Controllers;
using Torratra.ViewModels.LibraryViewModels;

namespace Torratra.ViewModels.WpfDispatchControls
{
    public class LibraryViewerDispatchControl : WpfDispatchControlBase
    {
        private readonly LibraryViewerVm _viewModel;

        public LibraryViewerDispatchControl(string key,
                                            object dataContext)
        {
            Configure(key, dataContext);
            UcIndex = 3;

            _viewModel = dataContext as LibraryViewerVm;
        }

        public override bool BeforeLaunch()
        {
            if (_viewModel != null)
            {
                var controller = ComplianceController.Singleton().LibraryController;
                _viewModel.Controller = controller;
                _viewModel.InitiateData();
            }

            return true;
        }

        public override bool CanLeave()
        {
            if (_viewModel != null)
            {
                var controller = ComplianceController.Singleton().LibraryController;
                _viewModel.Controller = controller;
                // A false result from Close keeps the page in place.
                return _viewModel.Close();
            }
            // A data context that is not a LibraryViewerVm lets the page be left at once.
            return true;
        }

        public override bool BeforeLeave()
        {
            // none
            return true;
        }
    }
}
