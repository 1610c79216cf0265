using System.Collections.Generic;
using System.Linq;

namespace Torratra.DataTypes.UserSettings
{
    /// <summary>
    /// A profiler experiment: the gimbal positions to measure and how to measure them.
    /// </summary>
    public class ProfilerExperiment
    {
        public ProfilerExperiment()
        {
            // Starts empty, so a new experiment has no positions rather than a null list.
            Positions = new List<ProfilerExperimentPosition>();
        }

        public string Name { get; set; }

        public List<ProfilerExperimentPosition> Positions { get; set; }

        /// <summary>
        /// Gets or sets whether a reference is taken before every measurement.
        /// </summary>
        public bool ReferenceEvery { get; set; }

        /// <summary>
        /// Gets or sets whether one reference is taken for the whole experiment; every position then uses
        /// <see cref="StaticIntegrationTime" />.
        /// </summary>
        public bool ReferenceOnce { get; set; }

        /// <summary>
        /// The single integration time used when ReferenceOnce is on, in place of each position's
        /// own.
        /// </summary>
        public double StaticIntegrationTime { get; set; }

        public int LaserPower { get; set; }

        public int Averages { get; set; }

        public double Threshold { get; set; }

        public bool Calibrated { get; set; }

        public bool AboveBelow { get; set; }

        public bool AdvancedAboveBelow { get; set; }

        /// <summary>
        /// Copy the experiment, its positions included
        /// </summary>
        /// <param name="experiment">The experiment to copy</param>
        /// <returns>This object</returns>
        public ProfilerExperiment Copy(ProfilerExperiment experiment)
        {
            Name = experiment.Name;
            // Each position is copied into a new object, in the same order, so editing a position
            // here leaves the source's positions alone. A null experiment or null Positions
            // throws.
            Positions = experiment.Positions.Select(position => new ProfilerExperimentPosition
            {
                PositionNumber = position.PositionNumber,
                Gimbal = position.Gimbal,
                IntegrationTime = position.IntegrationTime
            }).ToList();
            ReferenceEvery = experiment.ReferenceEvery;
            ReferenceOnce = experiment.ReferenceOnce;
            StaticIntegrationTime = experiment.StaticIntegrationTime;
            LaserPower = experiment.LaserPower;
            Averages = experiment.Averages;
            Threshold = experiment.Threshold;
            Calibrated = experiment.Calibrated;
            AboveBelow = experiment.AboveBelow;
            AdvancedAboveBelow = experiment.AdvancedAboveBelow;
            return this;
        }
    }
}
