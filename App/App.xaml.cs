using System.Reflection;
using System.Windows;
using Controllers;
using Torratra.Common;

namespace Torratra {
    /// <summary>
    ///     The start of the program (the compliance build): sets what the code reads first, then shows the main window.
    /// </summary>
    public partial class App : Application {
        protected override void OnStartup(StartupEventArgs e) {
            base.OnStartup(e);

            // Before anything touches DataLocations, which picks its folders from IsVelvivel.
            GlobalParams.IsVelvivel = true;
            GlobalParams.IsCompliance = true;
            GlobalParams.SoftwareVersion = Assembly.GetExecutingAssembly().GetName().Version;

            // Reads the settings files and opens the compliance database, then hands the settings to the main view.
            var mainWindow = new MainWindow();
            CommandControllerFactory.InitializeApplication(this, mainWindow);
            MainWindow = mainWindow;
            MainWindow.Show();
        }
    }
}
