using System.Windows;
using Controllers;
using Torratra.Common;
using Torratra.DataTypes.UserSettings;

namespace Torratra {
    public partial class MainWindow : Window, IMainViewModel {
        public MainWindow() {
            InitializeComponent();
            Title = string.Format("Torratra {0}", GlobalParams.VersionText);
        }

        public UserSettings UserSettings { get; private set; }
        public EngineeringConfiguration EngineeringConfiguration { get; private set; }
        public SpecializedDevicesSettings SpecializedDevicesSettings { get; private set; }

        public void SetSettings(Application app, UserSettings userSettings, EngineeringConfiguration engineeringConfiguration,
            SpecializedDevicesSettings specializedDevicesSettings) {
            UserSettings = userSettings;
            EngineeringConfiguration = engineeringConfiguration;
            SpecializedDevicesSettings = specializedDevicesSettings;
        }
    }
}
