/*
 * Defines the two signature levels for operating procedures. Each class passes its level, 1 or 2,
 * to DbBaseSignature together with the signer's event, user, name, reason, comment, signed hash
 * and RSA key XML, and keeps the procedures it is linked to.
 */
using System;
using System.Collections.Generic;

namespace Torratra.DataTypes.VirtualObjects.Signatures
{
    public class DbOpLevelOneSignature : DbBaseSignature
    {
        public DbOpLevelOneSignature()
        {
        }

        public DbOpLevelOneSignature(Guid eventId, Guid userId, string userName, string reason, string comment, byte[] signedHashValue,
            string rsaXmlParameters)
            : base(1, eventId, userId, userName, reason, comment, signedHashValue, rsaXmlParameters)
        {
        }

        /// <summary>
        /// The operating procedures this level-one signature is linked to; neither constructor
        /// creates the list, so it is null until assigned.
        /// </summary>
        public virtual IList<DbOperatingProcedure> OperatingProcedures { get; set; }
    }

    public class DbOpLevelTwoSignature : DbBaseSignature
    {
        public DbOpLevelTwoSignature()
        {
        }

        public DbOpLevelTwoSignature(Guid eventId, Guid userId, string userName, string reason, string comment, byte[] signedHashValue,
            string rsaXmlParameters)
            : base(2, eventId, userId, userName, reason, comment, signedHashValue, rsaXmlParameters)
        {
        }

        public virtual IList<DbOperatingProcedure> OperatingProcedures { get; set; }
    }
}
