namespace Torratra.DataTypes.DeviceFactoryInformation
{
    /// <summary>
    /// A raster of a spectrometer: its stepper state, or its laser power settings.
    /// </summary>
    public class Raster
    {
        /// <summary>
        /// Maximize (0) unless set.
        /// </summary>
        public RasterType Type { get; set; }

        /// <summary>
        /// Gets or sets the stepper position, in steps.
        /// </summary>
        public int Position { get; set; }

        public string StepperState { get; set; }

        public AngularDirection Direction { get; set; }

        /// <summary>
        /// Gets or sets the offset, in steps, of the stepper's home from position 0.
        /// </summary>
        public int HomeOffset { get; set; }

        /// <summary>
        /// BoostPower, BoostTime and Power are the laser power settings; the fields above are the
        /// stepper state.
        /// </summary>
        public int BoostPower { get; set; }

        public int BoostTime { get; set; }

        public int Power { get; set; }
    }
}
