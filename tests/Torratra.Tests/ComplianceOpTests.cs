/*
 * Drives operating procedures through the fixture's OpController as the procedure views do after
 * their dialogs, acting as the routine analyst, the last user the constructor logs in. Save copies
 * the editor: the controller is given the procedure, SaveCurrent stores it under an event action,
 * and the stored copy is loaded back. The tests check versions in the live and archive tables, the
 * sync flag, archiving and reverting, signatures with their group rules and RSA checks, the PDF
 * report, and export and import. Events are filtered by procedure name, because the database is
 * shared with the other compliance tests.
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
using Torratra.DataTypes.OperatingProcedures;
using Torratra.DataTypes.Records;
using Torratra.Records;
using Xunit;
using static Torratra.Tests.ComplianceFixture;

namespace Torratra.Tests
{
    /// <summary>
    /// Operating procedures and their signatures through the OpController the login creates, as the procedure views
    /// reach it (after their dialogs).
    /// </summary>
    [Collection("Compliance")]
    public sealed class ComplianceOpTests
    {
        private readonly ComplianceFixture _fixture;

        public ComplianceOpTests(ComplianceFixture fixture)
        {
            _fixture = fixture;
            // as the start does (App); the reports print it
            GlobalParams.SoftwareVersion = new Version(4, 1, 0);
            _fixture.CreateUser("opadmin", UserGroups.Administrator);
            _fixture.CreateUser("opmanager", UserGroups.LaboratoryManager);
            // The routine analyst is created last and so stays logged in; saves are expected to be
            // logged under that user.
            _fixture.CreateUser("opanalyst", UserGroups.RoutineUser);
        }

        private OpController Ops => _fixture.Compliance.OpController;

        private List<DbEvents> Events(EventAction action, string name)
        {
            Assert.True(_fixture.Compliance.EventController.GetAll());
            return _fixture.Compliance.EventController.DbEvents.Where(e => e.Action == action && e.Details.Contains(name)).ToList();
        }

        /// <summary>
        /// Saves a procedure as the procedure editor does: the controller takes it, then saves it.
        /// </summary>
        private OperatingProcedure Save(OperatingProcedure op, EventAction action = EventAction.CreateOperatingProcedure)
        {
            // SaveCurrent takes no procedure, so it saves the one the controller was just given.
            // Reversing the two calls would save whatever the controller held before.
            Ops.UpdateControllerOperatingProcedure(op);
            Assert.True(Ops.SaveCurrent(action));
            // The procedure is loaded back so the caller gets the version the save assigned.
            return Ops.Load(op.Guid, op.Version, false).Op;
        }

        private void Sign(string userName, OperatingProcedure op, int level)
        {
            // Every test user has UserPassword. The "by" comment is what the report test later
            // finds for the manager.
            Ops.ApplySignature(userName, "Approved", "by " + userName, op.Guid, op.Version, Secure(UserPassword), level, null);
        }

        [Fact]
        public void SavesTakeTheNextArchivedVersionEditsReplaceTheLiveOneAndSyncIsSet()
        {
            var updates = 0;
            // The counter records each UpdateAcquireOps event raised during the saves below.
            Ops.UpdateAcquireOps.Event += (s, e) => updates++;

            var op = Save(new OperatingProcedure { Name = "op Lactose", Description = "Incoming goods" });
            Assert.Equal(1, op.Version);
            // A newly saved procedure is set to sync.
            Assert.True(Ops.GetAll().Single(x => x.Op.Guid == op.Guid).Sync);
            Assert.Single(Events(EventAction.OperatingProcedureSave, "op Lactose"), e => e.UserId == "opanalyst");

            var edited = Ops.Load(op.Guid, 1, false).Op;
            edited.Description = "Incoming goods, drums only";
            // The update save takes this comment into the version-2 archive row and into the save
            // event.
            Ops.CurrentComment = "Drums only";
            edited = Save(edited, EventAction.UpdateOperatingProcedure);

            Assert.Equal(2, edited.Version);
            Assert.Equal("Incoming goods, drums only", Ops.GetAll().Single(x => x.Op.Guid == op.Guid).Op.Description);
            // The edit replaces the live row, so version 1 can no longer be found in the live
            // table.
            Assert.Null(_fixture.Compliance.Database.OperatingProcedureQuery.GetFromGuidAndVersion(op.Guid, 1));
            // The archive keeps both versions, and each archive row points to an event that
            // exists.
            Assert.Equal(new[] { 1, 2 }, Ops.GetAllArchived().Where(x => x.OperatingProcedureId == op.Guid).Select(x => x.Version).OrderBy(x => x));
            Assert.Equal("Drums only", Ops.GetAllArchived().Single(x => x.OperatingProcedureId == op.Guid && x.Version == 2).Comment);
            Assert.All(Ops.GetAllArchived().Where(x => x.OperatingProcedureId == op.Guid),
                a => Assert.NotNull(_fixture.Compliance.Database.EventsQuery.Get(a.EventId)));
            Assert.Contains(Events(EventAction.OperatingProcedureSave, "op Lactose"), e => e.Details.Contains("Drums only"));
            // Each of the two saves should raise the event, so the count is at least two.
            Assert.True(updates >= 2);

            // Loading version 2 and giving the controller the edited procedure makes it the target
            // of SetOperatingProcedureToSync.
            Ops.Load(op.Guid, 2, false);
            Ops.UpdateControllerOperatingProcedure(edited);
            Ops.SetOperatingProcedureToSync(false);
            Assert.False(Ops.GetAll().Single(x => x.Op.Guid == op.Guid).Sync);
            // Turning sync off is logged under the DectivateOperatingProcedure action.
            Assert.Single(Events(EventAction.DectivateOperatingProcedure, "op Lactose"));
        }

        [Fact]
        public void ArchivedProceduresLeaveTheListAndRevertAsTheNextVersionWhileUnsigned()
        {
            var first = Save(new OperatingProcedure { Name = "op Caffeine", Description = "First" });
            var second = Ops.Load(first.Guid, 1, false).Op;
            second.Description = "Second";
            second = Save(second, EventAction.UpdateOperatingProcedure);

            // Archiving the live version 2 takes the procedure out of the live list. A second
            // archive fails because nothing live is left.
            Assert.True(Ops.Archive(first.Guid, 2));
            Assert.False(Ops.OperatingProcedureExists(first.Guid));
            Assert.DoesNotContain(Ops.GetAll(), x => x.Op.Guid == first.Guid);
            Assert.True(Ops.OpInArchive(first.Guid, 2));
            Assert.False(Ops.Archive(first.Guid, 2));

            var archived = Ops.GetAllArchived().Where(x => x.OperatingProcedureId == first.Guid).ToList();
            // Reverting to archived version 1 creates live version 3 with the first description,
            // so the version keeps counting up.
            Assert.True(Ops.Revert(archived.Single(x => x.Version == 1)));
            var reverted = Ops.GetAll().Single(x => x.Op.Guid == first.Guid);
            Assert.Equal(3, reverted.Version);
            Assert.Equal("First", reverted.Op.Description);
            Assert.Single(Events(EventAction.RevertOperatingProcedureRecord, "op Caffeine"));

            // Reverting again gives version 4. Once version 4 carries a signature, a further
            // revert is refused and the description stays "Second".
            Assert.True(Ops.Revert(archived.Single(x => x.Version == 2)));
            Assert.Equal(4, Ops.GetAll().Single(x => x.Op.Guid == first.Guid).Version);
            Sign("opanalyst", Ops.Load(first.Guid, 4, false).Op, 1);
            Assert.False(Ops.Revert(archived.Single(x => x.Version == 1)));
            Assert.Equal("Second", Ops.GetAll().Single(x => x.Op.Guid == first.Guid).Op.Description);
        }

        [Fact]
        public void SignaturesFollowTheGroupRulesVerifyShowInTheReportAndAreWithdrawn()
        {
            Assert.True(_fixture.LogIn("admin", AdminPassword));
            // This user gets UserPassword directly as its hash. Unlike CreateUser, no
            // ChangePassword follows, and signing validation refuses this user below.
            _fixture.Users.Admin.CreateUser("opfresh", "Fresh User", Sha1Key.GetHash(UserPassword), (int)UserGroups.LaboratoryManager);
            // Logging back in as the analyst makes the procedure below belong to the same user as
            // in the other tests.
            Assert.True(_fixture.LogIn("opanalyst", UserPassword));
            var op = Save(new OperatingProcedure { Name = "op Ibuprofen", Description = "Verify ibuprofen" });
            var signatures = _fixture.Compliance.SignaturesController;
            RetVal Validate(string userName, string password, int level) =>
                signatures.ValidateUserForSigningOp(userName, op.Guid, op.Version, Sha1Key.GetHash(Secure(password)), level);

            Assert.False(Validate("opadmin", "wrong", 1).Successful);
            Assert.False(Validate("opfresh", UserPassword, 1).Successful);
            Assert.Equal(ControllerStrings.InvalidPermission, Validate("opanalyst", UserPassword, 2).Message);
            // Each of the three refused validations above logs one AuthorizationFailure event.
            Assert.Equal(3, Events(EventAction.AuthorizationFailure, "op Ibuprofen").Count);
            Sign("opadmin", op, 1);
            // A user who signed at level 1 is refused at level 2, and the attempt is logged as
            // SignOnMultiple under that user.
            Assert.Equal(ControllerStrings.CantSignOnMulti, Validate("opadmin", UserPassword, 2).Message);
            Assert.Single(Events(EventAction.SignOnMultiple, "op Ibuprofen"), e => e.UserId == "opadmin");

            Sign("opanalyst", op, 1);
            Sign("opmanager", op, 2);
            var signed = Ops.GetAllSignatures(op.Guid, op.Version);
            // The strings are user name and level. Sorting them makes the check independent of the
            // order of the signatures.
            Assert.Equal(new[] { "opadmin:1", "opanalyst:1", "opmanager:2" }, signed.Select(x => x.UserName + ":" + x.Level).OrderBy(x => x));
            // Procedures are hashed over their AsText form, not over JSON as libraries are. Every
            // signature must verify against that hash.
            var hash = Sha1Key.ComputeHash(OpRecordBase.AsText(Ops.Load(op.Guid, op.Version, false).Op));
            Assert.All(signed, x => Assert.True(Rsa.VerifySignedData(hash, x.SignedHashValue, x.RsaXmlParameters)));
            // A level-2 signature lifts the procedure's SignatureLevel to 2 and logs
            // OperatingProcedureLevelTwoSigned under the manager.
            Assert.Equal(2, Ops.GetAll().Single(x => x.Op.Guid == op.Guid).SignatureLevel);
            Assert.Single(Events(EventAction.OperatingProcedureLevelTwoSigned, "op Ibuprofen"), e => e.UserId == "opmanager");

            var report = Path.Combine(_fixture.Folder, "op.pdf");
            Assert.True(ReportController.Singleton().OperatingProcedureReport(report, op, signed.Select(x => x.ToBaseSignature()).ToList()));
            Assert.All(new[] { "op Ibuprofen", "Verify ibuprofen", "opadmin", "opanalyst", "by opmanager" }, x => Assert.Contains(x, ReportTests.Text(report)[0]));

            // Withdrawal is refused for a routine user, and for a manager with a wrong password.
            Assert.Null(signatures.ValidateUserToWithdrawSignatures(Sha1Key.GuidFromString("opanalyst"), Sha1Key.GetHash(Secure(UserPassword))));
            Assert.Null(signatures.ValidateUserToWithdrawSignatures(Sha1Key.GuidFromString("opmanager"), Sha1Key.GetHash(Secure("wrong"))));
            Ops.WithdrawSignatures("opmanager", "Superseded", "New method", op.Guid, op.Version, Secure(UserPassword), null);
            Assert.Empty(Ops.GetAllSignatures(op.Guid, op.Version));
            // After the withdrawal no signatures remain, the level returns to 0, and one event is
            // logged per removed signature.
            Assert.Equal(0, Ops.GetAll().Single(x => x.Op.Guid == op.Guid).SignatureLevel);
            Assert.Equal(3, Events(EventAction.OperatingProcedureSigWithdraw, "op Ibuprofen").Count);
        }

        [Fact]
        public void ExportedProceduresImportBackWithTheirSignaturesButNotOverALiveOne()
        {
            var op = Save(new OperatingProcedure { Name = "op Sucrose", Description = "Sweet" });
            Sign("opmanager", op, 1);
            var file = Path.Combine(_fixture.Folder, "sucrose.ormp");
            var handler = new RecordHandler();
            // what ExportOp writes after its dialog
            op.LevelOneSignatures = Ops.GetAllSignatures(op.Guid, op.Version).Select(x => x.ToBaseSignature()).ToList();
            Assert.False(handler.Export(op, file, true).IsAnError);

            // Importing while the procedure is still live fails, and the error names it.
            var refused = Ops.InsertOperatingProcedures(Tuple.Create(handler.ImportList<OperatingProcedure>(new[] { file }, true), new ERR(false)));
            Assert.True(refused.Item2.IsAnError);
            Assert.Contains("op Sucrose", refused.Item2.ErrorMessage);

            Assert.True(Ops.WithdrawAllSignatures(op.Guid, 1, "opmanager", "Moving", "To the other site"));
            // Withdrawing the signatures and archiving version 1 leaves no live copy, so the same
            // file is now accepted.
            Assert.True(Ops.Archive(op.Guid, 1));
            var imported = Ops.InsertOperatingProcedures(Tuple.Create(handler.ImportList<OperatingProcedure>(new[] { file }, true), new ERR(false)));

            Assert.False(imported.Item2.IsAnError);
            var live = Ops.GetAll().Single(x => x.Op.Guid == op.Guid);
            Assert.Equal(2, live.Version);
            Assert.Equal("Sweet", live.Op.Description);
            // The import makes version 2 live and restores the manager's signature, so the level
            // is 1 again.
            Assert.Equal("opmanager", Ops.GetAllSignatures(op.Guid, 2).Single().UserName);
            Assert.Equal(1, live.SignatureLevel);
            Assert.Single(Events(EventAction.OperatingProcedureImport, "op Sucrose"));
        }
    }
}
