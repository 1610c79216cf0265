using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Torratra.Common {
    /// <summary>
    ///     Installs the Windows driver of the instrument's USB serial port (CDC). The driver files travel in the program
    ///     as resources named <c>…Drivers.&lt;file&gt;</c>; they are written to <see cref="DataLocations.Drivers" /> and
    ///     each .inf there is installed with pnputil.
    /// </summary>
    public class DriverInstaller {
        private const string Logger = "Torratra.Common.DriverInstaller";
        /// <summary>
        /// Everything after the first ".Drivers." in a resource name is the file name, e.g.
        /// "X.Drivers.cdc.inf" gives "cdc.inf".
        /// </summary>
        private const string ResourceFolder = ".Drivers.";

        private readonly string _folder = DataLocations.Load().Drivers;

        /// <summary>
        ///     Writes the driver files the program holds into the drivers folder.
        /// </summary>
        /// <returns>false when there is no driver (.inf) to install</returns>
        public bool ExtractDriver() {
            var assembly = Assembly.GetExecutingAssembly();
            try {
                foreach (var name in assembly.GetManifestResourceNames().Where(x => x.Contains(ResourceFolder))) {
                    var fileName = name.Substring(name.IndexOf(ResourceFolder, StringComparison.Ordinal) + ResourceFolder.Length);
                    using (var resource = assembly.GetManifestResourceStream(name))
                    using (var file = File.Create(Path.Combine(_folder, fileName))) {
                        resource.CopyTo(file);
                    }
                }

                // Counts every .inf in the folder, including any that were there before this
                // extraction.
                return Directory.GetFiles(_folder, "*.inf").Any();
            } catch (Exception ex) {
                SystemLogger.Exception(Logger, SystemLogger.MemberLocation(), ex);
                return false;
            }
        }

        /// <summary>
        ///     Opens the drivers folder, where the user installs a driver by hand (its .inf: Install).
        /// </summary>
        public void LaunchDirections() {
            Process.Start(_folder);
        }

        /// <summary>
        ///     Installs each driver of the drivers folder with pnputil, as administrator.
        /// </summary>
        /// <returns>false when there is none, the system is not Windows or a driver is refused</returns>
        public bool InstallDriver() {
            var drivers = Directory.GetFiles(_folder, "*.inf");
            if (!drivers.Any() || Environment.OSVersion.Platform != PlatformID.Win32NT) {
                return false;
            }

            try {
                // All stops at the first driver whose pnputil exit code is non-zero; the drivers
                // after it are not attempted.
                return drivers.All(driver => {
                    // The "runas" verb asks for elevation and takes effect only with
                    // UseShellExecute set to true.
                    var start = new ProcessStartInfo("pnputil.exe", string.Format("-i -a \"{0}\"", driver)) {
                        UseShellExecute = true,
                        Verb = "runas",
                        WindowStyle = ProcessWindowStyle.Hidden
                    };
                    using (var process = Process.Start(start)) {
                        process.WaitForExit();
                        return process.ExitCode == 0;
                    }
                });
            } catch (Exception ex) {
                SystemLogger.Exception(Logger, SystemLogger.MemberLocation(), ex);
                return false;
            }
        }
    }
}
