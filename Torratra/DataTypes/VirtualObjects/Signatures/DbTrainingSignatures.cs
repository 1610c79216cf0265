/*
 * Defines level-one and level-two signatures for trainings. Each passes 1 or 2 to DbBaseSignature
 * with the signer's event, user, name, reason, comment, signed hash and RSA key XML. The list
 * named Libraries in each class holds DbTraining items, the type brought in from
 * Torratra.Compliance.ORM.VirtualObjects.
 */
using System;
using System.Collections.Generic;
using Torratra.Compliance.ORM.VirtualObjects;

namespace Torratra.DataTypes.VirtualObjects.Signatures
{
    public class DbTrainingLevelOneSignature : DbBaseSignature
    {
        public DbTrainingLevelOneSignature()
        {
        }

        public DbTrainingLevelOneSignature(Guid eventId, Guid userId, string userName, string reason, string comment, byte[] signedHashValue,
            string rsaXmlParameters)
            : base(1, eventId, userId, userName, reason, comment, signedHashValue, rsaXmlParameters)
        {
        }

        public virtual IList<DbTraining> Libraries { get; set; }
    }

    public class DbTrainingLevelTwoSignature : DbBaseSignature
    {
        public DbTrainingLevelTwoSignature()
        {
        }

        /// <summary>
        /// The 2 handed to the base marks this as the second signature level.
        /// </summary>
        public DbTrainingLevelTwoSignature(Guid eventId, Guid userId, string userName, string reason, string comment, byte[] signedHashValue,
            string rsaXmlParameters)
            : base(2, eventId, userId, userName, reason, comment, signedHashValue, rsaXmlParameters)
        {
        }

        public virtual IList<DbTraining> Libraries { get; set; }
    }
}
