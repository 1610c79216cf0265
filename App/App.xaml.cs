using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using Controllers;
using GalaSoft.MvvmLight.Ioc;
using Torratra.Common;
using Torratra.ViewModels;

namespace Torratra {
    /// <summary>
    ///     The start of the program: sets what the code reads first, then makes the main view model, which makes the
    ///     main window of the build, and shows it. <c>Torratra.exe</c> starts the compliance build (MiraCal),
    ///     <c>Torratra.exe /peak</c> the plain build (Peak).
    /// </summary>
    public partial class App : Application {
        protected override void OnStartup(StartupEventArgs e) {
            base.OnStartup(e);

            // Before anything touches DataLocations, which picks its folders from IsVelvivel.
            var isPeak = e.Args.Any(argument => string.Equals(argument, "/peak", StringComparison.OrdinalIgnoreCase));
            GlobalParams.IsVelvivel = !isPeak;
            GlobalParams.IsCompliance = !isPeak;
            GlobalParams.SoftwareVersion = Assembly.GetExecutingAssembly().GetName().Version;

            // Reads the settings files and opens the compliance database, then hands the settings to the main view
            // model, which makes the windows through its WindowController. The main area's events are the log-ins and
            // log-outs of the compliance database, which only the compliance build opens.
            var mainViewModel = new AlphaViewModel();
            CommandControllerFactory.InitializeApplication(this, mainViewModel);
            if (GlobalParams.IsVelvivel) {
                mainViewModel.InitializeEvents();
            }

            // The locator's VelvivelWindowViewModel ends the program through this WindowController.
            SimpleIoc.Default.Register(() => mainViewModel._windowManager);
            MainWindow.Show();
        }
    }
}
