/*
 * Runs the compliance build's main window. The constructor sets the title, and loading wires the
 * main area. Loading builds an array of the thirteen pages of the view model's main area, then
 * hands the main area's dispatcher a callback that puts the page at a given index into the
 * window's content area. It then adds one dispatch control per page, in the same order as the
 * array, and opens on the login. Closing the window goes through the locator's close command,
 * which ends the program through the WindowController.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using MahApps.Metro.Controls;
using Torratra.Common;
using Torratra.ViewModels.Manager;
using Torratra.ViewModels.WpfDispatchControls;
using WpfComponents.WpfStrings;

namespace Torratra.ViewModels.Views
{
    /// <summary>
    /// The compliance build's main window, over <see cref="AlphaViewModel" />: the menu, the navigator and the main area,
    /// which shows the page of <see cref="AlphaViewModel.ComplianceMainArea" /> that the main area's dispatcher chooses.
    /// </summary>
    public partial class VelvivelWindow : MetroWindow
    {
        private UserControl[] _pages;

        public VelvivelWindow()
        {
            InitializeComponent();
            // The title is the MiraCal name followed by the version text, separated by one space.
            Title = string.Format("{0} {1}", WpfInformationStrings.MiraCal, GlobalParams.VersionText);
        }

        /// <summary>
        /// Binds the content to the view model, joins each page to its dispatch control (the page's index in the main
        /// area is the control's UcIndex) and shows the login.
        /// </summary>
        private void VelvivelWindow_OnLoaded(object sender, RoutedEventArgs e)
        {
            // DataContext must already hold an AlphaViewModel when the window loads; any other
            // object makes this cast throw.
            var viewModel = (AlphaViewModel)DataContext;
            var mainArea = viewModel.ComplianceMainArea;
            VelvivelWindow_Content.DataContext = viewModel;

            // Positions in this array must match the order of the AddElement calls below. A page
            // added to one list needs its dispatch control at the same position in the other.
            _pages = new[]
            {
                mainArea.LoginUc, mainArea.SamplesUc, mainArea.LibManagerUc, mainArea.LibViewerUc,
                mainArea.TrainingSetManagerUc, mainArea.TrainingSetViewerUc, mainArea.OpManagerUc, mainArea.OpViewerUc,
                mainArea.ServicePortalUc, mainArea.SyncSummaryUc, mainArea.AuditTrailUc, mainArea.LibSamplesUc,
                mainArea.TrainingSetSamplesUc
            };
            var dispatch = MainWpfManager.Instance.MainArea;
            // The callback reads _pages directly, so an index outside 0 to 12 throws instead of
            // showing a page.
            dispatch.Configure(index => VelvivelWindow_MainArea.Content = _pages[index]);
            dispatch.AddElement(new LoginDispatchControl("Login", viewModel.ComplianceVm.LoginVm));
            dispatch.AddElement(new SampleDispatchControl("Sample", viewModel.SamplesVm));
            dispatch.AddElement(new LibraryManagerDispatchControl("LibrarySelect", mainArea.LibManagerUc.DataContext));
            dispatch.AddElement(new LibraryViewerDispatchControl("LibraryEdit", mainArea.LibViewerUc.DataContext));
            dispatch.AddElement(new TrainingSetManagerDispatchControl("ModelSelect", mainArea.TrainingSetManagerUc.DataContext));
            dispatch.AddElement(new TrainingSetViewerDispatchControl("ModelEdit", mainArea.TrainingSetViewerUc.DataContext));
            dispatch.AddElement(new OpManagerDispatchControl("OPSelect", viewModel.OpVm));
            dispatch.AddElement(new OpViewerDispatchControl("OPEdit", viewModel.OpVm));
            dispatch.AddElement(new ServicePortalDispatchControl("ServicePortal", viewModel.ServicePortalVm));
            dispatch.AddElement(new SyncSummaryDispatchControl("SyncSummary", viewModel.ComplianceVm.SyncSummaryVm));
            dispatch.AddElement(new AuditTrailDispatchControl("AuditTrail", viewModel.ComplianceVm.EventViewerVm));
            dispatch.AddElement(new LibrarySamplesDispatchControl("LibrarySample", mainArea.LibSamplesUc.DataContext));
            dispatch.AddElement(new TrainingSetSamplesDispatchControl("ModelSample", mainArea.TrainingSetSamplesUc.DataContext));
            // This runs after every control is added, so the Login control the dispatcher switches
            // to is already registered.
            dispatch.ForceSetControl("Login");
        }

        /// <summary>
        /// Closing by the title bar runs the same close command as the menu.
        /// </summary>
        private void VelvivelWindow_OnClosing(object sender, CancelEventArgs e)
        {
            ((ViewModelLocator)Application.Current.Resources["Locator"]).MainWindow.CloseCommand.Execute(null);
        }
    }
}
