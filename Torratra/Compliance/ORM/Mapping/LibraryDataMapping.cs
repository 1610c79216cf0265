/*
 * Maps DbLibraryData, a JSON payload, to DbLibraryData, keyed by an assigned LibraryId.
 */
using FluentNHibernate.Mapping;
using Torratra.DataTypes.VirtualObjects;

namespace Torratra.Compliance.ORM.Mapping
{
    public class LibraryDataMapping : ClassMap<DbLibraryData>
    {
        public LibraryDataMapping()
        {
            Table("DbLibraryData");
            Id(x => x.LibraryId).Column("LibraryId").GeneratedBy.Assigned();
            Map(x => x.Json).Column("Json");
            // Constrained makes LibraryId a foreign key to Parent's key, so the Parent row must
            // exist first.
            HasOne(x => x.Parent).Constrained().ForeignKey();
        }
    }
}
