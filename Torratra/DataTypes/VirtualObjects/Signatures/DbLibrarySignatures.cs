/*
 * Defines the two signature levels for libraries. Each class hands its level number, 1 or 2, to
 * DbBaseSignature along with the signer's event, user, name, reason, comment, signed hash and RSA
 * key XML, and holds the list of libraries it is linked to.
 */
using System;
using System.Collections.Generic;

namespace Torratra.DataTypes.VirtualObjects.Signatures
{
    public class DbLibraryLevelOneSignature : DbBaseSignature
    {
        /// <summary>
        /// Left empty, so the base's parameterless constructor sets the fields and Libraries stays
        /// null.
        /// </summary>
        public DbLibraryLevelOneSignature()
        {
        }

        public DbLibraryLevelOneSignature(Guid eventId, Guid userId, string userName, string reason, string comment, byte[] signedHashValue,
            string rsaXmlParameters)
            : base(1, eventId, userId, userName, reason, comment, signedHashValue, rsaXmlParameters)
        {
        }

        public virtual IList<DbLibrary> Libraries { get; set; }
    }

    public class DbLibraryLevelTwoSignature : DbBaseSignature
    {
        public DbLibraryLevelTwoSignature()
        {
        }

        public DbLibraryLevelTwoSignature(Guid eventId, Guid userId, string userName, string reason, string comment, byte[] signedHashValue,
            string rsaXmlParameters)
            : base(2, eventId, userId, userName, reason, comment, signedHashValue, rsaXmlParameters)
        {
        }

        public virtual IList<DbLibrary> Libraries { get; set; }
    }
}
