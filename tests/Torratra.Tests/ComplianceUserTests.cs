/*
 * Exercises user administration and the password policy against one ComplianceFixture that xUnit
 * shares across the Compliance collection, so users, policies and audit events made by one test
 * remain for the others. Each test logs in through the fixture, drives UsersController or the
 * system configuration controller, and then checks both the controller state and the audit trail
 * read back through the Events helper. Policy changes are undone in finally blocks because later
 * tests run under the same stored configuration. Event counts are taken as differences or filtered
 * by their details, because events from earlier tests may already be stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Controllers;
using Torratra.Common;
using Torratra.Compliance.Resources;
using Torratra.Compliance.ORM.VirtualObjects;
using Torratra.DataTypes;
using Xunit;
using static Torratra.Tests.ComplianceFixture;

namespace Torratra.Tests
{
    /// <summary>
    /// Login, passwords, user administration and the password policy through the UsersController the start creates.
    /// </summary>
    [Collection("Compliance")]
    public sealed class ComplianceUserTests
    {
        /// <summary>
        /// Injected once by xUnit for the whole collection; every test here reaches the same
        /// database and controllers through it.
        /// </summary>
        private readonly ComplianceFixture _fixture;

        public ComplianceUserTests(ComplianceFixture fixture)
        {
            _fixture = fixture;
        }

        private UsersController Users => _fixture.Users;

        /// <summary>
        /// Reloads every stored event through GetAll and asserts that the load succeeded. It then
        /// keeps those events whose UserId equals the given user name and whose action matches, so
        /// the result also holds events that earlier tests left for that name.
        /// </summary>
        private List<DbEvents> Events(string userName, EventAction action)
        {
            Assert.True(_fixture.Compliance.EventController.GetAll());
            return _fixture.Compliance.EventController.DbEvents.Where(e => e.UserId == userName && e.Action == action).ToList();
        }

        [Fact]
        public void SeededAdminLogsInWithTheControllersAndLogsOff()
        {
            // Counts ControllersInitialzed raises so the test can prove that one login initializes
            // the controllers exactly once.
            var initialized = 0;
            _fixture.Compliance.ControllersInitialzed.Event += (s, e) => initialized++;

            Assert.True(_fixture.LogIn("admin", AdminPassword));

            Assert.Equal("admin", _fixture.Compliance.CurrentUser.UserName);
            Assert.NotNull(Users.Admin);
            Assert.NotNull(Users.LabManager); // the administrator has the library, training set and procedure pages
            Assert.NotNull(_fixture.Compliance.OpController);
            Assert.NotNull(_fixture.Compliance.LibraryController);
            Assert.Equal(1, initialized);
            Assert.NotEmpty(Events("admin", EventAction.LoginSucceded));

            // Taken before logging off so that the check below asserts exactly one new LogOut
            // event, whatever earlier tests already stored for admin.
            var logouts = Events("admin", EventAction.LogOut).Count;
            Users.Logoff(false);
            Assert.Null(_fixture.Compliance.CurrentUser);
            Assert.Null(Users.Admin);
            // Logging off drops the per-user controllers as well as the current user.
            Assert.Null(_fixture.Compliance.OpController);
            Assert.Equal(logouts + 1, Events("admin", EventAction.LogOut).Count);
        }

        [Fact]
        public void WrongPasswordsLockTheAccountAtTheLimitAndDisabledOrUnknownUsersAreRefused()
        {
            _fixture.CreateUser("locky", UserGroups.RoutineUser);
            // Logs off first so that no session is open while the wrong passwords are tried.
            Users.Logoff(false);
            // The loop stops one short of the limit. With a limit of 3, attempts 1 and 2 leave
            // PasswordFailCount at 1 and 2 with the account still enabled, and the third failure
            // below disables it.
            var limit = _fixture.Compliance.SystemConfigurationController.PasswordConfiguration.LoginAttempts;

            for (var attempt = 1; attempt < limit; attempt++)
            {
                Assert.False(_fixture.LogIn("locky", "wrong"));
                Assert.Equal(attempt, Users.GetUser("locky").PasswordFailCount);
                Assert.True(Users.GetUser("locky").Enabled);
            }
            Assert.False(_fixture.LogIn("locky", "wrong"));

            Assert.False(Users.GetUser("locky").Enabled);
            Assert.Single(Events("locky", EventAction.UserDisabled));
            // Every failed attempt is logged, including the one that disabled the account, so the
            // count equals the limit.
            Assert.Equal(limit, Events("locky", EventAction.IncorrectPassword).Count);
            // Once the account is disabled, even the correct password is refused and no user
            // becomes current.
            Assert.False(_fixture.LogIn("locky", UserPassword));
            Assert.Null(_fixture.Compliance.CurrentUser);
            // An unknown name and the name system are refused with the same password.
            Assert.False(_fixture.LogIn("nobody", UserPassword));
            Assert.False(_fixture.LogIn("system", UserPassword));
        }

        [Fact]
        public void ForcedOrExpiredPasswordsRaiseThePasswordExpiredEvent()
        {
            var expired = 0;
            Users.PasswordExpiredEvent.Event += (s, e) => expired++;
            Assert.True(_fixture.LogIn("admin", AdminPassword));
            // Created directly through the admin controller rather than the fixture helper, whose
            // users (see aging below) log in without raising the event; this user's first login
            // below must raise PasswordExpiredEvent.
            Assert.True(Users.Admin.CreateUser("forced", "Forced User", Sha1Key.GetHash(UserPassword), (int)UserGroups.RoutineUser));
            Assert.Equal(0, expired);

            Assert.True(_fixture.LogIn("forced", UserPassword));
            Assert.Equal(1, expired);
            // A routine user gets no laboratory-manager controller.
            Assert.Null(Users.LabManager);

            _fixture.CreateUser("aging", UserGroups.RoutineUser);
            Assert.Equal(1, expired);
            var configuration = _fixture.Compliance.SystemConfigurationController;
            var policy = configuration.GetPasswordConfiguration();
            policy.PasswordExpirationEnforced = true;
            policy.PasswordExpirationTimeSpan = TimeSpan.FromDays(30);
            Assert.True(configuration.SetPasswordConfiguration(policy));
            var user = Users.GetUser("aging");
            // PasswordChanged holds seconds. Moving it back 31 days (2,678,400 s) puts the last
            // change one day past the 30-day expiry just set, and Edit writes that value straight
            // to the database.
            user.PasswordChanged -= (long)TimeSpan.FromDays(31).TotalSeconds;
            Assert.True(_fixture.Compliance.Database.UsersQuery.Edit(user));
            try
            {
                // The login still succeeds; the expiry is reported through the event and through a
                // single PasswordExpired audit entry.
                Assert.True(_fixture.LogIn("aging", UserPassword));
                Assert.Equal(2, expired);
                Assert.Single(Events("aging", EventAction.PasswordExpired));
            }
            finally
            {
                // Restores the shared policy so that later logins in the collection are not
                // treated as expired.
                policy.PasswordExpirationEnforced = false;
                configuration.SetPasswordConfiguration(policy);
            }
        }

        [Fact]
        public void PasswordChangesFollowTheRulesAndRefuseTheLastFive()
        {
            _fixture.CreateUser("changer", UserGroups.RoutineUser);
            var configuration = _fixture.Compliance.SystemConfigurationController;
            var policy = configuration.GetPasswordConfiguration();
            policy.RequiredPasswordLength = 8;
            policy.SpecialCharactersEnforced = true;
            Assert.True(configuration.SetPasswordConfiguration(policy));
            var current = UserPassword;
            // ChangePassword returns string.Empty on success and a message otherwise. By default
            // the confirmation repeats the new password and the old password is whatever current
            // holds, so current must be updated after each success.
            string Change(string next, string old = null, string confirm = null) =>
                Users.ChangePassword(Users.GetUser("changer"), Secure(next), Secure(confirm ?? next), Secure(old ?? current), false);

            // Refused for being shorter than the 8 characters just required.
            Assert.NotEqual(string.Empty, Change("Ab#1"));
            // Long enough, but it has no special character.
            Assert.NotEqual(string.Empty, Change("Abcdefgh12"));
            // The confirmation differs from the new password.
            Assert.NotEqual(string.Empty, Change("Abcdefg#12", confirm: "Abcdefg#13"));
            Assert.Equal(ComplianceWpfStrings.InvalidCredentials, Change("Abcdefg#12", old: "wrong")); // the change-password view model tells this one apart
            // Refused because it is the password in use.
            Assert.NotEqual(string.Empty, Change(UserPassword));
            // Four successful changes leave a history of UserPassword plus Second#1 to Second#4,
            // five entries, so UserPassword is still refused next. After Second#5 the oldest entry
            // drops out and UserPassword is accepted again.
            for (var n = 1; n <= 4; n++)
            {
                Assert.Equal(string.Empty, Change("Second#" + n));
                current = "Second#" + n;
            }
            Assert.NotEqual(string.Empty, Change(UserPassword));
            Assert.Equal(string.Empty, Change("Second#5"));
            current = "Second#5";
            Assert.Equal(string.Empty, Change(UserPassword));

            // With special characters no longer required, a 10-character password without one
            // passes.
            policy.SpecialCharactersEnforced = false;
            Assert.True(configuration.SetPasswordConfiguration(policy));
            current = UserPassword;
            Assert.Equal(string.Empty, Change("Abcdefgh12"));
            Assert.True(_fixture.LogIn("changer", "Abcdefgh12"));
            // A successful change clears the user's ChangePassword flag.
            Assert.False(Users.GetUser("changer").ChangePassword);
            Assert.NotEmpty(Events("changer", EventAction.PasswordChanged));
        }

        [Fact]
        public void AdministratorManagesUsersButNotHisOwnStateOrGroup()
        {
            Assert.True(_fixture.LogIn("admin", AdminPassword));
            var admin = Users.Admin;
            var changed = 0;
            // Counts list-change notifications. The duplicate creation below fails and adds none,
            // so create, rename, regroup, disable and enable give 5.
            Users.UserListChanged.Event += (s, e) => changed++;

            // The padded name is stored trimmed, which is why creating managed again is refused as
            // a duplicate.
            Assert.True(admin.CreateUser(" managed ", "Managed User", Sha1Key.GetHash(UserPassword), (int)UserGroups.RoutineUser));
            Assert.False(admin.CreateUser("managed", "Again", Sha1Key.GetHash(UserPassword), (int)UserGroups.RoutineUser));
            var id = Users.GetUser("managed").UserId;
            Assert.True(admin.ChangeUserFullName(id, "Renamed User"));
            Assert.True(admin.ChangeUserGroup(id, (int)UserGroups.LaboratoryManager));
            Assert.True(admin.ChangeUserEnabledState(id, false));

            var user = Users.GetUser(id);
            Assert.Equal("Renamed User", user.FullName);
            Assert.Equal((int)UserGroups.LaboratoryManager, user.GroupId);
            Assert.False(user.Enabled);
            Assert.True(admin.ChangeUserEnabledState(id, true));
            Assert.True(Users.GetUser(id).Enabled);
            Assert.Contains(admin.AllUsers(), u => u.UserName == "managed");
            Assert.Equal(5, changed);
            // Rename, group change, disable and enable each log one UserAccountModified event
            // naming the user; creation is logged separately as UserAccountCreated.
            Assert.Equal(4, Events("admin", EventAction.UserAccountModified).Count(e => e.Details.Contains("managed")));
            Assert.Contains(Events("admin", EventAction.UserAccountCreated), e => e.Details.Contains("managed"));

            var self = _fixture.Compliance.CurrentUser.UserId;
            // The administrator cannot disable or demote the account that is logged in, and both
            // refusals leave that account unchanged.
            Assert.False(admin.ChangeUserEnabledState(self, false));
            Assert.False(admin.ChangeUserGroup(self, (int)UserGroups.RoutineUser));
            Assert.True(Users.GetUser(self).Enabled);
            Assert.Equal((int)UserGroups.Administrator, Users.GetUser(self).GroupId);

            // managed now belongs to LaboratoryManager, so its login yields the lab manager
            // controller and no administrator controller.
            Assert.True(_fixture.LogIn("managed", UserPassword));
            Assert.Null(Users.Admin);
            Assert.NotNull(Users.LabManager);
        }

        [Fact]
        public void PoliciesAreSavedAndTheAutoLogoutTimerFiresOnce()
        {
            var configuration = _fixture.Compliance.SystemConfigurationController;
            // Signature reasons follow the same get, modify and set pattern as the password
            // policy, and are read back to prove they were stored.
            var signatures = configuration.GetSignatureConfiguration();
            signatures.Reasons.Add("Reviewed by QA");
            Assert.True(configuration.SetSignatureConfiguration(signatures));
            Assert.Contains("Reviewed by QA", configuration.GetSignatureConfiguration().Reasons);

            _fixture.CreateUser("idle", UserGroups.RoutineUser);
            Users.Logoff(false);
            var policy = configuration.GetPasswordConfiguration();
            policy.AutomaticLogoutEnabled = true;
            // A 300 ms timeout keeps the test short; the flag is read back to confirm the policy
            // was stored before the login.
            policy.AutomaticLogoutTime = TimeSpan.FromMilliseconds(300);
            Assert.True(configuration.SetPasswordConfiguration(policy));
            Assert.True(configuration.GetPasswordConfiguration().AutomaticLogoutEnabled);
            var autoLogouts = 0;
            // Interlocked keeps the count correct if the event is raised on another thread.
            Users.AutoLogoutEvent.Event += (s, e) => Interlocked.Increment(ref autoLogouts);
            try
            {
                Assert.True(_fixture.LogIn("idle", UserPassword));
                // Five ResetTimer calls, as user activity would make, come before the wait; the
                // assertions below still expect one auto logout only.
                for (var activity = 0; activity < 5; activity++)
                {
                    configuration.ResetTimer();
                }
                // Polls for up to 10 s for the timer to log the user off, then waits another 500
                // ms, longer than the timeout, so that a second firing would show in the count.
                var deadline = DateTime.UtcNow.AddSeconds(10);
                while (_fixture.Compliance.CurrentUser != null && DateTime.UtcNow < deadline)
                {
                    Thread.Sleep(50);
                }
                Thread.Sleep(500);

                Assert.Null(_fixture.Compliance.CurrentUser);
                Assert.Equal(1, autoLogouts);
                Assert.Single(Events("idle", EventAction.AutoLogout));
            }
            finally
            {
                // Turned off again so that later tests are not logged off by the timer.
                policy.AutomaticLogoutEnabled = false;
                configuration.SetPasswordConfiguration(policy);
            }
        }
    }
}
