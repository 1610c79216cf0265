/*
 * Maps VersionInfo objects onto the VersionInfo table, holding major, minor and revision numbers
 * with a name and description.
 */
using FluentNHibernate.Mapping;
using Torratra.Compliance.ORM.VirtualObjects;

namespace Torratra.Compliance.ORM.Mapping
{
    public class VersionMapping : ClassMap<VersionInfo>
    {
        public VersionMapping()
        {
            Table("VersionInfo");
            // VersionId is set by the caller, not generated by NHibernate.
            Id(x => x.VersionId).Column("VersionId").GeneratedBy.Assigned();
            Map(x => x.Major).Column("Major");
            Map(x => x.Minor).Column("Minor");
            Map(x => x.Revision).Column("Revision");
            Map(x => x.Name).Column("Name");
            Map(x => x.Description).Column("Description");
        }
    }
}
