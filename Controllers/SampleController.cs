/*
 * Manages stored spectral samples for a compliance workflow: creating, editing, deleting, loading,
 * versioning, signing, withdrawing signatures, importing and exporting them. Each change first
 * records an audit event through the event controller and only touches the sample tables once that
 * event is added, so stored changes are paired with an event. Versions come from the archive:
 * GetHighestVersion takes the largest archived version, and each save, edit or revert writes the
 * next one, passing the record to ArchiveSample before storing it. SaveComment is one-shot shared
 * state that the next save or edit folds into its event text and then clears, and CurrentUser must
 * be set before any call that logs an event under the user's name. Import and export go through a
 * RecordHandler and a file dialog, and imported signatures are re-attached only after the unsigned
 * sample has been saved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.IO;
using Microsoft.Win32;
using Torratra.Common;
using Torratra.Compliance.ORM.VirtualObjects;
using Torratra.Compliance.Resources;
using Torratra.Compliance.Sql;
using Torratra.DataTypes;
using Torratra.DataTypes.Records;
using Torratra.DataTypes.Sample;
using Torratra.DataTypes.Signatures;
using Torratra.DataTypes.VirtualObjects;
using Torratra.DataTypes.VirtualObjects.Signatures;
using Torratra.Records;

namespace Controllers
{
    /// <summary>
    /// Builds on SpectrumRecordBase, which supplies AsText, the text form of a Sample that is
    /// stored as Json, archived and hashed for signing; Save and Load override its members.
    /// </summary>
    public class SampleController : SpectrumRecordBase
    {
        #region Private variables

        /// <summary>
        /// Log source for the import and export methods; the load and signature methods log under
        /// Logger, which holds the same text.
        /// </summary>
        private const string _logger = "Controllers.SampleController";
        /// <summary>
        /// Reads and writes sample rows and their archive; every lookup in this class goes through
        /// Get by sample id, which returns null for an unknown id, as SampleExists relies on.
        /// </summary>
        private readonly SampleQuery _sampleQuery;
        /// <summary>
        /// Stores signature rows apart from the sample; a signature row is added here before it is
        /// attached to the sample's in-memory signature collection.
        /// </summary>
        private readonly SampleSignatureQuery _sampleSignatureQuery;
        /// <summary>
        /// Records the audit event that must succeed before any save, edit, delete, signature or
        /// export is counted as done.
        /// </summary>
        private readonly EventController _eventController;
        private SignaturesController _sigController;
        /// <summary>
        /// Performs the file-level import and export of samples, including the dialogs in
        /// ExportSample and ImportSamples.
        /// </summary>
        private RecordHandler _rh;
        /// <summary>
        /// Comment for the next save or edit only; EditSample and Save clear it after use, so
        /// callers set it just before calling them.
        /// </summary>
        private string _saveComment;
        #endregion

        #region Logger properties

        private readonly string Logger = "Controllers.SampleController";

        #endregion

        public ThreadedEvent<TypedEventArgs<object>> RefreshEvent =
            new ThreadedEvent<TypedEventArgs<object>>();

        # region RaisedEvents
        public EventSource SamplesImporting = new EventSource();
        #endregion

        public SampleController(SampleQuery sampleQuery, SampleSignatureQuery sampleSignatureQuery, EventController eventController, SignaturesController signaturesController)
        {
            _sampleQuery = sampleQuery;
            _sampleSignatureQuery = sampleSignatureQuery;
            _eventController = eventController;
            _sigController = signaturesController;
            _rh = new RecordHandler();
            // Starts empty so the first save or edit uses the event format without a comment.
            SaveComment = string.Empty;
        }

        /// <summary>
        /// Must be set before EditSample, DeleteSample, Save and the IsVelvivel export path, since
        /// each reads CurrentUser.UserName when building its event.
        /// </summary>
        public DbUser CurrentUser { get; set; }
        public string SaveComment
        {
            get { return _saveComment; }
            set { _saveComment = value; }
        }

        #region CRUD

        /// <summary>
        /// Updates an existing sample row in place: logs an edit event, then rewrites the stored
        /// Json, name, version and modified time. Returns false without touching the row when the
        /// event cannot be added.
        /// </summary>
        public bool EditSample(Sample sample)
        {
            var result = false;
            DbEvents dbEvents;
            // The comment variant of the event text carries SaveComment; both variants state
            // sample.Version + 1 as the version being written.
            if (string.IsNullOrEmpty(SaveComment))
            {
                dbEvents = new DbEvents(EventType.Sample, EventAction.SampleEdited, CurrentUser.UserName,
                    sample.SampleSpectrometerData.SerialNumber,
                    string.Format(ControllerStrings.ObjectEventDetails, sample.Name, sample.Version + 1,
                        sample.SampleId));
            }
            else
            {
                dbEvents = new DbEvents(EventType.Sample, EventAction.SampleEdited, CurrentUser.UserName,
                    sample.SampleSpectrometerData.SerialNumber,
                    string.Format(ControllerStrings.ObjectEventDetailsComment, sample.Name, sample.Version + 1,
                        SaveComment, sample.SampleId));
            }

            // The event is added first so its EventId can be passed to ArchiveSample and the edit
            // is never stored without an audit entry.
            if (_eventController.Add(dbEvents))
            {
                var dbSample = _sampleQuery.Get(sample.SampleId);
                // The sample object gets the new version before AsText runs, so the Json stored in
                // the row carries the same version as the row itself; with archived versions 1 to
                // 3 both become 4.
                sample.Version = GetHighestVersion(dbSample.SampleId) + 1;
                dbSample.Json = AsText(sample);
                dbSample.Name = sample.Name;
                dbSample.Version = GetHighestVersion(dbSample.SampleId) + 1;
                dbSample.Modified = sample.ComplianceMetaData.LastModified;
                // The record is archived with the new version, the event id and the comment before
                // SaveFlush writes the updated row.
                _sampleQuery.ArchiveSample(dbSample, dbEvents.EventId, SaveComment);
                result = _sampleQuery.SaveFlush(dbSample);
            }

            // Cleared whether or not the edit was stored, so a comment is never carried into a
            // later call.
            SaveComment = string.Empty;
            return result;
        }

        /// <summary>
        /// Logs a delete event and removes the stored row only if the event is added; returns false
        /// when either step fails.
        /// </summary>
        public bool DeleteSample(Sample sample)
        {
            var bSpectrumRemoved = false;
            var dbEvents = new DbEvents(EventType.Sample, EventAction.SampleDeleted, CurrentUser.UserName,
                sample.SampleSpectrometerData.SerialNumber,
                string.Format(ControllerStrings.ObjectEventDetails, sample.Name, sample.Version, sample.SampleId));
            if (_eventController.Add(dbEvents))
            {
                bSpectrumRemoved = RemoveSample(sample);
            }

            return bSpectrumRemoved;
        }

        /// <summary>
        /// Deletes the current row without logging an event; DeleteSample logs before calling it
        /// and Revert uses it to clear the row before re-saving an old version.
        /// </summary>
        private bool RemoveSample(Sample sample)
        {
            var dbSample = _sampleQuery.Get(sample.SampleId);
            return _sampleQuery.Delete(dbSample);
        }

        /// <summary>
        /// Stores a new sample row, choosing the event by mode: import takes precedence over
        /// revert, and plain saves use the saved event. Returns false when the event is not added
        /// or the insert fails.
        /// </summary>
        public override bool Save(Sample sample, bool isImport = false, bool isRevert = false, int oldVersion = 0)
        {
            bool result = false;
            DbEvents dbEvents;
            // Import events never include SaveComment; revert events add oldVersion, the archived
            // version being restored, to the event text.
            if (isImport)
            {
                dbEvents = new DbEvents(EventType.Sample, EventAction.SampleImported, CurrentUser.UserName,
                    sample.SampleSpectrometerData.SerialNumber,
                    string.Format(ControllerStrings.ObjectEventDetails, sample.Name, sample.Version, sample.SampleId));
            }
            else if (isRevert)
            {
                if (string.IsNullOrEmpty(SaveComment))
                {
                    dbEvents = new DbEvents(EventType.Sample, EventAction.SampleGetOldVersion, CurrentUser.UserName,
                        sample.SampleSpectrometerData.SerialNumber,
                        string.Format(ControllerStrings.ObjectRevertEventDetails, sample.Name, sample.Version, sample.SampleId, oldVersion));
                }
                else
                {
                    dbEvents = new DbEvents(EventType.Sample, EventAction.SampleGetOldVersion, CurrentUser.UserName,
                        sample.SampleSpectrometerData.SerialNumber,
                        string.Format(ControllerStrings.ObjectRevertEventDetailsComment, sample.Name, sample.Version, SaveComment,
                            sample.SampleId, oldVersion));
                }
            }
            else
            {
                if (string.IsNullOrEmpty(SaveComment))
                {
                    dbEvents = new DbEvents(EventType.Sample, EventAction.SampleSaved, CurrentUser.UserName,
                        sample.SampleSpectrometerData.SerialNumber,
                        string.Format(ControllerStrings.ObjectEventDetails, sample.Name, sample.Version,
                            sample.SampleId));
                }
                else
                {
                    dbEvents = new DbEvents(EventType.Sample, EventAction.SampleSaved, CurrentUser.UserName,
                        sample.SampleSpectrometerData.SerialNumber,
                        string.Format(ControllerStrings.ObjectEventDetailsComment, sample.Name, sample.Version,
                            SaveComment, sample.SampleId));
                }
            }
            
            // Nothing is written unless the event is recorded, and the new row is tied to that
            // event by dbEvents.EventId.
            if (_eventController.Add(dbEvents))
            {
                var keyText = AsText(sample);
                // Created comes from the sample's compliance metadata, not the time of this call,
                // and the spectrometer serial number is stored alongside for lookups.
                var dbSample = new DbSample(
                    dbEvents.EventId,
                    sample.SampleId,
                    sample.Name,
                    keyText,
                    new GlobalDateTime(sample.ComplianceMetaData.Created),
                    sample.SampleSpectrometerData.SerialNumber);

                // Add minimal information to database used for searching/reporting
                var sampleResults = new SampleResults();
                sampleResults.PValueResult = sample.PValueResult;
                // Only the listed fields of each result are kept, so the ResultTable Json stays
                // small compared with the full sample Json.
                sampleResults.Results = sample.Results
                    .Select(x => new SampleResultBrief
                    {
                        Name = x.Name,
                        SourceLibraryName = x.SourceLibraryName,
                        SourceLibraryGuid = x.SourceLibraryGuid,
                        ResultScore = x.ResultScore,
                        ResultDetails = x.ResultDetails,
                        ResultType = x.ResultType,
                        Cas = x.Cas
                    }).ToList();
                dbSample.ResultTable = JsonTools.Serialize(sampleResults);

                // With no archived versions GetHighestVersion returns 0, so a first save is
                // version 1; with archived versions 1 and 2 the new row is version 3.
                dbSample.Version = GetHighestVersion(dbSample.SampleId) + 1;
                _sampleQuery.ArchiveSample(dbSample, dbEvents.EventId, SaveComment);

                // Imports go through Insert and all other saves through Add; the two calls are
                // kept apart here.
                if (isImport)
                {
                    result = _sampleQuery.Insert(dbSample);
                }
                else
                {
                    result = _sampleQuery.Add(dbSample);
                }
                // Cleared only when the event was recorded; if the event fails the comment stays
                // for the next call.
                SaveComment = string.Empty;
            }

            return result;
        }

        /// <summary>
        /// Returns the raw stored row, or null when the id is unknown, without building an adapter.
        /// </summary>
        public DbSample LoadDbSample(Guid sampleId)
        {
            return _sampleQuery.Get(sampleId);
        }

        /// <summary>
        /// Wraps the stored row with the user ids of its level one and level two signatures. An
        /// unknown id makes the signature lookup throw, which is logged, and null is returned.
        /// </summary>
        public override SampleAdapter Load(Guid sampleId)
        {
            SampleAdapter ad = null;
            try
            {
                DbSample dbSample = _sampleQuery.Get(sampleId);
                ad = new SampleAdapter(dbSample, dbSample.LevelOneSignatures.Select(x => x.User).ToList(), dbSample.LevelTwoSignatures.Select(x => x.User).ToList());

            }
            catch (Exception e)
            {
                SystemLogger.Exception(Logger, "Load", e);
            }

            return ad;
        }

        /// <summary>
        /// Builds an adapter for every stored sample; if anything throws, the error is logged and
        /// the adapters built so far are returned.
        /// </summary>
        public List<SampleAdapter> GetAll()
        {
            var list = new List<SampleAdapter>();

            try
            {
                var resultDatatable = _sampleQuery.GetAll();

                foreach (var dbSample in resultDatatable)
                {
                    var LevelOneSignatures = dbSample.LevelOneSignatures.Select(x => x.User).ToList();
                    var LevelTwoSignatures = dbSample.LevelTwoSignatures.Select(x => x.User).ToList();
                    list.Add(new SampleAdapter(dbSample, LevelOneSignatures, LevelTwoSignatures));
                }

            }
            catch (Exception e)
            {
                SystemLogger.Exception(Logger, "GetAll", e);
            }

            return list;
        }

        /// <summary>
        /// Archived records of all samples, sorted by name for display.
        /// </summary>
        public List<DbArchiveSample> GetAllArchived()
        {
            return _sampleQuery.GetAllArchived().OrderBy(x => x.Name).ToList();
        }

        /// <summary>
        /// Archived records of one sample in the order the query returns them; GetHighestVersion
        /// sorts them itself.
        /// </summary>
        public List<DbArchiveSample> GetAllArchivedById(Guid sampleId)
        {
            return _sampleQuery.GetAllArchivedById(sampleId).ToList();
        }
        #endregion


        #region Signatures & Withdraw



        /// <summary>
        /// Validates the signer against the sample, password hash and level, then signs at level 1
        /// or 2 and reports failures through a message window. A null adapter does nothing.
        /// </summary>
        public void ApplySignature(string UserName, string Reason, string Comment, SampleAdapter sampleAd, SecureString password, int level, WpfComponents.MessageWindows messageWindows)
        {
            if (sampleAd != null)
            {
                // The user's key is derived from the user name, and the signing methods look the
                // user up by this key.
                var userGuid = Sha1Key.GuidFromString(UserName);

                var retVal = _sigController.ValidateUserForSigningSample(UserName, sampleAd.Sample.SampleId, Sha1Key.GetHash(password), level);
                if (retVal.Successful)
                {
                    var success = false;
                    // Only levels 1 and 2 are handled; any other level leaves success false and
                    // shows the signing-failed message.
                    switch (level)
                    {
                        case 1:
                            success = SignSampleLevelOne(sampleAd.Sample, Reason, Comment, userGuid);
                            break;
                        case 2:
                            success = SignSampleLevelTwo(sampleAd.Sample, Reason, Comment, userGuid);
                            break;
                    }

                    if (!success)
                    {
                        messageWindows.CymenexMessageOkay(ComplianceWpfStrings.Info, ComplianceWpfStrings.SigningFailed,
                            "");
                    }
                }
                else
                {
                    // The validator's own message explains why signing was refused.
                    messageWindows.CymenexMessageOkay(ComplianceWpfStrings.Info, retVal.Message, "");
                }
            }
        }

        /// <summary>
        /// Checks the user's name-derived key and password hash, then removes every signature from
        /// the sample; invalid credentials and failed removals each show their own message.
        /// </summary>
        public void WithdrawSignatures(string UserName, string Reason, string Comment, SampleAdapter sampleAd, SecureString password, WpfComponents.MessageWindows messageWindows)
        {
            if (sampleAd != null)
            {
                var userGuid = Sha1Key.GuidFromString(UserName);

                var user = _sigController.ValidateUserToWithdrawSignatures(userGuid, Sha1Key.GetHash(password));
                if (user != null)
                {
                    if (!WithdrawAllSignatures(sampleAd.Sample, user, Reason, Comment))
                    {
                        messageWindows.CymenexMessageOkay(ComplianceWpfStrings.Info, ComplianceWpfStrings.WithdrawFailed,
                            "");
                    }
                }
                else
                {
                    messageWindows.CymenexMessageOkay(ComplianceWpfStrings.Info, ComplianceWpfStrings.InvalidCredentials,
                        "");
                }
            }
        }

        /// <summary>
        /// Returns level one signatures followed by level two ones as display adapters, or null
        /// when the sample is missing or an error is logged.
        /// </summary>
        public List<SignatureAdapter> GetSignatures(Guid sampleId)
        {
            List<SignatureAdapter> list = null;

            try
            {
                var dbSample = _sampleQuery.Get(sampleId);
                if (dbSample != null)
                {
                    list = dbSample.LevelOneSignatures.Select(signature => new SignatureAdapter((int)Torratra.DataTypes.Settings.SignatureLevel.Level1, signature.Created, signature.User, signature.UserName, signature.Reason, signature.Comment)).ToList();
                    list.AddRange(dbSample.LevelTwoSignatures.Select(signature => new SignatureAdapter((int)Torratra.DataTypes.Settings.SignatureLevel.Level2, signature.Created, signature.User, signature.UserName, signature.Reason, signature.Comment)));
                }
            }
            catch (Exception e)
            {
                SystemLogger.Exception(Logger, "GetSignatures", e);
            }

            return list;
        }

        /// <summary>
        /// Same order and null cases as GetSignatures, but returns the base signature form used for
        /// export.
        /// </summary>
        public List<BaseSignature> GetBaseSignatures(Guid sampleId)
        {
            List<BaseSignature> list = null;

            try
            {
                var dbSample = _sampleQuery.Get(sampleId);
                if (dbSample != null)
                {
                    list = dbSample.LevelOneSignatures.Select(signature => signature.ToBaseSignature()).ToList();
                    list.AddRange(dbSample.LevelTwoSignatures.Select(signature => signature.ToBaseSignature()));
                }
            }
            catch (Exception e)
            {
                SystemLogger.Exception(Logger, "GetSignatures", e);
            }

            return list;
        }

        /// <summary>
        /// Signs the current text of the sample with the user's RSA key and stores the signature at
        /// level one. Returns false when the compliance controller is not valid or any store step
        /// fails.
        /// </summary>
        public bool SignSampleLevelOne(Sample sample, string reason, string comment, Guid userGuid)
        {
            var result = false;
            if (ComplianceController.SingletonValid())
            {
                var user = ComplianceController.Singleton().UsersController.GetUser(userGuid);
                // The signature covers the hash of AsText(sample), so it matches only the sample
                // content as it stands at signing time.
                var signData = Rsa.SignData(Sha1Key.ComputeHash(AsText(sample)), user.RsaXmlParameters);

                var dbEvent =
                    new DbEvents(EventType.Sample, EventAction.SampleSignedLevelOne, user.UserName,
                        sample.SampleSpectrometerData.SerialNumber,
                        string.Format(ControllerStrings.ObjectSigned, sample.Name, reason, comment, sample.Version,
                            sample.SampleId));

                // The public part of the user's RSA parameters is stored with the signature so it
                // can be checked without the private key.
                var signature = new DbSampleLevelOneSignature(dbEvent.EventId, user.UserId, user.UserName, reason,
                    comment, signData, Rsa.GetPublicProperties(user.RsaXmlParameters));

                var dbSample = _sampleQuery.Get(sample.SampleId);

                // The && stops after a failed event add, so no signature row is written without
                // its event; the row is saved only when both succeed.
                if (_eventController.Add(dbEvent) && _sampleSignatureQuery.AddLevelOne(signature))
                {
                    dbSample.LevelOneSignatures.Add(signature);

                    // Marks the sample as signed at level one even if level two signatures exist.
                    dbSample.SignatureLevel = (int)Torratra.DataTypes.Settings.SignatureLevel.Level1;
                    result = _sampleQuery.SaveFlush(dbSample);
                }
            }

            return result;
        }

        /// <summary>
        /// Mirrors SignSampleLevelOne for level two, storing a level two signature row and raising
        /// the sample to level two.
        /// </summary>
        public bool SignSampleLevelTwo(Sample sample, string reason, string comment, Guid userGuid)
        {
            var result = false;
            if (ComplianceController.SingletonValid())
            {
                var user = ComplianceController.Singleton().UsersController.GetUser(userGuid);
                var signData = Rsa.SignData(Sha1Key.ComputeHash(AsText(sample)), user.RsaXmlParameters);

                var dbEvent =
                    new DbEvents(EventType.Sample, EventAction.SampleSignedLevelTwo, user.UserName,
                        sample.SampleSpectrometerData.SerialNumber,
                        string.Format(ControllerStrings.ObjectSigned, sample.Name, reason, comment, sample.Version,
                            sample.SampleId));

                var signature = new DbSampleLevelTwoSignature(dbEvent.EventId, user.UserId, user.UserName,
                    reason, comment, signData, Rsa.GetPublicProperties(user.RsaXmlParameters));

                var dbSample = _sampleQuery.Get(sample.SampleId);

                if (_eventController.Add(dbEvent) && _sampleSignatureQuery.AddLevelTwo(signature))
                {
                    dbSample.LevelTwoSignatures.Add(signature);
                    dbSample.SignatureLevel = (int)Torratra.DataTypes.Settings.SignatureLevel.Level2;
                    result = _sampleQuery.SaveFlush(dbSample);
                }
            }

            return result;
        }

        /// <summary>
        /// Removes every signature of both levels from the stored sample, logging one withdrawal
        /// event per signature, and clears the in-memory lists of the passed sample. Returns true
        /// only when every save and row removal succeeded.
        /// </summary>
        public bool WithdrawAllSignatures(Sample sample, DbUser user, string reason, string comment)
        {
            var result = true;

            var dbSample = _sampleQuery.Get(sample.SampleId);
            // The loops iterate over copies because they remove from the live collections, which
            // would otherwise throw while being enumerated.
            var levelOne = new List<DbSampleLevelOneSignature>(dbSample.LevelOneSignatures);
            var levelTwo = new List<DbSampleLevelTwoSignature>(dbSample.LevelTwoSignatures);

            foreach (var signature in levelOne)
            {
                if (dbSample.LevelOneSignatures.Remove(signature))
                {
                    // The withdrawal text keeps the removed signature's level, time, signer,
                    // reason and comment alongside the withdrawing user's reason and comment.
                    if (_eventController.Add(new DbEvents(EventType.Sample,
                        EventAction.SampleSignatureWithdrawal,
                        user.UserName,
                        sample.SampleSpectrometerData.SerialNumber,
                        string.Format(ControllerStrings.ObjectSigWithdraw, dbSample.Name, reason, comment,
                            signature.Level, new GlobalDateTime(signature.Created), signature.UserName,
                            signature.Reason, signature.Comment))))
                    {
                        dbSample.SignatureLevel = (int)Torratra.DataTypes.Settings.SignatureLevel.Level0;
                        // The &= keeps any earlier failure, so one failed save or removal makes
                        // the whole result false.
                        result &= _sampleQuery.SaveFlush(dbSample);
                        result &= _sampleSignatureQuery.RemoveLevelOne(signature);
                    }
                }
            }

            // Cleared regardless of outcome so the caller's sample no longer shows level one
            // signatures.
            sample.LevelOneSignatures.Clear();

            foreach (var signature in levelTwo)
            {
                if (dbSample.LevelTwoSignatures.Remove(signature))
                {
                    if (_eventController.Add(new DbEvents(EventType.Sample,
                        EventAction.SampleSignatureWithdrawal,
                        user.UserName,
                        sample.SampleSpectrometerData.SerialNumber,
                        string.Format(ControllerStrings.ObjectSigWithdraw, dbSample.Name, reason, comment,
                            signature.Level, new GlobalDateTime(signature.Created), signature.UserName,
                            signature.Reason, signature.Comment))))
                    {
                        dbSample.SignatureLevel = (int)Torratra.DataTypes.Settings.SignatureLevel.Level0;

                        result &= _sampleQuery.SaveFlush(dbSample);
                        result &= _sampleSignatureQuery.RemoveLevelTwo(signature);
                    }
                }
            }

            // Same clearing for level two, whatever the outcome of the loop above.
            sample.LevelTwoSignatures.Clear();

            return result;
        }


        #endregion

        #region Import/Export
        /// <summary>
        /// Reads samples from files and returns them with a status; nothing is stored here, as
        /// InsertSamples does that. Unexpected exceptions return an empty list flagged as an error.
        /// </summary>
        public Tuple<List<Sample>, ERR> ImportSamples(bool compliance)
        {
            List<Sample> results = new List<Sample>();
            var status = new ERR(false);
            try
            {
                if (GlobalParams.IsVelvivel)
                {
                    // In compliance mode only protected sample files are offered; otherwise
                    // several spectral formats are accepted.
                    var result = _rh.ImportList<Sample>(compliance, compliance
                        ? "Protected Sample (.srmp)|*.srmp"
                        : "Spectral Files (*.srmp;*.json;*.lrm;*.rmn;*.spc;*.txt;*.lib;)|*.srmp;*.json;*.lrm;*.rmn;*.RMN;*.spc;*.SPC;*.txt;*.TXT;*.lib;*.LIB;");
                    // A null flag sets no error and returns an empty list; true yields the samples
                    // and false marks an incorrect-file error.
                    if (result.Item2 != null)
                    {
                        if ((bool)result.Item2)
                        {
                            results = result.Item1;
                            // Samples without an id get a fresh one, so each sample in the list
                            // has a non-empty id for the existence check in InsertSamples.
                            results.ForEach(x => { x.SampleId = x.SampleId == Guid.Empty ? Guid.NewGuid() : x.SampleId; });
                        }
                        else
                        {
                            status.IsAnError = true;
                            status.ErrorMessage = ControllerStrings.IMPORT_ERROR_INCORRECTFILE;
                        }
                    }
                    else
                    {
                        status.IsAnError = false;
                    }
                }
                else
                {
                    // Outside IsVelvivel mode samples are read as RMN files, and status stays
                    // without error.
                    results = _rh.ImportRmnAsSample();
                }

            }
            catch (Exception e)
            {
                status.IsAnError = true;
                status.ErrorMessage = "Unhandled Exception";
                SystemLogger.Exception(_logger, "Error importing a Sample", e);
            }

            return new Tuple<List<Sample>, ERR>(results, status);
        }

        /// <summary>
        /// Stores the samples of an import result, skipping ones whose id already exists, and
        /// re-attaches their signatures. Errors go into the passed status, which is returned with
        /// the same list.
        /// </summary>
        public Tuple<List<Sample>, ERR> InsertSamples(Tuple<List<Sample>, ERR> results)
        {
            try
            {
                if (results.Item1 != null)
                {
                    foreach (var sample in results.Item1)
                    {
                        SamplesImporting.Raise();

                        // An existing sample only flags an error and the loop goes on; with
                        // several duplicates the message names the last one.
                        if (SampleExists(sample.SampleId))
                        {
                            results.Item2.IsAnError = true;
                            results.Item2.ErrorMessage = string.Format(ControllerStrings.IMPORT_SAMPLEEXISTS, sample.Name);
                        }
                        else
                        {
                            // Signatures are set aside and cleared so Save stores the sample
                            // unsigned, and then re-added as rows keeping their original signed
                            // hash, signer and RSA parameters.
                            var levelOneSignatures = new List<BaseSignature>(sample.LevelOneSignatures);
                            var levelTwoSignatures = new List<BaseSignature>(sample.LevelTwoSignatures);
                            sample.LevelOneSignatures.Clear();
                            sample.LevelTwoSignatures.Clear();
                            if (!Save(sample, true, false))
                            {
                                results.Item2.IsAnError = true;
                                results.Item2.ErrorMessage = ControllerStrings.IMPORT_ERROR_INCORRECTFILE;
                                // A failed save stops the loop, leaving later samples unstored,
                                // but the session is still flushed.
                                break;
                            }
                            else
                            {
                                // The row saved just above is loaded so the signature rows can be
                                // added to its collections.
                                var dbSample = _sampleQuery.Get(sample.SampleId);
                                foreach (var signature in levelOneSignatures)
                                {
                                    var sig = new DbSampleLevelOneSignature
                                    {
                                        SignatureId = signature.SignatureId,
                                        Created = signature.Created,
                                        Level = signature.Level,
                                        EventId = signature.EventId,
                                        User = signature.User,
                                        UserName = signature.UserName,
                                        Reason = signature.Reason,
                                        Comment = signature.Comment,
                                        SignedHashValue = signature.SignedHashValue,
                                        RsaXmlParameters = signature.RsaXmlParameters
                                    };

                                    if (_sampleSignatureQuery.AddLevelOne(sig))
                                    {
                                        dbSample.LevelOneSignatures.Add(sig);
                                        // Ends at level one unless a level two signature is added
                                        // after it, which raises the level to two.
                                        dbSample.SignatureLevel = (int)Torratra.DataTypes.Settings.SignatureLevel.Level1;
                                    }
                                }
                                foreach (var signature in levelTwoSignatures)
                                {
                                    var sig = new DbSampleLevelTwoSignature
                                    {
                                        SignatureId = signature.SignatureId,
                                        Created = signature.Created,
                                        Level = signature.Level,
                                        EventId = signature.EventId,
                                        User = signature.User,
                                        UserName = signature.UserName,
                                        Reason = signature.Reason,
                                        Comment = signature.Comment,
                                        SignedHashValue = signature.SignedHashValue,
                                        RsaXmlParameters = signature.RsaXmlParameters
                                    };

                                    if (_sampleSignatureQuery.AddLevelTwo(sig))
                                    {
                                        dbSample.LevelTwoSignatures.Add(sig);
                                        dbSample.SignatureLevel = (int)Torratra.DataTypes.Settings.SignatureLevel.Level2;
                                    }
                                }
                            }
                        }
                    }

                    // One flush after the loop writes the changed signature collections and
                    // levels, which are not saved row by row.
                    ComplianceController.Singleton().FlushSession();
                }

            }
            catch (Exception e)
            {
                // The caught error keeps whatever message was set earlier in the loop.
                results.Item2.IsAnError = true;
                SystemLogger.Exception(_logger, "Error importing a Sample", e);
            }

            return results;
        }

        /// <summary>
        /// Exports one sample through ExportSample, or several through a single save dialog whose
        /// chosen path supplies only the folder and extension. Cancelling the dialog returns true;
        /// exceptions are logged and return false.
        /// </summary>
        public bool ExportSamples(List<SampleAdapter> samples, bool compliance)
        {
            bool result = false;
            try
            {
                if (samples.Count == 1)
                {
                    result = ExportSample(samples.First(), compliance);
                }
                else
                {
                    // The suggested file name uses the first sample's name and Json version with a
                    // timestamp in 12-hour form down to hundredths of a second.
                    var saveFileDialog = new SaveFileDialog
                    {
                        FileName =
                            $"{samples[0].Sample.Name}_Sample({samples[0].Sample.JsonVersion})_{DateTime.Now.ToString("MM-dd-yyyy_hh-mm-ss-ff")}",
                        AddExtension = true,
                        Filter = compliance
                            ? "Protected Sample (.srmp)|*.srmp|CSV File (.csv)|*.csv|RMN File (.rmn)|*.rmn|SPC File (.spc)|*.spc|ASCII File (.txt)|*.txt"
                            : "Protected Sample (.srmp)|*.srmp|Sample (.json)|*.json|RMN File (.rmn)|*.rmn|SPC File (.spc)|*.spc|ASCII File (.txt)|*.txt|LIB File (.lib)|*.lib|ALL (all)|*all",
                        Title = DataTypesStrings.Export,
                        InitialDirectory = Path.GetDirectoryName(RecordHandler.LastSaveFilePath),
                        OverwritePrompt = true
                    };
                    bool? dlgresult = saveFileDialog.ShowDialog();
                    if ((bool)dlgresult)
                    {
                        var status = new ERR(false);

                        // Stored so the next export dialog opens in the same folder.
                        RecordHandler.LastSaveFilePath = saveFileDialog.FileName;

                        foreach (var sam in samples)
                        {
                            // In IsVelvivel mode the stored signatures are copied onto the sample
                            // first, so the exported file carries the current signatures, and an
                            // export event is logged.
                            if (GlobalParams.IsVelvivel)
                            {
                                var dbSample = _sampleQuery.Get(sam.Sample.SampleId);
                                sam.Sample.LevelOneSignatures = dbSample.LevelOneSignatures.Select(x => x.ToBaseSignature()).ToList();
                                sam.Sample.LevelTwoSignatures = dbSample.LevelTwoSignatures.Select(x => x.ToBaseSignature()).ToList();

                                // Each sample gets its own file named from its name and a
                                // timestamp, in the folder and with the extension chosen in the
                                // dialog.
                                status = _rh.Export(sam.Sample, Path.Combine(Path.GetDirectoryName(saveFileDialog.FileName), $"{sam.Sample.Name}_Sample_{DateTime.Now.ToString("MM-dd-yyyy_hh-mm-ss-ff")}" + Path.GetExtension(saveFileDialog.FileName)));
                                if (status != null)
                                {
                                    var dbEvents = new DbEvents(EventType.Sample, EventAction.SampleExported, CurrentUser.UserName, sam.Sample.SampleSpectrometerData.SerialNumber, string.Format(ControllerStrings.ObjectEventDetails, sam.Name, sam.Sample.Version, sam.Sample.SampleId));
                                    // The result is reassigned for each sample, so the value
                                    // returned comes from the last sample handled.
                                    result = _eventController.Add(dbEvents) && !status.IsAnError;
                                }
                            }
                            else
                            {
                                // Outside IsVelvivel mode each sample is written as an RMN file
                                // whose name holds the first hyphen-separated group of its id and
                                // its Json version.
                                status = _rh.SaveRmnFile(status, Path.Combine(Path.GetDirectoryName(saveFileDialog.FileName),
                                    $"{sam.Sample.Name}({sam.Sample.SampleId.ToString().Split('-').FirstOrDefault()})_Sample({sam.Sample.JsonVersion})_{DateTime.Now.ToString("MM-dd-yyyy_hh-mm-ss")}{Path.GetExtension(saveFileDialog.FileName)}"),
                                    new List<SpectrumItem>() { sam.Sample.ToSpectrumItem() });
                                result = status != null && !status.IsAnError;
                            }
                        }
                    }
                    else
                    {
                        result = true;
                    }
                }
            }
            catch (Exception e)
            {
                SystemLogger.Exception(_logger, "Error exporting Samples", e);
            }

            return result;
        }

        /// <summary>
        /// Exports a single sample through RecordHandler's own dialog. In IsVelvivel mode the
        /// stored signatures are attached and an export event is logged on a non-null status.
        /// </summary>
        public bool ExportSample(SampleAdapter sample, bool compliance)
        {
            bool result = false;
            if (GlobalParams.IsVelvivel)
            {
                var dbSample = _sampleQuery.Get(sample.Sample.SampleId);
                // Signatures are read from the stored row rather than the adapter, so the export
                // carries what is currently in the database.
                sample.Sample.LevelOneSignatures = dbSample.LevelOneSignatures.Select(x => x.ToBaseSignature()).ToList();
                sample.Sample.LevelTwoSignatures = dbSample.LevelTwoSignatures.Select(x => x.ToBaseSignature()).ToList();

                result = false;
                var status = _rh.Export(sample.Sample, compliance,
                    $"{sample.Sample.Name}_Sample_{DateTime.Now.ToString("MM-dd-yyyy_hh-mm-ss")}",
                    compliance ? "Protected Sample (.srmp)|*.srmp|CSV File (.csv)|*.csv|RMN File (.rmn)|*.rmn|SPC File (.spc)|*.spc|ASCII File (.txt)|*.txt"
                    : "Protected Sample (.srmp)|*.srmp|Sample (.json)|*.json|RMN File (.rmn)|*.rmn|SPC File (.spc)|*.spc|ASCII File (.txt)|*.txt|LIB File (.lib)|*.lib|ALL (all)|*all");
                // A null status sets result to true without logging an event.
                if (status != null)
                {
                    var dbEvents = new DbEvents(EventType.Sample, EventAction.SampleExported, CurrentUser.UserName, sample.Sample.SampleSpectrometerData.SerialNumber, string.Format(ControllerStrings.ObjectEventDetails, sample.Name, sample.Sample.Version, sample.Sample.SampleId));
                    result = _eventController.Add(dbEvents) && (bool)status;
                }
                else
                {
                    result = true;
                }
            }
            else
            {
                // Outside IsVelvivel mode RecordHandler exports the sample directly and no event
                // is logged.
                result = _rh.ExportSample(sample.Sample);
            }
                
            return result;
        }

        #endregion

        #region Helper Methods
        /// <summary>
        /// True when a stored row exists for the id, relying on Get returning null for unknown ids.
        /// </summary>
        public bool SampleExists(Guid opGuid)
        {
            return _sampleQuery.Get(opGuid) != null;
        }

        /// <summary>
        /// True when any archived record of the sample has a version equal to or above the given
        /// one; with archived versions 1 to 3, version 3 gives true and 4 gives false.
        /// </summary>
        public bool SampleInArchive(Guid sampleGuid, int sampleVersion)
        {
            return _sampleQuery.GetAllArchivedById(sampleGuid).Where(archiveSample => archiveSample.Version >= sampleVersion).Any();
        }

        /// <summary>
        /// Sorts the archive of the sample by version and takes the last, so the largest archived
        /// version is returned, or 0 when nothing is archived.
        /// </summary>
        public int GetHighestVersion(Guid sampleGuid)
        {
            List<DbArchiveSample> resultDataTable = GetAllArchivedById(sampleGuid).OrderBy(x => x.Version).ToList();
            if (resultDataTable.Any())
            {
                return resultDataTable.Last().Version;
            }
            else
            {
                return 0;
            }
            
        }

        /// <summary>
        /// Restores an archived version as a new current version. It is refused when the current
        /// sample has any signature; otherwise the current row is removed and the archived content
        /// saved as a revert event.
        /// </summary>
        public bool Revert(DbArchiveSample archiveDbSample)
        {
            var result = true;
            // The archived Json is the full sample text, so it yields the sample object, id
            // included, as it was at that version.
            var sample = JsonTools.Deserialize<Sample>(archiveDbSample.Json);

            var currentSample = _sampleQuery.Get(sample.SampleId);
            if (currentSample != null)
            {
                if (!currentSample.LevelOneSignatures.Any() && !currentSample.LevelTwoSignatures.Any())
                {
                    // With archived versions 1 to 5, reverting to version 2 writes version 6, and
                    // the event records 2 as the old version.
                    sample.Version = GetHighestVersion(currentSample.SampleId) + 1;
                    RemoveSample(sample);
                    result = Save(sample, false, true, archiveDbSample.Version);
                }
                else
                {
                    result = false;
                }
            }
            else
            {
                // When no current row exists the archived sample is saved directly, numbered after
                // the highest archived version.
                sample.Version = GetHighestVersion(sample.SampleId) + 1;
                result = Save(sample, false, true, archiveDbSample.Version);
            }

            return result;
        }
        #endregion

    }
}
