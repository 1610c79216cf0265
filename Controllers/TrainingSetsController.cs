/*
 * Manages training-set libraries for the UI. It loads stored DbTraining rows as LibraryAdapter
 * objects and edits their sample lists in memory, marking IsDirty. It creates, updates, deletes,
 * archives and reverts versions, writing an audit event for each change through the
 * EventController. It applies and withdraws level-one and level-two RSA signatures, exports and
 * imports training-set files through RecordHandler, and builds a p-value model. CurrentComment is
 * shared state: callers set it before Update, Create, Revert or Archive, and Update, Create and
 * Revert clear it. Import only reads files; InsertLibraries must be called with its result to
 * store them.
 */
using Microsoft.Win32;
using IxbeRo.DataTypes;
using Torratra.Common;
using Torratra.Compliance.ORM.VirtualObjects;
using Torratra.Compliance.Resources;
using Torratra.Compliance.Sql;
using Torratra.Compliance.SQL;
using Torratra.DataTypes;
using Torratra.DataTypes.Library;
using Torratra.DataTypes.Sample;
using Sample = Torratra.DataTypes.Sample.Sample;
using Torratra.DataTypes.Signatures;
using Torratra.DataTypes.VirtualObjects;
using Torratra.DataTypes.VirtualObjects.Signatures;
using Torratra.Records;
using Torratra.Processing.PValuePredictionModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using WpfComponents;
using WpfComponents.WpfStrings;

namespace Controllers
{
    public class TrainingSetsController : ILibraryController
    {
        /// <summary>
        /// Source name passed to SystemLogger.Exception by every catch block in this class.
        /// </summary>
        private const string _logger = "Controllers.TrainingSetsController";

        public ThreadedEvent<EventArgs> RefreshEvent = new ThreadedEvent<EventArgs>();

        private readonly DatabaseManager _dbManager;
        private readonly EventController _eventController;
        private readonly TrainingQuery _trainingQuery;
        private readonly TrainingSignatureQuery _trainingSignatureQuery;
        private readonly DbUser _currentUser;
        /// <summary>
        /// Static, so one model controller is shared by all instances; GeneratePValueModel creates
        /// it on first use.
        /// </summary>
        private static PValueModelController _pValueModelController;
        private string _currentComment;
        /// <summary>
        /// Performs the file dialogs, export and import of libraries to and from training-set
        /// files.
        /// </summary>
        private RecordHandler _rh;

        /// <summary>
        /// Takes the training and signature queries from dbManager. The controller starts with an
        /// empty comment, no current library, ForceReload true and IsDirty false.
        /// </summary>
        public TrainingSetsController(DatabaseManager dbManager, EventController eventController,
                                      DbUser currentUser, SignaturesController signaturesController)
        {
            _dbManager = dbManager;
            _eventController = eventController;
            _trainingQuery = _dbManager.TrainingQuery;
            _trainingSignatureQuery = _dbManager.TrainingSignatureQuery;
            _currentUser = currentUser;
            SignaturesController = signaturesController;
            _rh = new RecordHandler();
            CurrentComment = string.Empty;
            CurrentLibrary = null;
            ForceReload = true;
            IsDirty = false;
        }

        #region "Public Var"

        /// <summary>
        /// Set true by AddSample and RemoveSample when the in-memory sample list changes. Cleared
        /// by Load, Update, Create, successful Delete, successful ApplySignature and
        /// WithdrawSignatures.
        /// </summary>
        public bool IsDirty { get; set; }

        public bool ForceReload { get; set; }

        public LibraryAdapter CurrentLibrary { get; set; }

        public int PreferedTab { get; set; }

        public Guid LastSample { get; set; }

        public SignaturesController SignaturesController { get; set; }

        /// <summary>
        /// Pending user comment. Update and Create put it into event details for
        /// TrainingSetChangeComment, Create and Revert use it for reverts, and Archive passes it to
        /// ArchiveTraining. Update, Create and Revert reset it to empty.
        /// </summary>
        public string CurrentComment
        {
            get
            {
                return _currentComment;
            }
            set
            {
                _currentComment = value;
            }
        }

        #endregion

        #region "Load Methods"

        /// <summary>
        /// Loads all Databse Training Libraries, and Converts them into a list of Library Adapters
        /// </summary>
        /// <returns></returns>
        public List<LibraryAdapter> LoadAll()
        {
            //Load All Database Training
            List<DbTraining> dbTrainings = _trainingQuery.GetAll();

            List<LibraryAdapter> libAdapters = new List<LibraryAdapter>();

            // Each stored row is paired with the user Guids of its level-one and level-two
            // signatures. Here the adapter is built from the DbTraining itself, while Load passes
            // dbTraining.ToLibrary().
            foreach (DbTraining trainings in dbTrainings)
            {
                List<Guid> levelOneSigatoryUserGuids = trainings.LevelOneSignatures.Select(x => x.User).ToList();
                List<Guid> levelTwoSigatoryUserGuids = trainings.LevelTwoSignatures.Select(x => x.User).ToList();
                libAdapters.Add(new LibraryAdapter(trainings, levelOneSigatoryUserGuids, levelTwoSigatoryUserGuids));
            }

            return libAdapters;
        }

        /// <summary>
        /// Loads a Library Adapater JSON Database Object with a given ID, sets IsDirty to false.
        /// </summary>
        /// <param name="trainGuid"></param>
        /// <returns></returns>
        public LibraryAdapter Load(Guid trainGuid)
        {
            // IsDirty is reset before the read. The row returned by Get is used without a null
            // check, so trainGuid must name an existing training set.
            IsDirty = false;
            //Load Database Library
            DbTraining dbTraining = _trainingQuery.Get(trainGuid);

            List<Guid> levelOneSigatoryUserGuids = dbTraining.LevelOneSignatures.Select(x => x.User).ToList();
            List<Guid> levelTwoSigatoryUserGuids = dbTraining.LevelTwoSignatures.Select(x => x.User).ToList();

            //Return Lirbary Adapter Transformation            
            return new LibraryAdapter(dbTraining.ToLibrary(), levelOneSigatoryUserGuids, levelTwoSigatoryUserGuids);
        }

        #endregion

        /// <summary>
        /// Adds the sample only if no entry with the same SampleId is present. It returns the new
        /// LibrarySample, or null for a duplicate. It only changes the library in memory; nothing
        /// is saved until Update or Create.
        /// </summary>
        public LibrarySample AddSample(Library library, Sample sample)
        {
            LibrarySample ret = null;
            if (!library.Samples.Any(n => n.SampleId.Equals(sample.SampleId)))
            {
                ret = new LibrarySample(sample);
                library.Samples.Add(ret);
                IsDirty = true;
            }

            return ret;
        }

        /// <summary>
        /// Replaces Samples with a filtered copy, so every entry with that SampleId is dropped, not
        /// just the first one. Returns whether any entry matched. IsDirty is set only on a match.
        /// </summary>
        public bool RemoveSample(Library library, Guid sample)
        {
            var ret = library.Samples.Any(n => n.SampleId.Equals(sample));
            if (ret)
            {
                library.Samples = library.Samples.Where(n => !n.SampleId.Equals(sample)).ToList();
                IsDirty = true;
            }

            return ret;
        }

        #region "ICrudLibraryController Methods"

        /// <summary>
        /// Archives a given DbTrainingSet with a new event ID.
        /// </summary>
        /// <param name="train"></param>
        /// <returns></returns>
        public bool Archive(DbTraining train)
        {
            // A null train returns false. Otherwise the row is archived under its current EventId
            // together with CurrentComment, then the session is flushed. Update and Create set
            // EventId before they call this.
            bool ret = false;
            if (train != null)
            {
                DbEvents e = new DbEvents(EventType.System, EventAction.TrainingSetArchive, _currentUser.UserName, string.Empty, string.Format(ControllerStrings.ObjectEventDetails, train.Name, train.Version, train.TrainingId));
                ret = _trainingQuery.ArchiveTraining(train, train.EventId, CurrentComment);
                _dbManager.Flush();
            }
            return ret;
        }

        /// <summary>
        /// Updates a Database Training Object
        /// </summary>
        /// <param name="library"></param>
        /// <param name="action"></param>
        /// <returns></returns>
        public bool Update(Library library, EventAction action)
        {
            // Works only on a training set that already exists. For an unknown id it returns false
            // and leaves CurrentComment and IsDirty unchanged. The stored JSON is deserialized so
            // its sample list can be compared with the edited one by SampleId.
            bool result = false;
            var dbLib = _trainingQuery.Get(library.Id);
            if (dbLib != null)
            {
                var existingSamples = dbLib.Json.Deserialize<Library>().Samples;
                List<DbEvents> dbEvents = new List<DbEvents>();

                //removals, happens first, special case due to incorrectly updated events.
                foreach (var existingSample in existingSamples.Where(existingSample => !library.Samples.Any(newSample => newSample.SampleId.Equals(existingSample.SampleId))).ToList())
                {
                    // Each stored sample that is missing from the edited library gets a deletion
                    // event. The details quote library.Version + 1, so a library at version 3 is
                    // reported as version 4.
                    dbEvents.Add(new DbEvents(EventType.System, EventAction.TrainingSampleEdit, _currentUser.UserName, "", string.Format(ControllerStrings.TRAINING_SAMPLE_DELETED, library.Name, library.Version + 1, existingSample.Name, existingSample.SampleId.ToString())));
                }

                //additions
                foreach (var newSample in library.Samples.Where(existingSample => !existingSamples.Any(newSample => newSample.SampleId.Equals(existingSample.SampleId))).ToList())
                {
                    // Each edited-library sample that is not in the stored set gets an addition
                    // event, also quoting version + 1.
                    dbEvents.Add(new DbEvents(EventType.System, EventAction.TrainingSampleAdd, _currentUser.UserName, "", string.Format(ControllerStrings.TRAINING_SAMPLE_ADDED, library.Name, library.Version + 1, newSample.Name, newSample.SampleId.ToString())));
                }

                // The model JSON is copied first. SyncLibrary then copies the rest of the library
                // onto the row, and its return value replaces dbLib.
                dbLib.ModelJson = library.TrainingSetModel;
                dbLib = dbLib.SyncLibrary(library);

                DbEvents e;

                // The action chooses the main event. TrainingSetChangeComment is logged as
                // TrainingSetEdit with CurrentComment in the details. TrainingSetEdit is logged as
                // itself. Any other action is logged as TrainingSetModify.
                switch (action)
                {
                    case EventAction.TrainingSetChangeComment:
                        e = new DbEvents(EventType.System, EventAction.TrainingSetEdit, _currentUser.UserName, "", string.Format(ControllerStrings.ObjectEventDetailsComment, library.Name, library.Version, CurrentComment, library.Id));
                        break;

                    case EventAction.TrainingSetEdit:
                        e = new DbEvents(EventType.System, EventAction.TrainingSetEdit, _currentUser.UserName, "", string.Format(ControllerStrings.ObjectEventDetails, library.Name, library.Version, library.Id));
                        break;

                    default:
                        e = new DbEvents(EventType.System, EventAction.TrainingSetModify, _currentUser.UserName, "", string.Format(ControllerStrings.ObjectEventDetails, library.Name, library.Version, library.Id));
                        break;
                }

                // The main event is added first, then each sample event. Each Add overwrites
                // result, so result ends as the outcome of the last Add in the sequence.
                result = _eventController.Add(e);

                foreach (var change in dbEvents)
                {
                    result = _eventController.Add(change);
                }

                // The row takes the main event's id, is passed to Archive, then saved. The save
                // outcome becomes the return value. Comment and IsDirty are cleared whether or not
                // the save happened.
                if (result)
                {
                    dbLib.EventId = e.EventId;
                    Archive(dbLib);
                    result = _trainingQuery.SaveFlush(dbLib);
                    _dbManager.Flush();
                }
                CurrentComment = string.Empty;
                IsDirty = false;
            }
            return result;
        }

        /// <summary>
        /// Creates a DbTraining item with the JSON being the Library transformation
        /// </summary>
        /// <param name="library"></param>
        /// <param name="action"></param>
        /// <returns></returns>
        public bool Create(Library library, EventAction action, int oldVersion = 0)
        {
            // Works only when no row with this id exists; otherwise it returns false and changes
            // nothing. Every sample is logged as added, quoting library.Version itself rather than
            // version + 1.
            bool result = false;
            var dbLib = _trainingQuery.Get(library.Id);
            if (dbLib == null)
            {
                List<DbEvents> dbEvents = new List<DbEvents>();
                foreach (var sample in library.Samples)
                {
                    dbEvents.Add(new DbEvents(EventType.System, EventAction.TrainingSampleAdd, _currentUser.UserName, "", string.Format(ControllerStrings.TRAINING_SAMPLE_ADDED, library.Name, library.Version, sample.Name, sample.SampleId)));
                }

                DbEvents e;
                // Maps the caller's action to the logged action. ChangeComment, Create and
                // AlgorithmTrigger log TrainingSetCreate. Edit and AlgorithmTriggerModify log
                // TrainingSetEdit. Revert and Import log themselves. Anything else logs
                // TrainingSetModify.
                switch (action)
                {
                    case EventAction.TrainingSetChangeComment:
                        e = new DbEvents(EventType.System, EventAction.TrainingSetCreate, _currentUser.UserName, "", string.Format(ControllerStrings.ObjectEventDetailsComment, library.Name, library.Version, CurrentComment, library.Id));
                        break;

                    case EventAction.TrainingSetCreate:
                    case EventAction.AlgorithmTrigger:
                        e = new DbEvents(EventType.System, EventAction.TrainingSetCreate, _currentUser.UserName, "", string.Format(ControllerStrings.ObjectEventDetails, library.Name, library.Version, library.Id));
                        break;

                    case EventAction.TrainingSetEdit:
                    case EventAction.AlgorithmTriggerModify:
                        e = new DbEvents(EventType.System, EventAction.TrainingSetEdit, _currentUser.UserName, "", string.Format(ControllerStrings.ObjectEventDetails, library.Name, library.Version, library.Id));
                        break;

                    case EventAction.TrainingSetRevert:
                        {
                            // A revert event always records oldVersion. The comment variant is
                            // used only when CurrentComment is non-empty.
                            if (string.IsNullOrEmpty(CurrentComment))
                            {
                                e = new DbEvents(EventType.System, EventAction.TrainingSetRevert, _currentUser.UserName, "", string.Format(ControllerStrings.ObjectRevertEventDetails, library.Name, library.Version, library.Id, oldVersion));
                            }
                            else
                            {
                                e = new DbEvents(EventType.System, EventAction.TrainingSetRevert, _currentUser.UserName, "", string.Format(ControllerStrings.ObjectRevertEventDetailsComment, library.Name, library.Version, CurrentComment, library.Id, oldVersion));
                            }
                            break;
                        }

                    case EventAction.TrainingSetImport:
                        e = new DbEvents(EventType.System, EventAction.TrainingSetImport, _currentUser.UserName, "", string.Format(ControllerStrings.ObjectEventDetails, library.Name, library.Version, library.Id));
                        break;

                    default:
                        e = new DbEvents(EventType.System, EventAction.TrainingSetModify, _currentUser.UserName, "", string.Format(ControllerStrings.ObjectEventDetails, library.Name, library.Version, library.Id));
                        break;
                }

                result = _eventController.Add(e);

                foreach (var change in dbEvents)
                {
                    result = _eventController.Add(change);
                }

                // The new row is built from the library and given the model JSON and the main
                // event id. It is passed to Archive before being added, then the session is
                // flushed.
                if (result)
                {
                    dbLib = library.ToDbTraining();
                    dbLib.ModelJson = library.TrainingSetModel;
                    dbLib.EventId = e.EventId;
                    Archive(dbLib);
                    result = _trainingQuery.Add(dbLib);
                    _dbManager.Flush();
                }
                CurrentComment = string.Empty;
                IsDirty = false;
            }
            return result;
        }

        /// <summary>
        /// Deletes a given library. creates an event.
        /// </summary>
        /// <param name="library"></param>
        /// <returns></returns>
        public bool Delete(Library library)
        {
            // The row is deleted first. The delete event is written, and IsDirty cleared, only
            // when the delete succeeds. The event Add then decides the return value.
            bool result = _trainingQuery.Delete(library.Id);
            if (result)
            {
                DbEvents e = new DbEvents(EventType.System, EventAction.TrainingSetDelete, _currentUser.UserName, "", string.Format(ControllerStrings.ObjectEventDetails, library.Name, library.Version, library.Id));
                result = _eventController.Add(e);
                _dbManager.Flush();
                IsDirty = false;
            }
            return result;
        }

        #endregion

        #region SignLibrary

        /// <summary>
        /// Checks if a user can sign level one: User is not Viewer
        /// </summary>
        /// <returns></returns>
        public bool CanSignLevelOne()
        {
            // A null user or a negative GroupId is refused. Any GroupId of zero or more may sign
            // level one.
            return (_currentUser != null && _currentUser.GroupId >= 0);
        }

        /// <summary>
        /// Checks if user can sign level two: User is not Viewer or Supervised
        /// </summary>
        /// <returns></returns>
        public bool CanSignLevelTwo()
        {
            // Also requires GroupId strictly below the value of UserGroups.RoutineUser, so
            // RoutineUser and any higher group id are refused.
            return CanSignLevelOne() && (_currentUser.GroupId < (int)UserGroups.RoutineUser);
        }

        /// <summary>
        /// Checks if user can withdraw signatures
        /// </summary>
        /// <returns></returns>
        public bool CanWithdrawSignatures()
        {
            // Uses the same rule as level-two signing.
            return CanSignLevelTwo();
        }

        /// <summary>
        ///  Checks if user can delete : Required User is not supervised, nor viewer
        /// </summary>
        /// <returns></returns>
        public bool CanDelete()
        {
            // Uses the same condition as CanSignLevelTwo.
            return CanSignLevelOne() && (_currentUser.GroupId < (int)UserGroups.RoutineUser);
        }

        #endregion

        #region PValue Model

        public List<DbTraining> GetAllDbTrainings()
        {
            return _trainingQuery.GetAll();
        }

        public ModelResult GeneratePValueModel(Library library)
        {
            // Default result with a value of 0, a failed pass and no samples. It is returned as is
            // when model generation throws.
            var returnModelResult = new ModelResult(0f, false, new List<ISample>());

            try
            {
                if (_pValueModelController == null)
                {
                    _pValueModelController = new PValueModelController();
                }

                // Each library sample is copied to a new Sample carrying only SampleId, Name and
                // Intensities. The user name comes from the ComplianceController singleton, not
                // from _currentUser.
                returnModelResult = _pValueModelController.GeneratePValueModel(library.Name, ComplianceController.Singleton().CurrentUser.UserName, library.Samples.Select(n => new Sample() { SampleId = n.SampleId, Name = n.Name, Intensities = n.Intensities }).ToList());
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed, so callers see only a result with Pass
                // false.
                SystemLogger.Exception(_logger, "Error generating P-Value Model", ex);
                returnModelResult.Pass = false;
            }

            return returnModelResult;
        }

        #endregion

        #region "External Events"

        /// <summary>
        /// Logs an arbitrary event under the current user's name and returns the Add outcome.
        /// </summary>
        public bool AddEvent(EventType eventType, EventAction eventAction, string deviceSerialNum, string details)
        {
            var e = new DbEvents(eventType, eventAction, _currentUser.UserName, deviceSerialNum, details);
            return _eventController.Add(e);
        }

        #endregion

        #region Records

        /// <summary>
        /// A single library goes through ExportLibrary and its own dialog. For several libraries,
        /// one save dialog picks the folder and extension, and each library is written there under
        /// its own name. For example, choosing out\x.trmp writes A(2)_TrainingSet_&lt;time&gt;.trmp
        /// for library A version 2.
        /// </summary>
        public bool Export(List<LibraryAdapter> libraries, bool compliance)
        {
            bool result = false;
            try
            {
                if (libraries.Count == 1)
                {
                    result = ExportLibrary(libraries.First().Library, compliance);
                }
                else
                {
                    // With compliance on, only the protected .trmp format is offered; otherwise
                    // plain .json is also available. The dialog opens in the folder of the last
                    // saved path.
                    SaveFileDialog s = new SaveFileDialog()
                    {
                        Filter = compliance ? "Protected Training Set (.trmp)|*.trmp" : "Protected Training Set (.trmp)|*.trmp|Training Set (.json)|*.json",
                        Title = DataTypesStrings.Export,
                        InitialDirectory = Path.GetDirectoryName(RecordHandler.LastSaveFilePath),
                        FileName = $"{libraries[0].Library.Name}({libraries[0].Library.Version})_TrainingSet_{DateTime.Now.ToString("MM-dd-yyyy_hh-mm-ss")}",
                        OverwritePrompt = true
                    };

                    if ((bool)s.ShowDialog())
                    {
                        ERR exportResults = new ERR(false);
                        // Remembers the chosen path so the next dialog opens in the same folder.
                        RecordHandler.LastSaveFilePath = s.FileName;
                        foreach (var lib in libraries)
                        {
                            // Signatures are reloaded from the database onto the in-memory
                            // library, so the file carries the signatures currently stored.
                            var dbLib = _trainingQuery.Get(lib.Library.Id);
                            lib.Library.LevelOneSignatures = dbLib.LevelOneSignatures.Select(x => x.ToBaseSignature()).ToList();
                            lib.Library.LevelTwoSignatures = dbLib.LevelTwoSignatures.Select(x => x.ToBaseSignature()).ToList();
                            exportResults = _rh.Export(lib.Library, System.IO.Path.Combine(Path.GetDirectoryName(s.FileName), $"{lib.Library.Name}({lib.Library.Version})_TrainingSet_{DateTime.Now.ToString("MM-dd-yyyy_hh-mm-ss")}{Path.GetExtension(s.FileName)}"));
                            if (exportResults != null)
                            {
                                DbEvents e = new DbEvents(EventType.System, EventAction.TrainingSetExport, _currentUser.UserName, string.Empty, string.Format(ControllerStrings.ObjectEventDetails, lib.Library.Name, lib.Library.Version, lib.Library.Id));
                                // Success needs both the event write and an export without error.
                                // Each library overwrites result, so the last library with a
                                // non-null export result decides it.
                                result = _eventController.Add(e) && !exportResults.IsAnError;
                            }
                        }
                    }
                    else
                    {
                        // Cancelling the dialog counts as success.
                        result = true;
                    }
                }
            }
            catch (Exception ex)
            {
                SystemLogger.Exception(_logger, "Error exporting Samples", ex);
            }

            return result;
        }

        /// <summary>
        /// Reloads the stored signatures onto the library, then RecordHandler shows its own dialog
        /// and writes the file.
        /// </summary>
        public bool ExportLibrary(Library library, bool compliance)
        {
            bool result = false;
            try
            {
                var dbLib = _trainingQuery.Get(library.Id);
                library.LevelOneSignatures = dbLib.LevelOneSignatures.Select(x => x.ToBaseSignature()).ToList();
                library.LevelTwoSignatures = dbLib.LevelTwoSignatures.Select(x => x.ToBaseSignature()).ToList();
                var exportResults = _rh.Export(library, compliance, $"{library.Name}({library.Version})_TrainingSet_{DateTime.Now.ToString("MM-dd-yyyy_hh-mm-ss")}", compliance ? "Protected TrainingSet (.trmp)|*.trmp" : "Protected TrainingSet (.trmp)|*.trmp|TrainingSet (.json)|*.json");

                // A null export result is reported as success without an event. When Value is true
                // an export event is logged. When Value is false the method returns false.
                if (exportResults == null)
                {
                    result = true;
                }
                else if (exportResults.Value)
                {
                    DbEvents e = new DbEvents(EventType.System, EventAction.TrainingSetExport, _currentUser.UserName, string.Empty, string.Format(ControllerStrings.ObjectEventDetails, library.Name, library.Version, library.Id));
                    result = _eventController.Add(e);
                }
            }
            catch (Exception ex)
            {
                SystemLogger.Exception(_logger, "Error exporting a Training Set", ex);
            }

            return result;
        }

        /// <summary>
        /// Reads libraries from file without touching the database. Item2 is a nullable flag. Null
        /// returns an empty list with no error. True returns the libraries. False returns an empty
        /// list and an incorrect-file error. An exception is logged and leaves the default empty
        /// list and ERR.
        /// </summary>
        public Tuple<List<Library>, ERR> Import(bool compliance)
        {
            List<Library> libraries = new List<Library>();
            ERR result = new ERR(false);
            try
            {
                var importResults = _rh.ImportList<Library>(compliance, compliance ? "Protected Training Set (.trmp)|*.trmp" : "Training Set (.trmp;.json)|*.trmp;*.json");
                if (importResults.Item2 == null)
                {
                    result.IsAnError = false;
                }
                else if ((bool)importResults.Item2)
                {
                    libraries = importResults.Item1;
                    // Gives a fresh Guid to any imported library whose Id is empty, so it cannot
                    // collide on the empty id.
                    libraries.ForEach(x => x.Id = x.Id == Guid.Empty ? Guid.NewGuid() : x.Id);
                }
                else
                {
                    result.IsAnError = true;
                    result.ErrorMessage = ControllerStrings.IMPORT_ERROR_INCORRECTFILE;
                }
            }
            catch (Exception ex)
            {
                SystemLogger.Exception(_logger, "Error exporting a TrainingSet", ex);
            }
            return new Tuple<List<Library>, ERR>(libraries, result);
        }

        /// <summary>
        /// Stores imported libraries one by one. A library whose id already exists is skipped, and
        /// the error message names it; a later skipped library replaces that message. Failures
        /// accumulate through the OR into IsAnError. Any exception marks the whole result as an
        /// error.
        /// </summary>
        public Tuple<List<Library>, ERR> InsertLibraries(Tuple<List<Library>, ERR> results)
        {
            try
            {
                if (results.Item1 != null)
                {
                    foreach (Library library in results.Item1)
                    {
                        if (LibraryExists(library.Id))
                        {
                            results.Item2.IsAnError = true;
                            results.Item2.ErrorMessage = string.Format(ControllerStrings.IMPORT_TRAININGSET_EXISTS, library.Name);
                        }
                        else
                        {
                            // Handles case where training set exists in archive, but has the same version as the one importing
                            if (TrainingSetInArchive(library.Id, library.Version))
                            {
                                // Moves the import above the archive. For example, archived
                                // versions 1, 2 and 3 with an import at version 2 give version 4.
                                library.Version = GetHighestVersion(library.Id) + 1;
                            }

                            // Copies are taken because Clear empties the library's own lists. The
                            // row is then created without signatures, and they are re-added
                            // afterwards as database rows that keep their original ids, hashes and
                            // keys.
                            List<BaseSignature> oldSignaturesLevelOne = new List<BaseSignature>(library.LevelOneSignatures);
                            List<BaseSignature> oldSignaturesLevelTwo = new List<BaseSignature>(library.LevelTwoSignatures);

                            library.LevelOneSignatures.Clear();
                            library.LevelTwoSignatures.Clear();

                            bool created = Create(library, EventAction.TrainingSetImport);
                            results.Item2.IsAnError |= !created;

                            if (created)
                            {
                                // Reloads the row that Create just added so the signature rows can
                                // be attached to it.
                                DbTraining dbLibrary = _trainingQuery.Get(library.Id);
                                foreach (BaseSignature sigLevelOne in oldSignaturesLevelOne)
                                {
                                    DbTrainingLevelOneSignature sigDbLevelOne = new DbTrainingLevelOneSignature()
                                    {
                                        SignatureId = sigLevelOne.SignatureId,
                                        Created = sigLevelOne.Created,
                                        Level = sigLevelOne.Level,
                                        EventId = sigLevelOne.EventId,
                                        User = sigLevelOne.User,
                                        UserName = sigLevelOne.UserName,
                                        Reason = sigLevelOne.Reason,
                                        Comment = sigLevelOne.Comment,
                                        SignedHashValue = sigLevelOne.SignedHashValue,
                                        RsaXmlParameters = sigLevelOne.RsaXmlParameters,
                                    };

                                    // A signature is attached to the training only if the
                                    // signature query accepted the row.
                                    if (_trainingSignatureQuery.AddLevelOne(sigDbLevelOne))
                                    {
                                        dbLibrary.LevelOneSignatures.Add(sigDbLevelOne);
                                    }
                                }

                                foreach (BaseSignature sigLevelTwo in oldSignaturesLevelTwo)
                                {
                                    DbTrainingLevelTwoSignature sigDbLevelTwo = new DbTrainingLevelTwoSignature()
                                    {
                                        SignatureId = sigLevelTwo.SignatureId,
                                        Created = sigLevelTwo.Created,
                                        Level = sigLevelTwo.Level,
                                        EventId = sigLevelTwo.EventId,
                                        User = sigLevelTwo.User,
                                        UserName = sigLevelTwo.UserName,
                                        Reason = sigLevelTwo.Reason,
                                        Comment = sigLevelTwo.Comment,
                                        SignedHashValue = sigLevelTwo.SignedHashValue,
                                        RsaXmlParameters = sigLevelTwo.RsaXmlParameters,
                                    };

                                    if (_trainingSignatureQuery.AddLevelTwo(sigDbLevelTwo))
                                    {
                                        dbLibrary.LevelTwoSignatures.Add(sigDbLevelTwo);
                                    }
                                }

                                // The save outcome of the signature changes also feeds IsAnError.
                                results.Item2.IsAnError |= !_trainingQuery.SaveFlush(dbLibrary);
                            }
                        }
                    }
                    // The session is flushed once, after every library has been processed.
                    ComplianceController.Singleton().FlushSession();
                }
            }
            catch (Exception ex)
            {
                SystemLogger.Exception(_logger, "Error importing a TrainingSet", ex);
                results.Item2.IsAnError = true;
            }
            return results;
        }

        #endregion

        #region Import / Export Helpers        

        public bool LibraryExists(Guid libraryGuid)
        {
            return _trainingQuery.Exists(libraryGuid);
        }

        public bool TrainingSetInArchive(Guid libGuid, int libVersion)
        {
            // True when any archived copy of this id has a version equal to or above libVersion.
            // For example, archived versions 1 and 2 with an import at version 2 give true; an
            // import at version 3 gives false.
            return _trainingQuery.GetAllArchivedById(libGuid).Where(archiveLib => archiveLib.Version >= libVersion).Any();
        }

        #endregion

        #region Signatures

        /// <summary>
        /// The signer's id is derived from the typed user name, and the password hash is checked
        /// for this training set and level. On success the library is reloaded from the database
        /// before signing, so the signature covers the stored content. On failure the validation
        /// message is shown.
        /// </summary>
        public void ApplySignature(string UserName, string Reason, string Comment, Guid libGuid, System.Security.SecureString password, int level, MessageWindows messageWindows)
        {
            Guid signatoryuserId = Sha1Key.GuidFromString(UserName);
            var r = SignaturesController.ValidateUserForSigningTraining(UserName, libGuid, Sha1Key.GetHash(password), level);
            if (r.Successful)
            {
                LibraryAdapter lib = Load(libGuid);
                DbUser user = ComplianceController.Singleton().UsersController.GetUser(signatoryuserId);
                SignTraining(lib, level, Reason, Comment, user);
                IsDirty = false;
            }
            else
            {
                messageWindows.CymenexMessageOkay(WpfDialogStrings.Info, r.Message, "");
            }
        }

        /// <summary>
        /// The signer is validated by the id derived from the user name and the password hash. A
        /// failed withdrawal and invalid credentials each show their own message. IsDirty is
        /// cleared after any attempt with a valid user.
        /// </summary>
        public void WithdrawSignatures(string UserName, string Reason, string Comment, Guid libGuid, System.Security.SecureString password, MessageWindows messageWindows)
        {
            Guid signatoryUserId = Sha1Key.GuidFromString(UserName);
            DbUser sigUser = SignaturesController.ValidateUserToWithdrawSignatures(signatoryUserId, Sha1Key.GetHash(password));
            if (sigUser != null)
            {
                var withDrawSuccess = WithdrawAllSignatures(libGuid, sigUser, Reason, Comment);
                IsDirty = false;
                if (!withDrawSuccess)
                {
                    messageWindows.CymenexMessageOkay(ComplianceWpfStrings.Info, ComplianceWpfStrings.WithdrawFailed, "");
                }
            }
            else
            {
                messageWindows.CymenexMessageOkay(ComplianceWpfStrings.Info, ComplianceWpfStrings.InvalidCredentials, "");
            }
        }

        /// <summary>
        /// The library is serialized to JSON, hashed, and the hash is signed with the user's RSA
        /// parameters. A level other than 1 or 2 signs nothing and returns false.
        /// </summary>
        public bool SignTraining(LibraryAdapter lib, int level, string reason, string comment, DbUser user)
        {
            bool ret = false;
            switch (level)
            {
                case 1:
                    {
                        var librarySignedHashValue = Rsa.SignData(JsonTools.Serialize<Library>(lib.Library).ComputeHash(), user.RsaXmlParameters);
                        ret = SignLevelOne(lib, reason, comment, user, librarySignedHashValue);
                        break;
                    }
                case 2:
                    {
                        var librarySignedHashValue = Rsa.SignData(JsonTools.Serialize<Library>(lib.Library).ComputeHash(), user.RsaXmlParameters);
                        ret = SignLevelTwo(lib, reason, comment, user, librarySignedHashValue);
                        break;
                    }
            }



            return ret;
        }

        /// <summary>
        /// The event is created first so the signature can carry its EventId. Only the public part
        /// of the user's RSA parameters is stored. The signature joins the training row only if
        /// both the event and the signature insert succeed.
        /// </summary>
        private bool SignLevelOne(LibraryAdapter lib, string reason, string comment, DbUser user, byte[] signedHashValue)
        {
            bool ret = false;
            DbEvents e = new DbEvents(EventType.System, EventAction.TrainingSignLevel1Approve, user.UserName, string.Empty, string.Format(ControllerStrings.ObjectSigned, lib.Library.Name, reason, comment, lib.Library.Version, lib.Library.Id));
            DbTrainingLevelOneSignature sigDataTrainingLevelOne = new DbTrainingLevelOneSignature(e.EventId, user.UserId, user.UserName, reason, comment, signedHashValue, user.RsaXmlParameters.GetPublicProperties());
            DbTraining dbLibrary = _trainingQuery.Get(lib.Library.Id);
            if (_eventController.Add(e) && _trainingSignatureQuery.AddLevelOne(sigDataTrainingLevelOne))
            {
                dbLibrary.LevelOneSignatures.Add(sigDataTrainingLevelOne);
                ret = _trainingQuery.SaveFlush(dbLibrary);
                _dbManager.Flush();
            }
            return ret;
        }

        /// <summary>
        /// Same sequence as SignLevelOne, using the level-two event, signature type and query.
        /// </summary>
        private bool SignLevelTwo(LibraryAdapter lib, string reason, string comment, DbUser user, byte[] signedHashValue)
        {
            bool ret = false;
            DbEvents e = new DbEvents(EventType.System, EventAction.TrainingSignLevel2Approve, user.UserName, string.Empty, string.Format(ControllerStrings.ObjectSigned, lib.Library.Name, reason, comment, lib.Library.Version, lib.Library.Id));
            DbTrainingLevelTwoSignature sigDataTrainingLevelTwo = new DbTrainingLevelTwoSignature(e.EventId, user.UserId, user.UserName, reason, comment, signedHashValue, user.RsaXmlParameters.GetPublicProperties());
            DbTraining dbLibrary = _trainingQuery.Get(lib.Library.Id);

            if (_eventController.Add(e) && _trainingSignatureQuery.AddLevelTwo(sigDataTrainingLevelTwo))
            {
                dbLibrary.LevelTwoSignatures.Add(sigDataTrainingLevelTwo);
                ret = _trainingQuery.SaveFlush(dbLibrary);
                _dbManager.Flush();
            }
            return ret;
        }

        /// <summary>
        /// Iterates over copies because the loop removes from the training's own collections. Each
        /// signature is saved and its row deleted only after it has been removed from the
        /// collection and its withdrawal event logged. ret ANDs those outcomes, so a training with
        /// no signatures returns true.
        /// </summary>
        public bool WithdrawAllSignatures(Guid libGuid, DbUser user, string reason, string comment)
        {
            bool ret = true;
            DbTraining dbLibrary = _trainingQuery.Get(libGuid);

            // Remove LevelOne Signatures
            List<DbTrainingLevelOneSignature> levelOneSigs = new List<DbTrainingLevelOneSignature>(dbLibrary.LevelOneSignatures);
            foreach (var sig in levelOneSigs)
            {
                // The withdrawal event records the signature's level, creation time, signer,
                // reason and comment together with the withdrawer's reason and comment.
                if (dbLibrary.LevelOneSignatures.Remove(sig) && _eventController.Add(new DbEvents(EventType.System, EventAction.TrainingSignatureWithdraw, user.UserName, string.Empty, string.Format(ControllerStrings.ObjectSigWithdraw, dbLibrary.Name, reason, comment, sig.Level, new GlobalDateTime(sig.Created), sig.UserName, sig.Reason, sig.Comment))))
                {
                    ret &= _trainingQuery.SaveFlush(dbLibrary);
                    ret &= _trainingSignatureQuery.RemoveLevelOne(sig);
                }
            }

            // Remove LevelTwo Signatures
            List<DbTrainingLevelTwoSignature> levelTwoSigs = new List<DbTrainingLevelTwoSignature>(dbLibrary.LevelTwoSignatures);
            foreach (var sig in levelTwoSigs)
            {
                if (dbLibrary.LevelTwoSignatures.Remove(sig) && _eventController.Add(new DbEvents(EventType.System, EventAction.TrainingSignatureWithdraw, user.UserName, string.Empty, string.Format(ControllerStrings.ObjectSigWithdraw, dbLibrary.Name, reason, comment, sig.Level, new GlobalDateTime(sig.Created), sig.UserName, sig.Reason, sig.Comment))))
                {
                    // Save and row deletion for level two follow the same order as for level one.
                    ret &= _trainingQuery.SaveFlush(dbLibrary);
                    ret &= _trainingSignatureQuery.RemoveLevelTwo(sig);
                }
            }

            return ret;
        }

        #endregion

        #region Archive

        /// <summary>
        /// Gets all Signatures associated with a library
        /// </summary>
        /// <param name="libGuid"></param>
        /// <returns></returns>
        public List<DbBaseSignature> GetAllSignatures(Guid libGuid)
        {
            // Level-one signatures come first in the returned list, then level-two.
            DbTraining dbTraining = _trainingQuery.Get(libGuid);
            List<DbBaseSignature> signatures = new List<DbBaseSignature>(dbTraining.LevelOneSignatures);
            signatures.AddRange(new List<DbBaseSignature>(dbTraining.LevelTwoSignatures));
            return signatures;
        }

        public List<DbArchiveTraining> GetAllArchived()
        {
            // Archived trainings are returned sorted by name.
            return _trainingQuery.GetAllArchived().OrderBy(x => x.Name).ToList();
        }

        public int GetHighestVersion(Guid libraryGuid)
        {
            // Returns the largest archived version; versions 1, 3 and 2 give 3. When no archived
            // rows exist for the id, Last throws InvalidOperationException.
            return _trainingQuery.GetAllArchivedById(libraryGuid).OrderBy(x => x.Version).Last().Version;
        }

        /// <summary>
        /// Reverts a given DbArchiveTraining: Requires: No Signature History
        /// if no signatures are present, adds a new lib with the Archvie Training JSON to DbTraining, increments the version by 1 +latest
        /// </summary>
        /// <param name="archiveDbLib"></param>
        /// <returns></returns>
        public bool Revert(DbArchiveTraining archiveDbLib)
        {
            // Restores an archived version as a new live version.
            bool ret = true;
            Library deserializedArchive = archiveDbLib.Json.Deserialize<Library>();
            DbTraining dbLib = _trainingQuery.Get(deserializedArchive.Id);

            if (dbLib != null)
            {
                // A live row that has any signature blocks the revert; the method returns false
                // and changes nothing except clearing the comment.
                if (!dbLib.LevelOneSignatures.Any() && !dbLib.LevelTwoSignatures.Any())
                {
                    // The live row is deleted before Create, because Create refuses an id that
                    // already exists. For example, live version 5 reverted to archive version 2
                    // becomes version 6, and the event records the old version 2.
                    deserializedArchive.Version = dbLib.Version + 1;
                    _trainingQuery.Delete(deserializedArchive.Id);
                    ret = Create(deserializedArchive, EventAction.TrainingSetRevert, archiveDbLib.Version);
                }
                else
                {
                    ret = false;
                }
            }
            else
            {
                // With no live row, the new version follows the highest archived one.
                deserializedArchive.Version = GetHighestVersion(deserializedArchive.Id) + 1;
                ret = Create(deserializedArchive, EventAction.TrainingSetRevert, archiveDbLib.Version);
            }

            CurrentComment = string.Empty;
            return ret;
        }

        #endregion
    }
}
