using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security;
using System.Windows.Threading;
using Torratra.Common;
using Torratra.Compliance;
using Torratra.Compliance.ORM.VirtualObjects;
using Torratra.Compliance.Resources;
using Torratra.Compliance.Sql;
using Torratra.DataTypes;

namespace Controllers
{
    /// <summary>
    /// Logs users in and out under the password configuration, changes passwords, and gives the users the device syncs.
    /// </summary>
    public class UsersController
    {
        private readonly UsersQuery _usersQuery;
        private readonly EventController _eventController;
        private readonly SystemConfigurationController _systemConfigurationController;

        /// <summary>
        /// The user logged in; null when nobody is.
        /// </summary>
        internal DbUser _currentUser;

        public UsersController(UsersQuery usersQuery, EventController eventController,
            SystemConfigurationController systemConfigurationController)
        {
            _usersQuery = usersQuery;
            _eventController = eventController;
            _systemConfigurationController = systemConfigurationController;
            // The inactivity timer reports through this event, so every instance logs out
            // automatically once the timer elapses.
            _systemConfigurationController.TimerEvent += LogoutTimeElapsed;
        }

        public ThreadedEvent<EventArgs> LoginEvent { get; } = new ThreadedEvent<EventArgs>();

        public ThreadedEvent<EventArgs> LogoutEvent { get; } = new ThreadedEvent<EventArgs>();

        public ThreadedEvent<EventArgs> SuccessfulLogin { get; } = new ThreadedEvent<EventArgs>();

        /// <summary>
        /// Raised after a login when the user must change the password (forced, or expired).
        /// </summary>
        public ThreadedEvent<EventArgs> PasswordExpiredEvent { get; } = new ThreadedEvent<EventArgs>();

        public ThreadedEvent<EventArgs> AutoLogoutEvent { get; } = new ThreadedEvent<EventArgs>();

        public ThreadedEvent<EventArgs> UserListChanged { get; } = new ThreadedEvent<EventArgs>();

        /// <summary>
        /// Sets the UI thread's dispatcher, on which an automatic logout runs.
        /// </summary>
        public Dispatcher UiDispatcher { get; set; }

        /// <summary>
        /// Gets the user administration; null unless an administrator is logged in.
        /// </summary>
        public AdminController Admin { get; private set; }

        /// <summary>
        /// Gets the laboratory manager's rights; null unless a laboratory manager or an administrator is logged in.
        /// </summary>
        public RoutineUserController LabManager { get; private set; }

        /// <summary>
        /// Gets what every user logged in may do; null when nobody is.
        /// </summary>
        public RoutineUserController RoutineUser { get; private set; }

        public bool UserLogin(Guid userId, string userName, SecureString password)
        {
            var user = _usersQuery.Get(userId);
            // A negative group is treated like a missing user. Both get the same unknown-user
            // text, while a disabled user is named in the event.
            if (user == null || user.GroupId < 0 || !user.Enabled)
            {
                AddEvent(EventAction.LoginFailed, userName,
                    user == null || user.GroupId < 0 ? ControllerStrings.UnknownUser : string.Format(ControllerStrings.UserDisabledDb, userName));
                return false;
            }

            // On a wrong password the failure count is saved even when the account stays enabled,
            // so the count carries over between logins. With LoginAttempts at 3, the third wrong
            // password in a row disables the user. With 0, the first one does.
            if (!Rules.PasswordEquality(password, user.Password))
            {
                user.PasswordFailCount++;
                AddEvent(EventAction.IncorrectPassword, user.UserName, ControllerStrings.InvalidCredentials);
                if (user.PasswordFailCount >= _systemConfigurationController.PasswordConfiguration.LoginAttempts)
                {
                    user.Enabled = false;
                    AddEvent(EventAction.UserDisabled, user.UserName, string.Format(ControllerStrings.UserDisabledDb, user.UserName));
                }
                _usersQuery.Edit(user);
                return false;
            }

            // Clearing the count on success means only consecutive failures lead to disabling.
            user.PasswordFailCount = 0;
            user.LastLogin = new GlobalDateTime(true).UnixTime;
            _usersQuery.Edit(user);

            _currentUser = user;
            RoutineUser = new RoutineUserController(_usersQuery, _eventController) { CurrentUser = user };
            // Groups numbered at or below LaboratoryManager get the manager rights. They share the
            // same instance as RoutineUser rather than a second controller.
            LabManager = user.GroupId <= (int)UserGroups.LaboratoryManager ? RoutineUser : null;
            // A login without a logoff in between replaces the earlier user. Clearing Admin first
            // keeps a previous administrator's controller from surviving a non-administrator
            // login.
            Admin = null;
            if (user.GroupId == (int)UserGroups.Administrator)
            {
                Admin = new AdminController(_usersQuery, _eventController) { CurrentUser = user };
                Admin.OnUserListChanged += (sender, e) => UserListChanged.Raise();
            }

            // The timer is reset only after the user is stored, because an elapsed timer logs out
            // whoever is current.
            _systemConfigurationController.UserLoggedIn = true;
            _systemConfigurationController.ResetTimer();
            AddEvent(EventAction.LoginSucceded, user.UserName, user.FullName);
            LoginEvent.Raise();

            // This check runs after LoginEvent, so the user is already logged in when
            // PasswordExpiredEvent is raised, and the method still returns true.
            if (user.ChangePassword || IsPasswordExpired(user))
            {
                AddEvent(EventAction.PasswordExpired, user.UserName, user.FullName);
                PasswordExpiredEvent.Raise();
            }

            return true;
        }

        /// <param name="automatic">the inactivity timer logs the user out</param>
        /// <param name="forced">the user is logged out without choosing to (an unchanged expired password, closing)</param>
        public void Logoff(bool automatic, bool forced = false)
        {
            // Nothing is logged when nobody is logged in, so a late timer tick or a repeated call
            // adds no event.
            if (_currentUser == null)
            {
                return;
            }

            // If both flags are set, automatic wins over forced.
            AddEvent(automatic ? EventAction.AutoLogout : forced ? EventAction.ForcedLogout : EventAction.LogOut,
                _currentUser.UserName, _currentUser.FullName);
            _systemConfigurationController.UserLoggedIn = false;
            // The timer is stopped so no automatic logout fires for a user who has already gone.
            _systemConfigurationController.StopTimer();
            // The state is cleared before LogoutEvent, so its handlers already see nobody logged
            // in.
            _currentUser = null;
            Admin = null;
            LabManager = null;
            RoutineUser = null;
            LogoutEvent.Raise();
        }

        /// <summary>
        /// Changes a user's password; returns why it was refused, or an empty text.
        /// </summary>
        /// <param name="oldPassword">the user's own password, asked when users change their own; null otherwise</param>
        /// <param name="forcePasswordChange">the user must change the new password at the next login</param>
        public string ChangePassword(DbUser user, SecureString newPassword, SecureString confirmPassword, SecureString oldPassword,
            bool forcePasswordChange)
        {
            // The checks run in a fixed order: account state, old password, confirmation, rules,
            // then reuse. Only the first failure is reported.
            if (user == null || !user.Enabled)
            {
                return ComplianceWpfStrings.Disabled;
            }

            // A null old password skips this check entirely.
            if (oldPassword != null && !Rules.PasswordEquality(oldPassword, user.Password))
            {
                return ComplianceWpfStrings.InvalidCredentials;
            }

            if (!Rules.PasswordEquality(newPassword, confirmPassword))
            {
                return ComplianceWpfStrings.PasswordsDoNotMatch;
            }

            var invalid = IsPasswordValid(newPassword);
            if (!string.IsNullOrEmpty(invalid))
            {
                return invalid;
            }

            // Reuse is detected by comparing hashes, so RecentPasswords must hold hashes made by
            // the same Sha1Key.GetHash.
            var hash = Sha1Key.GetHash(newPassword);
            if (user.RecentPasswords.Contains(hash))
            {
                return ComplianceWpfStrings.PasswordRecentlyUsed;
            }

            // When someone is logged in, that user's controller makes the change. Otherwise a
            // controller is built for the target user.
            var changer = RoutineUser ?? new RoutineUserController(_usersQuery, _eventController) { CurrentUser = user };
            // A refusal from the store is reported with the invalid-credentials text.
            return changer.ChangeUserPassword(user.UserId, hash, forcePasswordChange) ? string.Empty : ComplianceWpfStrings.InvalidCredentials;
        }

        /// <summary>
        /// Checks a new password against the password configuration; returns what is wrong, or an empty text.
        /// </summary>
        public string IsPasswordValid(SecureString password)
        {
            var text = Plain(password);
            var configuration = _systemConfigurationController.PasswordConfiguration;
            // Both limits are inclusive. With RequiredPasswordLength 8, lengths from 8 up to
            // MaximumPasswordLength pass.
            if (text.Length < configuration.RequiredPasswordLength || text.Length > Rules.MaximumPasswordLength)
            {
                return string.Format("{0}: {1} - {2}", ComplianceWpfStrings.PasswordLength, configuration.RequiredPasswordLength,
                    Rules.MaximumPasswordLength);
            }

            // The password needs at least one character that is neither a letter nor a digit.
            // "abc12345" fails and "abc1234!" passes.
            if (configuration.SpecialCharactersEnforced && text.All(char.IsLetterOrDigit))
            {
                return ComplianceWpfStrings.SpecialCharacterRequired;
            }

            return string.Empty;
        }

        public DbUser GetUser(Guid userId)
        {
            return _usersQuery.Get(userId);
        }

        public DbUser GetUser(string userName)
        {
            return _usersQuery.Get(userName);
        }

        /// <summary>
        /// Disables a user whom the device disabled.
        /// </summary>
        public void SyncDisableUser(Guid userId)
        {
            var user = _usersQuery.Get(userId);
            // Only an enabled user is changed, so syncing the same user again writes no second
            // event.
            if (user != null && user.Enabled)
            {
                user.Enabled = false;
                _usersQuery.Edit(user);
                // The event is credited to the logged-in user when there is one, otherwise to the
                // disabled user.
                AddEvent(EventAction.UserDisabled, _currentUser?.UserName ?? user.UserName, string.Format(ControllerStrings.UserDisabledDb, user.UserName));
            }
        }

        /// <summary>
        /// Gets the users who may be put on a device: enabled, not the administrator, with a current password.
        /// </summary>
        public List<User> GetSyncValidUsers()
        {
            // Expiry depends on the current time and the configuration, so it is filtered here
            // after the query rather than in it.
            return _usersQuery.GetSyncValidUsers().Where(u => !IsPasswordExpired(u)).Select(_usersQuery.ToUser).ToList();
        }

        /// <summary>
        /// Gets the users kept off a device because they must change their password first.
        /// </summary>
        public List<DbUser> GetSyncExpiredPasswordUsers()
        {
            // Users from the query are kept only if they are flagged to change their password or
            // it has expired by now.
            return _usersQuery.GetSyncExpiredPasswordUsers().Where(u => u.ChangePassword || IsPasswordExpired(u)).ToList();
        }

        public List<DbUser> GetSyncDisabledUsers()
        {
            // All users are loaded and the disabled ones are picked in memory.
            return _usersQuery.Get().Where(u => !u.Enabled).ToList();
        }

        private bool IsPasswordExpired(DbUser user)
        {
            var configuration = _systemConfigurationController.PasswordConfiguration;
            // This compares seconds since the last change. With a 90-day span (7,776,000 s), a
            // password changed 7,776,001 s ago has expired, and one changed exactly 7,776,000 s
            // ago has not. If expiry is not enforced, no password expires.
            return configuration.PasswordExpirationEnforced &&
                   new GlobalDateTime(true).UnixTime - user.PasswordChanged > configuration.PasswordExpirationTimeSpan.TotalSeconds;
        }

        private void LogoutTimeElapsed(object sender, EventArgs e)
        {
            // Without a dispatcher the logout runs on the timer's own thread.
            if (UiDispatcher == null)
            {
                AutomaticLogoff();
            }
            else
            {
                OnUiThread(AutomaticLogoff);
            }
        }

        private void OnUiThread(Action action)
        {
            // Invoke blocks until the UI thread has run the logout, so the logout handlers run on
            // the UI thread.
            UiDispatcher.Invoke(action);
        }

        private void AutomaticLogoff()
        {
            // This is raised before Logoff, while the user is still current.
            AutoLogoutEvent.Raise();
            Logoff(true);
        }

        private void AddEvent(EventAction action, string userName, string details)
        {
            _eventController.Add(new DbEvents(EventType.UserAccount, action, userName, string.Empty, details));
        }

        private static string Plain(SecureString secure)
        {
            // The text is copied into unmanaged memory. The finally block zeroes that copy before
            // freeing it, even if the conversion throws.
            var pointer = Marshal.SecureStringToGlobalAllocUnicode(secure);
            try
            {
                return Marshal.PtrToStringUni(pointer) ?? string.Empty;
            }
            finally
            {
                Marshal.ZeroFreeGlobalAllocUnicode(pointer);
            }
        }
    }
}
