/*
 * Maps level-two training signatures onto TrainingLevelTwoSignatures. Each row stores the signer,
 * reason, comment, signed hash and RSA parameters as required columns, and the signature is linked
 * to trainings through a join table.
 */
using Torratra.DataTypes.VirtualObjects.Signatures;
using FluentNHibernate.Mapping;

namespace Torratra.Compliance.ORM.Mapping
{
    public class TrainingLevelTwoSignatureMapping:ClassMap<DbTrainingLevelTwoSignature>
    {
        public TrainingLevelTwoSignatureMapping()
        {
            Table("TrainingLevelTwoSignatures");
            Id(x => x.SignatureId).Column("SignatureId").GeneratedBy.Assigned().Not.Nullable();
            // Created is stored as a 64-bit integer column through a custom type.
            Map(x => x.Created).Column("Created").CustomType<long>().Not.Nullable();
            Map(x => x.Level).Column("Level").Not.Nullable();
            Map(x => x.EventId).Column("EventId").Not.Nullable();
            Map(x => x.User).Column("User").Not.Nullable();
            Map(x => x.UserName).Column("UserName").Not.Nullable();
            Map(x => x.Reason).Column("Reason").Not.Nullable();
            Map(x => x.Comment).Column("Comment").Not.Nullable();
            Map(x => x.SignedHashValue).Column("SignedHashValue").Not.Nullable();
            Map(x => x.RsaXmlParameters).Column("RsaXmlParameters").Not.Nullable();
            // TrainingSignatureTwoLinker pairs SignatureId with TrainingId. TrainingMapping's
            // LevelTwoSignatures uses the same table from the training side.
            HasManyToMany(x => x.Libraries).Table("TrainingSignatureTwoLinker").ParentKeyColumn("SignatureId").ChildKeyColumn("TrainingId");
        }
    }
}
