using System;


namespace Torratra.Compliance.ORM.VirtualObjects
{
    /// <summary>
    /// A version info of the software.
    /// </summary>
    public class VersionInfo
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="VersionInfo" /> class.
        /// </summary>
        public VersionInfo()
        {
        }

        /// <summary>
        /// Intializes a new instance of the VersionInfo class.
        /// </summary>
        /// <param name="versionId">The version id.</param>
        /// <param name="major">The major version number.</param>
        /// <param name="minor">The minor version number.</param>
        /// <param name="revision">The revision number.</param>
        /// <param name="name">The version name.</param>
        /// <param name="description">The description of this version.</param>
        public VersionInfo(int versionId, int major, int minor, int revision, string name, string description)
        {
            VersionId = versionId;
            Major = major;
            Minor = minor;
            Revision = revision;
            Name = name;
            Description = description;
        }

        /// <summary>
        /// Gets or sets the version id.
        /// </summary>
        public virtual int VersionId { get; set; }

        /// <summary>
        /// Gets or sets the major number of the software.
        /// </summary>
        public virtual int Major { get; set; }

        /// <summary>
        /// Gets or sets the minor number of the software.
        /// </summary>
        public virtual int Minor { get; set; }

        /// <summary>
        /// Gets or sets the revision number of the software.
        /// </summary>
        public virtual int Revision { get; set; }

        /// <summary>
        /// Gets or sets the version name.
        /// </summary>
        public virtual string Name { get; set; }

        /// <summary>
        /// Gets or sets the version description.
        /// </summary>
        public virtual string Description { get; set; }

        /// <summary>
        /// Determines whether the specified <see cref="System.Object" />, is equal to this instance.
        /// </summary>
        /// <param name="obj">The <see cref="System.Object" /> to compare with this instance.</param>
        /// <returns>
        ///   <c>true</c> if the specified <see cref="System.Object" /> is equal to this instance; otherwise, <c>false</c>.
        /// </returns>
        public override bool Equals(object obj)
        {
            // Null or another type gives false; otherwise all six fields must match, including
            // VersionId, so 1.2.3 under two ids is unequal.
            var eq = obj is VersionInfo;
            if (eq)
            {
                var y = (VersionInfo) obj;
                eq &= VersionId == y.VersionId;
                eq &= Major == y.Major;
                eq &= Minor == y.Minor;
                eq &= Revision == y.Revision;
                // Name and Description must be non-null on this instance or these calls throw; a
                // null on the other side just gives false. Ordinal compare is case-sensitive:
                // "Beta" differs from "beta".
                eq &= Name.Equals(y.Name, StringComparison.Ordinal);
                eq &= Description.Equals(y.Description, StringComparison.Ordinal);
            }
            return eq;
        }
    }
}
