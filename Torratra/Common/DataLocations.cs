/*
 * Builds the data folder layout once in the static constructor and hands out that one shared
 * instance through Load. Most paths are built on each read by combining CommonData with a fixed
 * name, so they follow CommonData. The product folder is chosen from GlobalParams.IsVelvivel when
 * the type is first touched. That flag must therefore be set before any use of DataLocations, and
 * later changes have no effect.
 */
using System.IO;

namespace Torratra.Common {
    public class DataLocations {
        private DataLocations() { }
        public string CommonData { get; private set; }
        public string Drivers { get; private set; }
        public string UserSettings { get { return Path.Combine(CommonData, "UserSettings.json"); } }
        public string EngineeringConfiguration { get { return Path.Combine(CommonData, "EngConfig.json"); } }
        public string SpecializedDevicesSettings { get { return Path.Combine(CommonData, "SpecializedDevices.json"); } }

        public string ErrorsFolder { get { return Path.Combine(CommonData, "errors"); } }
        public string ComplianceFolder { get { return Path.Combine(CommonData, "Compliance"); } }
        public string ModelTemplates { get { return Path.Combine(CommonData, "ModelTemplates"); } }
        public string Diagnostics { get { return Path.Combine(CommonData, "Diagnostics"); } }
        public string FirmwareUpgrade { get { return Path.Combine(CommonData, "FirmwareUpgrade"); } }
        public string Temp { get { return Path.Combine(CommonData, "temp"); } }
        /// <summary>
        /// Never set in this class, so it stays null until a caller assigns it.
        /// </summary>
        public string QaQcFolder { get; set; }
        public string DllFolder { get { return Path.Combine(CommonData, "Dlls"); } }

        public string SoftwareLogFilePath { get { return Path.Combine(ErrorsFolder, "LogError.txt"); } }
        public string NlogFilePath { get { return Path.Combine(ErrorsFolder, "error.log"); } }
        public string NorthForkLogFilePath { get { return Path.Combine(ErrorsFolder, "NorthFork.log"); } }

        public string QcReportFilePath { get { return Path.Combine(ErrorsFolder, "QcReport.txt"); } }

        /// <summary>
        /// Lives in the current user's Personal (Documents) folder, not under CommonData.
        /// </summary>
        public string SupportFilePath { get { return Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "SupportFile.zip"); } }

        private static readonly DataLocations Locations;

        static DataLocations() {
            var rootFolder = Path.Combine("C:\\ProgramData", "VelvivelRaman");
            var productFolderName = GlobalParams.IsVelvivel ? "MiraCal" : "Peak";
            Locations = new DataLocations { CommonData = Path.Combine(rootFolder, productFolderName) };

            // Only CommonData, errors, Drivers, Compliance and Diagnostics are created here.
            // ModelTemplates, FirmwareUpgrade, temp and Dlls are not created.
            if (!Directory.Exists(Locations.CommonData)) {
                Directory.CreateDirectory(Locations.CommonData);
            }

            if (!Directory.Exists(Locations.ErrorsFolder)) {
                Directory.CreateDirectory(Locations.ErrorsFolder);
            }

            // Drivers has a private setter, so it is assigned here instead of being computed like
            // the other folders.
            Locations.Drivers = Path.Combine(Locations.CommonData, "Drivers");
            if (!Directory.Exists(Locations.Drivers)) {
                Directory.CreateDirectory(Locations.Drivers);
            }

            if (!Directory.Exists(Locations.ComplianceFolder)) {
                Directory.CreateDirectory(Locations.ComplianceFolder);
            }

            if (!Directory.Exists(Locations.Diagnostics)) {
                Directory.CreateDirectory(Locations.Diagnostics);
            }
        }

        public static DataLocations Load() {
            return Locations;
        }
    }
}
