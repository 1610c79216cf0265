/*
 * Groups the auto-save, acquisition and user interface settings into one object, with one property
 * for each section.
 */
namespace Torratra.DataTypes.UserSettings
{
    /// <summary>
    /// The user's settings of the program, kept in UserSettings.json.
    /// </summary>
    public class UserSettings
    {
        /// <summary>
        /// Each section starts as a new object, so code using a freshly constructed instance can
        /// read any section without a null check.
        /// </summary>
        public UserSettings()
        {
            AutoSaveSettings = new AutoSaveSettings();
            AcquisitionSettings = new AcquisitionSettings();
            UserInterfaceSettings = new UserInterfaceSettings();
        }

        public AutoSaveSettings AutoSaveSettings { get; set; }

        public AcquisitionSettings AcquisitionSettings { get; set; }

        public UserInterfaceSettings UserInterfaceSettings { get; set; }
    }
}
