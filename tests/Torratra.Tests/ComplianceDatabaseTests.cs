/*
 * Runs the compliance database end to end through DatabaseManager and its per-table query objects,
 * on a SQLite file in a fresh temporary folder for each test. A test writes through one connection
 * and then calls Open again, which disconnects and reconnects, so each check after that reads what
 * reached the file rather than what the open connection held. The tests cover how a new file is
 * seeded and encrypted, then users, events, operating procedures, libraries, trainings and samples
 * with their archives and signatures, and then the configuration, suitability-test,
 * licensed-library and audit-version tables. Dispose closes the last connection before deleting
 * the folder.
 */
using System;
using System.IO;
using System.Linq;
using Torratra.Common;
using Torratra.Compliance;
using Torratra.Compliance.ORM.VirtualObjects;
using Torratra.Compliance.Sql;
using Torratra.DataTypes;
using Torratra.DataTypes.Library;
using Torratra.DataTypes.OperatingProcedures;
using Torratra.DataTypes.VirtualObjects;
using Torratra.DataTypes.VirtualObjects.Signatures;
using Xunit;
using DbConnection = Torratra.Compliance.SQL.SQLiteConnection;
using RawConnection = System.Data.SQLite.SQLiteConnection;

namespace Torratra.Tests
{
    /// <summary>
    /// The compliance database through DatabaseManager and its queries, on files in a temporary folder.
    /// </summary>
    public sealed class ComplianceDatabaseTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own folder and database
        /// file.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        private readonly string _file;
        /// <summary>
        /// The connection now open. Open replaces it and Dispose closes it.
        /// </summary>
        private DbConnection _connection;

        public ComplianceDatabaseTests()
        {
            Directory.CreateDirectory(_folder);
            _file = Path.Combine(_folder, "21cfre.db");
        }

        public void Dispose()
        {
            // Disconnects first so the file is released before the folder is deleted.
            _connection?.Disconnect();
            Directory.Delete(_folder, true);
        }

        /// <summary>
        /// Opens the database file afresh, so that what a test reads comes from the file and not the session.
        /// </summary>
        private DatabaseManager Open(bool encrypt = false)
        {
            // Closes the earlier connection so the new one starts from the file.
            _connection?.Disconnect();
            _connection = new DbConnection(_file, encrypt);
            return new DatabaseManager(_connection);
        }

        private static DbEvents Event(EventAction action, long created = 0)
        {
            // Builds an Info event with a random id, user "admin", serial "SN1" and the action's
            // name as its text. created is the timestamp that the range tests query on.
            return new DbEvents(Guid.NewGuid(), EventType.Info, action, created, "admin", "SN1", action.ToString());
        }

        [Fact]
        public void NewDatabaseIsCreatedSeededAndEncrypted()
        {
            var db = Open(encrypt: true);

            Assert.True(db.IsConnected);
            Assert.True(_connection.IsNew);
            // A new file is seeded with version row 0 holding 1.4.2.
            var version = db.VersionInfoQuery.Get(0);
            Assert.Equal(new Version(1, 4, 2), new Version(version.Major, version.Minor, version.Revision));
            // The seeded admin user is in group 0 and the system user in group -1.
            Assert.Equal(0, db.UsersQuery.Get("admin").GroupId);
            Assert.Equal(-1, db.UsersQuery.Get("system").GroupId);
            // Seeding logs exactly one event, the database initialization.
            Assert.Equal(EventAction.DatabaseInitialization, db.EventsQuery.GetAll().Single().Action);
            // Configuration row 0 holds the password settings as JSON, with 3 login attempts, and
            // row 1 holds the signature settings with their list of reasons.
            var passwords = JsonTools.Deserialize<PasswordConfiguration>(db.SystemConfigurationQuery.Get(0).ConfigurationJson);
            Assert.Equal(3, passwords.LoginAttempts);
            Assert.NotNull(JsonTools.Deserialize<SignatureConfiguration>(db.SystemConfigurationQuery.Get(1).ConfigurationJson).Reasons);
            _connection.Disconnect();

            // A plain System.Data.SQLite connection with no password still opens the file, but the
            // first read of a table throws because the pages are encrypted.
            using (var raw = new RawConnection($"Data Source={_file};Version=3;"))
            {
                raw.Open();
                var command = raw.CreateCommand();
                command.CommandText = "select count(*) from Users";
                Assert.Throws<System.Data.SQLite.SQLiteException>(() => command.ExecuteScalar());
            }
            // No user name appears when the raw bytes are read as text, so the seeded rows are not
            // stored as readable text.
            Assert.DoesNotContain("admin", File.ReadAllText(_file));

            db = Open(encrypt: true);
            Assert.False(_connection.IsNew);
            // The system user is seeded too, yet Get() lists only admin.
            Assert.Equal(new[] { "admin" }, db.UsersQuery.Get().Select(u => u.UserName));
            // Reopening an existing file adds no second initialization event.
            Assert.Single(db.EventsQuery.GetAll());
        }

        [Fact]
        public void UsersAreAddedFoundEditedAndListed()
        {
            var db = Open();
            // Arguments are user name, full name, SHA-1 of the password, and group 2.
            var user = new DbUser("jdoe", "Jane Doe", Sha1Key.GetHash("secret1"), 2);

            Assert.True(db.UsersQuery.Add(user));
            // A second user with the same name is refused and Add returns false.
            Assert.False(db.UsersQuery.Add(new DbUser("jdoe", "Another Jane", Sha1Key.GetHash("secret2"), 1)));

            db = Open();
            var byName = db.UsersQuery.Get("jdoe");
            Assert.Equal(user, byName);
            // The user id is the name-based GUID of the user name, so looking up
            // GuidFromString("jdoe") finds the same record.
            Assert.Equal(byName, db.UsersQuery.Get(Sha1Key.GuidFromString("jdoe")));
            Assert.Null(db.UsersQuery.Get("nobody"));
            Assert.Equal(new[] { "admin", "jdoe" }, db.UsersQuery.Get().Select(u => u.UserName).OrderBy(n => n));
            // Of the two stored users, only the added one is listed as valid for sync.
            Assert.Equal(new[] { "jdoe" }, db.UsersQuery.GetSyncValidUsers().Select(u => u.UserName));

            byName.FullName = "Jane Smith";
            byName.ChangePassword = true;
            byName.RecentPasswords = new[] { Sha1Key.GetHash("secret1") };
            // Marks the user as needing a password change and records one recent password hash.
            Assert.True(db.UsersQuery.Edit(byName));

            db = Open();
            var edited = db.UsersQuery.Get("jdoe");
            Assert.Equal("Jane Smith", db.UsersQuery.ToUser(edited).FullName);
            Assert.Equal(new[] { Sha1Key.GetHash("secret1") }, edited.RecentPasswords);
            // With ChangePassword set, the user leaves the valid list and shows up among the
            // expired-password users.
            Assert.Empty(db.UsersQuery.GetSyncValidUsers());
            Assert.Equal(new[] { "jdoe" }, db.UsersQuery.GetSyncExpiredPasswordUsers().Select(u => u.UserName));
        }

        [Fact]
        public void EventsAreAddedOnceAndQueriedByRangeNewestFirst()
        {
            var db = Open();
            var older = Event(EventAction.UserAccountCreated, 1000);
            var newer = Event(EventAction.PasswordChanged, 2000);

            Assert.True(db.EventsQuery.Add(older));
            Assert.True(db.EventsQuery.Add(newer));
            // Adding an event whose EventId is already stored is refused.
            Assert.False(db.EventsQuery.Add(older));

            db = Open();
            Assert.Equal(EventAction.PasswordChanged, db.EventsQuery.Get(newer.EventId).Action);
            // Only the first two entries of GetAll are compared, and they must be the two added
            // events, newer first.
            Assert.Equal(new[] { newer.EventId, older.EventId }, db.EventsQuery.GetAll().Take(2).Select(e => e.EventId));
            Assert.Equal(new[] { newer.EventId, older.EventId }, db.EventsQuery.GetRange(500, 2500).Select(e => e.EventId));
            // The bounds may come in either order. Between 500 and 1500 only the event created at
            // 1000 falls, whereas 500 to 2500 above holds both 1000 and 2000.
            Assert.Equal(new[] { older.EventId }, db.EventsQuery.GetRange(1500, 500).Select(e => e.EventId));
            // The UserAccountCreated action is shown with the EVENTACTION_USERADDED text.
            Assert.Equal(DataTypesStrings.EVENTACTION_USERADDED, new Events(db.EventsQuery.Get(older.EventId)).EventActionString);

            Assert.True(db.EventsQuery.ClearEvents());
            // ClearEvents also removes the seeded event, and reopening does not add it back.
            Assert.Empty(Open().EventsQuery.GetAll());
        }

        [Fact]
        public void OperatingProceduresAreSavedArchivedVersionedAndSigned()
        {
            var db = Open();
            var op = new OperatingProcedure { Name = "Aspirin ID" };
            // Wraps the procedure as version 1: its GUID, its name and its JSON text, plus an
            // event id.
            var dbOp = new DbOperatingProcedure(op.Guid, 1, op.Name, JsonTools.Serialize(op)) { EventId = Guid.NewGuid() };
            Assert.True(db.OperatingProcedureQuery.Add(dbOp));
            // Stores a copy of version 1 in the archive with the comment "first".
            Assert.True(db.OperatingProcedureQuery.ArchiveOperatingProcedure(dbOp, Guid.NewGuid(), "first"));
            dbOp.Version = 2;
            // The same object, now at version 2, is added as a second row.
            Assert.True(db.OperatingProcedureQuery.Add(dbOp));
            Assert.True(db.OperatingProcedureQuery.UpdateSync(op.Guid, 2, true));
            // Loads version 2 again, so the signature is attached to the stored record that now
            // has Sync set.
            dbOp = db.OperatingProcedureQuery.GetFromGuidAndVersion(op.Guid, 2);

            var admin = db.UsersQuery.Get("admin");
            // Signature fields are id, the admin's id and name, the reason, a comment, signature
            // bytes and key text. The bytes and key are only filler here.
            var signature = new DbOpLevelOneSignature(Guid.NewGuid(), admin.UserId, admin.UserName, "Approved", "ok", new byte[] { 1, 2 }, "<key/>");
            Assert.True(db.OpSignatureQuery.AddLevelOne(signature));
            dbOp.LevelOneSignatures.Add(signature);
            // SaveFlush stores the link between the procedure and its level-one signature.
            Assert.True(db.OperatingProcedureQuery.SaveFlush(dbOp));

            db = Open();
            Assert.Equal(2, db.OperatingProcedureQuery.GetHighestVersion(op.Guid));
            var saved = db.OperatingProcedureQuery.GetFromGuidAndVersion(op.Guid, 2);
            Assert.True(saved.Sync);
            Assert.Equal("Aspirin ID", JsonTools.Deserialize<OperatingProcedure>(saved.Json).Name);
            var archived = db.OperatingProcedureQuery.GetArchivedFromOpGuid(op.Guid).Single();
            Assert.Equal((1, "first"), (archived.Version, archived.Comment));
            // The archive copy has the same JSON because both versions were saved from one object.
            Assert.Equal(saved.Json, archived.Json);
            Assert.Equal(signature.SignatureId, saved.LevelOneSignatures.Single().SignatureId);
            Assert.Equal(admin.UserName, db.OpSignatureQuery.GetLevelOne(signature.SignatureId).ToBaseSignature().UserName);

            var stored = saved.LevelOneSignatures.Single();
            // The signature is unlinked and the record saved before the signature row is removed.
            // After reopening, neither the link nor the row is left.
            saved.LevelOneSignatures.Remove(stored);
            Assert.True(db.OperatingProcedureQuery.SaveFlush(saved));
            Assert.True(db.OpSignatureQuery.RemoveLevelOne(stored));
            db = Open();
            Assert.Empty(db.OperatingProcedureQuery.GetFromGuidAndVersion(op.Guid, 2).LevelOneSignatures);
            Assert.Null(db.OpSignatureQuery.GetLevelOne(signature.SignatureId));
        }

        [Fact]
        public void LibrariesAreSavedArchivedAndSignedAtBothLevels()
        {
            var db = Open();
            var library = new Library { Name = "Solvents" };
            var dbLibrary = new DbLibrary { LibraryId = library.Id, Name = library.Name, Version = 1, Json = JsonTools.Serialize(library) };
            // The nested Data record carries the same id as the library row.
            dbLibrary.Data.LibraryId = library.Id;
            Assert.True(db.LibraryQuery.Add(dbLibrary));
            Assert.True(db.LibraryQuery.Exists(library.Id));
            Assert.True(db.LibraryQuery.ArchiveLibrary(dbLibrary, Guid.NewGuid(), "v1"));

            db = Open();
            dbLibrary = db.LibraryQuery.Get(library.Id);
            // Libraries take separate level-one and level-two signature types, each added through
            // LibSignatureQuery before being linked.
            var levelOne = new DbLibraryLevelOneSignature(Guid.NewGuid(), Guid.NewGuid(), "jdoe", "Authorship", "", new byte[] { 1 }, "<key/>");
            var levelTwo = new DbLibraryLevelTwoSignature(Guid.NewGuid(), Guid.NewGuid(), "boss", "Approved", "", new byte[] { 2 }, "<key/>");
            Assert.True(db.LibSignatureQuery.AddLevelOne(levelOne));
            Assert.True(db.LibSignatureQuery.AddLevelTwo(levelTwo));
            dbLibrary.LevelOneSignatures.Add(levelOne);
            dbLibrary.LevelTwoSignatures.Add(levelTwo);
            Assert.True(db.LibraryQuery.SaveFlush(dbLibrary));

            db = Open();
            dbLibrary = db.LibraryQuery.Get(library.Id);
            Assert.Equal("Solvents", JsonTools.Deserialize<Library>(dbLibrary.Json).Name);
            // Each signature reports the level of its type: 1 for the first list and 2 for the
            // second.
            Assert.Equal((1, 2), (dbLibrary.LevelOneSignatures.Single().Level, dbLibrary.LevelTwoSignatures.Single().Level));
            Assert.Equal("v1", db.LibraryQuery.GetAllArchivedById(library.Id).Single().Comment);

            var two = dbLibrary.LevelTwoSignatures.Single();
            // Unlinks and saves before deleting the signature row, in the same order as the
            // procedure test.
            dbLibrary.LevelTwoSignatures.Remove(two);
            Assert.True(db.LibraryQuery.SaveFlush(dbLibrary));
            Assert.True(db.LibSignatureQuery.RemoveLevelTwo(two));
            Assert.True(db.LibraryQuery.Delete(library.Id));
            db = Open();
            Assert.False(db.LibraryQuery.Exists(library.Id));
            // Deleting the library leaves its archived copy in place.
            Assert.Single(db.LibraryQuery.GetAllArchived());
        }

        [Fact]
        public void TrainingSetsAreSavedArchivedAndSigned()
        {
            var db = Open();
            // A training keeps its model in ModelJson, separate from its Json.
            var training = new DbTraining { TrainingId = Guid.NewGuid(), Name = "Lactose", Version = 1, Json = "{}", ModelJson = "{\"pcs\":3}" };
            // The nested Data record carries the training's own id.
            training.Data.TrainingId = training.TrainingId;
            Assert.True(db.TrainingQuery.Add(training));
            Assert.True(db.TrainingQuery.ArchiveTraining(training, Guid.NewGuid(), "trained"));

            db = Open();
            training = db.TrainingQuery.Get(training.TrainingId);
            var levelOne = new DbTrainingLevelOneSignature(Guid.NewGuid(), Guid.NewGuid(), "jdoe", "Reviewed", "", new byte[] { 3 }, "<key/>");
            Assert.True(db.TrainingSignatureQuery.AddLevelOne(levelOne));
            training.LevelOneSignatures.Add(levelOne);
            Assert.True(db.TrainingQuery.SaveFlush(training));

            db = Open();
            training = db.TrainingQuery.Get(training.TrainingId);
            Assert.Equal("{\"pcs\":3}", training.ModelJson);
            Assert.Equal("jdoe", training.LevelOneSignatures.Single().UserName);
            // ModelJson is kept both in the stored record and in the archive copy.
            Assert.Equal("{\"pcs\":3}", db.TrainingQuery.GetAllArchivedById(training.TrainingId).Single().ModelJson);

            var stored = training.LevelOneSignatures.Single();
            training.LevelOneSignatures.Remove(stored);
            Assert.True(db.TrainingQuery.SaveFlush(training));
            Assert.True(db.TrainingSignatureQuery.RemoveLevelOne(stored));
            // After the signature is unlinked, saved and removed, the reopened training has no
            // level-one signatures.
            Assert.Empty(Open().TrainingQuery.Get(training.TrainingId).LevelOneSignatures);
        }

        [Fact]
        public void SamplesAreSavedInsertedArchivedAndSigned()
        {
            var db = Open();
            // Arguments are sample id, a second GUID, name, JSON, creation time of 1700000000 Unix
            // seconds and device serial "SN1". Version is set to 1.
            var sample = new DbSample(Guid.NewGuid(), Guid.NewGuid(), "Tablet 1", "{\"Name\":\"Tablet 1\"}", new GlobalDateTime(1700000000L), "SN1") { Version = 1 };
            Assert.True(db.SampleQuery.Add(sample));
            Assert.True(db.SampleQuery.ArchiveSample(sample, Guid.NewGuid(), "first"));
            var imported = new DbSample(Guid.NewGuid(), Guid.NewGuid(), "Imported", "{}", new GlobalDateTime(1700000100L), "SN2") { Version = 1 };
            // Insert is a second route into the same table, so GetAll sees two samples after
            // reopening.
            Assert.True(db.SampleQuery.Insert(imported));

            db = Open();
            Assert.Equal(2, db.SampleQuery.GetAll().Count);
            var archived = db.SampleQuery.GetAllArchivedById(sample.SampleId).Single();
            // The archive copy keeps its comment, the sample's JSON and its creation time as Unix
            // seconds.
            Assert.Equal(("first", "{\"Name\":\"Tablet 1\"}", 1700000000L), (archived.Comment, archived.Json, archived.Created));

            sample = db.SampleQuery.Get(sample.SampleId);
            var levelOne = new DbSampleLevelOneSignature(Guid.NewGuid(), Guid.NewGuid(), "jdoe", "Results check", "", new byte[] { 4 }, "<key/>");
            Assert.True(db.SampleSignatureQuery.AddLevelOne(levelOne));
            sample.LevelOneSignatures.Add(levelOne);
            Assert.True(db.SampleQuery.SaveFlush(sample));

            db = Open();
            sample = db.SampleQuery.Get(sample.SampleId);
            Assert.Equal("SN1", sample.DeviceSerialNum);
            Assert.Equal("{\"Name\":\"Tablet 1\"}", sample.Json);
            Assert.Single(sample.LevelOneSignatures);
            // Delete takes a loaded record, not an id. Afterwards only the first sample remains.
            Assert.True(db.SampleQuery.Delete(db.SampleQuery.Get(imported.SampleId)));
            Assert.Single(Open().SampleQuery.GetAll());
        }

        [Fact]
        public void ConfigurationSuitabilityTestsAndLicensedLibrariesAreKept()
        {
            var db = Open();
            // Row 0 holds the password settings, seeded with 3 login attempts.
            var configuration = db.SystemConfigurationQuery.Get(0);
            var passwords = JsonTools.Deserialize<PasswordConfiguration>(configuration.ConfigurationJson);
            passwords.LoginAttempts = 5;
            configuration.ConfigurationJson = JsonTools.Serialize(passwords);
            // Login attempts are raised from 3 to 5 and written back as JSON.
            Assert.True(db.SystemConfigurationQuery.Edit(configuration));

            var sst = new SuitabilityTest { SstId = Guid.NewGuid(), Timestamp = DateTime.UtcNow, DeviceSerialNum = "0012345", UserName = "jdoe", Passed = true };
            Assert.True(db.SstQuery.Add(sst));
            var libraryId = Guid.NewGuid();
            // Records a licensed library by id, name and version text.
            Assert.True(db.LicenseLibraryQuery.Add(libraryId, "Narcotics", "2.1"));
            Assert.True(db.AuditVersionsQuery.Add(new DbAuditVersions { Component = "Firmware", VersionInfo = "1.2" }));

            db = Open();
            Assert.Equal(5, JsonTools.Deserialize<PasswordConfiguration>(db.SystemConfigurationQuery.Get(0).ConfigurationJson).LoginAttempts);
            // GetObject returns the stored test as a SuitabilityTest, Get returns the stored row,
            // and an unknown id gives null.
            var stored = db.SstQuery.GetObject(sst.SstId);
            Assert.Equal(("jdoe", true), (stored.UserName, stored.Passed));
            Assert.True(db.SstQuery.Get(sst.SstId).Passed);
            Assert.Null(db.SstQuery.GetObject(Guid.NewGuid()));
            Assert.Equal(("Narcotics", "2.1"), db.LicenseLibraryQuery.GetAll().Select(l => (l.LibraryName, l.VersionNumber)).Single());
            var version = db.AuditVersionsQuery.GetAll().Single();
            version.VersionInfo = "1.3";
            // Edit changes the stored row in place, so "1.2" becomes "1.3" and the table still
            // holds one row.
            Assert.True(db.AuditVersionsQuery.Edit(version));
            Assert.Equal("1.3", Open().AuditVersionsQuery.GetAll().Single().VersionInfo);
        }

        [Fact]
        public void AnEncryptedDatabaseOpenedWithoutItsPasswordCannotBeUsed()
        {
            // Creates the file encrypted and closes it again.
            Open(encrypt: true);
            _connection.Disconnect();

            // Reconnects without the password: Connect still succeeds, but UpdateSchema fails and
            // returns false.
            _connection = new DbConnection(_file, false);
            Assert.True(_connection.Connect());
            Assert.False(_connection.UpdateSchema());
        }
    }
}
