namespace Torratra.DataTypes.DeviceFactoryInformation
{
    /// <summary>
    /// The shutter of a spectrometer.
    /// </summary>
    public class Shutter
    {
        /// <summary>
        /// The number of positions the shutter can take; zero until set.
        /// </summary>
        public int TotalPositions { get; set; }
    }
}
