/*
 * Maps DbArchiveSampleData to the DbArchiveSampleData table. It is keyed by an EventId that the
 * caller must assign before saving.
 */
using FluentNHibernate.Mapping;
using Torratra.DataTypes.VirtualObjects;

namespace Torratra.Compliance.ORM.Mapping
{
    public class DbArchiveSampleDataMapping : ClassMap<DbArchiveSampleData>
    {
        public DbArchiveSampleDataMapping()
        {
            Table("DbArchiveSampleData");
            Id(x => x.EventId).Column("EventId").GeneratedBy.Assigned();
            Map(x => x.SampleId).Column("SampleId");
            Map(x => x.Json).Column("Json");
            // Constrained one-to-one means this row's EventId key refers to the Parent row's key.
            HasOne(x => x.Parent).Constrained().ForeignKey();
        }
    }
}
