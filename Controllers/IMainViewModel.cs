using System.Windows;
using Torratra.DataTypes.UserSettings;

namespace Controllers
{
    /// <summary>
    /// The main view model, which the start hands the settings that InitializeApplication reads.
    /// </summary>
    public interface IMainViewModel
    {
        /// <summary>
        /// Hands over the application and all three settings objects in one call.
        /// </summary>
        void SetSettings(Application app, UserSettings userSettings, EngineeringConfiguration engineeringConfiguration,
            SpecializedDevicesSettings specializedDevicesSettings);
    }
}
