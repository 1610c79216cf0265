/*
 * Maps an operating procedure and its JSON payload as two tables joined one-to-one. The procedure
 * row holds metadata and signature links, and the data row holds only the Json text. Both keys are
 * assigned, so a data row's OperatingProcedureId must equal its procedure's.
 */
using FluentNHibernate.Mapping;
using Torratra.DataTypes.VirtualObjects;
using Torratra.DataTypes.VirtualObjects.Signatures;

namespace Torratra.Compliance.ORM.Mapping
{
    public class OperatingProceduresMapping:ClassMap<DbOperatingProcedure>
    {
        public OperatingProceduresMapping()
        {
            Table("DbOperatingProcedure");
            Id(x => x.OperatingProcedureId).Column("OperatingProcedureId").GeneratedBy.Assigned().Not.Nullable();
            Map(x => x.EventId).Column("EventId").Not.Nullable();
            Map(x => x.Version).Column("Version").Not.Nullable();
            Map(x => x.Name).Column("Name").Not.Nullable();
            Map(x => x.Created).Column("Created").CustomType<long>().Not.Nullable();
            // Default sets only the column default in a generated schema.
            Map(x => x.Sync).Column("Sync").Not.Nullable().Default("False");
            // ResultTable is the one nullable column here, with "Default" as its schema default.
            Map(x => x.ResultTable).Column("ResultTable").Default("Default");
            // Cascade.All saves and deletes the data row along with the procedure. LazyLoad defers
            // reading the Json until Data is accessed.
            HasOne(x => x.Data).Constrained().Cascade.All().LazyLoad(); // Foreign key reference
            HasManyToMany(x => x.LevelOneSignatures).Table("OpSignatureOneLinker").ParentKeyColumn("OperatingProcedureId")
                .ChildKeyColumn("SignatureId");
            // This uses the same join table as OpLevelTwoSignatureMapping, seen from the procedure
            // side.
            HasManyToMany(x => x.LevelTwoSignatures).Table("OpSignatureTwoLinker").ParentKeyColumn("OperatingProcedureId")
                .ChildKeyColumn("SignatureId");
        }
    }
    public class OperatingProceduresDataMapping:ClassMap<DbOperatingProcedureData>
    {
        public OperatingProceduresDataMapping()
        {
            Table("DbOperatingProcedureData");
            Id(x => x.OperatingProcedureId).Column("OperatingProcedureId").GeneratedBy.Assigned().Not.Nullable();
            Map(x => x.Json).Column("Json").Not.Nullable();
            // This maps the link back to the owning procedure, matched on the shared primary key
            // value.
            HasOne(x => x.Parent).Constrained().ForeignKey(); // Foreign key reference
        }
    }
}
