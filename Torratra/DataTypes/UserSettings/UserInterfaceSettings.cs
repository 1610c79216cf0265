namespace Torratra.DataTypes.UserSettings
{
    /// <summary>
    /// The look of the user interface.
    /// </summary>
    public class UserInterfaceSettings
    {
        /// <summary>
        /// Gets or sets whether the buttons are sized for a touch screen.
        /// </summary>
        public bool TabletMode { get; set; }

        /// <summary>
        /// Copy the user interface settings
        /// </summary>
        /// <param name="settings">The settings to copy</param>
        /// <returns>This object</returns>
        public UserInterfaceSettings Copy(UserInterfaceSettings settings)
        {
            // Each new setting must be copied here as well, or it will not carry over.
            TabletMode = settings.TabletMode;
            return this;
        }
    }
}
