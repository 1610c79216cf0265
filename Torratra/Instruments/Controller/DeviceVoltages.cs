namespace Torratra.Instruments.Controller
{
    /// <summary>
    /// The device voltage's class.
    /// </summary>
    public class DeviceVoltages
    {
        /// <summary>
        /// Gets or sets the ambient temperature.
        /// </summary>
        public float AmbientTemperature { get; set; }

        /// <summary>
        /// Gets or sets the laser temperature.
        /// </summary>
        public float LaserTemperature { get; set; }

        /// <summary>
        /// Gets or sets the imager temperature.
        /// </summary>
        public float ImagerTemperature { get; set; }

        /// <summary>
        /// Gets or sets the v 1 5.
        /// </summary>
        public float V1_5 { get; set; }

        /// <summary>
        /// Gets or sets the v 3 3.
        /// </summary>
        public float V3_3 { get; set; }

        /// <summary>
        /// Gets or sets the v 5 8.
        /// </summary>
        public float V5_8 { get; set; }

        /// <summary>
        /// Gets or sets the v 6.
        /// </summary>
        public float V6 { get; set; }

        /// <summary>
        /// Gets or sets the v 12.
        /// </summary>
        public float V12 { get; set; }

        /// <summary>
        /// Gets or sets the v 26.
        /// </summary>
        public float V26 { get; set; }

        /// <summary>
        /// Gets or sets the main m 1.
        /// </summary>
        public float Main_M1 { get; set; }

        /// <summary>
        /// Gets or sets the main m 2.
        /// </summary>
        public float Main_M2 { get; set; }

        /// <summary>
        /// Gets or sets the laser power.
        /// </summary>
        public float Laser_Power { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether laser voltage change.
        /// </summary>
        public bool LaserVoltageChange { get; set; }
    }
}
