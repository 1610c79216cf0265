/*
 * Manages stored sample libraries for a user: it loads them into adapters, edits their sample
 * lists in memory, saves new versions with audit events, applies and withdraws signatures, and
 * exports or imports them through a record handler. Edits change a Library object and set IsDirty.
 * Update or Create then logs one event per change, archives the entity through Archive, adds it
 * through the library query and flushes the database manager. CurrentComment is shared state:
 * callers set it before Update, Create, Archive or Revert, which copy it into event or archive
 * text and clear it afterwards. Signing serializes the library to JSON, hashes and RSA-signs the
 * result, and links the stored signature to its audit event by EventId.
 */
using Torratra.Common;
using Torratra.Compliance.ORM.VirtualObjects;
using Torratra.Compliance.Sql;
using Torratra.Compliance.SQL;
using Torratra.DataTypes;
using Torratra.DataTypes.Library;
using Torratra.DataTypes.Signatures;
using Torratra.DataTypes.VirtualObjects;
using Torratra.DataTypes.VirtualObjects.Signatures;
using Torratra.Records;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security;
using Torratra.Compliance.Resources;
using WpfComponents;
using WpfComponents.WpfStrings;
using Torratra.Processing;

namespace Controllers
{
    /// <summary>
    /// Every write in this class goes through the same database manager and event controller given
    /// to the constructor, so all changes made here share one session that Flush pushes to the
    /// database.
    /// </summary>
    public class LibraryController : ILibraryController
    {
        //    '-----------------------------------------------
        //    ' Members
        //    '-----------------------------------------------

        private const string _logger = "Controllers.LibraryController";
        private readonly EventController _eventController;
        private readonly DatabaseManager _dbManager;
        private readonly LibraryQuery _libraryQuery;
        private readonly LibSignatureQuery _libSignatureQuery;
        /// <summary>
        /// The signed-in user; every audit event built here records this user's name, except
        /// signature events, which record the signing user.
        /// </summary>
        private readonly DbUser _currentUser;
        //Add Record Handler, used to export and import data
        private RecordHandler _rh;
        public ThreadedEvent<EventArgs> RefreshEvent = new ThreadedEvent<EventArgs>();
        /// <summary>
        /// Backing field for CurrentComment; it is read into event and archive text and then reset
        /// to empty by Update, Create and Revert.
        /// </summary>
        private string _currentComment;

        //    '-----------------------------------------------
        //    ' Constructors
        //    '-----------------------------------------------

        public LibraryController(DatabaseManager dbManager, EventController eventController, DbUser currentUser, SignaturesController signaturesController)
        {
            // Both query objects come from the database manager, so their changes are pushed by
            // the same Flush calls used below.
            _dbManager = dbManager;
            _eventController = eventController;
            _libraryQuery = _dbManager.LibraryQuery;
            _libSignatureQuery = _dbManager.LibSignatureQuery;
            _currentUser = currentUser;
            SignaturesController = signaturesController;

            //Initialize the record handler
            _rh = new RecordHandler();

            // Starts with no library selected, an empty comment, a clean state and ForceReload set
            // so the first view loads fresh data.
            CurrentComment = string.Empty;
            CurrentLibrary = null;
            ForceReload = true;
            IsDirty = false;
        }

        //    '-----------------------------------------------
        //    ' Properties
        //    '-----------------------------------------------

        public bool IsDirty { get; set; }
        public bool ForceReload { get; set; }
        public int PreferedTab { get; set; }
        public Guid LastSample { get; set; }

        /// <summary>
        /// Set by Load; ApplySignature reaches it through Load before signing.
        /// </summary>
        public LibraryAdapter CurrentLibrary { get; set; }

        public SignaturesController SignaturesController { get; set; }

        /// <summary>
        /// Plain pass-through to _currentComment; an empty string means no comment, which matters
        /// to the LibraryReverted branch of Create.
        /// </summary>
        public string CurrentComment { get { return _currentComment; } set { _currentComment = value; } }

        //    '-----------------------------------------------
        //    ' Functions
        //    '-----------------------------------------------

        public List<LibraryAdapter> LoadAll()
        {
            // Each stored library is wrapped directly as its DbLibrary, whereas Load converts with
            // ToLibrary first.
            var result = _libraryQuery.GetAll();

            var libs = new List<LibraryAdapter>();
            foreach (DbLibrary library in result)
            {
                // The adapter is given the users of each signature level, taken from the signature
                // rows in their stored order.
                var levelOneSignatureUsers = library.LevelOneSignatures.Select(x => x.User).ToList();
                var levelTwoSignatureUsers = library.LevelTwoSignatures.Select(x => x.User).ToList();
                libs.Add(new LibraryAdapter(library, levelOneSignatureUsers, levelTwoSignatureUsers));
            }
            return libs;
        }

        public LibraryAdapter Load(Guid LibraryGuid)
        {
            // Guid.Empty clears the selection; any other id that matches no stored library leaves
            // CurrentLibrary as it was, and that earlier value is returned.
            if (LibraryGuid.Equals(Guid.Empty))
            {
                CurrentLibrary = null;
            }
            else
            {
                DbLibrary dbLib = _libraryQuery.Get(LibraryGuid);
                if (dbLib != null)
                {
                    var levelOneSignatureUsers = dbLib.LevelOneSignatures.Select(x => x.User).ToList();
                    var levelTwoSignatureUsers = dbLib.LevelTwoSignatures.Select(x => x.User).ToList();
                    CurrentLibrary = new LibraryAdapter(dbLib.ToLibrary(), levelOneSignatureUsers, levelTwoSignatureUsers);
                }
            }
            // A freshly loaded or cleared selection counts as unchanged whichever branch ran.
            IsDirty = false;
            return CurrentLibrary;
        }


        /// <summary>
        /// Adds a copy of the sample only when no sample with the same SampleId is already present;
        /// a duplicate returns null and leaves IsDirty as it was.
        /// </summary>
        public LibrarySample AddSample(Library library, Torratra.DataTypes.Sample.Sample sample)
        {
            LibrarySample newSample = null;
            if (!library.Samples.Any(n => n.SampleId.Equals(sample.SampleId)))
            {
                newSample = new LibrarySample(sample);
                // Bit 1 of Processed records that the baseline step has run, so a sample already
                // carrying the flag is not baselined a second time.
                if ((newSample.Processed & 1) != 1)
                {
                    // The flag is set before the intensities are replaced, so the stored sample
                    // shows as processed from then on.
                    newSample.Processed |= 1;
                    newSample.Intensities = SpectralMath.Baseline(newSample.Intensities, newSample.IntensitiesCount, 115);
                }
                library.Samples.Add(newSample);
                IsDirty = true;
            }
            return newSample;
        }

        //Moves a specific library into the archive
        public bool Archive(DbLibrary lib)
        {
            // A null library returns false and nothing is archived or flushed.
            var result = false;
            if (lib != null)
            {
                var eventL = new DbEvents(EventType.MinDetailEvent, EventAction.LibraryArchived, _currentUser.UserName, string.Empty, string.Format(ControllerStrings.ObjectEventDetails, lib.Name, lib.Version, lib.LibraryId));
                // The library's EventId ties the archive entry to the event that caused it, and
                // the current comment is stored with it without being cleared here.
                result = _libraryQuery.ArchiveLibrary(lib, lib.EventId, CurrentComment);

                //Needs to be used. To push the queued changes in the session manager to the database
                //Otherwise the archive library job may not make it into the DB.
                _dbManager.Flush();
            }
            return result;
        }

        public bool RemoveSample(Library library, Guid sample)
        {
            // Matching is by SampleId only; every sample with that id is dropped, and the list is
            // rebuilt rather than edited in place.
            var exists = library.Samples.Any(n => n.SampleId.Equals(sample));
            if (exists)
            {
                library.Samples = library.Samples.Where(n => !n.SampleId.Equals(sample)).ToList();
                IsDirty = true;
            }
            return exists;
        }

        /// <summary>
        /// Saves an edited library as a new entry: the stored copy is compared with the edited one,
        /// an event is written for each sample difference and one for the update itself, and then
        /// the entity is archived and added again. Returns false without logging anything when no
        /// library with that id is stored.
        /// </summary>
        public bool Update(Library library, EventAction action)
        {
            var result = false;

            var lib = _libraryQuery.Get(library.Id);
            if (lib != null)
            {
                // The stored JSON supplies the sample list as it was before editing, so the
                // differences below are measured against the saved state rather than against the
                // entity SyncLibrary is about to change.
                var existingSamples = JsonTools.Deserialize<Library>(lib.Json).Samples;

                //Remove Samples
                var removedSamples = new List<DbEvents>();
                // Samples stored but absent from the edited list by SampleId count as removed;
                // their events name version Version + 1, so editing version 3 logs removals
                // against version 4.
                foreach (var sample in existingSamples.Where(existingSample => !library.Samples.Any(newSample => newSample.SampleId.Equals(existingSample.SampleId))).ToList())
                {
                    removedSamples.Add(new DbEvents(EventType.MinDetailEvent, EventAction.LibrarySampleRemoved, _currentUser.UserName, "", string.Format(ControllerStrings.LIBRARY_SAMPLE_DELETED, sample.Name, sample.SampleId.ToString(), library.Name, library.Version + 1)));
                }

                //Add Samples
                foreach (var sample in library.Samples.Where(existingSample => !existingSamples.Any(newSample => newSample.SampleId.Equals(existingSample.SampleId))).ToList())
                {
                    removedSamples.Add(new DbEvents(EventType.MinDetailEvent, EventAction.LibrarySampleAdded, _currentUser.UserName, "", string.Format(ControllerStrings.LIBRARY_SAMPLE_ADDED, sample.Name, sample.SampleId.ToString(), library.Name, library.Version + 1)));
                }

                // Copies the edited library onto the database entity after the old sample list has
                // been read from its JSON.
                lib = lib.SyncLibrary(library);
                DbEvents eventL;
                // LibraryUpdateWithComment records a LibraryUpdated event whose text includes
                // CurrentComment, LibraryUpdated records the same action without it, and any other
                // action is logged as LibraryModified.
                switch (action)
                {
                    case EventAction.LibraryUpdateWithComment:
                        eventL = new DbEvents(EventType.MinDetailEvent, EventAction.LibraryUpdated, _currentUser.UserName, "",
                                              string.Format(ControllerStrings.ObjectEventDetailsComment, library.Name, library.Version, CurrentComment, library.Id)); break;
                    case EventAction.LibraryUpdated:
                        eventL = new DbEvents(EventType.MinDetailEvent, EventAction.LibraryUpdated, _currentUser.UserName, "",
                                              string.Format(ControllerStrings.ObjectEventDetails, library.Name, library.Version, library.Id)); break;
                    default:
                        eventL = new DbEvents(EventType.MinDetailEvent, EventAction.LibraryModified, _currentUser.UserName, "",
                            string.Format(ControllerStrings.ObjectEventDetails, library.Name, library.Version, library.Id)); break;
                }
                result = _eventController.Add(eventL);

                //Save All Removal / Addition events, regardless of results of above event
                foreach (var eachEvent in removedSamples)
                {
                    // Each Add overwrites result, so the check below sees only whether the last
                    // event in the list was saved; with no sample changes, that is the update
                    // event itself.
                    result = _eventController.Add(eachEvent);
                }

                if (result)
                {
                    // ResultTable holds the sample count as text, for example "12" for twelve
                    // samples.
                    lib.ResultTable = library.Samples.Count.ToString();
                    lib.EventId = eventL.EventId;

                    // The entity is archived under its new EventId before being added again
                    // through the query.
                    Archive(lib);
                    result = _libraryQuery.Add(lib);
                }
                // The flush, the comment reset and the clean flag all happen even when saving the
                // events failed.
                _dbManager.Flush();
                CurrentComment = string.Empty;
                IsDirty = false;
            }
            return result;
        }

        /// <summary>
        /// Saves a library whose id is not yet stored; when one is already stored it returns false
        /// and leaves the comment and IsDirty untouched. oldVersion is used only in the revert
        /// event text.
        /// </summary>
        public bool Create(Library library, EventAction action, int oldVersion = 0)
        {
            var result = false;
            var lib = _libraryQuery.Get(library.Id);
            if (lib == null)
            {
                var sampleEvents = new List<DbEvents>();
                // Every sample counts as added, and its event names library.Version itself, unlike
                // Update, which uses the next version.
                foreach (var sample in library.Samples)
                {
                    sampleEvents.Add(new DbEvents(EventType.MinDetailEvent, EventAction.LibrarySampleAdded, _currentUser.UserName, "", string.Format(ControllerStrings.LIBRARY_SAMPLE_ADDED, sample.Name, sample.SampleId.ToString(), library.Name, library.Version)));
                }

                DbEvents eventL;
                // The caller's action chooses the event: LibraryUpdateWithComment logs
                // LibraryAdded with the comment, LibraryAdded and BlankLibraryAdded log
                // LibraryAdded, LibraryUpdated and BlankLibraryAdedWithComment log LibraryUpdated,
                // LibraryReverted and ImportLibrary keep their own actions, and anything else logs
                // LibraryModified.
                switch (action)
                {
                    case EventAction.LibraryUpdateWithComment:
                        eventL = new DbEvents(EventType.MinDetailEvent, EventAction.LibraryAdded, _currentUser.UserName, "",
                            string.Format(ControllerStrings.ObjectEventDetailsComment, library.Name, library.Version, CurrentComment, library.Id)); break;
                    case EventAction.LibraryAdded:
                    case EventAction.BlankLibraryAdded:
                        eventL = new DbEvents(EventType.MinDetailEvent, EventAction.LibraryAdded, _currentUser.UserName, "",
                            string.Format(ControllerStrings.ObjectEventDetails, library.Name, library.Version, library.Id)); break;
                    case EventAction.LibraryUpdated:
                    case EventAction.BlankLibraryAdedWithComment:
                        eventL = new DbEvents(EventType.MinDetailEvent, EventAction.LibraryUpdated, _currentUser.UserName, "",
                            string.Format(ControllerStrings.ObjectEventDetails, library.Name, library.Version, library.Id)); break;
                    case EventAction.LibraryReverted:
                        // An empty comment picks the revert text without one; both texts carry the
                        // version reverted from, so Revert from archive version 2 to new version 5
                        // logs both numbers.
                        if (string.IsNullOrEmpty(CurrentComment))
                            eventL = new DbEvents(EventType.MinDetailEvent, EventAction.LibraryReverted, _currentUser.UserName, "",
                            string.Format(ControllerStrings.ObjectRevertEventDetails, library.Name, library.Version, library.Id, oldVersion));
                        else
                            eventL = new DbEvents(EventType.MinDetailEvent, EventAction.LibraryReverted, _currentUser.UserName, "",
                            string.Format(ControllerStrings.ObjectRevertEventDetailsComment, library.Name, library.Version, CurrentComment, library.Id, oldVersion));
                        break;
                    case EventAction.ImportLibrary:
                        eventL = new DbEvents(EventType.MinDetailEvent, EventAction.ImportLibrary, _currentUser.UserName, "",
                            string.Format(ControllerStrings.ObjectEventDetails, library.Name, library.Version, library.Id)); break;


                    default:
                        eventL = new DbEvents(EventType.MinDetailEvent, EventAction.LibraryModified, _currentUser.UserName, "",
                            string.Format(ControllerStrings.ObjectEventDetails, library.Name, library.Version, library.Id)); break;
                }
                result = _eventController.Add(eventL);
                foreach (var eachEvent in sampleEvents)
                {
                    result = _eventController.Add(eachEvent);    //If there is any issue with the event... just assign it so it updates the result occaisonally  if the 'LastEvent' fails we still should see which fails if its not the last one
                }

                // As in Update, only the outcome of the last event Add decides whether the library
                // row is written.
                if (result)
                {
                    // The database entity is built from the library as it stands, so the
                    // signatures InsertLibraries cleared beforehand are not part of it.
                    lib = library.ToDbLibrary();
                    lib.EventId = eventL.EventId;
                    Archive(lib);
                    result = _libraryQuery.Add(lib);
                    _dbManager.Flush();
                }
                // Both resets run once the id was found free, whether or not saving succeeded.
                IsDirty = false;
                CurrentComment = string.Empty;
            }
            return result;
        }

        public bool Delete(Library library)
        {
            // The delete event is logged only after the stored row is removed; when the removal
            // fails, nothing is logged or flushed and IsDirty keeps its value.
            var result = _libraryQuery.Delete(library.Id);
            if (result)
            {
                var eventL = new DbEvents(EventType.MinDetailEvent, EventAction.LibraryDeleted, _currentUser.UserName, "", string.Format(ControllerStrings.ObjectEventDetails, library.Name, library.Version, library.Id));
                result = _eventController.Add(eventL);
                _dbManager.Flush();
                IsDirty = false;
            }
            return result;
        }

        public bool CanSignLevelOne()
        {
            // Any user whose group id is zero or above may sign at level one; without a current
            // user, nothing here allows signing.
            return _currentUser != null && _currentUser.GroupId >= 0;
        }

        public bool CanSignLevelTwo()
        {
            // Level two also needs a group id below the numeric value of UserGroups.RoutineUser.
            return CanSignLevelOne() && _currentUser.GroupId < (int)UserGroups.RoutineUser;
        }

        public bool CanWithdrawSignatures()
        {
            return CanSignLevelTwo();
        }

        public bool CanDelete()
        {
            // Uses the same rule as CanSignLevelTwo.
            return CanSignLevelOne() && _currentUser.GroupId < (int)UserGroups.RoutineUser;
        }

        /// <summary>
        /// Logs a free-form event under the current user, with the caller's device serial number in
        /// place of the empty string the other events pass.
        /// </summary>
        public bool AddEvent(EventType eventType, EventAction eventAction, string deviceSerialNum, string details)
        {
            var eventL = new DbEvents(eventType, eventAction, _currentUser.UserName, deviceSerialNum, details);
            return _eventController.Add(eventL);
        }

        public bool Export(List<LibraryAdapter> libraries, bool compliance)
        {
            var result = false;
            try
            {
                // A single library goes through ExportLibrary, which opens its own dialog; two or
                // more share one dialog here.
                if (libraries.Count == 1)
                {
                    var library = libraries.First().Library;
                    result = ExportLibrary(library, compliance);
                }
                else
                {
                    // Compliance mode offers only the protected format; otherwise plain JSON is a
                    // second choice, and the extension the user picks is reused for every file
                    // written.
                    var dlg = new Microsoft.Win32.SaveFileDialog
                    {
                        Filter = compliance ? "Protected Library (.lrmp)|*.lrmp" : "Protected Library (.lrmp)|*.lrmp|Library (.json)|*.json",
                        Title = DataTypesStrings.Export,
                        InitialDirectory = Path.GetDirectoryName(RecordHandler.LastSaveFilePath),
                        FileName = string.Format("{0}({1})_Library_{2}", libraries[0].Library.Name, libraries[0].Library.Version, DateTime.Now.ToString("MM-dd-yyyy_hh-mm-ss")),
                        OverwritePrompt = true
                    };

                    // A cancelled dialog returns true with nothing written.
                    if (dlg.ShowDialog().Value)
                    {
                        ERR err = new ERR(false);
                        // Only the directory and extension of the chosen name are used; each
                        // library is written under its own name in that directory, built from its
                        // name, version and the current time.
                        RecordHandler.LastSaveFilePath = dlg.FileName; //save the last save/load directory

                        foreach (var libraryThatNeedsReplaced in libraries)
                        {
                            var lib = _libraryQuery.Get(libraryThatNeedsReplaced.Library.Id);
                            // Signatures are reloaded from the stored library, so the exported
                            // file carries the signatures saved in the database rather than any
                            // held on the adapter.
                            libraryThatNeedsReplaced.Library.LevelOneSignatures = lib.LevelOneSignatures.Select(x => x.ToBaseSignature()).ToList();
                            libraryThatNeedsReplaced.Library.LevelTwoSignatures = lib.LevelTwoSignatures.Select(x => x.ToBaseSignature()).ToList();

                            err = _rh.Export(libraryThatNeedsReplaced.Library, Path.Combine(Path.GetDirectoryName(dlg.FileName), string.Format("{0}({1})_Library_{2}{3}", libraryThatNeedsReplaced.Library.Name, libraryThatNeedsReplaced.Library.Version, DateTime.Now.ToString("MM-dd-yyyy_hh-mm-ss"), Path.GetExtension(dlg.FileName))));
                            if (err != null)
                            {
                                var eventL = new DbEvents(EventType.MinDetailEvent, EventAction.LibraryExported, _currentUser.UserName, string.Empty, string.Format(ControllerStrings.ObjectEventDetails, libraryThatNeedsReplaced.Library.Name, libraryThatNeedsReplaced.Library.Version, libraryThatNeedsReplaced.Library.Id));
                                // The result reflects only the last library written, and becomes
                                // true only if its event was logged and its export reported no
                                // error.
                                result = _eventController.Add(eventL) && !err.IsAnError;
                            }
                        }
                    }
                    else
                        result = true;
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged and the method returns whatever result held at that
                // point, false unless an earlier library succeeded.
                SystemLogger.Exception(_logger, "Error exporting Library", ex);
            }
            return result;
        }

        public bool ExportLibrary(Library library, bool compliance)
        {
            var result = false;
            try
            {
                // As in the multi-library path, the stored signatures replace those on the passed
                // library, which the caller also sees.
                var lib = _libraryQuery.Get(library.Id);
                library.LevelOneSignatures = lib.LevelOneSignatures.Select(x => x.ToBaseSignature()).ToList();
                library.LevelTwoSignatures = lib.LevelTwoSignatures.Select(x => x.ToBaseSignature()).ToList();

                var exportSuccessful = _rh.Export(library, compliance,
                                           string.Format("{0}({1})_Library_{2}", library.Name, library.Version, DateTime.Now.ToString("MM-dd-yyyy_hh-mm-ss")), compliance ? "Protected Library (.lrmp)|*.lrmp" : "Protected Library (.lrmp)|*.lrmp|Library (.json)|*.json");
                // The record handler returns a nullable result: null for a cancelled dialog, which
                // counts as success, true for a written file, and false, which leaves result false
                // with no event.
                if (exportSuccessful == null)                                       //empty export file name returned null (happens if cancel pressed)
                {
                    result = true;
                }
                else if (exportSuccessful.Value)                                    //export successful
                {
                    var eventL = new DbEvents(EventType.MinDetailEvent, EventAction.LibraryExported, _currentUser.UserName, string.Empty, string.Format(ControllerStrings.ObjectEventDetails, library.Name, library.Version, library.Id));
                    result = _eventController.Add(eventL);
                }
            }
            catch (Exception ex)
            {
                SystemLogger.Exception(_logger, "Error exporting a Library", ex);
            }
            return result;
        }


        /// <summary>
        /// Opens an import dialog and returns the libraries read together with an error record; a
        /// cancel or a failure returns an empty list. In compliance mode only the protected format
        /// is accepted; otherwise JSON and the other library extension are accepted too.
        /// </summary>
        public Tuple<List<Library>, ERR> Import(bool compliance)
        {
            var libraries = new List<Library>();
            var err = new ERR(false);
            try
            {
                var result = _rh.ImportList<Library>(compliance, compliance ? "Protected Library (.lrmp)|*.lrmp" : "Library (.lrmp;.json;.lrm)|*.lrmp;*.json;*.lrm");
                if (result.Item2 == null)            //null, means no error occurred but cancel was pressed, don't return an error
                {
                    err.IsAnError = false;
                }
                else if (result.Item2.Value)         //only deserialize if successful
                {
                    libraries = result.Item1;
                    // A library read with an empty id is given a new Guid so it can be stored as a
                    // distinct library; one with an id keeps it, which InsertLibraries then checks
                    // against stored libraries.
                    libraries.ForEach(x => { x.Id = x.Id == Guid.Empty ? Guid.NewGuid() : x.Id; });
                }
                else
                {
                    err.IsAnError = true;
                    err.ErrorMessage = ControllerStrings.IMPORT_ERROR_INCORRECTFILE;
                }
            }
            catch (Exception ex)
            {
                // On an exception the error record is returned as it was constructed, alongside
                // the empty list.
                SystemLogger.Exception(_logger, "Error importing a Library", ex);
            }
            return new Tuple<List<Library>, ERR>(libraries, err);
        }

        /// <summary>
        /// Does the Actual Insertion of Libraries.  if Error occurs returns results with ERR instance set to true and error message.
        /// </summary>
        public Tuple<List<Library>, ERR> InsertLibraries(Tuple<List<Library>, ERR> results)
        {
            // Takes the output of Import, so it expects a non-null tuple whose error record it
            // updates in place.
            try
            {
                if (results.Item1 != null)
                {
                    foreach (var library in results.Item1)
                    {
                        // A library whose id is already live is skipped; each such library
                        // overwrites ErrorMessage, so only the last name found is reported.
                        if (LibraryExists(library.Id))
                        {
                            results.Item2.IsAnError = true;
                            results.Item2.ErrorMessage = string.Format(ControllerStrings.IMPORT_LIBRARYEXISTS, library.Name);
                        }
                        else
                        {
                            // A version already present in the archive is moved past the highest
                            // archived one: with archived versions 1, 2 and 5, importing version 2
                            // finds 5 >= 2 and becomes version 6.
                            if (LibraryInArchive(library.Id, library.Version))
                            {
                                var versionH = GetHighestVersion(library.Id) + 1; //increment to next version available
                                library.Version = versionH;
                            }

                            // The imported signatures are copied aside and removed from the
                            // library, so Create stores it unsigned; they are then added back as
                            // signature rows of their own.
                            var newLevelOne = new List<BaseSignature>(library.LevelOneSignatures);
                            var newLevelTwo = new List<BaseSignature>(library.LevelTwoSignatures);
                            library.LevelOneSignatures.Clear();
                            library.LevelTwoSignatures.Clear();

                            var created = Create(library, EventAction.ImportLibrary);
                            // IsAnError is combined with OR, so one failed library marks the whole
                            // import as failed while the others are still inserted.
                            results.Item2.IsAnError |= !created;
                            if (created)
                            {
                                // The row Create has just added is reloaded so the signatures can
                                // be attached to it.
                                var dbLibrary = _libraryQuery.Get(library.Id);
                                foreach (var sig in newLevelOne)
                                {
                                    // Each imported signature keeps its original id, time, level,
                                    // event id, user, reason, comment, signed hash and RSA
                                    // parameters.
                                    var dbSig = new DbLibraryLevelOneSignature
                                                                    {
                                                                        SignatureId = sig.SignatureId,
                                                                        Created = sig.Created,
                                                                        Level = sig.Level,
                                                                        EventId = sig.EventId,
                                                                        User = sig.User,
                                                                        UserName = sig.UserName,
                                                                        Reason = sig.Reason,
                                                                        Comment = sig.Comment,
                                                                        SignedHashValue = sig.SignedHashValue,
                                                                        RsaXmlParameters = sig.RsaXmlParameters
                                                                    };

                                    // A signature is attached to the library only after its own
                                    // row was saved.
                                    if (_libSignatureQuery.AddLevelOne(dbSig))
                                    {
                                        dbLibrary.LevelOneSignatures.Add(dbSig);
                                    }
                                }
                                foreach (var sig in newLevelTwo)
                                {
                                    var dbSig = new DbLibraryLevelTwoSignature
                                    {
                                        SignatureId = sig.SignatureId,
                                        Created = sig.Created,
                                        Level = sig.Level,
                                        EventId = sig.EventId,
                                        User = sig.User,
                                        UserName = sig.UserName,
                                        Reason = sig.Reason,
                                        Comment = sig.Comment,
                                        SignedHashValue = sig.SignedHashValue,
                                        RsaXmlParameters = sig.RsaXmlParameters
                                    };

                                    if (_libSignatureQuery.AddLevelTwo(dbSig))
                                    {
                                        dbLibrary.LevelTwoSignatures.Add(dbSig);
                                    }
                                }
                                // ResultTable is set to the sample count as text, matching what
                                // Update stores.
                                dbLibrary.ResultTable = library.Samples.Count.ToString();
                                results.Item2.IsAnError |= !_libraryQuery.SaveFlush(dbLibrary);
                            }
                        }
                    }
                    // Runs once after the loop, whether or not any library was inserted.
                    ComplianceController.Singleton().FlushSession();
                }
            }
            catch (Exception ex)
            {
                SystemLogger.Exception(_logger, "Error importing a Library", ex);
                // The exception is logged and the whole result is marked as failed.
                results.Item2.IsAnError = true;
            }
            return results;
        }

        public bool LibraryExists(Guid libraryGuid)
        {
            return _libraryQuery.Exists(libraryGuid);
        }

        public bool LibraryInArchive(Guid libGuid, int libVersion)
        {
            // True when any archived copy of this id has the given version or a higher one, not
            // only an exact match.
            return _libraryQuery.GetAllArchivedById(libGuid).Where(archiveLib => archiveLib.Version >= libVersion).Any();
        }

        public void ApplySignature(string UserName, string Reason, string Comment, Guid libGuid, SecureString password, int level, MessageWindows messageWindows)
        {
            // The user id is derived from the user name, and the password is passed on as its hash
            // rather than as the secure string.
            var userGuid = Sha1Key.GuidFromString(UserName);
            var ret = SignaturesController.ValidateUserForSigningLibrary(UserName, libGuid, Sha1Key.GetHash(password), level);
            if (ret.Successful)
            {
                // Load replaces CurrentLibrary with a fresh copy, so the signature covers the
                // stored state rather than any unsaved edits.
                var lib = Load(libGuid);
                var user = ComplianceController.Singleton().UsersController.GetUser(userGuid);
                SignLibrary(lib, level, Reason, Comment, user);
                // Cleared after signing whether SignLibrary succeeded or not; on a failed check a
                // message is shown and nothing changes.
                IsDirty = false;
            }
            else
            {
                messageWindows.CymenexMessageOkay(WpfDialogStrings.Info, ret.Message, "");
            }
        }

        public void WithdrawSignatures(string UserName, string Reason, string Comment, Guid libGuid, SecureString password, MessageWindows messageWindows)
        {
            var userGuid = Sha1Key.GuidFromString(UserName);
            // The check returns the user record on success and null on failure; a null leads to
            // the invalid credentials message.
            var user = SignaturesController.ValidateUserToWithdrawSignatures(userGuid, Sha1Key.GetHash(password));
            if (user != null)
            {
                if (!WithdrawAllSignatures(libGuid, user, Reason, Comment))
                {
                    messageWindows.CymenexMessageOkay(ComplianceWpfStrings.Info, ComplianceWpfStrings.WithdrawFailed, "");
                }
                IsDirty = false;
            }
            else
            {
                messageWindows.CymenexMessageOkay(ComplianceWpfStrings.Info, ComplianceWpfStrings.InvalidCredentials, "");
            }
        }

        /// <summary>
        /// Only levels 1 and 2 are handled; any other level returns false without signing. Both
        /// levels sign the SHA-1 key hash of the library serialized to JSON, using the signing
        /// user's RSA parameters.
        /// </summary>
        public bool SignLibrary(LibraryAdapter lib, int level, string reason, string comment, DbUser user)
        {
            var result = false;
            switch (level)
            {
                case 1:
                    {
                        var signedData = Rsa.SignData(Sha1Key.ComputeHash(JsonTools.Serialize(lib.Library)), user.RsaXmlParameters);
                        result = SignLevelOne(lib, reason, comment, user, signedData);
                    }
                    break;

                case 2:
                    {
                        var signedData = Rsa.SignData(Sha1Key.ComputeHash(JsonTools.Serialize(lib.Library)), user.RsaXmlParameters);
                        result = SignLevelTwo(lib, reason, comment, user, signedData);
                    }
                    break;
            }
            return result;
        }

        private bool SignLevelOne(LibraryAdapter lib, string reason, string comment, DbUser user, byte[] signedHashValue)
        {
            var result = false;

            // The event is built first so that its EventId can be stored on the signature that
            // refers to it.
            var eventL = new DbEvents(EventType.MinDetailEvent, EventAction.LibrarySigned, user.UserName, string.Empty, string.Format(ControllerStrings.ObjectSigned, lib.Library.Name, reason, comment, lib.Library.Version, lib.Library.Id));
            // Only the public part of the user's RSA parameters is stored with the signature.
            var newSig = new DbLibraryLevelOneSignature(eventL.EventId, user.UserId, user.UserName, reason, comment, signedHashValue, Rsa.GetPublicProperties(user.RsaXmlParameters));
            var existingLib = _libraryQuery.Get(lib.Library.Id);

            // The signature row is added only if the event was saved; then the signature is
            // attached to the stored library and that library is saved.
            if (_eventController.Add(eventL) && _libSignatureQuery.AddLevelOne(newSig))
            {
                existingLib.LevelOneSignatures.Add(newSig);
                result = _libraryQuery.SaveFlush(existingLib);
                _dbManager.Flush();
            }
            return result;
        }

        private bool SignLevelTwo(LibraryAdapter lib, string reason, string comment, DbUser user, byte[] signedHashValue)
        {
            var result = false;

            // Same sequence as SignLevelOne, but with the level-two event action and signature
            // type.
            var eventL = new DbEvents(EventType.MinDetailEvent, EventAction.LibraryLevel2Signed, user.UserName, string.Empty, string.Format(ControllerStrings.ObjectSigned, lib.Library.Name, reason, comment, lib.Library.Version, lib.Library.Id));
            var newSig = new DbLibraryLevelTwoSignature(eventL.EventId, user.UserId, user.UserName, reason, comment, signedHashValue, Rsa.GetPublicProperties(user.RsaXmlParameters));
            var existingLib = _libraryQuery.Get(lib.Library.Id);

            if (_eventController.Add(eventL) && _libSignatureQuery.AddLevelTwo(newSig))
            {
                existingLib.LevelTwoSignatures.Add(newSig);
                result = _libraryQuery.SaveFlush(existingLib);
                _dbManager.Flush();
            }
            return result;
        }

        /// <summary>
        /// Removes every signature of both levels from a library, logging one withdrawal event per
        /// signature; returns false if any save or signature removal fails.
        /// </summary>
        public bool WithdrawAllSignatures(Guid libGuid, DbUser user, string reason, string comment)
        {
            var rc = true;
            var lib = _libraryQuery.Get(libGuid);

            // The lists are copied first because the loops below remove items from the library's
            // own collections while walking through them.
            var listToRemove1 = new List<DbLibraryLevelOneSignature>(lib.LevelOneSignatures);
            var listToRemove2 = new List<DbLibraryLevelTwoSignature>(lib.LevelTwoSignatures);

            foreach (var eachSignature in listToRemove1)
            {
                if (lib.LevelOneSignatures.Remove(eachSignature))
                {
                    // The event text records the withdrawer's reason and comment alongside the
                    // withdrawn signature's level, time, signer, reason and comment.
                    if (_eventController.Add(new DbEvents(EventType.MinDetailEvent, EventAction.LibrarySigWithdrawn, user.UserName, string.Empty, string.Format(ControllerStrings.ObjectSigWithdraw, lib.Name, reason, comment, eachSignature.Level, new GlobalDateTime(eachSignature.Created), eachSignature.UserName, eachSignature.Reason, eachSignature.Comment))))
                    {
                        // If the event cannot be saved, the signature stays removed from the
                        // in-memory collection but its row is not deleted, and rc is not affected.
                        rc &= _libraryQuery.SaveFlush(lib);
                        rc &= _libSignatureQuery.RemoveLevelOne(eachSignature);
                    }
                }
            }
            foreach (var eachSignature in listToRemove2)
            {
                if (lib.LevelTwoSignatures.Remove(eachSignature))
                {
                    if (_eventController.Add(new DbEvents(EventType.MinDetailEvent, EventAction.LibrarySigWithdrawn, user.UserName, string.Empty, string.Format(ControllerStrings.ObjectSigWithdraw, lib.Name, reason, comment, eachSignature.Level, new GlobalDateTime(eachSignature.Created), eachSignature.UserName, eachSignature.Reason, eachSignature.Comment))))
                    {
                        rc &= _libraryQuery.SaveFlush(lib);
                        rc &= _libSignatureQuery.RemoveLevelTwo(eachSignature);
                    }
                }
            }
            return rc;
        }


        public List<DbBaseSignature> GetAllSignatures(Guid libGuid)
        {
            var lib = _libraryQuery.Get(libGuid);
            // Level-one signatures come first in the returned list, followed by level-two
            // signatures.
            var tempSig = new List<DbBaseSignature>(lib.LevelOneSignatures);
            tempSig.AddRange(new List<DbBaseSignature>(lib.LevelTwoSignatures));
            return tempSig;
        }

        public List<DbArchiveLibrary> GetAllArchived()
        {
            // Archived entries are sorted by name, so different versions of one library can appear
            // side by side in any order relative to each other.
            return _libraryQuery.GetAllArchived().OrderBy(x => x.Name).ToList();
        }

        public int GetHighestVersion(Guid libraryGuid)
        {
            // Returns the largest archived version for this id; with no archived entries, Last
            // throws InvalidOperationException.
            return _libraryQuery.GetAllArchivedById(libraryGuid).OrderBy(x => x.Version).Last().Version;
        }

        /// <summary>
        /// Restores an archived copy as a new version. A live library that carries any signatures
        /// blocks the revert and returns false.
        /// </summary>
        public bool Revert(DbArchiveLibrary archiveDbLib)
        {
            var result = true;

            // The archived JSON supplies the full library, including its id.
            var library = JsonTools.Deserialize<Library>(archiveDbLib.Json);
            var liveLibrary = _libraryQuery.Get(library.Id);
            if (liveLibrary != null)
            {
                if (!liveLibrary.LevelOneSignatures.Any() && !liveLibrary.LevelTwoSignatures.Any())
                {
                    // The restored copy takes the next version after the live one, so reverting to
                    // archive version 2 while version 4 is live creates version 5.
                    library.Version = liveLibrary.Version + 1;
                    // The live row is deleted first because Create only adds a library whose id is
                    // not already stored.
                    _libraryQuery.Delete(library.Id);
                    result = Create(library, EventAction.LibraryReverted, archiveDbLib.Version);
                }
                else
                {
                    result = false;
                }
            }
            else
            {
                // With no live library, the next version follows the highest archived one instead.
                library.Version = GetHighestVersion(library.Id) + 1;
                result = Create(library, EventAction.LibraryReverted, archiveDbLib.Version);
            }

            // Cleared here too, because the signed branch returns without reaching Create, which
            // would otherwise have cleared it.
            CurrentComment = string.Empty;

            return result;
        }
    }

}
//End Namespace Controllers
