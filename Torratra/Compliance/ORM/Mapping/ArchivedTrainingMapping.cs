/*
 * Maps archived training records (DbArchiveTraining) to DbArchivedTraining, keyed by a
 * caller-assigned EventId. Each record stores two JSON columns, Json and ModelJson, next to its
 * version, name and comment.
 */
using FluentNHibernate.Mapping;
using Torratra.DataTypes.VirtualObjects;

namespace Torratra.Compliance.ORM.Mapping
{
    public class ArchivedTrainingMapping : ClassMap<DbArchiveTraining>
    {
        public ArchivedTrainingMapping()
        {
            Table("DbArchivedTraining");
            Id(x => x.EventId).Column("EventId").GeneratedBy.Assigned();
            Map(x => x.TrainingId).Column("TrainingId");
            Map(x => x.Version).Column("Version");
            Map(x => x.Name).Column("Name");
            // CustomType<long> stores Created as a 64-bit integer column.
            Map(x => x.Created).CustomType<long>().Column("Created");
            Map(x => x.Json).Column("Json");
            Map(x => x.ModelJson).Column("ModelJson");
            Map(x => x.Comment).Column("Comment");
        }
    }
}
