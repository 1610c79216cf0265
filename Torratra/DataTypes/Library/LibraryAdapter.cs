using System;
using System.Collections.Generic;
using Torratra.Common;
using Torratra.Compliance.ORM.VirtualObjects;
using Torratra.DataTypes.Enums;
using Torratra.DataTypes.VirtualObjects;

namespace Torratra.DataTypes.Library
{
    /// <summary>
    /// A library or training set with the users who signed it, as the library lists show it.
    /// </summary>
    public class LibraryAdapter
    {
        /// <param name="library">The library.</param>
        /// <param name="levelOne">The users who signed at level one; null for none.</param>
        /// <param name="levelTwo">The users who signed at level two; null for none.</param>
        public LibraryAdapter(Library library, List<Guid> levelOne, List<Guid> levelTwo)
        {
            // Null signer lists become empty ones, so SignatureLevel and the lists can be read
            // without checks.
            Library = library;
            LevelOneIdStrings = levelOne ?? new List<Guid>();
            LevelTwoIdStrings = levelTwo ?? new List<Guid>();
        }

        /// <summary>
        /// The row's Version replaces whatever version its JSON holds.
        /// </summary>
        public LibraryAdapter(DbLibrary dbLibrary, List<Guid> levelOne, List<Guid> levelTwo)
            : this(FromJson(dbLibrary.Json, dbLibrary.Version), levelOne, levelTwo)
        {
        }

        public LibraryAdapter(DbTraining dbTraining, List<Guid> levelOne, List<Guid> levelTwo)
            : this(FromJson(dbTraining.Json, dbTraining.Version), levelOne, levelTwo)
        {
        }

        public Library Library { get; set; }

        /// <summary>
        /// Gets the users who signed at level one.
        /// </summary>
        public List<Guid> LevelOneIdStrings { get; }

        /// <summary>
        /// Gets the users who signed at level two.
        /// </summary>
        public List<Guid> LevelTwoIdStrings { get; }

        /// <summary>
        /// Both read from Library, which must be set.
        /// </summary>
        public string Name => Library.Name;

        public int Version => Library.Version;

        /// <summary>
        /// Gets the highest signature level (see <see cref="Level" />).
        /// </summary>
        public int SignatureLevel => LevelTwoIdStrings.Count > 0 ? Level.SignedRel : LevelOneIdStrings.Count > 0 ? Level.SignedOne : Level.Unsigned;

        /// <summary>
        /// Deserializes a stored library and stamps the version of its row; JSON holding version 1
        /// in a row of version 3 gives 3.
        /// </summary>
        private static Library FromJson(string json, int version)
        {
            var library = JsonTools.Deserialize<Library>(json);
            library.Version = version;
            return library;
        }
    }
}
