/*
 * Starts the application and holds a process-wide buffer of SaveBuffer items.
 * InitializeApplication reads the user, engineering and specialized-device settings from the paths
 * in DataLocations, and writes default files where these are absent. It may then open the
 * compliance database, makes sure the firmware upgrade folder exists, passes the settings to the
 * main view model, and finally starts an empty buffer. The buffer helpers all share one static
 * collection and create it on first use if initialization has not run yet.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Torratra.Common;
using Torratra.Compliance.SQL;
using Torratra.DataTypes;
using Torratra.DataTypes.UserSettings;

namespace Controllers
{
    public static class CommandControllerFactory
    {
        public static void InitializeApplication(System.Windows.Application app, IMainViewModel mainViewModel)
        {
            var userSettings = OpenUserSettings();
            var engineeringConfiguration = OpenEngineeringConfiguration();
            var specializedDevicesSettings = OpenSpecializedDevicesSettings();

            // Only IsVelvivel opens the encrypted compliance database here. InitializeSingleton
            // also requires GlobalParams.IsCompliance, so both flags must be set for the database
            // to be opened.
            if (GlobalParams.IsVelvivel)
            {
                ComplianceController.InitializeSingleton(SqlStrings.DatabaseFileName, true);
            }
            if (!Directory.Exists(DataLocations.Load().FirmwareUpgrade))
            {
                Directory.CreateDirectory(DataLocations.Load().FirmwareUpgrade);
            }

            mainViewModel.SetSettings(app, userSettings, engineeringConfiguration, specializedDevicesSettings);
            // Any items buffered before initialization are discarded at this point.
            SaveBufferCollection = new ObservableCollection<SaveBuffer>();
        }

        private static ObservableCollection<SaveBuffer> SaveBufferCollection { get; set; }

        public static ObservableCollection<SaveBuffer> GetBuffer()
        {
            return SaveBufferCollection ?? (SaveBufferCollection = new ObservableCollection<SaveBuffer>());
        }

        public static void AddToBuffer(SaveBuffer saveBuffer)
        {
            if (SaveBufferCollection == null)
            {
                SaveBufferCollection = new ObservableCollection<SaveBuffer>();
            }
            SaveBufferCollection.Add(saveBuffer);
        }

        /// <summary>
        /// Replaces the collection rather than clearing it. A reference obtained earlier from
        /// GetBuffer therefore keeps the old items and does not see any later additions.
        /// </summary>
        public static void ClearBuffer()
        {
            SaveBufferCollection = new ObservableCollection<SaveBuffer>();
        }

        /// <summary>
        /// Returns the first item whose UniqueId equals guid. It returns null when the buffer is
        /// missing, is empty or has no match.
        /// </summary>
        public static SaveBuffer GetSaveBuffer(Guid guid)
        {
            SaveBuffer retVal = null;
            if (SaveBufferCollection != null && SaveBufferCollection.Any())
            {
                
                foreach (var saveBuffer in SaveBufferCollection.Where(buffer => buffer.UniqueId == guid))
                {
                    retVal = saveBuffer;
                    break;
                }
            }
            return retVal;
        }

        /// <summary>
        /// Falls back to a default configuration when the file is missing. Any read, parse or
        /// version error is logged, and whatever value was assigned by then is returned.
        /// </summary>
        private static EngineeringConfiguration OpenEngineeringConfiguration()
        {
            var engineeringConfiguration = new EngineeringConfiguration();

            try
            {
                if (File.Exists(DataLocations.Load().EngineeringConfiguration))
                {
                    using (var file = new StreamReader(DataLocations.Load().EngineeringConfiguration))
                    {
                        engineeringConfiguration = JsonConvert.DeserializeObject<EngineeringConfiguration>(file.ReadToEnd());
                    }
                    // The version check runs on the object just loaded. An outdated file is
                    // deleted, but its contents are still used for this run; later starts find no
                    // file and use defaults.
                    CheckEngineeringConfigurationVersion(engineeringConfiguration);
                }
            }
            catch (Exception ex)
            {
                new ERR(false).LogException(ex);
            }
            
            return engineeringConfiguration;
        }

        private static void CheckEngineeringConfigurationVersion(EngineeringConfiguration engineeringConfiguration)
        {
            var versionFile = new Version(engineeringConfiguration.Version);
            var minimumVersion = new Version("0.0.0.2");

            if (versionFile < minimumVersion)
            {
                var path = DataLocations.Load().EngineeringConfiguration;
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
            }
        }

        /// <summary>
        /// Writes a configuration with AdvancedGuiAvailable set to true. Serialization errors are
        /// logged rather than thrown.
        /// </summary>
        private static void CreateEngineeringConfiguration()
        {
            try
            {
                var engConfig = new EngineeringConfiguration()
                {
                    AdvancedGuiAvailable = true
                };

                JsonTools.SerializeFile(engConfig, DataLocations.Load().EngineeringConfiguration);
            }
            catch (Exception ex)
            {
                new ERR(false).LogException(ex);                
            }
        }

        /// <summary>
        /// A missing file is replaced by default settings, which are written straight back to disk.
        /// Read errors here are not caught, so they propagate out of InitializeApplication.
        /// </summary>
        private static UserSettings OpenUserSettings()
        {
            UserSettings userSettings;
            if (File.Exists(DataLocations.Load().UserSettings))
            {
                userSettings = JsonTools.DeserializeFile<UserSettings>(DataLocations.Load().UserSettings);
            }
            else
            {
                userSettings = new UserSettings();
                JsonTools.SerializeFile(userSettings, DataLocations.Load().UserSettings);
            }

            return userSettings;
        }

        /// <summary>
        /// Deserializes first and treats a null result as absent. It then writes defaults so that
        /// the file exists at the next start.
        /// </summary>
        private static SpecializedDevicesSettings OpenSpecializedDevicesSettings()
        {
            var specializedDevicesSettings = JsonTools.DeserializeFile<SpecializedDevicesSettings>(DataLocations.Load().SpecializedDevicesSettings);
            if (specializedDevicesSettings == null)
            {
                specializedDevicesSettings = new SpecializedDevicesSettings();
                JsonTools.SerializeFile(specializedDevicesSettings, DataLocations.Load().SpecializedDevicesSettings);
            }

            return specializedDevicesSettings;
        }
    }
}
