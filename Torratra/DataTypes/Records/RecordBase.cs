/*
 * Shared state for record stores: access type, base path, name, enabled flag and an identity Guid.
 * These start as Unknown, null, empty, true and a new Guid. Only derived classes can change
 * AccessType, and the Guid is fixed per instance.
 */
using System;

namespace Torratra.DataTypes.Records
{
    /// <summary>
    /// Abstract Base class for SpectrumRecord and OprecordBase
    /// </summary>
    public abstract class RecordBase
    {
        protected RecordBase()
        {
            AccessType = RecordAccessTypes.Unknown;
            BasePath = null;
            Name = String.Empty;
            Enabled = true;
            Guid = Guid.NewGuid();
        }

        public RecordAccessTypes AccessType { get; protected set; }

        public string BasePath { get; set; }

        public string Name { get; set; }

        public bool Enabled { get; set; }

        protected Guid Guid { get; }
    }
}
