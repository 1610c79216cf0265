using Newtonsoft.Json;

namespace Torratra.DataTypes
{
    /// <summary>
    /// The settings of the dual stepper: a start and an end step for each of its two steppers.
    /// It is one of the <see cref="UserSettings.SpecializedDevicesSettings" />; its namespace is Torratra.DataTypes
    /// because its view model reaches it from there.
    /// </summary>
    public class DualStepperSettings
    {
        /// <summary>
        /// The one stored flag; DualStepperEnabled only reads it and is left out of the JSON, so
        /// the flag is written once.
        /// </summary>
        public bool DualStepperOn { get; set; }

        /// <summary>
        /// Gets whether the dual stepper is on; the same flag as <see cref="DualStepperOn" />.
        /// </summary>
        [JsonIgnore]
        public bool DualStepperEnabled => DualStepperOn;

        /// <summary>
        /// Each stepper has its own start, end and spin mode; JumpToMode decides whether the span
        /// between them is stepped.
        /// </summary>
        public int StepperOneStartPosition { get; set; }

        public int StepperOneEndPosition { get; set; }

        public bool StepperOneSpinMode { get; set; }

        public int StepperTwoStartPosition { get; set; }

        public int StepperTwoEndPosition { get; set; }

        public bool StepperTwoSpinMode { get; set; }

        /// <summary>
        /// Gets or sets whether the steppers jump to their end positions instead of stepping from start to end.
        /// </summary>
        public bool JumpToMode { get; set; }

        public bool ContinuousMode { get; set; }

        public double IntegrationTime { get; set; }

        public int LaserPower { get; set; }
    }
}
