using Torratra.Common;

namespace Torratra.DataTypes.UserSettings
{
    /// <summary>
    /// The settings of the specialized devices (DRS, profiler and dual stepper), kept in SpecializedDevices.json.
    /// </summary>
    public class SpecializedDevicesSettings
    {
        public SpecializedDevicesSettings()
        {
            // Each part starts non-null, so a SpecializedDevices.json missing a section still
            // gives that section's defaults when read.
            DrsSettings = new DrsSettings();
            ProfilerSettings = new ProfilerSettings();
            DualStepperSettings = new DualStepperSettings();
        }

        public DrsSettings DrsSettings { get; set; }

        public ProfilerSettings ProfilerSettings { get; set; }

        public DualStepperSettings DualStepperSettings { get; set; }

        /// <summary>
        /// Write the settings to SpecializedDevices.json, where the program reads them at start.
        /// </summary>
        /// <returns>false when the file could not be written</returns>
        public bool Save()
        {
            // The file path is looked up through DataLocations.Load() on every save.
            return JsonTools.SerializeFile(this, DataLocations.Load().SpecializedDevicesSettings);
        }
    }
}
