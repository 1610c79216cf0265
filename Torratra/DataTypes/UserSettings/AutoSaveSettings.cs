namespace Torratra.DataTypes.UserSettings
{
    /// <summary>
    /// How acquired spectra are saved automatically: where, in which file type, and their file names (a prefix, then
    /// a postfix counter padded with zeros).
    /// </summary>
    public class AutoSaveSettings
    {
        public bool AutoSaveOn { get; set; }

        public string Prefix { get; set; }

        public int Postfix { get; set; }

        public int ZerosPadding { get; set; }

        /// <summary>
        /// Gets or sets the file type: RMN, SPC, ASCII or *ALL.
        /// </summary>
        public string FileType { get; set; }

        public string SaveDirectory { get; set; }

        /// <summary>
        /// Copy the auto save settings
        /// </summary>
        /// <param name="settings">The settings to copy</param>
        /// <returns>This object</returns>
        public AutoSaveSettings Copy(AutoSaveSettings settings)
        {
            // As with the other settings, each property is copied by hand and this is returned for
            // chaining. A null settings throws NullReferenceException.
            AutoSaveOn = settings.AutoSaveOn;
            Prefix = settings.Prefix;
            Postfix = settings.Postfix;
            ZerosPadding = settings.ZerosPadding;
            // Held as text, so a comparison must match these spellings exactly, *ALL with its
            // asterisk.
            FileType = settings.FileType;
            SaveDirectory = settings.SaveDirectory;
            return this;
        }
    }
}
