using System;

namespace Torratra.Compliance.ORM.VirtualObjects
{
    /// <summary>
    /// A library licensed on a device.
    /// </summary>
    public class DbLicenseLibrary
    {
        /// <summary>
        /// Virtual members let NHibernate proxy the entity and load it lazily.
        /// </summary>
        public virtual Guid LibraryId { get; set; }

        public virtual long Created { get; set; }

        public virtual string LibraryName { get; set; }

        public virtual string VersionNumber { get; set; }
    }
}
