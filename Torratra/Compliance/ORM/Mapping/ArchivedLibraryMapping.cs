/*
 * Maps archived library snapshots (DbArchiveLibrary) to the DbArchivedLibrary table. It keeps one
 * row per caller-assigned EventId, holding the library id, version, name, JSON body and comment.
 */
using FluentNHibernate.Mapping;
using Torratra.DataTypes.VirtualObjects;

namespace Torratra.Compliance.ORM.Mapping
{
    public class ArchivedLibraryMapping : ClassMap<DbArchiveLibrary>
    {
        public ArchivedLibraryMapping()
        {
            Table("DbArchivedLibrary");
            Id(x => x.EventId).Column("EventId").GeneratedBy.Assigned();
            Map(x => x.LibraryId).Column("LibraryId");
            Map(x => x.Version).Column("Version");
            Map(x => x.Name).Column("Name");
            // CustomType<long> stores Created as a 64-bit integer column.
            Map(x => x.Created).CustomType<long>().Column("Created");
            Map(x => x.Json).Column("Json");
            Map(x => x.Comment).Column("Comment");
        }
    }
}
