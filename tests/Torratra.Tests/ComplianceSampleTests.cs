/*
 * Tests sample saving, versioning, archiving, reverting, signing, reporting, export and import,
 * and the audit trail, all through the controllers held by the shared compliance fixture. Every
 * test class in the "Compliance" collection uses the same database, so records and events from
 * earlier tests stay, and each test creates its own "smp" users and sample names to avoid clashes.
 * Helpers reload the event trail before each query, build and save a fresh sample, and pull the
 * text out of generated PDF reports so the reports can be checked for expected strings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Controllers;
using PdfSharp.Pdf;
using PdfSharp.Pdf.Content;
using PdfSharp.Pdf.Content.Objects;
using PdfSharp.Pdf.IO;
using Torratra.Common;
using Torratra.Compliance;
using Torratra.Compliance.ORM.VirtualObjects;
using Torratra.Compliance.Resources;
using Torratra.DataTypes;
using Torratra.DataTypes.Enums;
using Torratra.DataTypes.Sample;
using Torratra.Records;
using Xunit;
using static Torratra.Tests.ComplianceFixture;

namespace Torratra.Tests
{
    /// <summary>
    /// Samples, their signatures and the audit trail through the controllers the start creates on login.
    /// </summary>
    [Collection("Compliance")]
    public sealed class ComplianceSampleTests
    {
        /// <summary>
        /// Shared across the collection, so users, samples and events persist between tests and
        /// test order can leave extra records behind.
        /// </summary>
        private readonly ComplianceFixture _fixture;

        public ComplianceSampleTests(ComplianceFixture fixture)
        {
            _fixture = fixture;
            // as the start does (App); the reports print it
            GlobalParams.SoftwareVersion = new Version(4, 1, 0);
        }

        private SampleController Samples => _fixture.Compliance.SampleController;

        private EventController Trail => _fixture.Compliance.EventController;

        /// <summary>
        /// GetAll refreshes Trail.DbEvents in place; asserting its result makes a failed load fail
        /// the test instead of leaving an old list to be read.
        /// </summary>
        private List<DbEvents> AllEvents()
        {
            Assert.True(Trail.GetAll());
            return Trail.DbEvents;
        }

        /// <summary>
        /// Events store the user name in UserId, so filtering on the name is how a test picks out
        /// its own user's events from the shared trail.
        /// </summary>
        private List<DbEvents> Events(string userName, EventAction action)
        {
            return AllEvents().Where(e => e.UserId == userName && e.Action == action).ToList();
        }

        /// <summary>
        /// Each call gets a new Guid, so samples never collide across tests; the single Pearson
        /// result named "Lactose" is what the sample report is later checked for.
        /// </summary>
        private static Sample NewSample(string name)
        {
            return new Sample
            {
                SampleId = Guid.NewGuid(), Name = name, Version = 1, Username = "smp",
                FirstWavenumber = 200, Intensities = new List<float> { 1.5f, 2.5f, 3.5f }, IntensitiesCount = 3,
                SampleSpectrometerData = new SampleSpectrometerData { SerialNumber = "SMP-7", Wavelength = 785 },
                SampleMetaData = new SampleMetaData { BatchId = "smp batch", LotId = "L-1" },
                ComplianceMetaData = new ComplianceMetaData { Created = 1700000000, LastModified = 1700000000, Author = new User { UserName = "smp" } },
                Results = new List<SampleResult> { new SampleResult { ResultType = ResultType.Pearson, Name = "Lactose", SourceLibraryName = "Excipients", ResultScore = 0.97f } }
            };
        }

        /// <summary>
        /// Returns the same instance that was saved, which tests then change and pass back to edit,
        /// sign, delete or save again.
        /// </summary>
        private Sample Saved(string name)
        {
            var sample = NewSample(name);
            Assert.True(Samples.Save(sample));
            return sample;
        }

        /// <summary>
        /// The validation methods take this hash of the password, while ApplySignature and
        /// WithdrawSignatures take the SecureString from Secure directly.
        /// </summary>
        private static string Hash(string password) => Sha1Key.GetHash(Secure(password));

        /// <summary>
        /// Walks each page's content stream recursively: a CString yields its value, an operator
        /// recurses into its operands, a sequence flattens its children, and any other object
        /// yields nothing; the strings are joined with spaces for Contains checks.
        /// </summary>
        private static string PdfText(string path)
        {
            IEnumerable<string> Strings(CObject content) =>
                content is CString text ? new[] { text.Value }
                : content is COperator op ? Strings(op.Operands)
                : content is CSequence sequence ? sequence.SelectMany(Strings) : Enumerable.Empty<string>();
            // Import mode is enough to read page content; the using block closes the file before
            // the next report overwrites or reads it.
            using (var document = PdfReader.Open(path, PdfDocumentOpenMode.Import))
            {
                return string.Join(" ", document.Pages.Cast<PdfPage>().SelectMany(x => Strings(ContentReader.ReadContent(x))));
            }
        }

        [Fact]
        public void SavedSamplesAreVersionedArchivedEditedAndDeleted()
        {
            _fixture.CreateUser("smpanalyst", UserGroups.RoutineUser);
            var sample = Saved("smp tablet");
            var id = sample.SampleId;

            Assert.Equal(1, Samples.LoadDbSample(id).Version);
            Assert.Equal("smp tablet", Samples.Load(id).Name);
            Assert.Contains(Samples.GetAll(), x => x.SampleId == id);

            // Changing the name and setting SaveComment before EditSample makes the edit version 2
            // and stores the comment on that archived version; SaveComment stays set on the
            // controller afterwards.
            sample.Name = "smp tablet renamed";
            Samples.SaveComment = "smp typo";
            Assert.True(Samples.EditSample(sample));
            var edited = Samples.LoadDbSample(id);
            Assert.Equal((2, "smp tablet renamed"), (edited.Version, edited.Name));
            Assert.Equal(("smp tablet renamed", 2), (Samples.Load(id).Name, Samples.Load(id).Sample.Version));
            // The archive holds both version 1 and version 2, so every saved version is kept, not
            // only the replaced one.
            Assert.Equal(new[] { 1, 2 }, Samples.GetAllArchivedById(id).Select(x => x.Version).OrderBy(x => x));
            Assert.Equal("smp typo", Samples.GetAllArchivedById(id).Single(x => x.Version == 2).Comment);

            // Deletion removes the live record but leaves the archive, so saving the same id again
            // continues at version 3 rather than restarting at 1.
            Assert.True(Samples.DeleteSample(sample));
            Assert.False(Samples.SampleExists(id));
            Assert.True(Samples.SampleInArchive(id, 2));
            Assert.True(Samples.Save(sample));
            Assert.Equal(3, Samples.LoadDbSample(id).Version);

            // Two SampleSaved events mention this id: the first save and the save after deletion;
            // the edit is logged as SampleEdited instead.
            Assert.Equal(2, Events("smpanalyst", EventAction.SampleSaved).Count(e => e.Details.Contains(id.ToString())));
            Assert.Single(Events("smpanalyst", EventAction.SampleEdited), e => e.Details.Contains("smp typo"));
            Assert.Single(Events("smpanalyst", EventAction.SampleDeleted), e => e.Details.Contains(id.ToString()));
        }

        [Fact]
        public void ArchivedSamplesRevertAsTheNextVersionWithTheCommentUnlessSigned()
        {
            _fixture.CreateUser("smpreverter", UserGroups.RoutineUser);
            var sample = Saved("smp revert");
            sample.Name = "smp revert renamed";
            Assert.True(Samples.EditSample(sample));

            // as the archive viewer does: the archived record's JSON, the comment, then the revert
            var first = Samples.GetAllArchived().Single(x => x.SampleId == sample.SampleId && x.Version == 1);
            // The archived record keeps the sample as JSON, here still holding the version-1 name.
            Assert.Equal("smp revert", JsonTools.Deserialize<Sample>(first.Json).Name);
            Samples.SaveComment = "smp back to first";
            // Reverting does not rewrite version 1; it writes the archived content as the next
            // version, 3, with the current SaveComment.
            Assert.True(Samples.Revert(first));
            Assert.Equal((3, "smp revert"), (Samples.LoadDbSample(sample.SampleId).Version, Samples.Load(sample.SampleId).Name));
            Assert.Equal("smp back to first", Samples.GetAllArchivedById(sample.SampleId).Single(x => x.Version == 3).Comment);
            Assert.Single(Events("smpreverter", EventAction.SampleGetOldVersion), e => e.Details.Contains("smp back to first"));

            // Once the live version carries a level-one signature, the same revert is refused and
            // the version stays 3.
            Samples.ApplySignature("smpreverter", "Reviewed", "smp checked", Samples.Load(sample.SampleId), Secure(UserPassword), 1, null);
            Assert.False(Samples.Revert(first));
            Assert.Equal(3, Samples.LoadDbSample(sample.SampleId).Version);
        }

        [Fact]
        public void SamplesAreSignedOneAndManyAtBothLevelsReportedAndWithdrawn()
        {
            _fixture.CreateUser("smpadmin", UserGroups.Administrator);
            _fixture.CreateUser("smpmanager", UserGroups.LaboratoryManager);
            _fixture.CreateUser("smpsigner", UserGroups.RoutineUser);
            var first = Saved("smp signed first");
            var second = Saved("smp signed second");

            // A level-1 signature through ApplySignature moves the sample from unsigned to
            // SignedOne.
            Samples.ApplySignature("smpsigner", "Reviewed", "smp looks right", Samples.Load(first.SampleId), Secure(UserPassword), 1, null);
            Assert.Equal(Level.SignedOne, Samples.Load(first.SampleId).SignatureLevel);

            // several samples at once: the signer is checked once, then each sample is signed
            Assert.True(_fixture.Compliance.SignaturesController.ValidateUserForSigningSample("smpmanager", first.SampleId, Hash(UserPassword), 1).Successful);
            // SignSampleLevelOne takes the signer as a Guid derived from the user name and does no
            // password check itself, which is why the validation call comes first.
            Assert.True(Samples.SignSampleLevelOne(first, "Checked", "smp batch", Sha1Key.GuidFromString("smpmanager")));
            Assert.True(Samples.SignSampleLevelOne(second, "Checked", "smp batch", Sha1Key.GuidFromString("smpmanager")));
            // Level 2 on top of the manager's level 1 gives SignedRel on the second sample.
            Samples.ApplySignature("smpadmin", "Released", "smp release", Samples.Load(second.SampleId), Secure(UserPassword), 2, null);

            // The first sample now has two signatures, one from ApplySignature and one from the
            // batch.
            Assert.Equal(new[] { "smpmanager", "smpsigner" }, Samples.GetSignatures(first.SampleId).Select(x => x.UserName).OrderBy(x => x));
            Assert.Equal(Level.SignedRel, Samples.Load(second.SampleId).SignatureLevel);
            var signatures = Samples.GetBaseSignatures(second.SampleId);
            Assert.Equal(new[] { (1, "smpmanager"), (2, "smpadmin") }, signatures.Select(x => (x.Level, x.UserName)).OrderBy(x => x.Level));
            var admin = _fixture.Users.GetUser("smpadmin");
            // The level-2 signature verifies against the SHA-1 hash of the serialized sample using
            // the admin's RSA parameters, so it is bound to the sample's JSON.
            Assert.True(Rsa.VerifySignedData(Sha1Key.ComputeHash(JsonTools.Serialize(second)), signatures.Single(x => x.Level == 2).SignedHashValue, admin.RsaXmlParameters));
            Assert.Single(Events("smpadmin", EventAction.SampleSignedLevelTwo), e => e.Details.Contains(second.SampleId.ToString()));

            var report = Path.Combine(_fixture.Folder, "smp-sample.pdf");
            // The report gets the stored sample and its signatures; the names, meaning and comment
            // must all appear in the PDF text.
            Assert.True(ReportController.Singleton().SampleReport(report, Samples.Load(second.SampleId).Sample, signatures));
            Assert.All(new[] { "smp signed second", "Lactose", "smpmanager", "smpadmin", "Released", "smp release" }, x => Assert.Contains(x, PdfText(report)));

            // Withdrawal clears every signature of the second sample and returns it to Unsigned,
            // while the first sample keeps both of its signatures.
            Samples.WithdrawSignatures("smpadmin", "Retest", "smp again", Samples.Load(second.SampleId), Secure(UserPassword), null);
            Assert.Empty(Samples.GetSignatures(second.SampleId));
            Assert.Equal(Level.Unsigned, Samples.Load(second.SampleId).SignatureLevel);
            Assert.Equal(2, Samples.GetSignatures(first.SampleId).Count);
            // Two withdrawal events name the second sample, one per signature removed.
            Assert.Equal(2, Events("smpadmin", EventAction.SampleSignatureWithdrawal).Count(e => e.Details.Contains("smp signed second")));
        }

        [Fact]
        public void SigningIsRefusedForWrongPasswordsGroupsLevelOneSignersAndWithdrawalByRoutineUsers()
        {
            _fixture.CreateUser("smplead", UserGroups.LaboratoryManager);
            // smpfresh is created through the admin API while logged in as admin, not through the
            // fixture, and is refused for signing below.
            Assert.True(_fixture.LogIn("admin", AdminPassword));
            Assert.True(_fixture.Users.Admin.CreateUser("smpfresh", "Fresh", Sha1Key.GetHash(UserPassword), (int)UserGroups.LaboratoryManager));
            _fixture.CreateUser("smproutine", UserGroups.RoutineUser);
            var sample = Saved("smp refused");
            var signatures = _fixture.Compliance.SignaturesController;
            RetVal Validate(string user, string password, int level) => signatures.ValidateUserForSigningSample(user, sample.SampleId, Hash(password), level);

            // A wrong password fails for a routine user.
            Assert.False(Validate("smproutine", "wrong", 1).Successful);
            Assert.False(Validate("smpfresh", UserPassword, 1).Successful);
            Assert.Contains(AllEvents(), e => e.Action == EventAction.FailedToSign && e.Details.Contains("smpfresh"));
            // An unknown user is refused, and the logged authorization failure names the sample.
            Assert.False(Validate("smpnobody", UserPassword, 1).Successful);
            Assert.Contains(AllEvents(), e => e.Action == EventAction.AuthorizationFailure && e.Details.Contains("smp refused"));
            // Level 2 is refused for a routine user; this is the only authorization failure logged
            // for that user, so the earlier wrong password is logged under another action.
            Assert.False(Validate("smproutine", UserPassword, 2).Successful);
            Assert.Single(Events("smproutine", EventAction.AuthorizationFailure));
            Assert.True(Validate("smproutine", UserPassword, 1).Successful);
            Assert.True(Validate("smplead", UserPassword, 2).Successful);

            // After smplead signs level one, the same user is refused level two with
            // CantSignOnMulti and a SignOnMultiple event.
            Assert.True(Samples.SignSampleLevelOne(sample, "Checked", "", Sha1Key.GuidFromString("smplead")));
            var twice = Validate("smplead", UserPassword, 2);
            Assert.False(twice.Successful);
            Assert.Equal(ControllerStrings.CantSignOnMulti, twice.Message);
            Assert.Single(Events("smplead", EventAction.SignOnMultiple));

            // Withdrawal validation returns null for a routine user or a wrong password and
            // returns an object only for the manager with the right password.
            Assert.Null(signatures.ValidateUserToWithdrawSignatures(Sha1Key.GuidFromString("smproutine"), Hash(UserPassword)));
            Assert.Null(signatures.ValidateUserToWithdrawSignatures(Sha1Key.GuidFromString("smplead"), Hash("wrong")));
            Assert.NotNull(signatures.ValidateUserToWithdrawSignatures(Sha1Key.GuidFromString("smplead"), Hash(UserPassword)));
        }

        [Fact]
        public void ExportedSamplesImportBackWithTheirSignaturesOnce()
        {
            _fixture.CreateUser("smpporter", UserGroups.LaboratoryManager);
            var sample = Saved("smp travelling");
            Assert.True(Samples.SignSampleLevelOne(sample, "Checked", "smp export", Sha1Key.GuidFromString("smpporter")));
            var signature = Samples.GetBaseSignatures(sample.SampleId).Single();

            // what ExportSample writes once the user has chosen the file
            var exported = Samples.Load(sample.SampleId).Sample;
            // The level-one signatures are attached to the sample before export so they travel
            // inside the file.
            exported.LevelOneSignatures = Samples.GetBaseSignatures(sample.SampleId);
            var path = Path.Combine(_fixture.Folder, "smp-travelling.srmp");
            Assert.False(new RecordHandler().Export(exported, path, true).IsAnError);
            // the sample leaves this database: unsigned and deleted
            Assert.True(Samples.WithdrawAllSignatures(sample, _fixture.Users.GetUser("smpporter"), "Moved", ""));
            Assert.True(Samples.DeleteSample(sample));

            // what ImportSamples reads once the user has chosen the file
            var importing = 0;
            Samples.SamplesImporting.Event += (s, e) => importing++;
            // InsertSamples takes the read list paired with an ERR and returns a pair whose second
            // item carries any error.
            var imported = Samples.InsertSamples(Tuple.Create(new RecordHandler().ImportList<Sample>(new[] { path }, true), new ERR(false)));
            Assert.False(imported.Item2.IsAnError);
            // SamplesImporting is raised once for this import.
            Assert.Equal(1, importing);
            var back = Samples.Load(sample.SampleId);
            Assert.Equal(("smp travelling", Level.SignedOne), (back.Name, back.SignatureLevel));
            // The imported signature keeps its original SignatureId and signer.
            Assert.Equal((signature.SignatureId, "smpporter"), Samples.GetBaseSignatures(sample.SampleId).Select(x => (x.SignatureId, x.UserName)).Single());
            Assert.Single(Events("smpporter", EventAction.SampleImported), e => e.Details.Contains(sample.SampleId.ToString()));

            // Importing the same file again is reported as an error naming the sample, because the
            // sample is already present.
            var again = Samples.InsertSamples(Tuple.Create(new RecordHandler().ImportList<Sample>(new[] { path }, true), new ERR(false)));
            Assert.True(again.Item2.IsAnError);
            Assert.Contains("smp travelling", again.Item2.ErrorMessage);
        }

        [Fact]
        public void AuditTrailIsFilteredByTimeAndExportedToPdf()
        {
            // start and end bracket the save, so its SampleSaved event falls inside the range.
            var start = new GlobalDateTime(true).UnixTime;
            _fixture.CreateUser("smpauditor", UserGroups.LaboratoryManager);
            var sample = Saved("smp audited");
            var end = new GlobalDateTime(true).UnixTime;
            // An event stamped at Unix time 1000000000 lies far outside the start–end range.
            var old = new DbEvents(Guid.NewGuid(), EventType.Sample, EventAction.SampleSaved, 1000000000, "smpauditor", "SMP-7", "smp old event");
            Assert.True(Trail.Add(old));
            var query = _fixture.Compliance.Database.EventsQuery;

            var recent = query.GetRange(start, end);
            Assert.Contains(recent, e => e.UserId == "smpauditor" && e.Action == EventAction.SampleSaved && e.Details.Contains(sample.SampleId.ToString()));
            Assert.DoesNotContain(recent, e => e.EventId == old.EventId);
            // GetRange with its bounds swapped returns the same events, so argument order does not
            // matter.
            Assert.Equal(recent.Select(x => x.EventId), query.GetRange(end, start).Select(x => x.EventId));
            // The one-second range at 1000000000 holds only the old event, because every other
            // event in the shared database is recent.
            Assert.Equal(old.EventId, query.GetRange(1000000000, 1000000001).Single().EventId);

            // the audit trail window filters on time, action, user and serial number
            var from = DateTimeOffset.FromUnixTimeSeconds(start);
            // Events wraps each record for display, with the full name looked up per user; the
            // filter reduces the list to the one save by smpauditor on SMP-7.
            var shown = recent.Select(x => new Events(x) { FullName = _fixture.Users.GetUser(x.UserId)?.FullName })
                .Where(x => x.Created >= from && x.EventActionString == EventAction.SampleSaved.AsString() && x.UserId == "smpauditor" && x.DeviceSerialNum == "SMP-7")
                .ToList();
            Assert.Single(shown);

            var path = Path.Combine(_fixture.Folder, "smp-audit.pdf");
            Assert.True(ReportController.Singleton().AuditTrailReport(path, shown));
            Assert.All(new[] { "smpauditor Full (smpauditor)", "SMP-7", EventAction.SampleSaved.AsString(), "smp audited" }, x => Assert.Contains(x, PdfText(path)));
        }

        [Fact]
        public void ClearedAuditTrailIsEmptyAndLaterEventsAreStillWritten()
        {
            _fixture.CreateUser("smpclearer", UserGroups.Administrator);
            var before = AllEvents().Select(x => x.EventId).ToList();
            Assert.NotEmpty(before);

            // Clears the whole shared trail, not only this test's events.
            Assert.True(Trail.ClearEvents());

            // None of the earlier events remain after the clear.
            Assert.DoesNotContain(AllEvents(), e => before.Contains(e.EventId));
            var added = 0;
            // Subscribing after the clear means the count at the end equals the trail size only if
            // every remaining event was raised through EventAdded after this point.
            Trail.EventAdded.Event += (s, e) => added++;
            Assert.True(_fixture.LogIn("smpclearer", UserPassword));
            var sample = Saved("smp after clear");
            Assert.NotEmpty(Events("smpclearer", EventAction.LoginSucceded));
            Assert.Single(Events("smpclearer", EventAction.SampleSaved), e => e.Details.Contains(sample.SampleId.ToString()));
            Assert.Equal(AllEvents().Count, added);
        }
    }
}
