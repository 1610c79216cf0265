using System.Windows;
using Torratra.ViewModels;
using Torratra.ViewModels.Views;
using WpfComponents;
using WpfComponents.ApplicationWindows;
using WpfComponents.UserControls.SoftwareInfo;

namespace Controllers
{
    /// <summary>
    /// The program's windows: the main window of the build (the compliance build's <see cref="VelvivelWindow" />, else
    /// <see cref="PeakWindow" />) with the message windows over it, and the other windows, each created over the main
    /// window with the view model it is given, shown and closed; <see cref="Shutdown" /> ends the program.
    /// </summary>
    public class WindowController
    {
        private readonly Application _application;

        public Window _mainWindow;

        private Window _spectralProcessingWindow;
        private Window _settingsWindow;
        private Window _specializedDevicesWindow;
        private Window _aboutWindow;
        private Window _directoryWindow;
        private Window _spectralInfoWindow;
        private Window _softwareInfoWindow;

        public WindowController(Application application, bool isVelvivel)
        {
            _application = application;
            _mainWindow = isVelvivel ? (Window)new VelvivelWindow() : new PeakWindow();
            _application.MainWindow = _mainWindow;
            MessageWindows = new MessageWindows(_mainWindow);
        }

        /// <summary>
        /// Gets the message boxes and progress dialog over the main window.
        /// </summary>
        public MessageWindows MessageWindows { get; private set; }

        public void CreateSpectralProcessingWindow(object viewModel)
        {
            _spectralProcessingWindow = Create(_spectralProcessingWindow, new SpectralProcessingWindow(), viewModel);
        }

        public void ShowSpectralProcessingWindow()
        {
            _spectralProcessingWindow.Show();
        }

        public void CreateSettingsWindow(object viewModel)
        {
            _settingsWindow = Create(_settingsWindow, new SettingsWindow(), viewModel);
        }

        public void ShowSettingsWindow()
        {
            _settingsWindow.Show();
        }

        public void CloseSettingsWindow()
        {
            _settingsWindow?.Close();
        }

        public void CreateSpecializedDevicesWindow(object viewModel)
        {
            _specializedDevicesWindow = Create(_specializedDevicesWindow, new SpecializedDevicesWindow(), viewModel);
        }

        public void ShowDialogSpecializedDevicesWindow()
        {
            _specializedDevicesWindow.ShowDialog();
        }

        public void CloseSpecializedDevicesWindow()
        {
            _specializedDevicesWindow?.Close();
        }

        /// <summary>
        /// Creates and shows the line-scan stepper window.
        /// </summary>
        public void CreateShowLineScanWindow(LineControlViewModel viewModel)
        {
            Create(null, new LineScanWindow(), viewModel).Show();
        }

        public void CreateAboutWindow(object viewModel)
        {
            _aboutWindow = Create(_aboutWindow, new AboutWindow(), viewModel);
        }

        public void ShowAboutWindow()
        {
            _aboutWindow.Show();
        }

        public void CreateDirectoryWindow(object viewModel)
        {
            _directoryWindow = Create(_directoryWindow, new DirectoryWindow(), viewModel);
        }

        public void ShowDirectoryWindow()
        {
            _directoryWindow.Show();
        }

        public void CloseDirectoryWindow()
        {
            _directoryWindow?.Close();
        }

        public void CreateSpectralInfoWindow(object viewModel)
        {
            _spectralInfoWindow = Create(_spectralInfoWindow, new SpectralInfoWindow(), viewModel);
        }

        public void ShowSpectralInfoWindow()
        {
            _spectralInfoWindow.Show();
        }

        public void CloseSpectralInfoWindow()
        {
            _spectralInfoWindow?.Close();
        }

        public void CreateSoftwareInfoWindow(SoftwareViewModel viewModel)
        {
            _softwareInfoWindow = Create(_softwareInfoWindow, new SoftwareInfoWindow(), viewModel);
        }

        public void ShowSoftwareInfoWindow()
        {
            _softwareInfoWindow.Show();
        }

        /// <summary>
        /// Ends the program.
        /// </summary>
        public void Shutdown()
        {
            _application.Shutdown();
        }

        /// <summary>
        /// Closes the window that a new one of its kind replaces, and puts the new one over the main window with the
        /// view model.
        /// </summary>
        private Window Create(Window previous, Window window, object viewModel)
        {
            previous?.Close();
            window.Owner = _mainWindow;
            window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            window.DataContext = viewModel;
            return window;
        }
    }
}
