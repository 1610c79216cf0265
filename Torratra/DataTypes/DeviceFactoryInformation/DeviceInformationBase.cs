using System.Collections.Generic;

namespace Torratra.DataTypes.DeviceFactoryInformation
{
    /// <summary>
    /// What a spectrometer reports about itself when it is discovered: its processor, identity, firmware and hardware.
    /// </summary>
    public class DeviceInformationBase
    {
        /// <summary>
        /// The lists start empty, never null; FirmwareVersions and Shutter stay null until set.
        /// </summary>
        public DeviceInformationBase()
        {
            Rasters = new List<Raster>();
            Lasers = new List<Laser>();
        }

        /// <summary>
        /// Arm unless set, since Arm is the enum's default value.
        /// </summary>
        public ProcessorType ProcessorType { get; set; }

        public string Model { get; set; }

        public string SerialNumber { get; set; }

        public VersionData FirmwareVersions { get; set; }

        public List<Raster> Rasters { get; set; }

        public List<Laser> Lasers { get; set; }

        public Shutter Shutter { get; set; }
    }
}
