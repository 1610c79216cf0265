
namespace Torratra.Instruments.Devices
{
    /// <summary>
    /// Holds the last values sent to the device. The Linux setters skip a command when the
    /// requested value already matches and IsDirty is false.
    /// </summary>
    public class DeviceState
    {
        public DeviceState()
        {
            // Starts dirty so the first InitiateAcquisition sends every setting, instead of
            // trusting defaults that were never sent.
            IsDirty = true;
        }

        /// <summary>
        /// An internal flag to determine if the device needs to be re-initialized and the dynamic device configuration taken
        /// </summary>
        public bool IsDirty { get; set; }

        /// <summary>
        /// The current method
        /// </summary>
        public int Method { get; set; }

        /// <summary>
        /// The current laser power level
        /// </summary>
        public int LaserPower { get; set; }

        /// <summary>
        /// The raster state, (true = on)
        /// </summary>
        public bool Rastor { get; set; }

        /// <summary>
        /// Reference state, (true = reference)
        /// </summary>
        public bool Referencing { get; set; }

        /// <summary>
        /// Calibrated state
        /// </summary>
        public bool Calibrated { get; set; }

        /// <summary>
        /// Baseline state
        /// </summary>
        public bool Baselining { get; set; }

        /// <summary>
        /// The flag to indicate automatic integration time
        /// </summary>
        public bool AutoIntegration { get; set; }

        /// <summary>
        /// The number of averages to employ when acquiring spectral data
        /// </summary>
        public int Averages { get; set; }

        /// <summary>
        /// The time to spend integrating during sample acquisition
        /// </summary>
        public double IntegrationTime { get; set; }


        /// <summary>
        /// Compared with the requested value like the other fields. It stays at zero until it is
        /// first sent.
        /// </summary>
        public double MaxAutoIntegrationTime { get; set; }
    }
}
