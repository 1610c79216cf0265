namespace Torratra.DataTypes.UserSettings
{
    /// <summary>
    /// The acquisition settings that the program keeps from one session to the next.
    /// </summary>
    public class AcquisitionSettings
    {
        public double IntegrationTime { get; set; }

        public bool AutoIntegration { get; set; }

        public int LaserPower { get; set; }

        public bool RasterPower { get; set; }

        public bool Referencing { get; set; }

        public bool ReferenceOnce { get; set; }

        public bool Baseline { get; set; }

        public bool KeepSpectra { get; set; }

        public bool Matching { get; set; }

        public bool ContinuousMode { get; set; }

        public bool MultiMode { get; set; }

        /// <summary>
        /// MultiCount and MultiDelayTime are kept and copied even while MultiMode or MultiDelayMode
        /// is off.
        /// </summary>
        public int MultiCount { get; set; }

        public bool MultiDelayMode { get; set; }

        /// <summary>
        /// Gets or sets the delay between the acquisitions of multi mode.
        /// </summary>
        public double MultiDelayTime { get; set; }

        public bool AcquisitionPaneExpanded { get; set; }

        /// <summary>
        /// Copy the acquisition settings
        /// </summary>
        /// <param name="settings">The settings to copy</param>
        /// <returns>This object</returns>
        public AcquisitionSettings Copy(AcquisitionSettings settings)
        {
            // Every property is copied one by one; a property added to this class must be added
            // here too or it will not carry over. Returning this allows chaining, as in new
            // AcquisitionSettings().Copy(saved). A null settings throws NullReferenceException.
            IntegrationTime = settings.IntegrationTime;
            AutoIntegration = settings.AutoIntegration;
            LaserPower = settings.LaserPower;
            RasterPower = settings.RasterPower;
            Referencing = settings.Referencing;
            ReferenceOnce = settings.ReferenceOnce;
            Baseline = settings.Baseline;
            KeepSpectra = settings.KeepSpectra;
            Matching = settings.Matching;
            ContinuousMode = settings.ContinuousMode;
            MultiMode = settings.MultiMode;
            MultiCount = settings.MultiCount;
            MultiDelayMode = settings.MultiDelayMode;
            MultiDelayTime = settings.MultiDelayTime;
            AcquisitionPaneExpanded = settings.AcquisitionPaneExpanded;
            return this;
        }
    }
}
