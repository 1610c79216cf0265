/*
 * Changes a stored user's password and records an event for the change. It looks the user up by
 * guid, updates the password fields, appends the new password to a history capped at five entries,
 * logs an event in CurrentUser's name and saves the user through UsersQuery.Edit. CurrentUser must
 * be set before the call, because its UserName is read.
 */
using Torratra.Common;
using Torratra.Compliance.ORM.VirtualObjects;
using Torratra.Compliance.Sql;
using Torratra.DataTypes;
using System;
using System.Linq;

namespace Controllers
{
    public class RoutineUserController
    {
        private readonly UsersQuery _usersQuery;
        private readonly EventController _eventController;
        /// <summary>
        /// Used only as the event's author name, so a null value throws when a matching user is
        /// found.
        /// </summary>
        internal DbUser CurrentUser { get; set; }

        //============================================================================================
        /// <summary>
        /// constructor
        /// </summary>
        //============================================================================================
        public RoutineUserController(UsersQuery usersQuery
                                    , EventController eventController
                                  )
        {
            _usersQuery = usersQuery;
            _eventController = eventController;
        }


        //============================================================================================
        /// <summary>
        /// Возвращает признак того, был ли изменён пароль
        /// </summary>
        //============================================================================================
        public bool ChangeUserPassword(Guid userGuid, string newPassword, bool forcePasswordChange)
        {
            // Stays false only when no user matches the guid.
            var result = false;

            var user = _usersQuery.Get(userGuid);

            if (user != null)
            {
                // A null or empty password leaves the stored fields unchanged, but the event is
                // still logged, the user saved and true returned.
                if (!String.IsNullOrEmpty(newPassword))
                {
                    user.Password = newPassword;
                    user.PasswordChanged = new GlobalDateTime(true).UnixTime;
                    user.PasswordFailCount = 0;
                    user.ChangePassword = forcePasswordChange;

                    var resultPasswords = user.RecentPasswords.ToList();

                    // With five entries, the oldest at index 0 is dropped before appending, so the
                    // count stays five; with three entries it grows to four.
                    if (resultPasswords.Count == 5)
                    {
                        resultPasswords.RemoveAt(0); // Если 5 паролей уже добавлено, то удаляем первый пароль
                        resultPasswords.Add(newPassword);
                    }
                    else
                    {
                        resultPasswords.Add(newPassword);
                    }

                    user.RecentPasswords = resultPasswords.ToArray();
                }

                // The event is added before Edit saves the user.
                _eventController.Add(new DbEvents(EventType.System, EventAction.PasswordChanged, CurrentUser.UserName, string.Empty, String.Format(ControllerStrings.PasswordChanged, user.UserName)));

                _usersQuery.Edit(user);

                result = true;
            }

            return result;
        }
    }
}
