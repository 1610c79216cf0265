namespace Torratra.DataTypes
{
    /// <summary>
    /// The firmware versions of an instrument's processors.
    /// </summary>
    public class VersionData
    {
        /// <summary>
        /// Kept as text as reported; nothing here parses or compares them.
        /// </summary>
        public string MqxFoxCreekVersion { get; set; }

        public string VcommNorthForkVersion { get; set; }

        public string WagonHoundVersion { get; set; }

        public string KernelVersion { get; set; }
    }
}
