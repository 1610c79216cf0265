/*
 * Plain data record for a library entry with ids, name, version, timestamps, linked data, a result
 * table name and JSON. Every property is virtual, so subclasses can override it.
 */
using System;
using Torratra.DataTypes;
using Torratra.DataTypes.VirtualObjects;

namespace Torratra.Compliance.ORM.VirtualObjects
{
    public class DbBaseLibrary
    {
        public DbBaseLibrary()
        {
            //Default consructor
        }

        public virtual Guid LibraryId { get; set; }

        public virtual Guid EventId { get; set; }

        public virtual string Name { get; set; }

        public virtual int Version { get; set; }

        public virtual long Created { get; set; }

        public virtual long Modified { get; set; }

        /// <summary>
        /// The constructor leaves this null until it is assigned.
        /// </summary>
        public virtual DbLibraryData Data { get; set; }

        public virtual string ResultTable { get; set; }

        public virtual string Json { get; set; }
    }
}
