/*
 * Maps a training and its payload as two tables joined one-to-one by key. DbTraining holds
 * metadata and links to both signature levels, while DbTrainingData holds the Json and ModelJson
 * text. Both keys are assigned, so a data row's TrainingId must equal its training's.
 */
using FluentNHibernate.Mapping;
using Torratra.Compliance.ORM.VirtualObjects;
using Torratra.DataTypes.VirtualObjects.Signatures;

namespace Torratra.Compliance.ORM.Mapping
{
    public class TrainingMapping:ClassMap<DbTraining>
    {
        public TrainingMapping()
        {
            Table("DbTraining");
            Id(x => x.TrainingId).Column("TrainingId").GeneratedBy.Assigned().Not.Nullable();
            Map(x => x.EventId).Column("EventId").Not.Nullable();
            Map(x => x.Name).Column("Name").Not.Nullable();
            Map(x => x.Version).Column("Version").Not.Nullable();
            // Unlike the other mappings, Created and Modified have no custom type and use the
            // properties' own mapped types.
            Map(x => x.Created).Column("Created").Not.Nullable();
            Map(x => x.Modified).Column("Modified").Not.Nullable();
            // The "Default" value only sets the column default in a generated schema, while the
            // column stays required.
            Map(x => x.ResultTable).Column("ResultTable").Not.Nullable().Default("Default");
            // Cascade.All saves and deletes the data row with the training, and LazyLoad defers
            // loading both JSON columns until Data is accessed.
            HasOne(x => x.Data).Constrained().Cascade.All().LazyLoad(); // Foreign key reference
            // These join tables match the training signature mappings' Libraries collections, with
            // the columns reversed.
            HasManyToMany(x => x.LevelOneSignatures).Table("TrainingSignatureOneLinker").ParentKeyColumn("TrainingId")
                .ChildKeyColumn("SignatureId");
            HasManyToMany(x => x.LevelTwoSignatures).Table("TrainingSignatureTwoLinker").ParentKeyColumn("TrainingId")
                .ChildKeyColumn("SignatureId");
        }
    }
    public class TrainingDataMapping:ClassMap<DbTrainingData>
    {
        public TrainingDataMapping()
        {
            Table("DbTrainingData");
            Id(x => x.TrainingId).Column("TrainingId").GeneratedBy.Assigned().Not.Nullable();
            Map(x => x.Json).Column("Json").Not.Nullable();
            // ModelJson is a second required text column, so both payloads must be set before
            // saving.
            Map(x => x.ModelJson).Column("ModelJson").Not.Nullable();
            HasOne(x => x.Parent).Constrained().ForeignKey(); // Foreign key reference
        }
    }
}
