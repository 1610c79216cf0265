/*
 * Holds a saved operating procedure (its id, version, name and result table), with the JSON text
 * kept in a DbOperatingProcedureData that points back to the procedure, plus its two signature
 * lists. The Json property forwards to Data, so the parameterless constructor builds Data first.
 * The full constructor chains to it so that Data is in place before the id and JSON are written.
 */
using System;
using System.Collections.Generic;
using Torratra.DataTypes.VirtualObjects.Signatures;

namespace Torratra.DataTypes.VirtualObjects
{
    /// <summary>
    /// A saved operating procedure; its JSON lives in <see cref="Data" />.
    /// </summary>
    public class DbOperatingProcedure
    {
        public DbOperatingProcedure()
        {
            Name = string.Empty;
            ResultTable = "Default";
            Data = new DbOperatingProcedureData { Json = string.Empty, Parent = this };
            LevelOneSignatures = new List<DbOpLevelOneSignature>();
            LevelTwoSignatures = new List<DbOpLevelTwoSignature>();
        }

        public DbOperatingProcedure(Guid operatingProcedureId, int version, string name, string json)
            : this()
        {
            // The chained assignment gives the procedure and its data the same id, so both objects
            // carry one key.
            OperatingProcedureId = Data.OperatingProcedureId = operatingProcedureId;
            Version = version;
            Name = name;
            Json = json;
        }

        public virtual Guid OperatingProcedureId { get; set; }

        public virtual Guid EventId { get; set; }

        public virtual int Version { get; set; }

        public virtual string Name { get; set; }

        public virtual long Created { get; set; }

        public virtual bool Sync { get; set; }

        public virtual string ResultTable { get; set; }

        public virtual DbOperatingProcedureData Data { get; set; }

        /// <summary>
        /// Reads and writes Data.Json, so it throws a NullReferenceException if Data has been set
        /// to null.
        /// </summary>
        public virtual string Json
        {
            get { return Data.Json; }
            set { Data.Json = value; }
        }

        public virtual IList<DbOpLevelOneSignature> LevelOneSignatures { get; set; }

        public virtual IList<DbOpLevelTwoSignature> LevelTwoSignatures { get; set; }
    }

    public class DbOperatingProcedureData
    {
        public virtual Guid OperatingProcedureId { get; set; }

        public virtual string Json { get; set; }

        public virtual DbOperatingProcedure Parent { get; set; }
    }
}
