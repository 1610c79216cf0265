/*
 * Administers user accounts. It creates users and changes their full name, enabled state, group or
 * administrator details through the users query, then raises OnUserListChanged and, for most
 * changes, adds an audit event naming CurrentUser as the actor. CurrentUser must be set before any
 * of these calls succeeds, since the audit events and the self-edit guards read it. Each method
 * returns false when the user is not found or a guard rejects the change, and in that case nothing
 * is saved or raised.
 */
using System;
using System.Collections.Generic;
using Torratra.Common;
using Torratra.Compliance;
using Torratra.Compliance.ORM.VirtualObjects;
using Torratra.Compliance.Resources;
using Torratra.Compliance.Sql;
using Torratra.DataTypes;

namespace Controllers
{
    public class AdminController
    {
        private readonly UsersQuery _usersQuery;
        private readonly EventController _eventController;
        public AdminController(UsersQuery usersQuery, EventController eventController)
        {
            _usersQuery = usersQuery;
            _eventController = eventController;
        }

        public event EventHandler<EventArgs> OnUserListChanged;
        /// <summary>
        /// The acting user. Its name is written into every audit event, and its id stops it from
        /// disabling or regrouping its own account.
        /// </summary>
        internal DbUser CurrentUser { get; set; }

        public void FireOnUserListChanged()
        {
            OnUserListChanged?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// Trims the user name and full name, and flags the new account to change its password. The
        /// account is saved only when the name passes Rules.ValidateUserName and GetUser finds no
        /// existing user with the new account's id. The listener notification and the audit event
        /// follow only a successful Add.
        /// </summary>
        public bool CreateUser(string userName, string fullName, string password, int group)
        {
            var retVal = false;
            userName = userName.Trim();
            fullName = fullName.Trim();
            var user = new DbUser(userName, fullName, password, group) { ChangePassword = true };
            if (Rules.ValidateUserName(user.UserName) && GetUser(user.UserId) == null)
            {
                // Seeds the recent-password history with the initial password before the record is
                // stored.
                user.RecentPasswords = new[] { password };
                if (_usersQuery.Add(user))
                {
                    FireOnUserListChanged();
                    // The message casts the stored group id to UserGroups so that AsString can
                    // render the group's display text.
                    var ev = new DbEvents(
                        EventType.UserAccount, 
                        EventAction.UserAccountCreated, 
                        CurrentUser.UserName, 
                        string.Empty, 
                        string.Format(ControllerStrings.CreateUserDb, user.UserName, user.FullName, ((UserGroups)user.GroupId).AsString()));
                    _eventController.Add(ev);
                    retVal = true;
                }
            }

            return retVal;
        }

        /// <summary>
        /// A null or empty full name leaves the record untouched and returns false. Unlike
        /// CreateUser, this method does not trim the name. The old name is captured before it is
        /// overwritten so that the audit text can show both values.
        /// </summary>
        public bool ChangeUserFullName(Guid userGuid, string fullName)
        {
            var retVal = false;
            var queryUser = GetUser(userGuid);
            if (queryUser != null && !string.IsNullOrEmpty(fullName))
            {
                var oldFullName = queryUser.FullName;
                queryUser.FullName = fullName;
                _usersQuery.Edit(queryUser);
                retVal = true;
                FireOnUserListChanged();
                var ev = new DbEvents(
                    EventType.UserAccount,
                    EventAction.UserAccountModified,
                    CurrentUser.UserName,
                    string.Empty,
                    string.Format(ControllerStrings.FullNameChangdDb, queryUser.UserName, oldFullName, fullName));
                _eventController.Add(ev);
            }

            return retVal;
        }

        public bool ChangeUserEnabledState(Guid userGuid, bool enabled)
        {
            var retVal = false;
            var queryUser = GetUser(userGuid);
            // The acting user cannot change their own enabled state; this guard compares ids.
            if (queryUser != null && queryUser.UserId != this.CurrentUser.UserId)
            {
                queryUser.Enabled = enabled;
                // Enabling a user also zeroes the failed-password counter, so earlier failures do
                // not carry over into the re-enabled account.
                if (enabled)
                {
                    queryUser.PasswordFailCount = 0;
                }
                _usersQuery.Edit(queryUser);
                retVal = true;
                FireOnUserListChanged();
                var result = enabled
                    ? string.Format(ControllerStrings.UserEnabledDb, queryUser.UserName)
                    : string.Format(ControllerStrings.UserDisabledDb, queryUser.UserName);
                var ev = new DbEvents(
                    EventType.UserAccount,
                    EventAction.UserAccountModified,
                    CurrentUser.UserName,
                    string.Empty,
                    result);
                _eventController.Add(ev);
            }

            return retVal;
        }

        public bool ChangeUserGroup(Guid userGuid, int group)
        {
            var retVal = false;
            var queryUser = GetUser(userGuid);
            // The same self-edit guard as ChangeUserEnabledState: an administrator cannot move
            // their own account to another group.
            if (queryUser != null && queryUser.UserId != this.CurrentUser.UserId)
            {
                // The previous group is kept so that the audit text can show the group change from
                // old to new.
                var prevGroup = queryUser.GroupId;
                queryUser.GroupId = group;
                _usersQuery.Edit(queryUser);
                retVal = true;
                FireOnUserListChanged();
                var ev = new DbEvents(
                    EventType.UserAccount,
                    EventAction.UserAccountModified,
                    CurrentUser.UserName,
                    string.Empty,
                    string.Format(ControllerStrings.GroupChangedDb, queryUser.UserName, ((UserGroups)prevGroup).AsString(), ((UserGroups)group).AsString()));
                _eventController.Add(ev);
            }

            return retVal;
        }

        /// <summary>
        /// Applies only to users already in the Administrator group. An empty full name keeps the
        /// old one. The password changes only when both password arguments are non-null and
        /// oldPassword equals the stored password exactly; that change also stamps PasswordChanged
        /// with the current Unix time. Unlike the other edits, this method adds no audit event.
        /// </summary>
        public bool EditAdministrator(Guid userGuid, string fullName, string oldPassword, string newPassword, int group, bool enabled)
        {
            var retVal = false;
            var queryUser = GetUser(userGuid);
            if (queryUser != null && queryUser.GroupId == (int)UserGroups.Administrator)
            {
                if (!string.IsNullOrEmpty(fullName))
                {
                    queryUser.FullName = fullName;
                }
                if (oldPassword != null && newPassword != null && oldPassword == queryUser.Password)
                {
                    queryUser.Password = newPassword;
                    queryUser.PasswordChanged = new GlobalDateTime(true).UnixTime;
                }

                // Group and enabled state are left unchanged when editing oneself. This guard
                // compares user names, while the other methods compare ids.
                if (queryUser.UserName != this.CurrentUser.UserName)
                {
                    queryUser.GroupId = group;
                    queryUser.Enabled = enabled;
                }

                _usersQuery.Edit(queryUser);
                retVal = true;
                FireOnUserListChanged();
            }

            return retVal;
        }

        public DbUser GetUser(Guid userGuid)
        {
            return _usersQuery.Get(userGuid);
        }

        public List<DbUser> AllUsers()
        {
            return _usersQuery.Get();
        }
    }
}
