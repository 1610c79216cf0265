/*
 * Maps DbLicenseLibrary to the DbLicenseLibrary table, keyed by a caller-assigned LibraryId. Each
 * row holds the creation time, library name and version number.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using FluentNHibernate.Conventions;
using FluentNHibernate.Conventions.Helpers;
using FluentNHibernate.Mapping;
using Torratra.Compliance.ORM.VirtualObjects;

namespace Torratra.Compliance.ORM.Mapping
{
    public class DbLicenseLibraryMapping : ClassMap<DbLicenseLibrary>
    {
        public DbLicenseLibraryMapping()
        {
            Table("DbLicenseLibrary");
            Id(x => x.LibraryId).Column("LibraryId").GeneratedBy.Assigned();
            // Created is persisted as a 64-bit integer through CustomType<long>.
            Map(x => x.Created).CustomType<long>().Column("Created");
            Map(x => x.LibraryName).Column("LibraryName");
            Map(x => x.VersionNumber).Column("VersionNumber");
        }
    }
}
