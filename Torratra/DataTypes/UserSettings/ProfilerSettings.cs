using System.Collections.Generic;

namespace Torratra.DataTypes.UserSettings
{
    /// <summary>
    /// The profiler's saved experiments and the one in use.
    /// </summary>
    public class ProfilerSettings
    {
        public ProfilerSettings()
        {
            // Both start non-null; CurrentExperiment is a separate object, not one of Experiments.
            Experiments = new List<ProfilerExperiment>();
            CurrentExperiment = new ProfilerExperiment();
        }

        public bool IsOn { get; set; }

        public List<ProfilerExperiment> Experiments { get; set; }

        public ProfilerExperiment CurrentExperiment { get; set; }
    }
}
