/*
 * Maps DbAuditVersions to the DbAuditVersion table, one row per Component value, which is assigned
 * as the key and holds VersionInfo.
 */
using FluentNHibernate.Mapping;
using Torratra.Compliance.ORM.VirtualObjects;

namespace Torratra.Compliance.ORM.Mapping
{
    public class AudiVersionsMapping : ClassMap<DbAuditVersions>
    {
        public AudiVersionsMapping()
        {
            Table("DbAuditVersion");
            Id(x => x.Component).Column("Component").GeneratedBy.Assigned();
            Map(x => x.VersionInfo).Column("VersionInfo");
        }
    }
}
