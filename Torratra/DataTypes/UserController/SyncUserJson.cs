using System.Collections.Generic;

namespace Torratra.DataTypes.UserController
{
    /// <summary>
    /// The users the sync puts on the device, with the login rules the device applies to them.
    /// </summary>
    public class SyncUserJson
    {
        public int MaxAttempt { get; set; }

        /// <summary>
        /// Gets or sets the automatic logout time in minutes.
        /// </summary>
        public int UserTimeOut { get; set; }

        /// <summary>
        /// No initializer, so Users is null until set or read from JSON.
        /// </summary>
        public List<User> Users { get; set; }
    }
}
