/*
 * Defines the two signature levels for samples. Each class passes its level, 1 or 2, to
 * DbBaseSignature with the signer's event, user, name, reason, comment, signed hash and RSA key
 * XML, and keeps the samples it is linked to.
 */
using System;
using System.Collections.Generic;

namespace Torratra.DataTypes.VirtualObjects.Signatures
{
    public class DbSampleLevelOneSignature : DbBaseSignature
    {
        public DbSampleLevelOneSignature()
        {
        }

        public DbSampleLevelOneSignature(Guid eventId, Guid userId, string userName, string reason, string comment, byte[] signedHashValue,
            string rsaXmlParameters)
            : base(1, eventId, userId, userName, reason, comment, signedHashValue, rsaXmlParameters)
        {
        }

        public virtual IList<DbSample> Samples { get; set; }
    }

    public class DbSampleLevelTwoSignature : DbBaseSignature
    {
        public DbSampleLevelTwoSignature()
        {
        }

        public DbSampleLevelTwoSignature(Guid eventId, Guid userId, string userName, string reason, string comment, byte[] signedHashValue,
            string rsaXmlParameters)
            : base(2, eventId, userId, userName, reason, comment, signedHashValue, rsaXmlParameters)
        {
        }

        /// <summary>
        /// Neither constructor creates this list, so it stays null until assigned.
        /// </summary>
        public virtual IList<DbSample> Samples { get; set; }
    }
}
