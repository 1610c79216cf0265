/*
 * Maps archived sample headers (DbArchiveSample) to DbArchivedSample, keyed by a caller-assigned
 * EventId. The payload is kept in a separate one-to-one Data row.
 */
using FluentNHibernate.Mapping;
using Torratra.DataTypes.VirtualObjects;

namespace Torratra.Compliance.ORM.Mapping
{
    public class ArchivedSampleMapping : ClassMap<DbArchiveSample>
    {
        public ArchivedSampleMapping()
        {
            Table("DbArchivedSample");
            Id(x => x.EventId).Column("EventId").GeneratedBy.Assigned();
            Map(x => x.SampleId).Column("SampleId");
            Map(x => x.Version).Column("Version");
            Map(x => x.Name).Column("Name");
            Map(x => x.Created).CustomType<long>().Column("Created");
            Map(x => x.Comment).Column("Comment");
            // Cascade.All saves and deletes the Data row together with this one. LazyLoad delays
            // fetching Data until it is accessed.
            HasOne(x => x.Data).Constrained().Cascade.All().LazyLoad();
        }
    }
}
