namespace Torratra.DataTypes.UserSettings
{
    /// <summary>
    /// The engineering configuration, kept in EngConfig.json. A file older than version 0.0.0.2 is deleted at start.
    /// </summary>
    public class EngineeringConfiguration
    {
        public EngineeringConfiguration()
        {
            // A file read without a Version field keeps this value, as the JSON reader sets only
            // the fields it finds.
            Version = "0.0.0.2";
        }

        /// <summary>
        /// Gets or sets the version of the configuration, in the form that <see cref="System.Version" /> parses.
        /// </summary>
        public string Version { get; set; }

        public bool AdvancedGuiAvailable { get; set; }
    }
}
