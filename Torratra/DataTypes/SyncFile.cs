using System.Collections.Generic;

namespace Torratra.DataTypes
{
    /// <summary>
    /// What the device lists for one kind of sync file (<c>sync &lt;type&gt; get</c>).
    /// </summary>
    public class SyncFile
    {
        public SyncCommandType FileType { get; set; }

        /// <summary>
        /// Starts empty, so a listing without files needs no null check.
        /// </summary>
        public List<SyncName> SyncNames { get; set; } = new List<SyncName>();
    }

    /// <summary>
    /// One file in a <see cref="SyncFile" />: its name (a GUID, or a user name), version and description.
    /// </summary>
    public class SyncName
    {
        public string Name { get; set; }

        public string Version { get; set; }

        public int VersionAsInt
        {
            get
            {
                int version;
                // Zero when Version is null or not a whole number: "3" gives 3, while "1.2" gives
                // 0, just as "0" does.
                return int.TryParse(Version, out version) ? version : 0;
            }
        }

        public string Description { get; set; }
    }
}
