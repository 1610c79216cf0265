using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Torratra.Common;
using Torratra.DataTypes.Enums;
using Torratra.DataTypes.VirtualObjects;

namespace Torratra.DataTypes.OperatingProcedures
{
    /// <summary>
    /// An operating procedure with the users who signed it, as the procedure lists show it.
    /// </summary>
    public class OpAdapter
    {
        /// <param name="op">The operating procedure.</param>
        /// <param name="levelOne">The users who signed at level one; null for none.</param>
        /// <param name="levelTwo">The users who signed at level two; null for none.</param>
        public OpAdapter(OperatingProcedure op, List<Guid> levelOne, List<Guid> levelTwo)
        {
            Op = op;
            // Null lists become empty ones, so SignatureLevel can call Any without a null check.
            LevelOneIdStrings = levelOne ?? new List<Guid>();
            LevelTwoIdStrings = levelTwo ?? new List<Guid>();
        }

        /// <summary>
        /// Deserializes the row's JSON at once; the adapter holds the resulting procedure, not the
        /// row.
        /// </summary>
        public OpAdapter(DbOperatingProcedure dbOp, List<Guid> levelOne, List<Guid> levelTwo)
            : this(JsonTools.Deserialize<OperatingProcedure>(dbOp.Json), levelOne, levelTwo)
        {
        }

        public OperatingProcedure Op { get; set; }

        /// <summary>
        /// Gets the users who signed at level one.
        /// </summary>
        public List<Guid> LevelOneIdStrings { get; }

        /// <summary>
        /// Gets the users who signed at level two.
        /// </summary>
        public List<Guid> LevelTwoIdStrings { get; }

        /// <summary>
        /// Gets or sets whether the procedure goes to the instrument at sync.
        /// </summary>
        public bool Sync { get; set; }

        public string Name
        {
            get { return Op.Name; }
        }

        public int Version
        {
            get { return Op.Version; }
        }

        /// <summary>
        /// Gets the highest signature level (see <see cref="Level" />).
        /// </summary>
        public int SignatureLevel
        {
            get
            {
                // Level two wins even when nobody signed at level one.
                if (LevelTwoIdStrings.Any())
                {
                    return Level.SignedRel;
                }

                return LevelOneIdStrings.Any() ? Level.SignedOne : Level.Unsigned;
            }
        }

        /// <summary>
        /// Gets the signature level as the procedure grid shows it: <see cref="DataTypesStrings.Unsigned" />, or the
        /// level.
        /// </summary>
        public string Signed
        {
            get
            {
                return SignatureLevel == Level.Unsigned
                    ? DataTypesStrings.Unsigned
                    : SignatureLevel.ToString(CultureInfo.CurrentCulture);
            }
        }

        /// <summary>
        /// Returns an adapter for a copy of the procedure (<see cref="OperatingProcedure.Copy" />) with the same
        /// signers and sync flag.
        /// </summary>
        public OpAdapter Copy()
        {
            // The copy keeps the procedure's Guid, since OperatingProcedure.Copy takes it over.
            // New signer lists keep later edits to the copy's lists off this adapter's lists.
            var op = new OperatingProcedure();
            op.Copy(Op);
            return new OpAdapter(op, new List<Guid>(LevelOneIdStrings), new List<Guid>(LevelTwoIdStrings)) { Sync = Sync };
        }
    }
}
