namespace Torratra.DataTypes.UserSettings
{
    /// <summary>
    /// The settings of a DRS acquisition.
    /// </summary>
    public class DrsSettings
    {
        /// <summary>
        /// There is no Copy method here, unlike the user settings; copying means setting each
        /// property.
        /// </summary>
        public bool IsOn { get; set; }

        /// <summary>
        /// Gets or sets whether the sample is a solid (DRS mode 1) rather than a liquid (mode 0).
        /// </summary>
        public bool IsSolidMode { get; set; }

        public double IntegrationTime { get; set; }

        public int NumberSamples { get; set; }

        public double Threshold { get; set; }
    }
}
