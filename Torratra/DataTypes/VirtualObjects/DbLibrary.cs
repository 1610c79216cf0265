/*
 * Holds a saved library as a record whose JSON text sits in a separate DbLibraryData that points
 * back to it, with its level-one and level-two signature lists attached; Json reads and writes
 * through Data.
 */
using System;
using System.Collections.Generic;
using Torratra.Compliance.ORM.VirtualObjects;
using Torratra.DataTypes.VirtualObjects.Signatures;

namespace Torratra.DataTypes.VirtualObjects
{
    /// <summary>
    /// A saved library; its JSON lives in <see cref="DbBaseLibrary.Data" />.
    /// </summary>
    public class DbLibrary : DbBaseLibrary
    {
        public DbLibrary()
        {
            Name = string.Empty;
            ResultTable = "Default";
            // Data must exist before Json is used, because Json forwards to Data.Json; Parent
            // closes the two-way link between record and data.
            Data = new DbLibraryData { Json = string.Empty, Parent = this };
            LevelOneSignatures = new List<DbLibraryLevelOneSignature>();
            LevelTwoSignatures = new List<DbLibraryLevelTwoSignature>();
        }

        public override string Json
        {
            get { return Data.Json; }
            set { Data.Json = value; }
        }

        public virtual IList<DbLibraryLevelOneSignature> LevelOneSignatures { get; set; }

        public virtual IList<DbLibraryLevelTwoSignature> LevelTwoSignatures { get; set; }
    }

    public class DbLibraryData
    {
        public virtual Guid LibraryId { get; set; }

        public virtual string Json { get; set; }

        public virtual DbLibrary Parent { get; set; }
    }
}
