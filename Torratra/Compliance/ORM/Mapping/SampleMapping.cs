/*
 * Maps a sample and its JSON payload as two tables joined one-to-one by key. DbSample holds
 * metadata, the device serial and links to level-one and level-two signatures, while DbSampleData
 * holds only the Json text. Both keys are assigned, so a data row's SampleId must equal its
 * sample's.
 */
using FluentNHibernate.Mapping;
using Torratra.DataTypes.VirtualObjects;
using Torratra.DataTypes.VirtualObjects.Signatures;

namespace Torratra.Compliance.ORM.Mapping
{
    public class SampleMapping:ClassMap<DbSample>
    {
        public SampleMapping()

        {
            Table("DbSample");
            Id(x => x.SampleId).Column("SampleId").GeneratedBy.Assigned().Not.Nullable();
            Map(x => x.EventId).Column("EventId").Not.Nullable();
            Map(x => x.Name).Column("Name").Not.Nullable();
            Map(x => x.Version).Column("Version").Not.Nullable();
            Map(x => x.Created).Column("Created").CustomType<long>().Not.Nullable();
            // Modified, like Created, is stored as a 64-bit integer column through a custom type.
            Map(x => x.Modified).Column("Modified").CustomType<long>().Not.Nullable();
            // ResultTable is required. "Default" only becomes the column default in a generated
            // schema, so inserts still need a value.
            Map(x => x.ResultTable).Column("ResultTable").Not.Nullable().Default("Default");
            Map(x => x.DeviceSerialNum).Column("DeviceSerialNum").Not.Nullable();
            // Cascade.All writes and deletes the data row with the sample, and LazyLoad loads the
            // Json only when Data is read.
            HasOne(x => x.Data).Constrained().Cascade.All().LazyLoad(); // Foreign key reference
            // The join tables here are the same ones mapped by the sample signature mappings, with
            // parent and child columns reversed.
            HasManyToMany(x => x.LevelOneSignatures).Table("SampleSignatureOneLinker").ParentKeyColumn("SampleId")
                .ChildKeyColumn("SignatureId");
            HasManyToMany(x => x.LevelTwoSignatures).Table("SampleSignatureTwoLinker").ParentKeyColumn("SampleId")
                .ChildKeyColumn("SignatureId");


        }
    }

    public class SampleDataMapping : ClassMap<DbSampleData>
    {
        public SampleDataMapping()
        {
            Table("DbSampleData");
            Id(x => x.SampleId).Column("SampleId").GeneratedBy.Assigned().Not.Nullable();
            Map(x => x.Json).Column("Json").Not.Nullable();
            // This maps the one-to-one link back to the owning sample, matched on the shared
            // SampleId value.
            HasOne(x => x.Parent).Constrained().ForeignKey(); // Foreign key reference
        }
    }
}
