namespace Torratra.DataTypes
{
    /// <summary>
    /// A user as it travels with records (author of a library, procedure or sample) and to the instrument at sync.
    /// </summary>
    public class User
    {
        public string UserGuid { get; set; }

        public string UserName { get; set; }

        public string FullName { get; set; }

        public int GroupId { get; set; }

        /// <summary>
        /// Gets or sets the SHA-1 hash of the password.
        /// </summary>
        public string Password { get; set; }
    }
}
