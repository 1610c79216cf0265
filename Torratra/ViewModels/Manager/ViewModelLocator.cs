using GalaSoft.MvvmLight.Ioc;
using CommonServiceLocator;
using WpfComponents.BaseWpfDecorators;

namespace Torratra.ViewModels.Manager
{
    /// <summary>
    /// View model locator.
    /// </summary>
    public class ViewModelLocator
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public ViewModelLocator()
        {
            // This must run before any getter below, because each one resolves through
            // ServiceLocator.Current.
            ServiceLocator.SetLocatorProvider(() => SimpleIoc.Default);

            // Register ViewModels
            SimpleIoc.Default.Register<VelvivelWindowViewModel>();
            // SimpleIoc hands back one cached instance per type, so repeated getter calls return
            // the same view model. OperatingProceduresViewModel also needs Window, MessageWindows
            // and IDialogService to be resolvable.
            SimpleIoc.Default.Register<MessageWindowViewModel>();
            SimpleIoc.Default.Register<SamplesViewModel>();
            SimpleIoc.Default.Register<LibraryManagerViewModel>();

            SimpleIoc.Default.Register<TrainingSetManagerViewModel>();

            SimpleIoc.Default.Register<OperatingProceduresViewModel>();
        }

        /// <summary>
        /// Main window view model.
        /// </summary>
        public VelvivelWindowViewModel MainWindow => 
            ServiceLocator.Current.GetInstance<VelvivelWindowViewModel>();


        /// <summary>
        /// Message box View Model
        /// </summary>
        public MessageWindowViewModel MessageWindowViewModel =>
            ServiceLocator.Current.GetInstance<MessageWindowViewModel>();

        /// <summary>
        /// SampleView View Model
        /// </summary>
        public SamplesViewModel SamplesViewModel =>
            ServiceLocator.Current.GetInstance<SamplesViewModel>();

        /// <summary>
        /// OpertingProcedures View Model.
        /// </summary>
        public OperatingProceduresViewModel OperatingProceduresViewModel => 
            ServiceLocator.Current.GetInstance<OperatingProceduresViewModel>();


        /// <summary>
        /// TrainingSetManager View Model.
        /// </summary>
        public TrainingSetManagerViewModel TrainingSetManagerViewModel => 
            ServiceLocator.Current.GetInstance<TrainingSetManagerViewModel>();
    }
}
