/*
 * Maps level-two library signatures (DbLibraryLevelTwoSignature) to LibraryLevelTwoSignatures,
 * keyed by an assigned SignatureId. Each row records the signer, time, level, reason, comment,
 * signed hash and RSA parameters as XML. Libraries is many-to-many through
 * LibrarySignatureTwoLinker, which LibraryMapping shares for LevelTwoSignatures.
 */
using FluentNHibernate.Mapping;
using Torratra.DataTypes.VirtualObjects;
using Torratra.DataTypes.VirtualObjects.Signatures;

namespace Torratra.Compliance.ORM.Mapping
{
    public class LibraryLevelTwoSignatureMapping : ClassMap<DbLibraryLevelTwoSignature>
    {
        public LibraryLevelTwoSignatureMapping()
        {
            Table("LibraryLevelTwoSignatures");
            Id(x => x.SignatureId).Column("SignatureId").GeneratedBy.Assigned();
            Map(x => x.Created).CustomType<long>().Column("Created");
            Map(x => x.Level).Column("Level");
            Map(x => x.EventId).Column("EventId");
            Map(x => x.User).Column("User");
            Map(x => x.UserName).Column("UserName");
            Map(x => x.Reason).Column("Reason");
            Map(x => x.Comment).Column("Comment");
            Map(x => x.SignedHashValue).Column("SignedHashValue");
            Map(x => x.RsaXmlParameters).Column("RsaXmlParameters");
            // SignatureId holds this signature's key and LibraryId the library's. LibraryMapping
            // swaps the two, so both sides read the same link rows.
            HasManyToMany(x => x.Libraries).Table("LibrarySignatureTwoLinker").ParentKeyColumn("SignatureId")
                                           .ChildKeyColumn("LibraryId");
        }
    }
}
