using System;

namespace Torratra.DataTypes.Signatures
{
    /// <summary>
    /// An electronic signature as it travels with a record (library, operating procedure, sample) and into reports.
    /// </summary>
    public class BaseSignature
    {
        public Guid SignatureId { get; set; }

        public int Level { get; set; }

        /// <summary>
        /// A long time value that SignatureAdapter converts through GlobalDateTime.
        /// </summary>
        public long Created { get; set; }

        public Guid EventId { get; set; }

        public Guid User { get; set; }

        public string UserName { get; set; }

        public string Reason { get; set; }

        public string Comment { get; set; }

        public byte[] SignedHashValue { get; set; }

        public string RsaXmlParameters { get; set; }
    }
}
