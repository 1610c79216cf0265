/*
 * Runs the desktop-to-device sync against a simulated NorthFork spectrometer on COM61 and checks
 * which files end up on the device and which records end up in the desktop database. The
 * constructor clears every sync flag on stored procedures, builds the port, the Linux connection
 * and the sync controller outside any synchronization context, and records the count and item
 * events into two lists. RunSync starts MainSync, waits up to two minutes for SyncComplete, and
 * then reads LastSyncSucceed. Tests prepare procedures, libraries, training sets and device files,
 * run one or two syncs, then look for paths under the sync root on the simulated device.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using Controllers;
using Newtonsoft.Json.Linq;
using Torratra.Common;
using Torratra.Compliance.Resources;
using Torratra.DataTypes;
using Torratra.DataTypes.Library;
using Torratra.DataTypes.OperatingProcedures;
using Torratra.DataTypes.UserSettings;
using Torratra.Instruments.Connections;
using Torratra.Instruments.Devices;
using Torratra.Instruments.Simulation;
using Xunit;
using static Torratra.Tests.ComplianceFixture;

namespace Torratra.Tests
{
    /// <summary>
    /// The device sync as the compliance screens start it (DeviceSyncController.MainSync on the device's NorthFork), with
    /// the simulated spectrometer on a COM port.
    /// </summary>
    [Collection("Compliance")]
    public sealed class ComplianceSyncTests : IDisposable
    {
        /// <summary>
        /// Root of the device sync folders; OnDevice builds paths under it as kind, then the id in
        /// "N" format, then ".json".
        /// </summary>
        private const string Sync = "/torratra/sync/";
        private readonly ComplianceFixture _fixture;
        private readonly SimulatedSpectrometer _device;
        private readonly PInvokePort _port;
        private readonly Linux _linux;
        private readonly DeviceSyncController _sync;
        /// <summary>
        /// Progress texts from SyncItemCountChanged, such as "1 of 1 100%".
        /// </summary>
        private readonly List<string> _counts = new List<string>();
        /// <summary>
        /// Items from SyncItemChanged: the first value is the action text from ControllerStrings,
        /// the second is the record or user name.
        /// </summary>
        private readonly List<Tuple<string, string, string>> _items = new List<Tuple<string, string, string>>();
        /// <summary>
        /// A fixed seed makes the generated library samples the same on every run.
        /// </summary>
        private readonly Random _random = new Random(11);

        public ComplianceSyncTests(ComplianceFixture fixture)
        {
            _fixture = fixture;
            _fixture.CreateUser("syncroutine", UserGroups.RoutineUser);
            _fixture.CreateUser("syncadmin", UserGroups.Administrator);
            // only what each test flags goes to the device
            foreach (var op in Ops.GetAll().Where(x => x.Sync))
            {
                Compliance.Database.OperatingProcedureQuery.UpdateSync(op.Op.Guid, op.Version, false);
            }

            _device = new SimulatedSpectrometer(SpectrometerKind.NorthFork, "COM61") { DeviceUser = "syncroutine", Sample = "Polystyrene" };
            _port = new PInvokePort("COM61") { UseSha1 = true };
            _linux = new Linux(new UserSettings(), _port) { IsNorthFork = true };
            // Takes the firmware version from the device's own MQX version response.
            _linux.MqxFoxCreekFirmwareVersion = new Version(_linux.MqxVersion.Response);
            // without a UI dispatcher the sync's events come on the sync's thread
            DeviceSyncController sync = null;
            WithoutSynchronizationContext(() => sync = new DeviceSyncController(Compliance) { NorthFork = _linux.NorthFork });
            _sync = sync;
            _sync.SyncItemCountChanged.Event += (s, e) => _counts.Add(e.Data);
            _sync.SyncItemChanged.Event += (s, e) => _items.Add(e.Data);
        }

        /// <summary>
        /// The constructor runs for each test, so COM61 is opened anew every time and must be
        /// released here.
        /// </summary>
        public void Dispose()
        {
            _port.Dispose();
        }

        private ComplianceController Compliance => _fixture.Compliance;

        private OpController Ops => Compliance.OpController;

        /// <summary>
        /// A fresh wait handle per call means a completion from an earlier sync cannot satisfy this
        /// wait; LastSyncSucceed is read only after SyncComplete.
        /// </summary>
        private bool RunSync(bool isClass3 = true)
        {
            var done = new ManualResetEventSlim();
            _sync.SyncComplete.Event += (s, e) => done.Set();
            WithoutSynchronizationContext(() => _sync.MainSync(isClass3, _device.SerialNumber));
            Assert.True(done.Wait(TimeSpan.FromMinutes(2)));
            return _sync.LastSyncSucceed;
        }

        /// <summary>
        /// Adds ten random samples, then creates either a training set with a generated p-value
        /// model, saved under ModelSaved, or a plain library.
        /// </summary>
        private Library Records(bool training, string name)
        {
            var library = new Library { Name = name };
            for (var n = 0; n < 10; n++)
            {
                var sample = NewSample(_random, name);
                if (training)
                {
                    Compliance.TrainingSetsController.AddSample(library, sample);
                }
                else
                {
                    Compliance.LibraryController.AddSample(library, sample);
                }
            }

            if (training)
            {
                library.TrainingSetModel = Compliance.TrainingSetsController.GeneratePValueModel(library).JsonModel;
                Assert.True(Compliance.TrainingSetsController.Create(library, EventAction.ModelSaved));
            }
            else
            {
                Assert.True(Compliance.LibraryController.Create(library, EventAction.LIBRARY_CREATE));
            }

            return library;
        }

        /// <summary>
        /// The procedure becomes the controller's current one and is saved; the returned instance
        /// supplies the Guid and Version used for device paths, archiving and signing.
        /// </summary>
        private OperatingProcedure SaveOp(OperatingProcedure op)
        {
            Ops.UpdateControllerOperatingProcedure(op);
            Assert.True(Ops.SaveCurrent(EventAction.CreateOperatingProcedure));
            return op;
        }

        private bool OnDevice(string kind, Guid id) => _device.Files.ContainsKey(Sync + kind + "/" + id.ToString("N") + ".json");

        [Fact]
        public void FirstSyncBringsTheDeviceRecordsInAndPutsTheSyncedProceduresLibrariesModelsAndUsersOnIt()
        {
            var library = Records(false, "sync Solvents");
            var training = Records(true, "sync Lactose set");
            var op = SaveOp(new OperatingProcedure
            {
                Name = "sync Lactose",
                Identification = new Identification { Libraries = { new GuidVersion(library.Id, library.Version) } },
                Verification = new Verification { TrainingSet = training.Id }
            });
            // A licensed library is placed on the device as an .lrm file, and the sync must record
            // it with VersionNumber "3".
            var licensed = new Library { Name = "sync Licensed", Version = 3, Samples = new List<LibrarySample>() };
            _device.AddFile(Sync + "licensedregisters/" + licensed.Id.ToString("N") + ".lrm", licensed.BuildInstrument());
            // An acquisition on the device creates a spectra file; the SampleId of its first entry
            // is the sample the sync must bring in.
            Assert.False(_linux.InitiateAcquisition(new ERR(), 3, "On", true, true, true, false, 1, 0, 0.5, 5, false).Result.IsAnError);
            Assert.False(_linux.StartAcquisition(new ERR(), false).Result.IsAnError);
            var deviceSample = (string)JArray.Parse(Encoding.UTF8.GetString(_device.Files[_linux.SpectraDownloadFilePath]))[0]["SampleId"];
            // The self test writes a record whose SstId the sync must store.
            var sst = JObject.Parse(_linux.NorthFork.SelfTest().Response);
            var deviceEvents = _device.Files.Keys.Where(k => k.StartsWith(Sync + "audittrail/")).ToList();
            // The device starts with two audit-trail files, which become two desktop events
            // carrying the device serial and its user.
            Assert.Equal(2, deviceEvents.Count);

            Assert.True(RunSync());

            Assert.True(Compliance.SampleController.SampleExists(new Guid(deviceSample)));
            Assert.NotNull(Compliance.Database.SstQuery.Get((Guid)sst["SstId"]));
            Assert.True(Compliance.EventController.GetAll());
            Assert.Equal(2, Compliance.EventController.DbEvents.Count(e => e.DeviceSerialNum == _device.SerialNumber && e.UserId == "syncroutine"));
            Assert.Contains(Compliance.Database.LicenseLibraryQuery.GetAll(), l => l.LibraryId == licensed.Id && l.VersionNumber == "3");
            // After the sync, the device no longer holds audit-trail, self-test or ".recent"
            // files, so those records are moved rather than copied.
            Assert.DoesNotContain(_device.Files.Keys, k => k.StartsWith(Sync + "audittrail/") || k.StartsWith(Sync + "sst/") || k.Contains("/.recent/"));

            Assert.True(OnDevice("operatingprocedure", op.Guid));
            Assert.True(OnDevice("library", library.Id));
            Assert.True(OnDevice("trainingsetmodel", training.Id));
            // The users file carries the desktop's login-attempt limit and lists syncroutine but
            // not admin.
            var users = JObject.Parse(Encoding.UTF8.GetString(_device.Files[Sync + "disable/user.json"]));
            Assert.Equal(Compliance.SystemConfigurationController.PasswordConfiguration.LoginAttempts, (int)users["MaxAttempt"]);
            Assert.Contains(users["Users"], u => (string)u["UserName"] == "syncroutine");
            Assert.DoesNotContain(users["Users"], u => (string)u["UserName"] == "admin");

            Assert.Contains(_items, i => i.Item1 == ControllerStrings.SyncOpAdd && i.Item2 == "sync Lactose");
            // Progress reaches "1 of 1 100%", and the last count text is empty once the sync ends.
            Assert.Contains("1 of 1 100%", _counts);
            Assert.Equal(string.Empty, _counts.Last());

            // nothing changed: the second sync sends nothing again
            _items.Clear();
            // With nothing changed, the second sync adds no procedure, library or training set.
            Assert.True(RunSync());
            Assert.DoesNotContain(_items, i => i.Item1 == ControllerStrings.SyncOpAdd || i.Item1 == ControllerStrings.SyncLibraryAdd || i.Item1 == ControllerStrings.SyncTrainingAdd);
        }

        [Fact]
        public void SecondSyncRemovesWhatTheDesktopArchivedAndDisablesWhomTheDeviceDisabled()
        {
            _fixture.CreateUser("syncvictim", UserGroups.RoutineUser);
            Assert.True(_fixture.LogIn("syncadmin", UserPassword));
            var op = SaveOp(new OperatingProcedure { Name = "sync Caffeine" });
            Assert.True(RunSync());
            Assert.True(OnDevice("operatingprocedure", op.Guid));

            Assert.True(Ops.Archive(op.Guid, op.Version));
            var attempts = Compliance.SystemConfigurationController.PasswordConfiguration.LoginAttempts;
            // The device refuses logins until the attempt limit is reached; only the last failed
            // attempt returns true.
            for (var attempt = 1; attempt < attempts; attempt++)
            {
                Assert.False(_device.FailLogin("syncvictim"));
            }
            Assert.True(_device.FailLogin("syncvictim"));
            Assert.True(RunSync());

            // The procedure archived on the desktop is removed from the device, and the user
            // disabled on the device is disabled on the desktop and dropped from the users file.
            Assert.False(OnDevice("operatingprocedure", op.Guid));
            Assert.Contains(_items, i => i.Item1 == ControllerStrings.SyncOpDelete && i.Item2 == "sync Caffeine");
            Assert.False(Compliance.UsersController.GetUser("syncvictim").Enabled);
            Assert.Contains(_items, i => i.Item1 == ControllerStrings.SyncUserDisabled && i.Item2 == "syncvictim");
            Assert.DoesNotContain(JObject.Parse(Encoding.UTF8.GetString(_device.Files[Sync + "disable/user.json"]))["Users"],
                u => (string)u["UserName"] == "syncvictim");
        }

        [Fact]
        public void ClassThreeProceduresNeedAClassThreeDeviceAndOnlySignedOnesGoWhenSoConfigured()
        {
            // A procedure with SmartTip set makes a sync for a device that is not class three
            // fail, and that procedure is not sent.
            var classThree = SaveOp(new OperatingProcedure { Name = "sync Class three", AcquisitionMethod = { SmartTip = 1001 } });
            Assert.False(RunSync(isClass3: false));
            Assert.False(OnDevice("operatingprocedure", classThree.Guid));
            // Archiving it keeps it out of the sync that follows.
            Assert.True(Ops.Archive(classThree.Guid, classThree.Version));

            var configuration = Compliance.SystemConfigurationController;
            var policy = configuration.GetPasswordConfiguration();
            policy.SyncOnlySignedOps = true;
            // The configuration is shared, so the finally block turns SyncOnlySignedOps off again
            // even if an assertion fails.
            Assert.True(configuration.SetPasswordConfiguration(policy));
            try
            {
                var signed = SaveOp(new OperatingProcedure { Name = "sync Signed" });
                Ops.ApplySignature("syncroutine", "Approved", "sync", signed.Guid, signed.Version, Secure(UserPassword), 1, null);
                var unsigned = SaveOp(new OperatingProcedure { Name = "sync Unsigned" });

                // With SyncOnlySignedOps on, only the signed procedure goes to the device, the
                // unsigned one is reported as SyncOpNotSigned, and progress reaches "2 of 2 100%".
                Assert.True(RunSync(isClass3: false));

                Assert.True(OnDevice("operatingprocedure", signed.Guid));
                Assert.False(OnDevice("operatingprocedure", unsigned.Guid));
                Assert.Contains(_items, i => i.Item1 == ControllerStrings.SyncOpNotSigned && i.Item2 == "sync Unsigned");
                Assert.Contains("2 of 2 100%", _counts);
            }
            finally
            {
                policy.SyncOnlySignedOps = false;
                configuration.SetPasswordConfiguration(policy);
            }
        }
    }
}
