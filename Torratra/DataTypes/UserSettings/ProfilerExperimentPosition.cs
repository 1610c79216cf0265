namespace Torratra.DataTypes.UserSettings
{
    /// <summary>
    /// One position of a profiler experiment.
    /// </summary>
    public class ProfilerExperimentPosition
    {
        public int PositionNumber { get; set; }

        /// <summary>
        /// Gets or sets the gimbal location of the position.
        /// </summary>
        public int Gimbal { get; set; }

        /// <summary>
        /// Replaced by the experiment's StaticIntegrationTime when its ReferenceOnce is on.
        /// </summary>
        public double IntegrationTime { get; set; }
    }
}
