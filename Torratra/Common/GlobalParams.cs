using System;
using System.Text;
using Microsoft.Win32;

namespace Torratra.Common {
    /// <summary>
    ///     These are parameters that are set once per application.
    /// </summary>
    public static class GlobalParams {
        private static bool _isCompliance;

        /// <summary>
        /// Defaults keep readers from seeing nulls before startup assigns the real values.
        /// </summary>
        static GlobalParams() {
            SoftwareVersion = new Version(0, 0);
            CustomVersion = string.Empty;
            BetaVersion = string.Empty;
            Culture = string.Empty;
            IsVelvivel = false;
            IsCompliance = false;
            DateTimeString = string.Empty;
        }

        /// <summary>
        ///     The customer facing software version for the current build, as a [0.0.0] version.
        /// </summary>
        public static Version SoftwareVersion { get; set; }

        /// <summary>
        ///     The current version of the product in beta testing
        /// </summary>
        public static string BetaVersion { get; set; }

        /// <summary>
        ///     Custom software version, if defined, is appended as a string.
        /// </summary>
        public static string CustomVersion { get; set; }

        public static string Culture { get; set; }

        /// <summary>
        ///     The detailed version compiled with beta and optional custom versions if defined/needed.
        ///     Example:
        ///     2.7.0 Beta x Custom xxxx
        /// </summary>
        public static string VersionText {
            get {
                // ToString(3) throws unless the version has a build part, so the default 0.0 fails
                // here; 2.7.0 with BetaVersion "3" gives "2.7.0 Beta 3".
                var version = new StringBuilder(SoftwareVersion.ToString(3));
                if (!string.IsNullOrEmpty(BetaVersion)) {
                    version.AppendFormat(string.Format(" Beta {0}", BetaVersion));
                }
                if (!string.IsNullOrEmpty(CustomVersion)) {
                    version.AppendFormat(string.Format(" Custom {0}", CustomVersion));
                }
                return version.ToString();
            }
        }

        public static bool IsVelvivel { get; set; }

        public static bool IsCompliance {
            get { return _isCompliance; }
            // Turning compliance on forces UseDatabase on; turning it off leaves UseDatabase as it
            // was.
            set {
                _isCompliance = value;
                if (_isCompliance) {
                    UseDatabase = true;
                }
            }
        }

        public static bool UseDatabase { get; set; }

        public static string DateTimeString { get; set; }

        public static Version Get45Or451FromRegistry() {
            var framworkVersion = new Version();

            // http://msdn.microsoft.com/en-us/library/hh925568%28v=vs.110%29.aspx

            using (var ndpKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey("SOFTWARE\\Microsoft\\NET Framework Setup\\NDP\\v4\\Full\\")) {
                if (ndpKey != null) {
                    // Release must be present as a DWORD, since the unboxing cast throws
                    // otherwise.
                    framworkVersion = CheckFor45DotVersion((int)ndpKey.GetValue("Release"));
                }
            }

            return framworkVersion;
        }

        /// <summary>
        /// Thresholds are checked in ascending order so the last one met wins; 379893 gives 4.5.2,
        /// and anything below 378389 gives 0.0.
        /// </summary>
        private static Version CheckFor45DotVersion(int releaseKey) {
            var framworkVersion = new Version();
            if (releaseKey >= 378389) {
                framworkVersion = new Version(4, 5);
            }

            if (releaseKey >= 378675) {
                framworkVersion = new Version(4, 5, 1);
            }

            if (releaseKey >= 379893) {
                framworkVersion = new Version(4, 5, 2);
            }

            if (releaseKey >= 393295) {
                framworkVersion = new Version(4, 6);
            }

            return framworkVersion;
        }
    }
}
