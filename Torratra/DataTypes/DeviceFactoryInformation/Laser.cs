using System.Collections.Generic;

namespace Torratra.DataTypes.DeviceFactoryInformation
{
    /// <summary>
    /// A laser of a spectrometer.
    /// </summary>
    public class Laser
    {
        public Laser()
        {
            // Dacs starts empty, never null.
            Dacs = new List<int>();
        }

        public int Wavelength { get; set; }

        public List<int> Dacs { get; set; }

        /// <summary>
        /// Gets or sets the set temperature of the laser diode.
        /// </summary>
        public float Temp { get; set; }

        /// <summary>
        /// Null until set; the constructor does not create it.
        /// </summary>
        public Calibration Calibration { get; set; }
    }
}
