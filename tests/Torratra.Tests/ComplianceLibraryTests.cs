/*
 * Drives the library and training-set controllers of the shared compliance fixture the way the
 * views reach them, then checks what the database holds afterwards: versions, archive rows,
 * signatures, model JSON and audit events. Controller, Signatures and Sign pick the library or the
 * training-set path from one boolean, so each theory runs the same steps on both kinds of record.
 * The database and the logins are shared by every test in the collection, so each test uses its
 * own record names and filters the events by those names.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Controllers;
using Torratra.Common;
using Torratra.Compliance.ORM.VirtualObjects;
using Torratra.Compliance.Resources;
using Torratra.DataTypes;
using Torratra.DataTypes.Library;
using Torratra.DataTypes.OperatingProcedures;
using Torratra.DataTypes.VirtualObjects;
using Torratra.Records;
using Xunit;
using static Torratra.Tests.ComplianceFixture;
using Sample = Torratra.DataTypes.Sample.Sample;

namespace Torratra.Tests
{
    /// <summary>
    /// Libraries and training sets through the controllers the login creates: saving, signing, export and import, reports.
    /// </summary>
    [Collection("Compliance")]
    public sealed class ComplianceLibraryTests
    {
        private const string Routine = "libroutine";
        private const string Manager = "libmanager";
        private const string Admin = "libadmin";

        private readonly ComplianceFixture _fixture;
        /// <summary>
        /// A fixed seed makes the spectra repeatable for a given order of tests; only their scale
        /// and noise depend on it.
        /// </summary>
        private readonly Random _random = new Random(7);

        public ComplianceLibraryTests(ComplianceFixture fixture)
        {
            _fixture = fixture;
            // as the start does (App)
            GlobalParams.SoftwareVersion = new Version(4, 1, 0);
            // xUnit builds a new instance for each test, so this runs before every test.
            // CreateUser only creates a name that GetUser does not find and then logs that user
            // in. After the three calls the manager is the logged-in user, which is why a
            // generated model names the manager.
            _fixture.CreateUser(Routine, UserGroups.RoutineUser);
            _fixture.CreateUser(Admin, UserGroups.Administrator);
            _fixture.CreateUser(Manager, UserGroups.LaboratoryManager);
        }

        private ComplianceController Compliance => _fixture.Compliance;

        /// <summary>
        /// The cast gives both branches of the conditional the shared ILibraryController type.
        /// </summary>
        private ILibraryController Controller(bool training) =>
            training ? (ILibraryController)Compliance.TrainingSetsController : Compliance.LibraryController;

        private List<DbEvents> Events(EventAction action, Library library)
        {
            // GetAll reloads DbEvents from the database first, so events written by the steps just
            // run are included. Filtering on the record name keeps out events from other tests in
            // the shared database.
            Assert.True(Compliance.EventController.GetAll());
            return Compliance.EventController.DbEvents.Where(e => e.Action == action && e.Details.Contains(library.Name)).ToList();
        }

        private Library NewLibrary(bool training, string name, int samples)
        {
            var library = new Library { Name = name };
            for (var n = 0; n < samples; n++)
            {
                Controller(training).AddSample(library, NewSample(_random, "lib sample"));
            }
            // Training sets are created under ModelSaved and libraries under LIBRARY_CREATE, the
            // same actions the two tests below pass to Create.
            Assert.True(Controller(training).Create(library, training ? EventAction.ModelSaved : EventAction.LIBRARY_CREATE));
            return library;
        }

        private List<DbBaseSignature> Signatures(bool training, Guid id) =>
            training ? Compliance.TrainingSetsController.GetAllSignatures(id) : Compliance.LibraryController.GetAllSignatures(id);

        /// <summary>
        /// Signs as the signature dialog does: checks the signer, then applies the signature (the message window is only used on a refusal).
        /// </summary>
        private RetVal Sign(bool training, string userName, string password, Guid id, int level)
        {
            // Validation takes a hash of the password, while ApplySignature is given the
            // SecureString itself.
            var hash = Sha1Key.GetHash(Secure(password));
            var allowed = training
                ? Compliance.SignaturesController.ValidateUserForSigningTraining(userName, id, hash, level)
                : Compliance.SignaturesController.ValidateUserForSigningLibrary(userName, id, hash, level);
            // A signature is applied only after a successful validation. A refused one just
            // returns the RetVal, whose Message the tests compare with the ControllerStrings
            // texts.
            if (allowed.Successful && training)
            {
                Compliance.TrainingSetsController.ApplySignature(userName, "Approved", "lib comment", id, Secure(password), level, null);
            }
            else if (allowed.Successful)
            {
                Compliance.LibraryController.ApplySignature(userName, "Approved", "lib comment", id, Secure(password), level, null);
            }
            return allowed;
        }

        [Fact]
        public void LibrarySamplesAreBaselinedOnceAndEverySaveIsAuditedAndArchived()
        {
            var controller = Compliance.LibraryController;
            var library = new Library { Name = "libSolvents" };
            var raw = NewSample(_random, "lib sample");
            var processed = NewSample(_random, "lib sample");
            processed.OperatingProcedure = new OperatingProcedure();

            // A sample without an OperatingProcedure is processed on adding, reported as one
            // processed sample. One that carries a procedure keeps its intensities unchanged.
            Assert.Equal(1, controller.AddSample(library, raw).Processed);
            Assert.Equal(processed.Intensities, controller.AddSample(library, processed).Intensities);
            // Adding the same sample again returns null, so a repeated SampleId is refused.
            Assert.Null(controller.AddSample(library, raw));
            // The first stored sample no longer has the raw intensities, so the library keeps the
            // processed copy and not the input.
            Assert.NotEqual(raw.Intensities, library.Samples[0].Intensities);
            Assert.True(controller.Create(library, EventAction.LIBRARY_CREATE));
            // Create logs one LibraryAdded event and one LibrarySampleAdded event per sample, two
            // here.
            Assert.Single(Events(EventAction.LibraryAdded, library));
            Assert.Equal(2, Events(EventAction.LibrarySampleAdded, library).Count);

            // Reloading works on the saved state, so the changes below are compared with version
            // 1.
            library = controller.Load(library.Id).Library;
            Assert.True(controller.RemoveSample(library, raw.SampleId));
            // The second removal finds no sample with that id and returns false.
            Assert.False(controller.RemoveSample(library, raw.SampleId));
            var third = controller.AddSample(library, NewSample(_random, "lib sample"));
            // Update under LIBRARY_UPDATE_WITHCOMMENT takes this comment into the LibraryUpdated
            // event and into the version-2 archive row.
            controller.CurrentComment = "lib new lot";
            Assert.True(controller.Update(library, EventAction.LIBRARY_UPDATE_WITHCOMMENT));

            var saved = controller.Load(library.Id);
            Assert.Equal(2, saved.Version);
            // The removed raw sample is gone and the order is kept: the processed sample first,
            // then the newly added one.
            Assert.Equal(new[] { processed.SampleId, third.SampleId }, saved.Library.Samples.Select(x => x.SampleId));
            Assert.Contains(Events(EventAction.LibrarySampleRemoved, library), e => e.Details.Contains(raw.SampleId.ToString()));
            Assert.Contains(Events(EventAction.LibrarySampleAdded, library), e => e.Details.Contains(third.SampleId.ToString()));
            Assert.Contains(Events(EventAction.LibraryUpdated, library), e => e.Details.Contains("lib new lot"));
            Assert.Equal(2, controller.GetHighestVersion(library.Id));
            // The archive keeps one row per save: version 1 from Create and version 2 from Update.
            var archived = controller.GetAllArchived().Where(x => x.LibraryId == library.Id).OrderBy(x => x.Version).ToList();
            Assert.Equal(new[] { 1, 2 }, archived.Select(x => x.Version));
            Assert.Equal("lib new lot", archived[1].Comment);
        }

        [Fact]
        public void SavingATrainingSetStoresItsPValueModelAndEverySaveIsAuditedAndArchived()
        {
            var controller = Compliance.TrainingSetsController;
            var trainingSet = new Library { Name = "libLactose" };
            var samples = Enumerable.Range(0, 10).Select(_ => NewSample(_random, "lib sample")).ToList();
            samples.ForEach(x => controller.AddSample(trainingSet, x));
            // Unlike a library, a training set keeps the intensities exactly as given.
            Assert.Equal(samples[0].Intensities, trainingSet.Samples[0].Intensities);

            var model = controller.GeneratePValueModel(trainingSet);
            Assert.True(model.Pass, model.ErrorMessage);
            // The model JSON carries the name of the logged-in user, which is the manager after
            // the constructor.
            Assert.Contains(Manager, model.JsonModel);
            trainingSet.TrainingSetModel = model.JsonModel;
            Assert.True(controller.Create(trainingSet, EventAction.ModelSaved));
            // A second Create with the same Id fails and leaves the stored model unchanged.
            Assert.False(controller.Create(trainingSet, EventAction.ModelSaved));
            Assert.Equal(model.JsonModel, controller.GetAllDbTrainings().Single(x => x.TrainingId == trainingSet.Id).ModelJson);
            Assert.Single(Events(EventAction.TrainingSetCreate, trainingSet));
            // One TrainingSampleAdd event is logged for each of the ten samples.
            Assert.Equal(10, Events(EventAction.TrainingSampleAdd, trainingSet).Count);

            trainingSet = controller.Load(trainingSet.Id).Library;
            Assert.True(controller.RemoveSample(trainingSet, samples[0].SampleId));
            // After the removal the model is rebuilt from the nine remaining samples and attached
            // before Update. That way the stored and archived ModelJson match the new sample set.
            model = controller.GeneratePValueModel(trainingSet);
            trainingSet.TrainingSetModel = model.JsonModel;
            controller.CurrentComment = "lib fewer samples";
            Assert.True(controller.Update(trainingSet, EventAction.SaveWithComment));

            Assert.Equal(2, controller.Load(trainingSet.Id).Version);
            Assert.Equal(9, controller.Load(trainingSet.Id).Library.Samples.Count);
            Assert.Equal(model.JsonModel, controller.GetAllDbTrainings().Single(x => x.TrainingId == trainingSet.Id).ModelJson);
            // The removal is logged as a TrainingSampleEdit event that names the removed sample.
            Assert.Contains(Events(EventAction.TrainingSampleEdit, trainingSet), e => e.Details.Contains(samples[0].SampleId.ToString()));
            Assert.Contains(Events(EventAction.TrainingSetEdit, trainingSet), e => e.Details.Contains("lib fewer samples"));
            var archived = controller.GetAllArchived().Where(x => x.TrainingId == trainingSet.Id).OrderBy(x => x.Version).ToList();
            Assert.Equal(new[] { 1, 2 }, archived.Select(x => x.Version));
            Assert.Equal(model.JsonModel, archived[1].ModelJson);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void SignaturesFollowTheGroupRulesAreReportedAndWithdrawnByAManager(bool training)
        {
            var library = NewLibrary(training, training ? "libSignedSet" : "libSignedLibrary", 2);
            var id = library.Id;

            // A wrong password fails with InvalidCredentials before any group rule is checked.
            Assert.Equal(ControllerStrings.InvalidCredentials, Sign(training, Routine, "wrong", id, 1).Message);
            // A routine user may sign at level 1 but not at level 2.
            Assert.Equal(ControllerStrings.InvalidPermission, Sign(training, Routine, UserPassword, id, 2).Message);
            Assert.True(Sign(training, Routine, UserPassword, id, 1).Successful);
            Assert.True(Sign(training, Manager, UserPassword, id, 1).Successful);
            // Having already signed at level 1, the manager is refused at level 2 with
            // CantSignOnMulti.
            Assert.Equal(ControllerStrings.CantSignOnMulti, Sign(training, Manager, UserPassword, id, 2).Message);
            Assert.True(Sign(training, Admin, UserPassword, id, 2).Successful);

            var signatures = Signatures(training, id);
            // The strings are user name plus level. Sorting gives libadmin2, libmanager1,
            // libroutine1, so the order of the signatures does not matter.
            Assert.Equal(new[] { Admin + 2, Manager + 1, Routine + 1 }, signatures.Select(x => x.UserName + x.Level).OrderBy(x => x));
            // Every signature must verify, with its own RSA parameters, against the hash of the
            // library as loaded now. This holds only if signing left the serialized library
            // unchanged.
            var hash = Sha1Key.ComputeHash(JsonTools.Serialize(Controller(training).Load(id).Library));
            Assert.All(signatures, x => Assert.True(Rsa.VerifySignedData(hash, x.SignedHashValue, x.RsaXmlParameters)));
            // The record's SignatureLevel follows the highest level signed, 2 here.
            Assert.Equal(2, Controller(training).Load(id).SignatureLevel);

            var path = Path.Combine(_fixture.Folder, library.Name + ".pdf");
            var reported = signatures.Select(x => x.ToBaseSignature()).ToList();
            Assert.True(training
                ? ReportController.Singleton().TrainingSetReport(path, Controller(training).Load(id).Library, new List<OperatingProcedure>(), reported)
                : ReportController.Singleton().LibraryReport(path, Controller(training).Load(id).Library, new List<OperatingProcedure>(), reported));
            var text = ReportTests.Text(path)[0];
            // The first text extracted from the PDF must hold the record name, all three signers
            // and the signing comment.
            Assert.All(new[] { library.Name, Routine, Manager, Admin, "lib comment" }, x => Assert.Contains(x, text));

            // A routine user is not allowed to withdraw signatures, so validation returns null.
            Assert.Null(Compliance.SignaturesController.ValidateUserToWithdrawSignatures(Sha1Key.GuidFromString(Routine), Sha1Key.GetHash(UserPassword)));
            if (training)
            {
                Compliance.TrainingSetsController.WithdrawSignatures(Manager, "Changed", "lib withdraw", id, Secure(UserPassword), null);
            }
            else
            {
                Compliance.LibraryController.WithdrawSignatures(Manager, "Changed", "lib withdraw", id, Secure(UserPassword), null);
            }
            Assert.Empty(Signatures(training, id));
            // Withdrawing logs one event per removed signature: three here.
            Assert.Equal(3, Events(training ? EventAction.TrainingSignatureWithdraw : EventAction.LibrarySigWithdrawn, library).Count);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ExportedRecordsImportBackWithTheirSignaturesAtTheNextVersionButNotOverALiveOne(bool training)
        {
            var library = NewLibrary(training, training ? "libExportedSet" : "libExportedLibrary", 2);
            // One level-1 signature is enough to check that signatures travel with the exported
            // file.
            Assert.True(Sign(training, Routine, UserPassword, library.Id, 1).Successful);
            var path = Path.Combine(_fixture.Folder, library.Name + (training ? RecordExtensions.Trmp : RecordExtensions.Lrmp));

            // What Export does once the dialog has given the path
            var exported = Controller(training).Load(library.Id).Library;
            // The signatures are copied onto the exported object, so the file carries them and
            // import can restore them.
            exported.LevelOneSignatures = Signatures(training, library.Id).Select(x => x.ToBaseSignature()).ToList();
            Assert.False(new RecordHandler().Export(exported, path, true).IsAnError);
            // Withdrawing the signatures and deleting the record leaves no live copy, so the
            // import below is accepted.
            Assert.True(training
                ? Compliance.TrainingSetsController.WithdrawAllSignatures(library.Id, Compliance.CurrentUser, "Export", "lib")
                : Compliance.LibraryController.WithdrawAllSignatures(library.Id, Compliance.CurrentUser, "Export", "lib"));
            Assert.True(Controller(training).Delete(library));

            // What Import does once the dialog has given the path
            var imported = Controller(training).InsertLibraries(Tuple.Create(new RecordHandler().ImportList<Library>(new[] { path }, true), new ERR(false)));

            Assert.False(imported.Item2.IsAnError, imported.Item2.ErrorMessage);
            var restored = Controller(training).Load(library.Id);
            // The imported record comes back at version 2, the version after the deleted one, with
            // the same samples.
            Assert.Equal(2, restored.Version);
            Assert.Equal(library.Samples.Select(x => x.SampleId), restored.Library.Samples.Select(x => x.SampleId));
            // The signature is restored with its original SignatureId, not signed again.
            Assert.Equal(exported.LevelOneSignatures[0].SignatureId, Signatures(training, library.Id).Single().SignatureId);
            Assert.Single(Events(training ? EventAction.TrainingSetImport : EventAction.ImportLibrary, library));

            // Importing the same file while the record is live fails. The error names the record
            // and the version stays at 2.
            var again = Controller(training).InsertLibraries(Tuple.Create(new RecordHandler().ImportList<Library>(new[] { path }, true), new ERR(false)));
            Assert.True(again.Item2.IsAnError);
            Assert.Contains(library.Name, again.Item2.ErrorMessage);
            Assert.Equal(2, Controller(training).Load(library.Id).Version);

            // a record that exists stays an error when a later one of the same import is added
            var other = NewLibrary(training, training ? "libOtherSet" : "libOtherLibrary", 2);
            // The extension of the first export is reused so that both files are of the same
            // record type.
            var otherPath = Path.Combine(_fixture.Folder, other.Name + Path.GetExtension(path));
            Assert.False(new RecordHandler().Export(Controller(training).Load(other.Id).Library, otherPath, true).IsAnError);
            Assert.True(Controller(training).Delete(other));
            var both = Controller(training).InsertLibraries(Tuple.Create(new RecordHandler().ImportList<Library>(new[] { path, otherPath }, true), new ERR(false)));
            Assert.True(both.Item2.IsAnError);
            // Even though the batch reports an error, the record that did not exist is restored.
            Assert.Equal(other.Id, Controller(training).Load(other.Id).Library.Id);
        }
    }
}
