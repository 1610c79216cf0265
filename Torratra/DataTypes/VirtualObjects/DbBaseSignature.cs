/*
 * Keeps an electronic signature in storable form and converts it to a BaseSignature through
 * ToBaseSignature, which copies every field one to one. The protected constructor fills in a new
 * signature: it draws a fresh id, sets Created from a new GlobalDateTime and stores the signer,
 * reason, signed hash and key.
 */
using System;
using Torratra.Common;
using Torratra.DataTypes.Signatures;

namespace Torratra.DataTypes.VirtualObjects
{
    /// <summary>
    /// An electronic signature as stored: who signed, why, and the RSA signature of the signed record.
    /// </summary>
    public class DbBaseSignature
    {
        public DbBaseSignature()
        {
        }

        /// <summary>
        /// Protected, so only derived classes build signatures this way; the public constructor
        /// leaves every field at its default.
        /// </summary>
        protected DbBaseSignature(int level, Guid eventId, Guid userId, string userName, string reason, string comment,
            byte[] signedHashValue, string rsaXmlParameters)
        {
            // A new id is drawn for each signature, so two signatures on the same event stay
            // distinct.
            SignatureId = Guid.NewGuid();
            Level = level;
            Created = new GlobalDateTime(true).UnixTime;
            EventId = eventId;
            User = userId;
            UserName = userName;
            Reason = reason;
            Comment = comment;
            SignedHashValue = signedHashValue;
            RsaXmlParameters = rsaXmlParameters;
        }

        public virtual Guid SignatureId { get; set; }

        public virtual int Level { get; set; }

        public virtual long Created { get; set; }

        public virtual Guid EventId { get; set; }

        public virtual Guid User { get; set; }

        public virtual string UserName { get; set; }

        public virtual string Reason { get; set; }

        public virtual string Comment { get; set; }

        public virtual byte[] SignedHashValue { get; set; }

        /// <summary>
        /// Gets or sets the signer's public RSA key as XML.
        /// </summary>
        public virtual string RsaXmlParameters { get; set; }

        public virtual BaseSignature ToBaseSignature()
        {
            // SignedHashValue is handed over as the same array reference, so a change to its bytes
            // shows in both objects.
            return new BaseSignature
            {
                SignatureId = SignatureId,
                Level = Level,
                Created = Created,
                EventId = EventId,
                User = User,
                UserName = UserName,
                Reason = Reason,
                Comment = Comment,
                SignedHashValue = SignedHashValue,
                RsaXmlParameters = RsaXmlParameters
            };
        }
    }
}
