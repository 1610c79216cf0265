/*
 * Maps DbLibrary to the DbLibrary table, keyed by a caller-assigned LibraryId. The JSON body sits
 * in a separate one-to-one Data row. Signatures are many-to-many through two link tables, one per
 * level, that the signature mappings also use.
 */
using FluentNHibernate.Mapping;
using Torratra.DataTypes.VirtualObjects;
using Torratra.DataTypes.VirtualObjects.Signatures;

namespace Torratra.Compliance.ORM.Mapping
{
    public class LibraryMapping : ClassMap<DbLibrary>
    {
        public LibraryMapping()
        {
            Table("DbLibrary");
            Id(x => x.LibraryId).Column("LibraryId").GeneratedBy.Assigned();
            Map(x => x.EventId).Column("EventId");
            Map(x => x.Name).Column("Name");
            Map(x => x.Version).Column("Version");
            Map(x => x.Created).Column("Created");
            Map(x => x.Modified).Column("Modified");
            // When the schema is generated, the ResultTable column gets "Default" as its database
            // default.
            Map(x => x.ResultTable).Column("ResultTable").Default("Default");
            // Cascade.All saves and deletes Data together with the library. LazyLoad delays
            // fetching Data until it is accessed.
            HasOne(x => x.Data).Constrained().Cascade.All().LazyLoad();
            // The key columns are swapped relative to LibraryLevelOneSignatureMapping, so both
            // sides share the same link rows.
            HasManyToMany(x => x.LevelOneSignatures).Table("LibrarySignatureOneLinker").ParentKeyColumn("LibraryId")
                                                    .ChildKeyColumn("SignatureId");
            HasManyToMany(x => x.LevelTwoSignatures).Table("LibrarySignatureTwoLinker").ParentKeyColumn("LibraryId")
                                                    .ChildKeyColumn("SignatureId");
        }
    }
}
