/*
 * Synchronises the compliance database with a connected device over the NorthFork link, in four
 * phases that MainSync runs in order on a worker thread. Phase 0 pushes the calibration setting
 * and downloads audit events, samples and suitability tests as gzipped tar archives of JSON. It
 * also refreshes the local licensed-library table, stores the downloads and issues a flush. Phase
 * 1 takes the operating procedures flagged for sync and sorts them into uploadable, unsigned and
 * bad-reference lists. Phase 2 compares procedures, models and libraries with the device's lists,
 * deleting stale device copies and queuing uploads, and Phase 3 uploads users, models, libraries
 * and procedures and then flushes. The phases pass work to each other only through the private
 * list fields, so each needs the one before it, and progress goes out through the SyncTypeChanged,
 * SyncItemChanged and SyncItemCountChanged events.
 */
namespace Controllers
{
    #region Using

    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.IO.Compression;
    using System.Linq;
    using System.Text;
    using System.Threading.Tasks;
    using System.Windows.Input;

    using Newtonsoft.Json;

    using Torratra.Common;
    using Torratra.Common.ErrorObjects;
    using Torratra.Compliance.ORM.VirtualObjects;
    using Torratra.DataTypes;
    using Torratra.DataTypes.DeviceFactoryInformation;
    using Torratra.DataTypes.Library;
    using Torratra.DataTypes.OperatingProcedures;
    using Torratra.DataTypes.Sample;
    using Torratra.DataTypes.UserController;
    using Torratra.Instruments.Devices;

    using tar_cs;

    #endregion

    /// <summary>
    /// Keeps the working lists for one sync in instance fields, so every phase reads what earlier
    /// phases left there. Two overlapping MainSync calls on one instance would write the same
    /// fields.
    /// </summary>
    public class DeviceSyncController
    {
        #region Constructors
        /// <summary>
        /// NorthFork is not set here. Callers must assign it before MainSync, because each phase
        /// calls DeviceResponsive on it with no null check.
        /// </summary>
        public DeviceSyncController(ComplianceController complianceController)
        {
            _complianceController = complianceController;

            SyncComplete = new EventSource();
            // Starting with an empty list means SyncedOperatingProcedures returns an empty list,
            // not null, before the first sync. _sstOnDevice gets no such start value, so
            // SyncedSSts is null until SyncSST has run.
            _operatingProceduresOnDevice = new List<OperatingProcedure>();
        }
        #endregion
        #region Events
        /// <summary>
        /// Raised when a group of sync steps is finished (plat, mixtures, models, etc).
        /// </summary>
        public ThreadedEvent<TypedEventArgs<string>> SyncTypeChanged = new ThreadedEvent<TypedEventArgs<string>>();

        /// <summary>
        /// Raised when an item is synced.
        /// </summary>
        public ThreadedEvent<TypedEventArgs<Tuple<string, string, string>>> SyncItemChanged =
            new ThreadedEvent<TypedEventArgs<Tuple<string, string, string>>>();

        /// <summary>
        /// Raised when an item count changes too.
        /// </summary>
        public ThreadedEvent<TypedEventArgs<string>> SyncItemCountChanged = new ThreadedEvent<TypedEventArgs<string>>();

        /// <summary>
        /// Raised when the sync is completed.
        /// </summary>
        public EventSource SyncComplete;
        #endregion
        #region Other Classes
        private const string _logger = "Controllers.DeviceSyncController";

        /// <summary>
        /// The _complianceController.
        /// </summary>
        private readonly ComplianceController _complianceController;
        #endregion
        #region Fields
        // Common requested object lists.
        private List<User> _usersToSync;

        /// <summary>
        /// After SyncQueryOperatingProcedures has matched against the device, this refers to the
        /// same list object as _operatingProceduresToSync. Phase1Sync replaces it with a new empty
        /// list at the start of every sync.
        /// </summary>
        private List<OperatingProcedure> _operatingProceduresOnDevice;       // Kept around from sync to know what exists on device.
        /// <summary>
        /// Flagged procedures whose library references exist among the device's licensed libraries
        /// and, when only signed procedures may sync, that are signed. SyncQueryModels and
        /// SyncQueryLibraries filter local items against this list.
        /// </summary>
        private List<OperatingProcedure> _operatingProceduresToSync;
        /// <summary>
        /// The part of _operatingProceduresToSync that is missing from the device or differs in
        /// version. This list is what SyncOperatingProcedures uploads in Phase 3.
        /// </summary>
        private List<OperatingProcedure> _operatingProceduresToUpload;
        /// <summary>
        /// Flagged procedures whose references are not among the device's licensed libraries. They
        /// are reported in Phase 3 but never uploaded.
        /// </summary>
        private List<OperatingProcedure> _badReferenceOperatingProcedures;
        /// <summary>
        /// Filled only when SyncOnlySignedOps is set: flagged procedures with SignatureLevel below
        /// 1, reported but not uploaded.
        /// </summary>
        private List<OperatingProcedure> _unsignedOps;
        private List<OperatingProcedure> _licenseLibNotOnDeviceOPs;

        /// <summary>
        /// After SyncQueryModels has run, holds only the trainings whose TrainingId is the
        /// verification training set of a procedure to sync.
        /// </summary>
        private List<DbTraining> _allModels;             // Result from query
        /// <summary>
        /// Built by SyncQueryModels and read by SyncModels, which uploads each entry in list order.
        /// </summary>
        private List<TrainingSetPVModel> _modelsToSync;           // Filtered models + guidversion to sync
        /// <summary>
        /// Device models with no local training matching both id and version. Each one is deleted
        /// from the device as soon as it is found.
        /// </summary>
        private List<GuidVersion> _modelsRemovedFromDevice;

        /// <summary>
        /// After filtering, holds the local libraries that some procedure to sync refers to. It
        /// decides both the uploads and the device deletions.
        /// </summary>
        private List<Library> _allLibrary;         // Result from query
        /// <summary>
        /// Local libraries that are absent from the device or newer than the device copy.
        /// SyncLibraries uploads them.
        /// </summary>
        private List<Library> _librariesToSync;       // Filtered queries to sync
        /// <summary>
        /// Device libraries with no local library matching both id and version. Each one is deleted
        /// from the device as it is found.
        /// </summary>
        private List<GuidVersion> _librariesRemovedFromDevice;

        // Only for tracking the lastsyncsucceeded
        private List<SpectrumItem> _samplesFromDevice;

        /// <summary>
        /// Audit events downloaded by SyncAuditTrail. LoadPhase0IntoDatabase turns them into
        /// DbEvents records.
        /// </summary>
        private List<AuditEvent> _auditTrailToSync;

        /// <summary>
        /// Suitability tests downloaded by SyncSST. LoadPhase0IntoDatabase stores them, and
        /// SyncedSSts exposes them.
        /// </summary>
        private List<SuitabilityTest> _sstOnDevice;
        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the NorthFork. 
        /// </summary>
        public NorthFork NorthFork { get; set; }

        /// <summary>
        /// Gets the SyncedOperatingProcedures. Made to return the _operatingProceduresOnDevice.
        /// Initially only contained the _operatingProceduresToSync.
        /// Issues arise when synced models allow conflict between ops marked as remove.
        /// </summary>
        public List<OperatingProcedure> SyncedOperatingProcedures
        {
            get
            {
                // Returns the live list object. Phase1Sync swaps in a new list rather than
                // clearing the old one, so a caller holding an earlier result keeps the earlier
                // list.
                return this._operatingProceduresOnDevice;
            }
        }

        public List<SuitabilityTest> SyncedSSts
        {
            get
            {
                // Null until SyncSST first runs; after that, the list from the latest Phase 0.
                return this._sstOnDevice;
            }
        }

        /// <summary>
        /// Set only at the end of MainSync, once every phase has run or the first failing one has
        /// stopped the chain.
        /// </summary>
        public bool LastSyncSucceed { get; private set; }

        #endregion
        #region Sync Phases

        /// <summary>
        /// Runs the phases in order on a thread-pool thread and stops at the first GenericError
        /// whose Success is false. Because the method is async void, callers cannot await it and
        /// should wait for SyncComplete. The audit record of the sync is added before any device
        /// check, so it is written even when the device does not respond.
        /// </summary>
        public async void MainSync(bool isClass3, string DeviceSerialNumber)
        {
            _complianceController.EventController.Add(new DbEvents(EventType.Audit, EventAction.Synced, this._complianceController.CurrentUser.UserName, DeviceSerialNumber, ""));
            // The lambda captures this variable and reassigns it. After the await it holds the
            // result of the last phase that ran: either the first failure or the Phase 3 result.
            var err = new GenericError(_logFilter, false);
            await Task.Run(() =>
                             {
                                 err = this.Phase0Sync();
                                 if (err.Success)
                                 {
                                     err = this.Phase1Sync(isClass3);
                                     if (err.Success)
                                     {
                                         err = this.Phase2Sync();
                                         if (err.Success)
                                         {
                                             err = this.Phase3Sync();
                                         }
                                     }
                                 }
                             });

            // Runs after the await. When MainSync is started from a thread with a synchronization
            // context, such as the WPF UI thread, this part resumes there and the events below are
            // raised on it.
            this.LastSyncSucceed = err.Success;
            // Reports the final status. On failure, the failing phase's Comment is formatted into
            // DEVICE_SYNC_ERROR; that Comment is empty when a flush step was the one that failed.
            this.SyncTypeChanged.Raise(
                new TypedEventArgs<string>(
                    err.Success
                        ? ControllerStrings.DEVICE_SYNC_COMPLETE
                        : string.Format(ControllerStrings.DEVICE_SYNC_ERROR, err.Comment)));
            // An empty string clears the per-item progress counter shown during the sync.
            this.SyncItemCountChanged.Raise(new TypedEventArgs<string>(""));
            this.SyncComplete.RaiseInvoked();

            // Asks WPF to re-evaluate every command's CanExecute, so controls bound to sync state
            // update now that LastSyncSucceed and the synced lists have changed.
            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// Sync process for collecting device information.
        /// </summary>
        /// <returns>
        /// The <see cref="GenericError"/>.
        /// </returns>
        private GenericError Phase0Sync()
        {
            // The steps form a chain in which the first failure sets the error and skips
            // everything after it. The download steps fill the fields, LoadPhase0IntoDatabase
            // writes them locally, and SyncFlushGet runs only when all of that succeeded; its
            // result replaces this error object.
            var error = new GenericError(_logFilter, true);
            if (!this.NorthFork.DeviceResponsive())
            {
                error.SetErrorState(ControllerStrings.DeviceUnresponsive);
                return error;
            }

            // The calibration setting is pushed before anything is read from the device, so a
            // failure here stops all downloads.
            if (!SyncDeviceConfig())
            {
                error.SetErrorState(ControllerStrings.FailSyncDeviceConfig);
            }
            else if (!SyncAuditTrail())
            {
                error.SetErrorState(ControllerStrings.DEVICE_ERROR_FAILED_DOWNLOAD_AUDIT);
            }
            else if (!SyncSamples())
            {
                error.SetErrorState(ControllerStrings.DEVICE_ERROR_FAILED_DOWNLOAD_SAMPLES);
            }
            else if (!SyncSST())
            {
                error.SetErrorState(ControllerStrings.DeviceFailedDownloadSST);
            }
            else if (!UpdateLicensedLibs())
            {
                error.SetErrorState(ControllerStrings.DeviceGetLicensedLibsErr);
            }
            else if (!LoadPhase0IntoDatabase())
            {
                error.SetErrorState(ControllerStrings.DEVICE_ERROR_FAILED_DB);
            }
            else
            {
                error = SyncFlushGet();
            }

            return error;
        }

        /// <summary>
        /// Sync process for selecting the operating procedures to sync.
        /// </summary>
        /// <returns>
        /// The <see cref="GenericError"/>.
        /// </returns>
        public GenericError Phase1Sync(bool isClass3)
        {
            // Every working list is replaced with a new empty one before the device check. An
            // unresponsive device or an early exception therefore cannot leave lists from a
            // previous sync for the later phases, and _operatingProceduresOnDevice is emptied too.
            var error = new GenericError(_logFilter, false);

            this._operatingProceduresToSync = new List<OperatingProcedure>();
            this._licenseLibNotOnDeviceOPs = new List<OperatingProcedure>();
            this._badReferenceOperatingProcedures = new List<OperatingProcedure>();
            this._unsignedOps = new List<OperatingProcedure>();
            this._operatingProceduresToUpload = new List<OperatingProcedure>();
            this._operatingProceduresOnDevice = new List<OperatingProcedure>();
            this._librariesToSync = new List<Library>();
            this._modelsToSync = new List<TrainingSetPVModel>();

            if (!this.NorthFork.DeviceResponsive())
            {
                error.SetErrorState(ControllerStrings.DeviceUnresponsive);
                return error;
            }

            try
            {
                // Setup operating procedure info.
                var toUpload = this._complianceController.OpController.GetAll()
                    .Where(op => op.Sync);

                // If nothing is flagged, every list stays empty and the phase succeeds. Phase 2
                // then deletes every procedure, model and library that the device lists, and
                // nothing is queued for upload.
                if (toUpload.Any())      // If there are operating procedures to sync
                {
                    // Requires class 3 sync but device isn't flagged.
                    if (!isClass3 && toUpload.Any(n => n.Op.AcquisitionMethod.SmartTip > 1000))
                    {
                        // Any flagged procedure with SmartTip above 1000 aborts the whole sync
                        // unless isClass3 is set. For example, one procedure at 1001 with isClass3
                        // false returns DEVICE_SYNC_CLASS3 before the device is queried.
                        error.SetErrorState(ControllerStrings.DEVICE_SYNC_CLASS3);
                        return error;
                    }

                    // Pull in and deserialize library guids
                    var syncGetter = this.NorthFork?.SyncGet(SyncCommandType.LicenseLibrary);
                    // The same licensed-library list that UpdateLicensedLibs read in Phase 0 is
                    // fetched again. When it is null or of another FileType, licenseLibOnDevice
                    // stays empty and ReferencesExist is checked against no device libraries.
                    var ll = JsonConvert.DeserializeObject<SyncFile>(syncGetter.Response);
                    var licenseLibOnDevice = new List<Guid>();

                    // Process them if they're not null and type matches expectation
                    if (ll != null && ll.FileType == SyncCommandType.LicenseLibrary)
                    {
                        // Each sync name is parsed as a Guid. A name that is not a Guid throws,
                        // and the catch below turns that into the phase error.
                        licenseLibOnDevice = ll.SyncNames.Select(syncName => new Guid(syncName.Name)).ToList();
                    }

                    // Filter ops depending on license settings
                    if (!ComplianceController.Singleton().SystemConfigurationController.PasswordConfiguration.SyncOnlySignedOps)
                    {
                        // Without the signed-only setting, each flagged procedure goes into
                        // exactly one of two lists according to ReferencesExist, and _unsignedOps
                        // stays empty.
                        this._operatingProceduresToSync = toUpload.Where(op => ComplianceController.Singleton().OpController.ReferencesExist(op.Op, licenseLibOnDevice))
                            .Select(x => x.Op).ToList();
                        this._badReferenceOperatingProcedures = toUpload.Where(op => !ComplianceController.Singleton().OpController.ReferencesExist(op.Op, licenseLibOnDevice))
                            .Select(x => x.Op).ToList();
                    }
                    else
                    {
                        // SignatureLevel 0 or below counts as unsigned, and these procedures are
                        // kept out of both other lists, so each flagged procedure ends up in
                        // exactly one of three. Example: A unsigned, B signed with its references
                        // present, C signed with one missing gives _unsignedOps [A],
                        // _operatingProceduresToSync [B] and _badReferenceOperatingProcedures [C].
                        this._unsignedOps = toUpload
                            .Where(op => op.SignatureLevel < 1)
                            .Select(x => x.Op).ToList();

                        this._operatingProceduresToSync = toUpload
                            .Where(op => ComplianceController.Singleton().OpController.ReferencesExist(op.Op, licenseLibOnDevice) && !this._unsignedOps.Contains(op.Op))
                            .Select(x => x.Op).ToList();
                        this._badReferenceOperatingProcedures = toUpload
                            .Where(op => !ComplianceController.Singleton().OpController.ReferencesExist(op.Op, licenseLibOnDevice) && !this._unsignedOps.Contains(op.Op))
                            .Select(x => x.Op).ToList();
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions such as an unparsable Guid or a null device response become the phase
                // error. Any lists assigned before the throw are left as they are.
                error.SetErrorState(ex);
            }

            return error;
        }

        /// <summary>
        /// Sync process for comparing operating procedures, models and libraries with the device.
        /// </summary>
        /// <returns>
        /// The <see cref="GenericError"/>.
        /// </returns>
        public GenericError Phase2Sync()
        {
            // SyncQueryModels and SyncQueryLibraries filter local items by the
            // _operatingProceduresToSync built in Phase 1. Each query sends its own device
            // deletions as it runs, so a later failure in this chain does not undo deletions that
            // were already sent.
            var error = new GenericError(_logFilter, false);

            if (!this.NorthFork.DeviceResponsive())
            {
                error.SetErrorState(ControllerStrings.DeviceUnresponsive);
                return error;
            }

            // Syncing the Operating procedures on the device needs to be done first, as
            // for any that don't meet the manifest, the user can agree to have them removed.
            if (!SyncQueryOperatingProcedures())
            {
                error.SetErrorState(ControllerStrings.DEVICE_ERROR_DOWNLOAD_OP);
            }
            else if (!SyncQueryModels())
            {
                error.SetErrorState(ControllerStrings.DEVICE_ERROR_DOWNLOAD_MODELS);
            }
            else if (!SyncQueryLibraries())
            {
                error.SetErrorState(ControllerStrings.DEVICE_ERROR_DOWNLOAD_LIBRARIES);
            }

            return error;
        }

        public GenericError Phase3Sync()
        {
            // Uploads run in the order users, models, libraries, procedures. A failing step skips
            // the later ones, and SyncFlushAdd, whose result replaces this error, runs only after
            // all four have reported success.
            var error = new GenericError(_logFilter, false);

            if (!this.NorthFork.DeviceResponsive())
            {
                error.SetErrorState(ControllerStrings.DeviceUnresponsive);
                return error;
            }

            if (!SyncUsers())
            {
                error.SetErrorState(ControllerStrings.DEVICE_ERROR_SYNC_USERS);
            }
            else if (!SyncModels())
            {
                error.SetErrorState(ControllerStrings.DEVICE_ERROR_SYNC_MODELS);
            }
            else if (!SyncLibraries())
            {
                error.SetErrorState(ControllerStrings.DEVICE_ERROR_SYNC_LIBRARIES);
            }
            else if (!SyncOperatingProcedures())
            {
                error.SetErrorState(ControllerStrings.DEVICE_ERROR_SYNC_OP);
            }
            else
            {
                error = SyncFlushAdd();
            }

            return error;
        }

        #endregion

        #region Phase 0

        /// <summary>
        /// Loads the samples and audit trail read from the device.
        /// </summary>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        private bool LoadPhase0IntoDatabase()
        {
            // Results are combined with &=, so every audit event and sample is still attempted
            // after one fails, and the method returns false if any did. SST adds return nothing
            // and cannot change the result.
            var success = true;

            try
            {
                foreach (var auditEvent in this._auditTrailToSync)
                {
                    // The device's own event id, time, user and serial number are kept, so
                    // imported events keep their device-side identity rather than this sync's.
                    var dbEvent = new DbEvents(
                        auditEvent.EventId,
                        auditEvent.EventType,
                        auditEvent.Action,
                        auditEvent.Created,
                        auditEvent.UserId,
                        auditEvent.DeviceSerialNum,
                        auditEvent.Details);
                    success &= this._complianceController.EventController.Add(dbEvent);
                }

                var oldSampleIds = new List<Guid>();
                foreach (var sample in this._samplesFromDevice)
                {
                    // Each sample is saved, then loaded back by its id and sent through
                    // RefreshEvent, so listeners get the stored form rather than the raw device
                    // item.
                    var trans = sample.ToSample();
                    oldSampleIds.Add(trans.SampleId);
                    success &= this._complianceController.SampleController.Save(trans);
                    this._complianceController.SampleController.RefreshEvent.Raise(
                        new TypedEventArgs<object>(
                            this._complianceController.SampleController.Load(trans.SampleId)));
                }

                foreach (var sst in this._sstOnDevice)
                {
                    _complianceController.Database.SstQuery.Add(sst);
                }

                // A single flush after all the adds. An exception anywhere above skips it and
                // makes the method return false.
                this._complianceController.FlushSession();
            }
            catch (Exception ex)
            {
                success = false;
                var error = new GenericError(_logFilter, false);
                error.SetErrorState(ex);
            }

            return success;
        }

        /// <summary>
        /// Issues flush get command
        /// </summary>
        /// <returns>
        /// The <see cref="GenericError"/>.
        /// </returns>
        private GenericError SyncFlushGet()
        {
            // Sends SyncFlush(true), the counterpart of SyncFlushAdd's SyncFlush(false), as the
            // last step of Phase 0. It runs only when every download and the database load
            // succeeded.
            var error = new GenericError(_logFilter, false);
            try
            {
                if (this.NorthFork.SyncFlush(true).IsAnError)
                {
                    // An empty comment marks this failure, so the final status message carries no
                    // detail for it.
                    error.SetErrorState("");
                }
            }
            catch (Exception ex)
            {
                error.SetErrorState(ex);
            }

            return error;
        }

        #endregion

        #region Phase 3

        /// <summary>
        /// Issues flush add command
        /// </summary>
        /// <returns>
        /// The <see cref="GenericError"/>.
        /// </returns>
        private GenericError SyncFlushAdd()
        {
            // The last step of Phase 3, reached only when users, models, libraries and procedures
            // all synced. It uses SyncFlush(false).
            var error = new GenericError(_logFilter, false);
            try
            {
                if (this.NorthFork.SyncFlush(false).IsAnError)
                {
                    // As in SyncFlushGet, an empty comment leaves the final error message without
                    // detail.
                    error.SetErrorState("");
                }
            }
            catch (Exception ex)
            {
                error.SetErrorState(ex);
            }

            return error;
        }

        #endregion

        #region Sync Items

        /// <summary>
        /// Gets samples from the device.
        /// </summary>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        private bool SyncSamples()
        {
            // Starts false, so a null payload returns false and stops Phase 0 with the samples
            // error. SyncSST starts true instead and treats the same case as success.
            var success = false;

            // Syncing SO data gets the samples from the device.
            this._samplesFromDevice = new List<SpectrumItem>();
            try
            {
                // the sync of spectra is done a little different from other file retrieval.
                // a temp file is gzipped on the device and then base64 transferred here where it is
                // decoded, ungzipped, and then read as a tar file that is a collection of gzip files
                // each gzip is base64 transferred and turned into the array tlist
                var results = this.NorthFork?.SyncTar(SyncCommandType.Spectra, 500, 0).Data;
                // Data is null both when the device returns none and when NorthFork is null,
                // because the ?. chain stops there. In that case nothing is read and the sample
                // list stays empty.
                if (results != null)
                {
                    this.SyncTypeChanged.Raise(new TypedEventArgs<string>(ControllerStrings.DEVICE_SYNC_SAMPLES));
                    this.SyncItemCountChanged.Raise(new TypedEventArgs<string>(""));
                    using (var ms = new MemoryStream(results))
                    using (var zip = new GZipStream(ms, CompressionMode.Decompress))
                    using (var unzippedEntryStream = new MemoryStream())
                    {
                        // The whole archive is decompressed into memory before any tar entry is
                        // read.
                        zip.CopyTo(unzippedEntryStream);
                        var currentEntry = new TarReader(unzippedEntryStream);
                        // CopyTo leaves the position at the end of the decompressed data, so the
                        // stream is rewound before the reader walks its entries.
                        unzippedEntryStream.Seek(0, SeekOrigin.Begin);
                        // The loop runs once per tar entry, and each entry is read into its own
                        // memory stream.
                        while (currentEntry.MoveNext(false))
                        {
                            using (var outStream = new MemoryStream())
                            {
                                currentEntry.Read(outStream);
                                var data = outStream.GetBuffer();
                                // Each entry holds a JSON array of SpectrumItem. A null or empty
                                // array adds nothing, so entries may contribute any number of
                                // samples.
                                var blist = JsonConvert.DeserializeObject<List<SpectrumItem>>(Encoding.UTF8.GetString(data));
                                if (blist != null && blist.Any())
                                {
                                    this._samplesFromDevice.AddRange(blist);
                                }
                            }
                        }
                    }

                    // Samples get one summary item carrying the total count rather than one item
                    // per sample; when no samples arrived, no item is raised.
                    if (this._samplesFromDevice.Count > 0)
                    {
                        this.SyncItemChanged.Raise(
                            new TypedEventArgs<Tuple<string, string, string>>(
                                new Tuple<string, string, string>(
                                    string.Format(
                                        ControllerStrings.SyncSampleAdd,
                                        this._samplesFromDevice.Count),
                                    "",
                                    ControllerStrings.FromDevice)));
                    }

                    // Reached only when the whole archive was read without an exception.
                    success = true;
                }
            }
            catch (Exception ex)
            {
                success = false;
                var error = new GenericError(_logFilter, false);
                error.SetErrorState(ex);
            }

            return success;
        }

        /// <summary>
        /// Gets all stored SST from the device.
        /// </summary>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        private bool SyncSST()
        {
            // Starts true and is set true again, so a null payload still counts as success with an
            // empty SST list. Only an exception returns false.
            bool success = true;
            this._sstOnDevice = new List<SuitabilityTest>();
            try
            {
                byte[] results = this.NorthFork?.SyncTar(SyncCommandType.SST, 500, 0).Data;
                if (results != null)
                {
                    SyncTypeChanged.Raise(new TypedEventArgs<string>(ControllerStrings.SyncSst));
                    SyncItemCountChanged.Raise(new TypedEventArgs<string>(""));
                    using (var ms = new MemoryStream(results))
                    using (var zip = new GZipStream(ms, CompressionMode.Decompress))
                    using (var unzippedEntryStream = new MemoryStream())
                    {
                        zip.CopyTo(unzippedEntryStream);
                        var currentEntry = new TarReader(unzippedEntryStream);
                        unzippedEntryStream.Seek(0, SeekOrigin.Begin);
                        while (currentEntry.MoveNext(false))
                        {
                            using (var outStream = new MemoryStream())
                            {
                                currentEntry.Read(outStream);
                                var data = outStream.GetBuffer();
                                // Each tar entry holds one JSON SuitabilityTest, not an array as
                                // for samples. Null results are skipped.
                                var sst = JsonConvert.DeserializeObject<SuitabilityTest>(Encoding.UTF8.GetString(data));
                                if (sst != null)
                                {
                                    this._sstOnDevice.Add(sst);
                                }
                            }
                        }
                    }

                    success = true;
                }
            }
            catch (Exception ex)
            {
                success = false;
                GenericError error = new GenericError(_logFilter, false);
                error.SetErrorState(ex);
            }

            return success;
        }

        /// <summary>
        /// Updates the device config file.
        /// </summary>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        private bool SyncDeviceConfig()
        {
            bool success = false;
            try
            {
                // ForceDeviceCalibration decides which value is pushed: the configured
                // ForceDeviceCalTime, or 0 when forcing is off.
                if (this._complianceController.SystemConfigurationController.PasswordConfiguration.ForceDeviceCalibration)
                {
                    // The ?. chain yields null when NorthFork is null. The ! keeps it null and ??
                    // false turns it into false, so success becomes true only when SetCalTime
                    // returned a result that is not an error.
                    if (!this.NorthFork?.SetCalTime(ComplianceController.Singleton().SystemConfigurationController.PasswordConfiguration.ForceDeviceCalTime).Error.IsAnError ?? false)
                    {
                        success = true;
                    }
                }
                else
                {
                    if (!this.NorthFork?.SetCalTime(0).Error.IsAnError ?? false)
                    {
                        success = true;
                    }
                }
            }
            catch (Exception ex)
            {
                success = false;
                GenericError error = new GenericError(_logFilter, false);
                error.SetErrorState(ex);
            }

            return success;
        }

        /// <summary>
        /// Gets the audit trail from the device.
        /// </summary>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        private bool SyncAuditTrail()
        {
            // The list is reset first and success starts false, so a null payload fails Phase 0
            // with the audit error.
            this._auditTrailToSync = new List<AuditEvent>();
            bool success = false;
            try
            {
                byte[] results = this.NorthFork?.SyncTar(SyncCommandType.AuditTrail, 500, 0).Data;
                if (results != null)
                {
                    this.SyncTypeChanged.Raise(new TypedEventArgs<string>(ControllerStrings.DEVICE_SYNC_AUDIT_TRIAL));
                    this.SyncItemCountChanged.Raise(new TypedEventArgs<string>(""));
                    using (var ms = new MemoryStream(results))
                    using (var zip = new GZipStream(ms, CompressionMode.Decompress))
                    using (var unzippedEntryStream = new MemoryStream())
                    {
                        zip.CopyTo(unzippedEntryStream);
                        var currentEntry = new TarReader(unzippedEntryStream);
                        unzippedEntryStream.Seek(0, SeekOrigin.Begin);
                        while (currentEntry.MoveNext(false))
                        {
                            using (var outStream = new MemoryStream())
                            {
                                currentEntry.Read(outStream);
                                var data = outStream.GetBuffer();
                                // One AuditEvent per tar entry. Null results are skipped, and the
                                // order of the archive is kept.
                                var ae = JsonConvert.DeserializeObject<AuditEvent>(Encoding.UTF8.GetString(data));
                                if (ae != null)
                                {
                                    this._auditTrailToSync.Add(ae);
                                }
                            }
                        }
                    }

                    success = true;
                }
            }
            catch (Exception ex)
            {
                success = false;
                var error = new GenericError(_logFilter, false);
                error.SetErrorState(ex);
            }

            return success;
        }

        /// <summary>
        /// Copies the device's licensed-library list into the local LicenseLibraryQuery. An entry
        /// is added when its id is unknown locally or the device version is higher. The method
        /// returns false when the list is missing or of another FileType, or when a name or version
        /// fails to parse.
        /// </summary>
        private bool UpdateLicensedLibs()
        {
            bool success = false;

            try
            {
                // Getting the licensed Library guids.
                var syncGetter = this.NorthFork?.SyncGet(SyncCommandType.LicenseLibrary);
                var syncFile = JsonConvert.DeserializeObject<SyncFile>(syncGetter.Response);
                if (syncFile != null && syncFile.FileType == SyncCommandType.LicenseLibrary)
                {
                    this.SyncTypeChanged.Raise(
                        new TypedEventArgs<string>(ControllerStrings.SyncLicensedLibs));
                    this.SyncItemCountChanged.Raise(new TypedEventArgs<string>(""));

                    // Sync the licensed libraries list.
                    var lll = _complianceController.Database.LicenseLibraryQuery.GetAll();
                    foreach (var syncName in syncFile.SyncNames)
                    {
                        var libGuid = new Guid(syncName.Name);
                        // Local versions are stored as strings and parsed here. For example, local
                        // "3" against device VersionAsInt 4 adds the entry, while local "4" or "5"
                        // skips it. The local list was read once before the loop, so entries added
                        // during the loop are not seen by later checks.
                        if (!lll.Where(x => x.LibraryId == libGuid).Any()
                            || int.Parse(lll.First(x => x.LibraryId == libGuid).VersionNumber) < syncName.VersionAsInt)
                        {
                            _complianceController.Database.LicenseLibraryQuery.Add(libGuid, syncName.Description, syncName.Version);
                        }
                    }

                    success = true;
                }
            }
            catch (Exception ex)
            {
                success = false;
                var error = new GenericError(_logFilter, false);
                error.SetErrorState(ex);
            }

            return success;
        }

        /// <summary>
        /// Syncs the users from this the system to the device.
        /// First pulling the users disabled on the device.
        /// Then loading this compliance's users.
        /// </summary>
        /// <returns>
        /// Must be true to continue the sync process.
        /// </returns>
        private bool SyncUsers()
        {
            // Starts true. Only the user SyncAdd result or an exception can make it false, so a
            // missing disabled-user list still passes.
            bool success = true;
            try
            {
                // Announces the removal of all device users before any device call in this step.
                this.SyncItemChanged.Raise(new TypedEventArgs<Tuple<string, string, string>>(new Tuple<string, string, string>(ControllerStrings.RemovedAllUsers, string.Empty, ControllerStrings.FromDevice)));

                // Pull disable users from device

                var syncGetter = this.NorthFork?.SyncGet(SyncCommandType.Disable); 
                var syncFile = JsonConvert.DeserializeObject<SyncFile>(syncGetter.Response);
                // Only a Disable-type list is processed. Each entry with a version above 0
                // disables the matching local user; for example, version "1" disables it and "0"
                // leaves it alone.
                if (syncFile != null && syncFile.FileType == SyncCommandType.Disable)
                {
                    this.SyncTypeChanged.Raise(new TypedEventArgs<string>(ControllerStrings.SyncDisabledUsers));
                
                    var i = 0;
                    foreach (var syncName in syncFile.SyncNames)
                    {
                        // int.Parse throws on a version that is not numeric, which ends the whole
                        // step as a failure.
                        if (int.Parse(syncName.Version) > 0)
                        {
                            // Sync user to be disabled.
                            _complianceController.UsersController.SyncDisableUser(Sha1Key.GuidFromString(syncName.Name));
                            i++;

                            this.SyncItemChanged.Raise(new TypedEventArgs<Tuple<string, string, string>>(
                                new Tuple<string, string, string>(ControllerStrings.SyncUserDisabled, syncName.Name, ControllerStrings.FromDevice)));
                        }
                    }
                }

                // Users allowed on the device. A null or empty result skips the upload, but the
                // reports for expired and disabled users below still run.
                this._usersToSync = this._complianceController.UsersController.GetSyncValidUsers();
                
                if (this._usersToSync != null)
                {
                    if (this._usersToSync.Any())
                    {
                        this.SyncTypeChanged.Raise(new TypedEventArgs<string>(ControllerStrings.DEVICE_SYNC_USERS));

                        // The attempt limit and logout time travel with the user list. The int
                        // cast cuts AutomaticLogoutTime to whole minutes, so 15.75 minutes becomes
                        // 15.
                        SyncUserJson syncUsers = new SyncUserJson()
                                             {
                                                 MaxAttempt =
                                                     this._complianceController.SystemConfigurationController
                                                         .PasswordConfiguration.LoginAttempts,
                                                 UserTimeOut = (int)this._complianceController.SystemConfigurationController.PasswordConfiguration.AutomaticLogoutTime.TotalMinutes,
                                                 Users = this._usersToSync,
                                             };                                    
                        // Users refers to the same list as _usersToSync, so the hyphens are
                        // stripped from the UserGuid of those same user objects before
                        // serialising.
                        syncUsers.Users.ForEach(u => u.UserGuid = u.UserGuid.Replace("-", ""));

                        var i = 0;
                        foreach (var user in this._usersToSync)
                        {
                            // Setup for UI
                            i++;
                            // Progress is raised for each user before the single upload, so the
                            // counter reaches its total even if that upload then fails.
                            this.SyncItemCountChanged.Raise(new TypedEventArgs<string>(this.CreateProgressString(i, this._usersToSync.Count)));
                            this.SyncItemChanged.Raise(new TypedEventArgs<Tuple<string, string, string>>(
                                new Tuple<string, string, string>(ControllerStrings.SyncUserAdd, user.UserName, ControllerStrings.ToDevice)));
                        }
                        
                        var contents = JsonConvert.SerializeObject(syncUsers); 
                        // All users go in one SyncAdd under the Disable command type, named
                        // "user". Comparing the nullable result with false makes a null NorthFork
                        // count as a failure.
                        success &= this.NorthFork?.SyncAdd(SyncCommandType.Disable, "user", contents).IsAnError == false;
                    }
                }
                // Users with expired passwords are only reported as not added; nothing is sent to
                // the device for them.
                var expiredPasswordUsers = this._complianceController.UsersController.GetSyncExpiredPasswordUsers();
                if (expiredPasswordUsers != null && expiredPasswordUsers.Any())
                {
                    foreach (var user in expiredPasswordUsers)
                    {
                        this.SyncItemChanged.Raise(new TypedEventArgs<Tuple<string, string, string>>(
                        new Tuple<string, string, string>(ControllerStrings.SyncCouldNotAddUserPassword, user.UserName, ControllerStrings.ToDevice)));
                    }                    
                }

                // Disabled users are handled the same way: they are reported as not added, and
                // nothing is sent for them.
                var disabledUsers = this._complianceController.UsersController.GetSyncDisabledUsers();
                if (disabledUsers != null && disabledUsers.Any())
                {
                    foreach(var user in disabledUsers)
                    {
                        this.SyncItemChanged.Raise(new TypedEventArgs<Tuple<string, string, string>>(
                        new Tuple<string, string, string>(ControllerStrings.SyncCouldNotAddUserDisabled, user.UserName, ControllerStrings.ToDevice)));
                    }                    
                }
            }
            catch (Exception ex)
            {
                success = false;
                GenericError error = new GenericError(_logFilter, false);
                error.SetErrorState(ex);
            }

            return success;
        }

        /// <summary>
        /// Gets the list of OperatingProcedures on the device, then compares to the manifest.
        /// Removes if it isn't on the manifest
        /// Removes if it is on the manifest, but a different version
        /// </summary>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        public bool SyncQueryOperatingProcedures()
        {
            // Starts true. A missing or wrong-type device list leaves it true with nothing
            // deleted, no procedures to upload and an empty SyncedOperatingProcedures, because
            // Phase1Sync emptied those lists.
            bool success = true;
            try
            {
                // Getting the OperatingProcedures guids.
                var syncGetter = this.NorthFork?.SyncGet(SyncCommandType.OperatingProcedure);
                var syncFile = JsonConvert.DeserializeObject<SyncFile>(syncGetter.Response);
                if (syncFile != null && syncFile.FileType == SyncCommandType.OperatingProcedure)
                {
                    this.SyncTypeChanged.Raise(
                        new TypedEventArgs<string>(ControllerStrings.DEVICE_SYNC_OP));

                    // We need to convert the SyncNames into op guids
                    var operatingProceduresFromDevice = new List<OperatingProcedure>();
                    foreach (var syncName in syncFile.SyncNames)
                    {
                        // Device entries carry file names. The extension is dropped and the rest
                        // is parsed as the Guid. The version must be an integer, or the step
                        // fails.
                        operatingProceduresFromDevice.Add(
                            new OperatingProcedure()
                                {
                                    Guid = (new Guid(Path.GetFileNameWithoutExtension(syncName.Name))),
                                    Version = int.Parse(syncName.Version),
                                    Name = syncName.Description
                                });
                    }

                    // Save for other things
                    this._operatingProceduresOnDevice = this._operatingProceduresToSync;

                    // If there isn't a match in the syncItems
                    var results = this._operatingProceduresToSync.Where(op => !operatingProceduresFromDevice.Any(x => x.Guid.Equals(op.Guid))).ToList();
                    // Together with the line before it, this makes the upload candidates the
                    // procedures to sync that are absent from the device or present in another
                    // version, for example local v3 against device v2.
                    results.AddRange(this._operatingProceduresToSync.Where(op => operatingProceduresFromDevice.Any(x => x.Guid.Equals(op.Guid) && !x.Version.Equals(op.Version))));

                    var i = 0;
                    // Device procedures that match no local procedure on both Guid and version are
                    // deleted. In the v3/v2 example, the v2 copy is removed now and v3 is uploaded
                    // in Phase 3. A device copy equal to the local one is neither deleted nor
                    // uploaded.
                    var deltasToDelete = operatingProceduresFromDevice.Where(op => !this._operatingProceduresToSync.Any(x => x.Guid.Equals(op.Guid) && x.Version.Equals(op.Version))).ToList();
                    foreach (var op in deltasToDelete)
                    {
                        i++;
                        this.SyncItemCountChanged.Raise(new TypedEventArgs<string>(this.CreateProgressString(i, deltasToDelete.Count)));
                        this.SyncItemChanged.Raise(new TypedEventArgs<Tuple<string, string, string>>(
                            new Tuple<string, string, string>(ControllerStrings.SyncOpDelete, op.Name, ControllerStrings.FromDevice)));
                        // Guids are sent without hyphens, the same form used for every device add
                        // and delete in this class. Failures are combined with &=, so every
                        // deletion is still attempted.
                        success &= !this.NorthFork.SyncDelete(SyncCommandType.OperatingProcedure, op.Guid.ToString().Replace("-", "")).IsAnError;
                    }

                    // save ops to upload
                    this._operatingProceduresToUpload = results;
                }
            }
            catch (Exception ex)
            {
                success = false;
                GenericError error = new GenericError(_logFilter, false);
                error.SetErrorState(ex);
            }

            return success;
        }

        /// <summary>
        /// Queries the libraries from compliance database and compares them to the device.
        /// Passing them off to be synchronized.
        /// </summary>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        public bool SyncQueryLibraries()
        {
            // Local libraries are kept only when a procedure to sync has a non-null Identification
            // and lists them in Identification.Libraries or MixtureLibraries. Mixture libraries of
            // a procedure whose Identification is null are not kept. Failed deletes accumulate
            // with &=, and exceptions set the result to false.
            bool success = true;
            try
            {
                // Getting the local libraries guids.
                this._allLibrary =
                    (from x in this._complianceController.LibraryController.LoadAll() select x.Library).ToList();
                // Remove libs that are not included in the sync list
                this._allLibrary =
                    this._allLibrary.Where(lib => this._operatingProceduresToSync.Any(op => op.Identification != null && (op.Identification.Libraries.Any(localLib => lib.Id.Equals(localLib.Id)) ||
                        (op.MixtureLibraries != null && op.MixtureLibraries.Any(localLib => lib.Id.Equals(localLib.Id)))
                        ))).ToList();

                // Stays true only when the device returned no usable library list. In that case
                // every filtered local library is queued and nothing is deleted.
                bool deviceFileExists = true;

                // Getting the libraries guids.
                var syncGetter = this.NorthFork?.SyncGet(SyncCommandType.Library);
                var syncFile = JsonConvert.DeserializeObject<SyncFile>(syncGetter.Response);
                if (syncFile != null && syncFile.FileType == SyncCommandType.Library)
                {
                    this.SyncTypeChanged.Raise(new TypedEventArgs<string>(ControllerStrings.DEVICE_SYNC_LIB));

                    deviceFileExists = false;

                    // Converting items into GuidVersion items for easy querying
                    var libsOnDevice = syncFile.SyncNames.Select(n => new GuidVersion(n.Name, n.VersionAsInt, n.Description)).ToList();

                    // Library<->Device delta query
                    foreach (var library in this._allLibrary)
                    {
                        // Libraries are compared by id. For example, device v4 against local v5
                        // queues the library, while device v5 against local v5 does not. An id the
                        // device lacks is always queued.
                        var delta = libsOnDevice.FirstOrDefault(n => n.Id.Equals(library.Id));
                        if (delta != null)
                        {
                            if (delta.Version < library.Version)
                            {
                                this._librariesToSync.Add(library);
                            }
                        }
                        else
                        {
                            this._librariesToSync.Add(library);
                        }
                    }

                    // Device<->Library delta query
                    var i = 0;
                    // A device entry is kept for deletion unless a local library matches both its
                    // id and version. In the v4/v5 example, device v4 is deleted here and v5 is
                    // uploaded by SyncLibraries.
                    this._librariesRemovedFromDevice = libsOnDevice.Where(lib => !this._allLibrary.Any(x => x.Id.Equals(lib.Id) && x.Version.Equals(lib.Version))).ToList();
                    foreach (var lib in this._librariesRemovedFromDevice)
                    {
                        i++;
                        this.SyncItemCountChanged.Raise(new TypedEventArgs<string>(this.CreateProgressString(i, this._librariesRemovedFromDevice.Count)));
                        this.SyncItemChanged.Raise(new TypedEventArgs<Tuple<string, string, string>>(
                            new Tuple<string, string, string>(ControllerStrings.SyncLibraryDelete, lib.Name, ControllerStrings.FromDevice)));

                        // Perform delete command for this individual library
                        success &= !this.NorthFork.SyncDelete(SyncCommandType.Library, lib.Id.ToString().Replace("-", "")).IsAnError;
                    }
                }

                // Fallback for a missing device list. Libraries already queued cannot be
                // duplicated here, because the queuing loop above runs only when a list arrived.
                if (deviceFileExists)
                {
                    // This is the case where the library file doesn't exist on disk. We assume we need to add any/all libraries.
                    this._allLibrary.ForEach(n => this._librariesToSync.Add(n));
                }
            }

            catch (Exception ex)
            {
                success = false;
                GenericError error = new GenericError(_logFilter, false);
                error.SetErrorState(ex);
            }

            return success;
        }

        /// <summary>
        /// Queries the Models from compliance database and compares them to the device.
        /// Passing them off to be synchronized.
        /// </summary>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        public bool SyncQueryModels()
        {
            // Local trainings are kept only when a procedure to sync has a Verification whose
            // TrainingSet equals their TrainingId. The rest of the method follows
            // SyncQueryLibraries, but for models.
            bool success = true;
            try
            {
                // Getting the local Models guids, restricted by sync-able ops.            
                this._allModels = this._complianceController.TrainingSetsController.GetAllDbTrainings();
                this._allModels = this._allModels.Where(lib => this._operatingProceduresToSync.Any(op => op.Verification != null && op.Verification.TrainingSet.Equals(lib.TrainingId))).ToList();

                bool deviceFileExists = true;

                // Getting the Models guids.
                var syncGetter = this.NorthFork?.SyncGet(SyncCommandType.TrainingSetModel);
                var syncFile = JsonConvert.DeserializeObject<SyncFile>(syncGetter.Response);
                if (syncFile != null && syncFile.FileType == SyncCommandType.TrainingSetModel)
                {
                    this.SyncTypeChanged.Raise(new TypedEventArgs<string>(ControllerStrings.DEVICE_SYNC_MODELS));

                    deviceFileExists = false;

                    // Converting items into GuidVersion items for easy querying
                    var modelsOnDevice = syncFile.SyncNames.Select(n => new GuidVersion(n.Name, n.VersionAsInt, n.Description)).ToList();

                    // Model<->Device delta query
                    foreach (var model in this._allModels)
                    {
                        var delta = modelsOnDevice.FirstOrDefault(n => n.Id.Equals(model.TrainingId));
                        // Same rule as for libraries: a training is queued when the device lacks
                        // it or holds a lower version.
                        if ((delta != null && delta.Version < model.Version) || delta == null) // exists on device but version is old or it doesn't exist on device
                        {
                            // We need the trainingdocset for its samplename; so we convert rebuild the json.
                            var docset = JsonTools.Deserialize<Library>(model.Json);

                            // Populate the content (needs to be done at this level due to its size).
                            var temp = new TrainingSetPVModel
                                           {
                                               Name = model.Name,
                                               Id = model.TrainingId,
                                               Version = model.Version,
                                               TrainingSetSampleName = docset.TrainingSetSampleName,
                                               JsonModel = model.ModelJson
                                           };

                            // Add to the sync list that didn't exist or was too old.
                            this._modelsToSync.Add(temp);
                        }
                    }

                    // Device<->Model delta query
                    var i = 0;
                    // Device models with no local training matching both id and version are
                    // deleted, so an older device version is removed here and replaced by the
                    // upload in Phase 3.
                    this._modelsRemovedFromDevice = modelsOnDevice.Where(ts => !this._allModels.Any(x => x.TrainingId.Equals(ts.Id) && x.Version.Equals(ts.Version))).ToList();
                    foreach (var ts in this._modelsRemovedFromDevice)
                    {
                        i++;
                        this.SyncItemCountChanged.Raise(new TypedEventArgs<string>(this.CreateProgressString(i, this._modelsRemovedFromDevice.Count)));
                        this.SyncItemChanged.Raise(new TypedEventArgs<Tuple<string, string, string>>(
                            new Tuple<string, string, string>(ControllerStrings.SyncTrainingDelete, ts.Name, ControllerStrings.FromDevice)));

                        // Perform delete command for this individual model
                        success &= !this.NorthFork.SyncDelete(SyncCommandType.TrainingSetModel, ts.Id.ToString().Replace("-", "")).IsAnError;
                    }
                }

                // The case which there isn't a file for training sets to sync.
                if (deviceFileExists)
                {
                    // When no device list arrived, every filtered training is queued. These
                    // entries are built without reading model.Json, so their TrainingSetSampleName
                    // is left unset.
                    this._allModels.ForEach(n => this._modelsToSync.Add(new TrainingSetPVModel
                                                                            {
                                                                                Name = n.Name,
                                                                                Id = n.TrainingId,
                                                                                Version = n.Version,
                                                                                JsonModel = n.ModelJson
                                                                            }));
                }
            }
            catch (Exception ex)
            {
                success = false;
                GenericError error = new GenericError(_logFilter, false);
                error.SetErrorState(ex);
            }

            return success;
        }

        /// <summary>
        /// Syncs the libraries.
        /// </summary>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        public bool SyncLibraries()
        {
            // Starts true. A library whose BuildInstrument returns null, or whose upload fails,
            // makes it false.
            bool success = true;

            int i = 0;
            try
            {
                SyncTypeChanged.Raise(new TypedEventArgs<string>(ControllerStrings.DEVICE_SYNC_LIB_UPDATE));

                foreach (var library in this._librariesToSync)
                {
                    i++;
                    this.SyncItemChanged.Raise(new TypedEventArgs<Tuple<string, string, string>>(new Tuple<string, string, string>(ControllerStrings.SyncLibraryAdd, library.Name, ControllerStrings.ToDevice)));
                    // Progress is raised before each upload, so the counter shows the library
                    // being sent, not the ones already confirmed.
                    this.SyncItemCountChanged.Raise(new TypedEventArgs<string>(this.CreateProgressString(i, this._librariesToSync.Count)));

                    // Getting the library into a serializable structure
                    var ins = library.BuildInstrument();
                    if (ins != null)
                    {
                        success &= !this.NorthFork.SyncAdd(SyncCommandType.Library, library.Id.ToString().Replace("-", ""), ins)
                            .IsAnError;
                    }
                    else
                    {
                        success = false;
                    }

                    // Stops at the first failed library, and the libraries after it are not sent.
                    // The false result then skips the procedure upload and the flush in
                    // Phase3Sync.
                    if (!success)
                    {
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                success = false;
                var error = new GenericError(_logFilter, false);
                error.SetErrorState(ex);
            }

            return success;
        }

        /// <summary>
        /// Syncs the operating procedures.
        /// </summary>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        public bool SyncOperatingProcedures()
        {
            bool success = true;

            int i = 0;
            try
            {
                SyncTypeChanged.Raise(new TypedEventArgs<string>(ControllerStrings.DEVICE_SYNC_OP_UPDATE));

                // Now update progress string handling for unsigned and failed references
                var totalProgress = this._operatingProceduresToUpload.Count + this._badReferenceOperatingProcedures.Count + this._unsignedOps.Count;
                // The counter runs across all three loops, uploads first, then unsigned, then
                // bad-reference procedures; for example, 3 + 1 + 2 runs from "1 of 6" to "6 of 6".
                // Unlike libraries and models, a failed upload does not stop this loop.
                foreach (var op in this._operatingProceduresToUpload)
                {
                    i++;
                    this.SyncItemChanged.Raise(new TypedEventArgs<Tuple<string, string, string>>(new Tuple<string, string, string>(ControllerStrings.SyncOpAdd, op.Name, ControllerStrings.ToDevice)));
                    this.SyncItemCountChanged.Raise(new TypedEventArgs<string>(this.CreateProgressString(i, totalProgress)));

                    // Getting the operating procedure into a json serializable structure
                    string contents = JsonTools.SerializeNull(op);
                    // Each procedure is serialised with JsonTools.SerializeNull and sent under its
                    // hyphen-free Guid; failures accumulate with &=.
                    success &= !this.NorthFork.SyncAdd(SyncCommandType.OperatingProcedure, op.Guid.ToString().Replace("-", ""), contents).IsAnError;
                }

                // Unsigned procedures are only reported to the listeners; nothing is sent for
                // them.
                foreach (var op in this._unsignedOps)
                {
                    i++;
                    this.SyncItemChanged.Raise(new TypedEventArgs<Tuple<string, string, string>>(
                        new Tuple<string, string, string>(ControllerStrings.SyncOpNotSigned, op.Name, ControllerStrings.ToDevice)));

                    // Notate unsigned OPs
                    this.SyncItemCountChanged.Raise(new TypedEventArgs<string>(this.CreateProgressString(i, totalProgress)));
                }

                // Procedures with missing library references are also only reported, after the
                // unsigned ones.
                foreach (var op in this._badReferenceOperatingProcedures)
                {
                    i++;
                    this.SyncItemChanged.Raise(new TypedEventArgs<Tuple<string, string, string>>(
                        new Tuple<string, string, string>(ControllerStrings.SyncOpNotAdded, op.Name, ControllerStrings.ToDevice)));

                    // Notate OPs with missing references
                    this.SyncItemCountChanged.Raise(new TypedEventArgs<string>(this.CreateProgressString(i, totalProgress)));
                }
            }
            catch (Exception ex)
            {
                success = false;
                var error = new GenericError(_logFilter, false);
                error.SetErrorState(ex);
            }

            return success;
        }

        /// <summary>
        /// A method for synchronizes TrainingDocumentSets.
        /// </summary>
        /// <returns>
        /// Return true if success.
        /// </returns>
        public bool SyncModels()
        {
            // Uploads each queued model as its serialised TrainingSetPVModel under the hyphen-free
            // training id.
            bool success = true;

            int i = 0;
            try
            {
                SyncTypeChanged.Raise(new TypedEventArgs<string>(ControllerStrings.DEVICE_SYNC_MODELS));

                // Sync all of the models to the device
                foreach (var model in this._modelsToSync)
                {
                    i++;
                    this.SyncItemChanged.Raise(new TypedEventArgs<Tuple<string, string, string>>(new Tuple<string, string, string>(ControllerStrings.SyncTrainingAdd, model.Name, ControllerStrings.ToDevice)));
                    this.SyncItemCountChanged.Raise(new TypedEventArgs<string>(this.CreateProgressString(i, this._modelsToSync.Count)));

                    // Convert model into json
                    var contents = JsonConvert.SerializeObject(model);
                    // A null serialisation is skipped without changing success.
                    if (contents != null)
                    {
                        // Perform Sync Add
                        success &= !
                            this.NorthFork.SyncAdd(SyncCommandType.TrainingSetModel, model.Id.ToString().Replace("-", ""), contents).IsAnError;
                    }

                    // Stops at the first failed model. The false result makes Phase3Sync skip
                    // libraries, procedures and the flush.
                    if (!success)
                    {
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                success = false;
                var error = new GenericError(_logFilter, false);
                error.SetErrorState(ex);
            }

            return success;
        }

        /// <summary>
        /// The create progress string.
        /// </summary>
        /// <param name="current">
        /// The current.
        /// </param>
        /// <param name="totalCount">
        /// The total count.
        /// </param>
        /// <returns>
        /// Progress string as a %.
        /// </returns>
        private string CreateProgressString(int current, int totalCount)
        {
            // Float division followed by an int cast truncates: 1 of 3 gives "1 of 3 33%" and 2 of
            // 3 gives "2 of 3 66%". Each caller passes a current between 1 and totalCount, so
            // totalCount is never 0 here.
            return current + " of " + totalCount + " " + (int)(((float)current / (float)totalCount) * 100) + "%";
        }

        #endregion

        #region Sync Log Filter Variable
        /// <summary>
        /// Passed as the first argument to every GenericError created in this class.
        /// </summary>
        static string _logFilter = "DeviceSync";
        #endregion
    }
}
