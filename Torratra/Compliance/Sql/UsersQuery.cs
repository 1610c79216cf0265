/*
 * Manages user records: adds and edits them in committed, flushed transactions on the shared
 * NHibernate session, looks them up by guid or user name, and lists them. The list Get keeps only
 * users with a non-negative GroupId. The two sync filters build on that list, dropping disabled
 * users and the account named admin. The valid-users filter also drops users who must change their
 * password. ToUser maps a stored user onto the User data type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NHibernate.Linq;
using Torratra.Common;
using Torratra.Compliance.ORM.VirtualObjects;
using Torratra.Compliance.SQL;
using Torratra.DataTypes;


namespace Torratra.Compliance.Sql
{
    public class UsersQuery : QueryBase
    {
        private readonly string _logger = "Torratra.Compliance.Sql.UsersQuery";

        internal UsersQuery(IDatabaseConnection dbConnection) : base(dbConnection)
        {
        }

        /// <summary>
        /// Returns true after Save, Commit and Flush all complete. Otherwise it logs the UserName
        /// and returns false.
        /// </summary>
        public bool Add(DbUser user)
        {
            var success = false;

            try
            {
                using (var transaction = Connection.Session.BeginTransaction())
                {
                    Connection.Session.Save(user);
                    transaction.Commit();
                }
                Connection.Session.Flush();

                success = true;
            }
            catch (Exception ex)
            {
                SystemLogger.Exception(_logger, 
                    string.Format("Add failed [{0}]", user.UserName), ex);
            }
            
            return success;
        }

        /// <summary>
        /// Update attaches the passed instance. If another instance with the same id is already in
        /// the session, NHibernate throws and false is returned.
        /// </summary>
        public bool Edit(DbUser user)
        {
            var success = false;

            try
            {
                using (var transaction = Connection.Session.BeginTransaction())
                {
                    Connection.Session.Update(user);
                    transaction.Commit();
                }
                
                Connection.Session.Flush();
                success = true;
            }
            catch (Exception ex)
            {
                SystemLogger.Exception(_logger, 
                    string.Format("Edit failed [{0}]", user.UserName), ex);
            }

            return success;
        }

        /// <summary>
        /// Users with a negative GroupId never appear in this list, so both sync lists exclude them
        /// too. On failure the pre-built empty list is returned.
        /// </summary>
        public List<DbUser> Get()
        {
            var dbUsers = new List<DbUser>();

            try
            {
                return Connection.Session.QueryOver<DbUser>()
                   .Where(x => x.GroupId >= 0).List().ToList();
            }
            catch (Exception ex)
            {
                SystemLogger.Exception(_logger, "Get failed", ex);
            }

            return dbUsers;
        }

        /// <summary>
        /// Returns null when no user has the guid or when the lookup fails.
        /// </summary>
        public DbUser Get(Guid userGuid)
        {
            DbUser dbUser = null;
            
            try
            {
                dbUser = Connection.Session.QueryOver<DbUser>()
                    .Where(x => x.UserId == userGuid).SingleOrDefault();
            }
            catch (Exception ex)
            {
                SystemLogger.Exception(_logger, string.Format("Get failed [{0}]", userGuid), ex);
            }
            
            return dbUser;
        }

        /// <summary>
        /// If two users share the name, SingleOrDefault throws and the catch returns null, the same
        /// result as no match.
        /// </summary>
        public DbUser Get(string UserName)
        {
            DbUser dbUser = null;

            try
            {
                dbUser = Connection.Session.QueryOver<DbUser>()
                    .Where(x => x.UserName == UserName).SingleOrDefault();
            }
            catch (Exception ex)
            {
                SystemLogger.Exception(_logger, string.Format("Get failed [{0}]", UserName), ex);
            }
            
            return dbUser;
        }

        /// <summary>
        /// For example, an enabled user with GroupId 2 and ChangePassword false is included. The
        /// same user with ChangePassword true, or one named admin, is left out.
        /// </summary>
        public List<DbUser> GetSyncValidUsers()
        {
            var dbUsers = Get();
            var user = new List<DbUser>();
            foreach (var u in dbUsers)
            {
                // The GroupId check repeats the filter Get already applied, so it removes nothing
                // further.
                if (u.Enabled && u.GroupId >= 0 && u.UserName != "admin" && !u.ChangePassword) user.Add(u);
            }
            return user;
        }

        /// <summary>
        /// Uses the same filter as GetSyncValidUsers, except that ChangePassword is not checked, so
        /// users who must still change their password are included.
        /// </summary>
        public List<DbUser> GetSyncExpiredPasswordUsers()
        {
            var dbUsers = Get();
            var user = new List<DbUser>();
            foreach (var u in dbUsers)
            {
                if (u.Enabled && u.GroupId >= 0 && u.UserName != "admin")
                    user.Add(u);
            }
            return user;
        }

        /// <summary>
        /// Copies only the user name, full name, group and password, and UserId becomes its string
        /// form. A null dbUser throws a NullReferenceException.
        /// </summary>
        public User ToUser(DbUser dbUser)
        {
            return new User
            {
                UserName = dbUser.UserName,
                FullName = dbUser.FullName,
                GroupId = dbUser.GroupId,
                Password = dbUser.Password,
                UserGuid = dbUser.UserId.ToString()
            };
        }
    }
}
