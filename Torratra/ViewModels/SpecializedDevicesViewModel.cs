using Torratra.DataTypes.UserSettings;
using Torratra.Helpers;

namespace Torratra.ViewModels
{
    /// <summary>
    /// The specialized devices window: the DRS, profiler and dual stepper settings, one device edited at a time, all
    /// saved together to SpecializedDevices.json.
    /// </summary>
    public class SpecializedDevicesViewModel : ViewModelBase
    {
        public SpecializedDevicesViewModel(SpecializedDevicesSettings specializedDevicesSettings)
        {
            SpecializedDevicesSettings = specializedDevicesSettings;
            DrsVm = new DrsViewModel(specializedDevicesSettings.DrsSettings);
            ProfilerVm = new ProfilerViewModel(specializedDevicesSettings.ProfilerSettings);
            DualStepperVm = new DualStepperViewModel(specializedDevicesSettings.DualStepperSettings);
        }

        public SpecializedDevicesSettings SpecializedDevicesSettings { get; private set; }

        public DrsViewModel DrsVm { get; private set; }

        public ProfilerViewModel ProfilerVm { get; private set; }

        public DualStepperViewModel DualStepperVm { get; private set; }

        /// <summary>
        /// Make the device of a key ("drs", "profiler" or "dualStepper") the one the window edits.
        /// </summary>
        public void ActivateSpecialDevice(object key)
        {
            // Equals compares the key as an object, so only a string with exactly that text
            // enables a device. Any other key, or null, leaves all three disabled.
            DrsVm.IsEnabled = "drs".Equals(key);
            ProfilerVm.IsEnabled = "profiler".Equals(key);
            DualStepperVm.IsEnabled = "dualStepper".Equals(key);
        }

        /// <summary>
        /// Take the profiler experiment and the dual stepper settings being edited into the settings (the DRS settings
        /// are edited in place) and save them all.
        /// </summary>
        public void SaveAll()
        {
            // The profiler and dual stepper edits are copied into the settings before Save;
            // otherwise the file would keep their earlier values.
            ProfilerVm.SaveCurrent();
            DualStepperVm.SaveCurrentDualStepperSettings(SpecializedDevicesSettings.DualStepperSettings);
            SpecializedDevicesSettings.Save();
        }
    }
}
