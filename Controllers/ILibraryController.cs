/*
 * Declares what the library and training-set screens call on their controller: the library in view
 * and screen state, loading, adding and removing samples, create, update and delete writes tagged
 * with an EventAction, export and import, and three signature-permission checks.
 */
using System;
using System.Collections.Generic;
using Torratra.DataTypes;
using Torratra.DataTypes.Library;

namespace Controllers
{
    /// <summary>
    /// What the library and training-set screens ask of their controller (LibraryController, TrainingSetsController).
    /// </summary>
    public interface ILibraryController
    {
        LibraryAdapter CurrentLibrary { get; set; }

        bool ForceReload { get; set; }

        int PreferedTab { get; set; }

        bool IsDirty { get; }

        Guid LastSample { get; set; }

        string CurrentComment { get; set; }

        List<LibraryAdapter> LoadAll();

        LibraryAdapter Load(Guid libraryGuid);

        LibrarySample AddSample(Library library, Torratra.DataTypes.Sample.Sample sample);

        bool RemoveSample(Library library, Guid sample);

        bool Create(Library library, EventAction action, int oldVersion = 0);

        bool Update(Library library, EventAction action);

        bool Delete(Library library);

        bool Export(List<LibraryAdapter> libraries, bool compliance);

        Tuple<List<Library>, ERR> Import(bool compliance);

        /// <summary>
        /// Takes and returns the same tuple type that Import returns, so an import result can be
        /// passed straight in.
        /// </summary>
        Tuple<List<Library>, ERR> InsertLibraries(Tuple<List<Library>, ERR> results);

        bool CanSignLevelOne();

        bool CanSignLevelTwo();

        bool CanWithdrawSignatures();
    }
}
