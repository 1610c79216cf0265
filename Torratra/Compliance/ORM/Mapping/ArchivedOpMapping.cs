/*
 * Maps archived operating procedure snapshots (DbArchivedOp) to the DbArchivedOp table. It keeps
 * one row per caller-assigned EventId, holding the procedure id, version, name, JSON body and
 * comment.
 */
using FluentNHibernate.Mapping;
using Torratra.DataTypes.VirtualObjects;

namespace Torratra.Compliance.ORM.Mapping
{
    public class ArchivedOpMapping : ClassMap<DbArchivedOp>
    {
        public ArchivedOpMapping()
        {
            Table("DbArchivedOp");
            Id(x => x.EventId).Column("EventId").GeneratedBy.Assigned();
            Map(x => x.OperatingProcedureId).Column("OperatingProcedureId");
            Map(x => x.Version).Column("Version");
            Map(x => x.Name).Column("Name");
            // CustomType<long> stores Created as a 64-bit integer column.
            Map(x => x.Created).CustomType<long>().Column("Created");
            Map(x => x.Json).Column("Json");
            Map(x => x.Comment).Column("Comment");
        }
    }
}
