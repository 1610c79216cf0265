namespace Torratra.DataTypes.DeviceFactoryInformation
{
    /// <summary>
    /// The wavenumber range of a laser's spectra.
    /// </summary>
    public class Calibration
    {
        /// <summary>
        /// FirstWavenumber starts the range; WavenumberCount says how many values it holds.
        /// </summary>
        public int FirstWavenumber { get; set; }

        public int WavenumberCount { get; set; }
    }
}
