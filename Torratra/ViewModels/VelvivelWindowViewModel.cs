/*
 * View model for the VelvivelWindow; its only behaviour is a close command that asks the injected
 * WindowController to shut down.
 */
using Controllers;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;

namespace Torratra.ViewModels
{
    /// <summary>
    /// The view model for the <see cref="Views.VelvivelWindow"/>.
    /// </summary>
    public class VelvivelWindowViewModel : ViewModelBase
    {
        #region Constructor

        /// <summary>
        /// PreferredConstructor tells the MVVM Light SimpleIoc container to build the view model
        /// with this constructor and to supply the WindowController.
        /// </summary>
        [PreferredConstructor]
        public VelvivelWindowViewModel(WindowController controller)
        {
            _controller = controller;
            CloseCommand = new RelayCommand<object>(Close);
        }

        #endregion

        #region Methods

        private void Close(object obj)
        {
            _controller.Shutdown();
        }

        #endregion

        #region Properties

        private readonly WindowController _controller;

        public RelayCommand<object> CloseCommand { get; set; }

        #endregion
    }
}
