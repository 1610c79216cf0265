/*
 * Keeps operating procedure records in the compliance database and ties each change to an audit
 * event. Most writes first add a DbEvents entry through the event controller and touch the
 * database only if that succeeds, then flush the database manager and raise UpdateAcquireOps.
 * Load, UpdateControllerOperatingProcedure and SaveCurrent share the current record held in
 * _currentDbOp and _currentOperatingProcedure, so saving needs one of the first two to run
 * beforehand. Level one and level two signatures are RSA signatures over a SHA-1 hash of the
 * procedure's serialized text, stored as separate rows and linked to the record. Import, export,
 * revert and report generation go through RecordHandler dialogs and files, and version numbers are
 * taken from the archive.
 */
using Microsoft.Win32;
using Newtonsoft.Json;
using Torratra.Common;
using Torratra.Compliance;
using Torratra.Compliance.ORM.VirtualObjects;
using Torratra.Compliance.Resources;
using Torratra.Compliance.Sql;
using Torratra.DataTypes;
using Torratra.DataTypes.OperatingProcedures;
using Torratra.DataTypes.Records;
using Torratra.DataTypes.Signatures;
using Torratra.DataTypes.VirtualObjects;
using Torratra.DataTypes.VirtualObjects.Signatures;
using Torratra.Records;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using WpfComponents;

namespace Controllers
{
    /// <summary>
    /// Fills in the operating procedure record base, whose AsObject, LazyLoad and AsText convert
    /// between stored JSON text and procedure objects.
    /// </summary>
    public class OpController : OpRecordBase
    {
        /// <summary>
        /// Category name passed to SystemLogger when export or import throws.
        /// </summary>
        private const string _logger = "Controllers.OpController";

        private readonly DatabaseManager _dbManager;
        private readonly OperatingProcedureQuery _opQuery;
        private readonly OpSignatureQuery _opSignatureQuery;
        private readonly EventController _eventController;

        /// <summary>
        /// The record that SetOperatingProcedureToSync and SaveCurrent work on; it is replaced by
        /// Load and by UpdateControllerOperatingProcedure.
        /// </summary>
        private DbOperatingProcedure _currentDbOp;
        private string _currentComment;
        /// <summary>
        /// Procedure object behind _currentDbOp. Only UpdateControllerOperatingProcedure sets it,
        /// so SaveCurrent needs that call first.
        /// </summary>
        private OperatingProcedure _currentOperatingProcedure;
        /// <summary>
        /// Handler used for multi-file export, single export and import; GenerateReport creates its
        /// own handler.
        /// </summary>
        private RecordHandler _rh;

        public SignaturesController SignaturesController { get; set; }

        /// <summary>
        /// Its UserName goes on the audit events written by Add, SetOperatingProcedureToSync, both
        /// Archive overloads and Export, so it must be set before any of them runs.
        /// </summary>
        internal DbUser CurrentUser { get; set; }

        /// <summary>
        /// Raised after a procedure is added, archived, deleted or reverted so that listeners can
        /// reload the list of procedures.
        /// </summary>
        public EventSource UpdateAcquireOps;

        public ThreadedEvent<EventArgs> RefreshEvent = new ThreadedEvent<EventArgs>();

        public OpController(DatabaseManager dbManager, EventController eventController, SignaturesController signaturesController)
        {
            _dbManager = dbManager;
            // The query objects come from the manager, so the flushes made through _dbManager
            // cover the changes made through them.
            _opQuery = _dbManager.OperatingProcedureQuery;
            _eventController = eventController;
            _opSignatureQuery = _dbManager.OpSignatureQuery;
            SignaturesController = signaturesController;

            _rh = new RecordHandler();
            // Starts empty so that Add picks the event text without a comment until a caller sets
            // one.
            CurrentComment = string.Empty;
            UpdateAcquireOps = new EventSource();
        }

        /// <summary>
        /// Get the comment that was last used.
        /// </summary>
        public string CurrentComment
        {
            get { return _currentComment; }
            set { _currentComment = value; }
        }

        /// <summary>
        /// With createNew the record is blank and both signer lists stay empty. Otherwise the
        /// stored record is read without a null check, so the guid and version must exist. The
        /// signer user ids are collected per level and passed to AsObject with the JSON and sync
        /// flag.
        /// </summary>
        public override OpAdapter Load(Guid opGuid, int version, bool createNew)
        {
            List<Guid> l1Users = new List<Guid>();
            List<Guid> l2Users = new List<Guid>();

            if (createNew)
            {
                _currentDbOp = new DbOperatingProcedure();
            }
            else
            {
                _currentDbOp = _opQuery.GetFromGuidAndVersion(opGuid, version);

                l1Users = _currentDbOp.LevelOneSignatures.Select(x => x.User).ToList();
                l2Users = _currentDbOp.LevelTwoSignatures.Select(x => x.User).ToList();
            }

            return AsObject(_currentDbOp.Json, l1Users, l2Users, _currentDbOp.Sync);
        }

        /// <summary>
        /// The audit event must be stored before the record is archived and added. If the event
        /// fails, the record is not written and false is returned. Each case picks the event action
        /// and text. When a comment is set the text includes it, and for a revert it also includes
        /// oldVersion. The import-procedure case always uses the comment text and logs the action
        /// as a save, and any action without a case logs as an edit.
        /// </summary>
        public bool Add(DbOperatingProcedure op, EventAction action, int oldVersion = 0)
        {
            bool worked = false;
            DbEvents records;

            switch (action)
            {
                case EventAction.ImportOperatingProcedure:
                    records = new DbEvents(EventType.Info, EventAction.OperatingProcedureSave, CurrentUser.UserName, "", 
                        string.Format(ControllerStrings.ObjectEventDetailsComment, op.Name, op.Version, CurrentComment, op.OperatingProcedureId));
                    break;
                case EventAction.OperatingProcedureSave:
                    if (string.IsNullOrEmpty(CurrentComment))
                    { records = new DbEvents(EventType.Info, EventAction.OperatingProcedureSave, CurrentUser.UserName, "", 
                        string.Format(ControllerStrings.ObjectEventDetails, op.Name, op.Version, op.OperatingProcedureId));  }
                    else
                    { records = new DbEvents(EventType.Info, EventAction.OperatingProcedureSave, CurrentUser.UserName, "", 
                        string.Format(ControllerStrings.ObjectEventDetailsComment, op.Name, op.Version, CurrentComment, op.OperatingProcedureId)); }
                    break;
                case EventAction.OperatingProcedureIdentification:
                    if (string.IsNullOrEmpty(CurrentComment))
                    { records = new DbEvents(EventType.Info, EventAction.OperatingProcedureIdentification, CurrentUser.UserName, "", 
                        string.Format(ControllerStrings.ObjectEventDetails, op.Name, op.Version, op.OperatingProcedureId)); }
                    else
                    { records = new DbEvents(EventType.Info, EventAction.OperatingProcedureIdentification, CurrentUser.UserName, "", 
                        string.Format(ControllerStrings.ObjectEventDetailsComment, op.Name, op.Version, CurrentComment, op.OperatingProcedureId)); }
                    break;
                case EventAction.RevertOperatingProcedureRecord:
                    if (string.IsNullOrEmpty(CurrentComment))
                    { records = new DbEvents(EventType.Info, EventAction.RevertOperatingProcedureRecord, CurrentUser.UserName, "", 
                        string.Format(ControllerStrings.ObjectRevertEventDetails, op.Name, op.Version, op.OperatingProcedureId, oldVersion)); }
                    else
                    { records = new DbEvents(EventType.Info, EventAction.RevertOperatingProcedureRecord, CurrentUser.UserName, "", 
                        string.Format(ControllerStrings.ObjectRevertEventDetailsComment, op.Name, op.Version, CurrentComment, op.OperatingProcedureId, oldVersion)); }
                    break;
                case EventAction.OperatingProcedureImport:
                    records = new DbEvents(EventType.Info, EventAction.OperatingProcedureImport, CurrentUser.UserName, "", 
                        string.Format(ControllerStrings.ObjectEventDetails, op.Name, op.Version, op.OperatingProcedureId));
                    break;
                default:
                    records = new DbEvents(EventType.Info, EventAction.OperatingProcedureEdit, CurrentUser.UserName, "", 
                        string.Format(ControllerStrings.ObjectEventDetails, op.Name, op.Version, op.OperatingProcedureId));
                    break;
            }

            if (_eventController.Add(records))
            {
                // Set proper info
                op.EventId = records.EventId;
                op.Created = records.Created;

                // Now save the record
                Archive(op);
                worked = _opQuery.Add(op);
                _dbManager.Flush();

                UpdateAcquireOps.Raise();
            }

            // The comment is cleared whether or not the save worked, so each comment applies to
            // one call only.
            CurrentComment = string.Empty;

            return worked;
        }

        /// <summary>
        /// Works on _currentDbOp, so Load or UpdateControllerOperatingProcedure has to run first.
        /// The sync flag for that guid and version changes only after the activate or deactivate
        /// event has been stored.
        /// </summary>
        public void SetOperatingProcedureToSync(bool sync)
        {
            var record = new DbEvents(EventType.Info, sync ? EventAction.ActivateOperatingProcedure : EventAction.DectivateOperatingProcedure, 
                CurrentUser.UserName, string.Empty, 
                string.Format(ControllerStrings.ObjectEventDetails, _currentDbOp.Name, _currentDbOp.Version, _currentDbOp.OperatingProcedureId));

            if (_eventController.Add(record))
            {
                _opQuery.UpdateSync(_currentDbOp.OperatingProcedureId, _currentDbOp.Version, sync);
                _dbManager.Flush();
            }
        }

        /// <summary>
        /// Replaces the current record with a new unsaved one built from op. Sync is set to true
        /// and both signature lists start empty, so a record saved from here has no signatures. The
        /// version copied here is replaced by SaveCurrent.
        /// </summary>
        public void UpdateControllerOperatingProcedure(OperatingProcedure op)
        {
            // Setup internal variables
            _currentOperatingProcedure = op;

            _currentDbOp = new DbOperatingProcedure();
            _currentDbOp.Json = AsText(op);
            _currentDbOp.Version = op.Version;
            _currentDbOp.Created = op.ComplianceMetaData.Created;
            _currentDbOp.Name = op.Name;
            _currentDbOp.Sync = true;

            // The guid is written to both the record and its Data part, so the two ids match.
            _currentDbOp.Data.OperatingProcedureId = _currentDbOp.OperatingProcedureId = op.Guid;

            _currentDbOp.LevelOneSignatures = new List<DbOpLevelOneSignature>();
            _currentDbOp.LevelTwoSignatures = new List<DbOpLevelTwoSignature>();
        }

        public override bool SaveCurrent(EventAction action, int oldVersion = 0)
        {
            // The new version is one above the highest archived version for this guid and is set
            // on both objects before serializing, so the stored JSON carries it too. Example:
            // archived versions 1, 2 and 3 make this save version 4, and with nothing archived it
            // is version 1.
            _currentOperatingProcedure.Version = _currentDbOp.Version = (GetHighestVersion(_currentDbOp.OperatingProcedureId) + 1);
            _currentDbOp.Json = AsText(_currentOperatingProcedure);

            return Add(_currentDbOp, action, oldVersion);
        }

        /// <summary>
        /// True if any stored record has this guid, whatever its version.
        /// </summary>
        public override bool OperatingProcedureExists(Guid opGuid)
        {
            return _opQuery.GetFromOpGuid(opGuid).Any();
        }
        
        /// <summary>
        /// True if the archive has an entry for this guid at opVersion or higher. Example: an
        /// archived version 2 makes a check for version 2 or 1 return true and a check for version
        /// 3 return false.
        /// </summary>
        public bool OpInArchive(Guid opGuid, int opVersion)
        {
            return _opQuery.GetArchivedFromOpGuid(opGuid).Where(archiveOp => archiveOp.Version >= opVersion).Any();
        }

        /// <summary>
        /// Looks up the record by guid and version and returns false when there is none. The
        /// archive event is stored first, and only then is the record deleted, flushed and the
        /// listeners told.
        /// </summary>
        public override bool Archive(Guid opGuid, int version)
        {
            bool worked = false;

            DbOperatingProcedure op = _opQuery.GetFromGuidAndVersion(opGuid, version);
            if (op != null)
            {
                var record = new DbEvents(EventType.Info, EventAction.ArchiveOperatingProcedure, CurrentUser.UserName, 
                        string.Empty, string.Format(ControllerStrings.ObjectEventDetails, op.Name, op.Version, op.OperatingProcedureId)); 

                if (_eventController.Add(record))
                {
                    worked = _opQuery.DeleteOperatingProcedure(op);
                    _dbManager.Flush();

                    UpdateAcquireOps.Raise();
                }                 
            }

            return worked;            
        }

        /// <summary>
        /// Called by Add before a new record is stored. It passes the record's event id and the
        /// current comment to the archive query and returns that query's result, and it adds no
        /// event of its own. A null record returns false and changes nothing.
        /// </summary>
        public bool Archive(DbOperatingProcedure op)
        {
            bool worked = false;

            if (op != null)
            {
                var record = new DbEvents(EventType.Info, EventAction.ArchiveOperatingProcedure, CurrentUser.UserName, 
                        string.Empty, string.Format(ControllerStrings.ObjectEventDetails, op.Name, op.Version, op.OperatingProcedureId)); 

                worked = _opQuery.ArchiveOperatingProcedure(op, op.EventId, CurrentComment);
                _dbManager.Flush();

                UpdateAcquireOps.Raise();
            }

            return worked;
        }

        /// <summary>
        /// Builds one lazily loaded adapter per stored record and passes along its level one and
        /// level two signer ids and its sync flag.
        /// </summary>
        public override List<OpAdapter> GetAll()
        {
            List<DbOperatingProcedure> dbOps = _opQuery.GetAll();
            var ops = new List<OpAdapter>();

            foreach (var dbOp in dbOps)
            {
                List<Guid> l1Users = dbOp.LevelOneSignatures.Select(x => x.User).ToList();
                List<Guid> l2Users = dbOp.LevelTwoSignatures.Select(x => x.User).ToList();

                ops.Add(LazyLoad(dbOp, l1Users, l2Users, dbOp.Sync));
            }
                        
            return ops;
        }

        /// <summary>
        /// Used for authenticating and signing an OP
        /// </summary>
        public void ApplySignature(string UserName, string Reason, string Comment, Guid opGuid, int opVersion, SecureString password, int level, MessageWindows messageWindows)
        {
            // The password goes into validation only as a SHA-1 hash. Validation checks the user
            // against this procedure version and the signing level.
            var result = SignaturesController.ValidateUserForSigningOp(UserName, opGuid, opVersion, Sha1Key.GetHash(password), level);

            if (result.Successful)
            {
                // The procedure and the user are loaded through the ComplianceController
                // singleton, and the user is found by the Guid that Sha1Key derives from the user
                // name.
                OpAdapter opA = ComplianceController.Singleton().OpController.Load(opGuid, opVersion, false);
                DbUser user = ComplianceController.Singleton().UsersController.GetUser(Sha1Key.GuidFromString(UserName));

                SignOperatingProcedure(opA, level, Reason, Comment, user);
            }
            else
            {
                messageWindows.MksMessageOkay(WpfComponents.WpfStrings.WpfDialogStrings.Info, result.Message, "");
            }
        }

        public void WithdrawSignatures(string UserName, string Reason, string Comment, Guid opGuid, int opVersion, SecureString password, MessageWindows messageWindows)
        {
            // Validation returns the user, or null when the credentials are rejected. Only the
            // validated user's name is recorded on the withdrawal events.
            var user = ComplianceController.Singleton().SignaturesController.ValidateUserToWithdrawSignatures(Sha1Key.GuidFromString(UserName), Sha1Key.GetHash(password));

            if (user != null)
            {                
                WithdrawAllSignatures(opGuid, opVersion, user.UserName, Reason, Comment);
            }
            else
            {
                messageWindows.MksMessageOkay(ComplianceWpfStrings.InvalidCredentials, ComplianceWpfStrings.WithdrawFailed, "");
            }
        }

        /// <summary>
        /// Both levels sign the same data: the SHA-1 hash of the procedure's text from AsText,
        /// signed with the signer's RSA parameters. Any level other than 1 or 2 signs nothing and
        /// returns false.
        /// </summary>
        public bool SignOperatingProcedure(OpAdapter opA, int level, string reason, string comment, DbUser user)
        {
            bool worked = false;

            switch (level)
            {
                case 1:
                    byte[] signedHashValueOne = Rsa.SignData(Sha1Key.ComputeHash(AsText(opA.Op)), user.RsaXmlParameters);
                    worked = SignLevelOne(opA, reason, comment, user, signedHashValueOne);
                    break;
                case 2:
                    byte[] signedHashValueTwo = Rsa.SignData(Sha1Key.ComputeHash(AsText(opA.Op)), user.RsaXmlParameters);
                    worked = SignLevelTwo(opA, reason, comment, user, signedHashValueTwo);
                    break;
            }

            return worked;
        }

        /// <summary>
        /// Steps run in this order: store the event, add the signature row, link the row to the
        /// record, then save and flush. If a step fails, the later ones are skipped and false is
        /// returned. The signature takes ev.EventId as it is after the event is constructed and
        /// before it is stored. Only the public part of the signer's RSA parameters is kept with
        /// the signature, for later checking.
        /// </summary>
        private bool SignLevelOne(OpAdapter opA, string reason, string comment, DbUser user, byte[] signedHashValue)
        {
            bool worked = false;

            var ev = new DbEvents(EventType.Info, EventAction.OperatingProcedureLevelOneSigned, user.UserName, string.Empty,
                string.Format(ControllerStrings.ObjectSigned, opA.Name, reason, comment, opA.Version, opA.Op.Guid));
            var sig = new DbOpLevelOneSignature(ev.EventId, user.UserId, user.UserName, reason, comment, signedHashValue, Rsa.GetPublicProperties(user.RsaXmlParameters));

            // The record is read again by guid and version so the signature is added to the stored
            // record and not to the adapter.
            DbOperatingProcedure op = _opQuery.GetFromGuidAndVersion(opA.Op.Guid, opA.Version);

            if (_eventController.Add(ev))
            {
                if (_opSignatureQuery.AddLevelOne(sig))
                {
                    op.LevelOneSignatures.Add(sig);
                    worked = _opQuery.SaveFlush(op);

                    _dbManager.Flush();
                }
            }

            return worked;
        }

        /// <summary>
        /// Does the same as SignLevelOne but uses the level two event action, signature type, query
        /// and collection.
        /// </summary>
        private bool SignLevelTwo(OpAdapter opA, string reason, string comment, DbUser user, byte[] signedHashValue)
        {
            bool worked = false;

            var ev = new DbEvents(EventType.Info, EventAction.OperatingProcedureLevelTwoSigned, user.UserName, string.Empty,
              string.Format(ControllerStrings.ObjectSigned, opA.Name, reason, comment, opA.Version, opA.Op.Guid));
            var sig = new DbOpLevelTwoSignature(ev.EventId, user.UserId, user.UserName, reason, comment, signedHashValue, Rsa.GetPublicProperties(user.RsaXmlParameters));

            DbOperatingProcedure op = _opQuery.GetFromGuidAndVersion(opA.Op.Guid, opA.Version);

            if (_eventController.Add(ev))
            {
                if (_opSignatureQuery.AddLevelTwo(sig))
                {
                    op.LevelTwoSignatures.Add(sig);
                    worked = _opQuery.SaveFlush(op);

                    _dbManager.Flush();
                }
            }

            return worked;
        }

        /// <summary>
        /// Removes every signature of both levels from one version. Each removal gets its own
        /// withdrawal event whose text records the original signer, level, time, reason and
        /// comment. worked starts true and is ANDed with each save and row removal, so a version
        /// with no signatures returns true and one failed step makes the result false.
        /// </summary>
        public bool WithdrawAllSignatures(Guid opGuid, int opVersion, string userName, string reason, string comment)
        {
            bool worked = true;

            DbOperatingProcedure op = _opQuery.GetFromGuidAndVersion(opGuid, opVersion);

            // The loops below remove items from the record's own collections, so they go over
            // copies made here.
            List<DbOpLevelOneSignature> levelOneSignatures = new List<DbOpLevelOneSignature>(op.LevelOneSignatures);
            List<DbOpLevelTwoSignature> levelTwoSignatures = new List<DbOpLevelTwoSignature>(op.LevelTwoSignatures);

            foreach (DbOpLevelOneSignature sig in levelOneSignatures)
            {
                if (op.LevelOneSignatures.Remove(sig))
                {
                    if(_eventController.Add(new DbEvents(EventType.Info, EventAction.OperatingProcedureSigWithdraw, userName, string.Empty,
                            string.Format(ControllerStrings.ObjectSigWithdraw, op.Name, reason, comment, sig.Level, new GlobalDateTime(sig.Created), sig.UserName, sig.Reason, sig.Comment))))
                    {
                        // The record is saved without the link before the signature row is
                        // removed.
                        worked &= _opQuery.SaveFlush(op);
                        worked &= _opSignatureQuery.RemoveLevelOne(sig);
                        _dbManager.Flush();
                    }
                }
            }

            foreach (DbOpLevelTwoSignature sig in levelTwoSignatures)
            {
                if (op.LevelTwoSignatures.Remove(sig))
                {
                    if (_eventController.Add(new DbEvents(EventType.Info, EventAction.OperatingProcedureSigWithdraw, userName, string.Empty,
                            string.Format(ControllerStrings.ObjectSigWithdraw, op.Name, reason, comment, sig.Level, new GlobalDateTime(sig.Created), sig.UserName, sig.Reason, sig.Comment))))
                    {
                        worked &= _opQuery.SaveFlush(op);
                        worked &= _opSignatureQuery.RemoveLevelTwo(sig);
                        _dbManager.Flush();
                    }
                }
            }

            return worked;
        }

        /// <summary>
        /// Level one signatures come first in the list, followed by level two.
        /// </summary>
        public List<DbBaseSignature> GetAllSignatures(Guid opGuid, int version)
        {
            DbOperatingProcedure op = _opQuery.GetFromGuidAndVersion(opGuid, version);

            List<DbBaseSignature> allSigs = new List<DbBaseSignature>(op.LevelOneSignatures);
            allSigs.AddRange(new List<DbBaseSignature>(op.LevelTwoSignatures));

            return allSigs;
        }

        /// <summary>
        /// Gets a list of all the archived operating procedures.
        /// </summary>
        public List<DbArchivedOp> GetAllArchived()
        {
            return _opQuery.GetAllArchived().OrderBy(x => x.Name).ToList();
        }
        
        /// <summary>
        /// Export operating procedures
        /// </summary>
        /// <param name="ops">Operating procedures to export</param>
        public bool Export(List<OpAdapter> ops, bool compliance)
        {
            bool worked = false;

            try
            {
                if (ops.Count == 1)
                {
                    worked = ExportOp(ops.First(), compliance);
                }
                else
                {
                    SaveFileDialog fileDialog = new SaveFileDialog()
                    {
                        Filter = compliance ? "Protected Operating Procedure (.ormp)|*.ormp;" : "Operating Procedure (.ormp;.json)|*.ormp;*.json",
                        Title = DataTypesStrings.Export,
                        InitialDirectory = System.IO.Path.GetDirectoryName(RecordHandler.LastSaveFilePath),
                        FileName = string.Format("{0}({1})_OperatingProcedure_{2}", ops[0].Name, ops[0].Op.Version, DateTime.Now.ToString("MM-dd-yyyy_hh-mm-ss")),
                        OverwritePrompt = true
                    };


                    if (fileDialog.ShowDialog().Value)
                    {
                        ERR result = new ERR(false);
                        RecordHandler.LastSaveFilePath = fileDialog.FileName;

                        foreach (OpAdapter op in ops)
                        {
                            DbOperatingProcedure dbop = _opQuery.GetFromGuidAndVersion(op.Op.Guid, op.Op.Version);

                            // Signatures are read again from the database onto the procedure
                            // object, so the exported file carries the current signature rows.
                            op.Op.LevelOneSignatures = dbop.LevelOneSignatures.Select(x => x.ToBaseSignature()).ToList();
                            op.Op.LevelTwoSignatures = dbop.LevelTwoSignatures.Select(x => x.ToBaseSignature()).ToList();

                            result = _rh.Export<OperatingProcedure>(op.Op, System.IO.Path.Combine(System.IO.Path.GetDirectoryName(fileDialog.FileName), string.Format(
                                "{0}({1})_OperatingProcedure_{2}{3}", op.Name, op.Op.Version, DateTime.Now.ToString("MM-dd-yyyy_hh-mm-ss"), System.IO.Path.GetExtension(fileDialog.FileName))));

                            if (result != null)
                            {
                                var record = new DbEvents(EventType.Info, EventAction.OperatingProcedureExport, CurrentUser.UserName, 
                                    string.Empty, string.Format(ControllerStrings.ObjectEventDetails, op.Name, op.Version, op.Op.Guid));
                                // A procedure counts as exported only if its export event is
                                // stored and the handler reported no error.
                                worked = _eventController.Add(record) && !result.IsAnError;
                            }
                        }
                    }
                    else
                    {
                        worked = true; //user canceled
                    }
                }
            }
            catch (Exception ex)
            {
                SystemLogger.Exception(_logger, "Error exporting an Operating Procedure", ex);
            }
            return worked;
        }

        /// <summary>
        /// The handler's result has three states: null means the user cancelled and counts as
        /// success, true logs an export event and returns whether it was stored, and false returns
        /// false.
        /// </summary>
        public bool ExportOp(OpAdapter op, bool compliance)
        {
            bool worked = false;

            DbOperatingProcedure dbop = _opQuery.GetFromGuidAndVersion(op.Op.Guid, op.Op.Version);

            op.Op.LevelOneSignatures = dbop.LevelOneSignatures.Select(x => x.ToBaseSignature()).ToList();
            op.Op.LevelTwoSignatures = dbop.LevelTwoSignatures.Select(x => x.ToBaseSignature()).ToList();

            bool? result = _rh.Export<OperatingProcedure>(op.Op, compliance, 
                string.Format("{0}({1})_OperatingProcedure_{2}", op.Name, op.Version, DateTime.Now.ToString("MM-dd-yyyy_hh-mm-ss")),
                compliance ? "Protected Operating Procedure (.ormp)|*.ormp;" : "Operating Procedure (.ormp;.json)|*.ormp;*.json");

            if (!result.HasValue)
            {
                worked = true; //user canceled
            }
            else if (result.Value)
            {
                var record = new DbEvents(EventType.Info, EventAction.OperatingProcedureExport, CurrentUser.UserName, string.Empty, string.Format(ControllerStrings.ObjectEventDetails, op.Name, op.Version, op.Op.Guid));
                worked = _eventController.Add(record);
            }

            return worked;
        }

        /// <summary>
        /// Imports operating procedures.
        /// </summary>
        public Tuple<List<OperatingProcedure>, ERR> Import(bool compliance)
        {
            List<OperatingProcedure> ops = new List<OperatingProcedure>();
            ERR err = new ERR(false);

            try
            {
                Tuple<List<OperatingProcedure>, bool?> result = _rh.ImportList<OperatingProcedure>(compliance, 
                    compliance ? "Protected Operating Procedure (.ormp)|*.ormp;" : "Protected Operating Procedure (.ormp)|*.ormp|Operating Procedure (.json)|*.json");

                if (!result.Item2.HasValue)
                {
                    err.IsAnError = false; //user canceled
                }
                else if (result.Item2.Value)
                {
                    ops = result.Item1;

                    // A procedure without a guid gets a new one, so the existence and archive
                    // checks in InsertOperatingProcedures have a real id to compare.
                    ops.ForEach(x => x.Guid = (x.Guid == Guid.Empty) ? Guid.NewGuid() : x.Guid);
                }
                else
                {
                    err.IsAnError = true;
                    err.ErrorMessage = ControllerStrings.IMPORT_ERROR_INCORRECTFILE;
                }
            }
            catch (Exception ex)
            {
                SystemLogger.Exception(_logger, "Error importing an Operating Procedure", ex);
            }

            return new Tuple<List<OperatingProcedure>, ERR>(ops, err); ;
        }

        /// <summary>
        /// Add an imported Operating Procedure(s) into the database.
        /// </summary>
        public Tuple<List<OperatingProcedure>, ERR> InsertOperatingProcedures(Tuple<List<OperatingProcedure>, ERR> results)
        {

            // Expects the tuple returned by Import. A procedure whose guid is already stored is
            // skipped and sets the error, and the message names only the last such procedure. The
            // others are stored as new records through Add with the import action. IsAnError is
            // ORed across all of them, so one failure marks the whole batch. A thrown exception
            // also sets the error.
            try
            {
                if (results.Item1 != null)
                {
                    foreach (OperatingProcedure op in results.Item1)
                    {
                        if (OperatingProcedureExists(op.Guid))
                        {
                            results.Item2.IsAnError = true;
                            results.Item2.ErrorMessage = string.Format(ControllerStrings.IMPORT_OPERATINGPROCEDUREEXISTS, op.Name);
                        }
                        else
                        {
                            if(OpInArchive(op.Guid, op.Version)) //We doing this because of the newest opx library bug.
                            {
                                // Moves the version above all archived ones so the new record does
                                // not collide with an archive entry. Example: with archived
                                // versions 1 to 3, an imported version 2 becomes version 4.
                                op.Version = GetHighestVersion(op.Guid) + 1; 
                            }

                            // The signatures are copied out and cleared before serializing, so the
                            // stored JSON holds none. After the record is added they are stored as
                            // separate rows.
                            var l1sigs = new List<BaseSignature>(op.LevelOneSignatures);
                            var l2sigs = new List<BaseSignature>(op.LevelTwoSignatures);

                            op.LevelOneSignatures.Clear();
                            op.LevelTwoSignatures.Clear();                            

                            var dbop = new DbOperatingProcedure(op.Guid, op.Version, op.Name, JsonConvert.SerializeObject(op));
                            bool added = Add(dbop, EventAction.OperatingProcedureImport);
                            results.Item2.IsAnError |= !added;

                            if (added) //Add the signatures
                            {
                                foreach (var sig in l1sigs)
                                {
                                    // Each signature keeps its original id, event id, signer, hash
                                    // and public key parameters, so it still matches what was
                                    // imported.
                                    var signature = new DbOpLevelOneSignature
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

                                    if (_opSignatureQuery.AddLevelOne(signature))
                                    {
                                        dbop.LevelOneSignatures.Add(signature);
                                    }
                                }

                                foreach (var sig in l2sigs)
                                {
                                    var signature = new DbOpLevelTwoSignature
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

                                    if (_opSignatureQuery.AddLevelTwo(signature))
                                    {
                                        dbop.LevelTwoSignatures.Add(signature);
                                    }
                                }

                                // The record is saved once, with every signature row that was
                                // added.
                                results.Item2.IsAnError |= !_opQuery.SaveFlush(dbop);
                            }
                        }
                    }

                    // All records and signatures in the batch are flushed together through the
                    // singleton.
                    ComplianceController.Singleton().FlushSession();
                }
            }
            catch (Exception ex)
            {
                SystemLogger.Exception(_logger, "Error importing an Operating Procedure", ex);
                results.Item2.IsAnError = true;
            }

            return results;
        }

        /// <summary>
        /// Gets the highest archived version for the given OperatingProcedure Guid
        /// </summary>
        /// <param name="opGuid">OperatingProcedure Guid</param>
        /// <returns>The highest valued version</returns>
        public int GetHighestVersion(Guid opGuid)
        {
            // Every archived entry's JSON is deserialized to compare its guid, so the cost grows
            // with the size of the whole archive. The versions are sorted and the last one is
            // returned, or 0 when nothing is archived. Example: archived versions 3, 1 and 2
            // return 3.
            var archiveOps = GetAllArchived().Where(x => JsonTools.Deserialize<OperatingProcedure>(x.Json).Guid == opGuid).OrderBy(x => x.Version).ToList();

            if (!archiveOps.Any())
            {
                return 0;
            }
            else
            {
                return archiveOps.Last().Version;
            }
        }

        /// <summary>
        /// Brings back an archived version as a new current record. This is allowed only if no
        /// record with that guid exists or the existing one has no signatures of either level, and
        /// otherwise it returns false without changes. The existing unsigned record is deleted
        /// first. The archived procedure then goes through UpdateControllerOperatingProcedure and
        /// SaveCurrent, and the archived version number is added to the revert event text.
        /// </summary>
        public bool Revert(DbArchivedOp archiveDbOp)
        {
            var worked = true;

            OperatingProcedure ops = JsonTools.Deserialize<OperatingProcedure>(archiveDbOp.Json);
            DbOperatingProcedure op = _opQuery.GetFromOpGuid(ops.Guid).FirstOrDefault();

            if ((op == null) || ((op != null) && !op.LevelOneSignatures.Any() && !op.LevelTwoSignatures.Any()))
            {
                if (op != null)
                {
                    _opQuery.DeleteOperatingProcedure(op);
                    _dbManager.Flush();
                }
                else
                {
                    // SaveCurrent works out the version again from the archive, so the saved
                    // version is one above the highest archived one either way.
                    ops.Version = GetHighestVersion(ops.Guid) + 1;
                }

                UpdateControllerOperatingProcedure(ops);
                worked = SaveCurrent(EventAction.RevertOperatingProcedureRecord, archiveDbOp.Version);

                UpdateAcquireOps.Raise();
            }
            else
            {
                worked = false;
            }

            CurrentComment = string.Empty;
            return worked;
        }

        #region Generate Report
        /// <summary>
        /// The report is written only if the save dialog gives no error, using the path that dialog
        /// stored in RecordHandler.LastSaveFilePath. The signatures come from the database for this
        /// procedure's guid and version, not from the object passed in.
        /// </summary>
        public void GenerateReport(List<SignatureAdapter> signatures, OperatingProcedure op)
        {
            ReportGenerator reportGen = new ReportGenerator();
            var rh = new RecordHandler();

            string fileName = string.Format("{0}_{1}-{2}_{3}_{4}", op.Name, 
                WpfComponents.WpfStrings.OPStrings.Version, op.Version, WpfComponents.WpfStrings.OPStrings.OperatingProcedure, DateTime.Now.ToString("MM-dd-yyyy_hh-mm-ss"));
            var result = rh.SaveReportDialog(new ERR(false), fileName);

            if (!result.IsAnError)
            {
                ReportController.Singleton().OperatingProcedureReport(RecordHandler.LastSaveFilePath, op,
                    GetAllSignatures(op.Guid, op.Version).Select(x => x.ToBaseSignature()).ToList());
            }
        }
        #endregion
        /// <summary>
        /// True only if every referenced item can be found. That means the verification training
        /// set, and each identification or mixture library, which must exist in the library store
        /// or be in licensedOnDevice. Sections that are null are skipped, so a procedure with none
        /// returns true. The training set check sets exists directly, and this works as an AND
        /// because exists starts true.
        /// </summary>
        public bool ReferencesExist(OperatingProcedure op, List<Guid> licensedOnDevice)
        {
            bool exists = true;
            //look at verification first
            if (op.Verification != null)
            {
                exists = TrainingReferenceExist(op.Verification.TrainingSet);
            }
            
            if (op.Identification != null)
            {
                foreach (var lib in op.Identification.Libraries)
                {
                    exists &= ComplianceController.Singleton().LibraryController.LibraryExists(lib.Id) || licensedOnDevice.Contains(lib.Id);
                }       
            }

            if (op.MixtureLibraries != null)
            {
                foreach (var lib in op.MixtureLibraries)
                {
                    exists &= ComplianceController.Singleton().LibraryController.LibraryExists(lib.Id) || licensedOnDevice.Contains(lib.Id);
                }
            }

            return exists;
        }

        /// <summary>
        /// One fixed library id is accepted without a lookup, and any other id is checked in the
        /// library store.
        /// </summary>
        public bool LibReferenceExist(Guid libGuid)
        {
            if(libGuid == new Guid("9B1B0056-7996-4607-AD86-795383F92ADC"))
            {
                return true;
            }

            return ComplianceController.Singleton().LibraryController.LibraryExists(libGuid);
        }

        /// <summary>
        /// Checks the id through the training sets controller's LibraryExists.
        /// </summary>
        public bool TrainingReferenceExist(Guid trainGuid)
        {
            return ComplianceController.Singleton().TrainingSetsController.LibraryExists(trainGuid);
        }
    }
}
