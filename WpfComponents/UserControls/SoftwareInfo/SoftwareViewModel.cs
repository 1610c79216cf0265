using Torratra.DataTypes;
using Torratra.Helpers;

namespace WpfComponents.UserControls.SoftwareInfo
{
    /// <summary>
    /// What the software information window shows of the connected instrument: its model, serial number, firmware
    /// versions and library version.
    /// </summary>
    public class SoftwareViewModel : ViewModelBase
    {
        public SoftwareViewModel(VersionData versionData, string model, string serialNumber, string stjLibraryVersion)
        {
            VersionData = versionData;
            Model = model;
            SerialNumber = serialNumber;
            StjLibraryVersion = stjLibraryVersion;
        }

        public VersionData VersionData { get; }

        public string Model { get; }

        public string SerialNumber { get; }

        public string StjLibraryVersion { get; }
    }
}
