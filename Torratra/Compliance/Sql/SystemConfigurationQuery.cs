/*
 * Adds, reads and updates SystemConfiguration rows keyed by an integer Id through the shared
 * NHibernate session. Add and Edit each run one Save or Update in its own transaction and report
 * success as a bool, logging the Id on failure. Unlike most of the other query classes, they do
 * not flush after committing. Get returns null when no row matches or the query fails.
 */
using System;
using NHibernate.Linq;
using Torratra.Common;
using Torratra.Compliance.ORM.VirtualObjects;
using Torratra.Compliance.SQL;


namespace Torratra.Compliance.Sql
{
    public class SystemConfigurationQuery : QueryBase
    {
        private readonly string Logger = "Torratra.Compliance.Sql.SystemConfigurationQuery";

        internal SystemConfigurationQuery(IDatabaseConnection dbConnection)
            : base(dbConnection)
        {
        }

        /// <summary>
        /// Save inserts a new configuration. With no separate flush afterwards, the transaction
        /// commit is what writes it to the database here.
        /// </summary>
        public bool Add(SystemConfiguration systemConfiguration)
        {
            var success = false;

            try
            {
                using (var transaction = Connection.Session.BeginTransaction())
                {
                    Connection.Session.Save(systemConfiguration);
                    transaction.Commit();
                }
                success = true;
            }
            catch (Exception ex)
            {
                SystemLogger.Exception(Logger, 
                    string.Format("Add failed [{0}]", systemConfiguration.Id), ex);
            }

            return success;
        }

        /// <summary>
        /// Flushes the session after reading. This pushes any pending changes held by the shared
        /// session, not only ones made through this class.
        /// </summary>
        public SystemConfiguration Get(int id)
        {
            SystemConfiguration dbSystemConfiguration = null;
            
            try
            {
                dbSystemConfiguration = Connection.Session.QueryOver<SystemConfiguration>()
                    .Where(x => x.Id == id).SingleOrDefault();
                Connection.Session.Flush();
            }
            catch (Exception ex)
            {
                SystemLogger.Exception(Logger, string.Format("Get failed [{0}]", id), ex);
            }

            return dbSystemConfiguration;
        }

        /// <summary>
        /// Update attaches the given instance to the session. If a different instance with the same
        /// Id is already loaded, NHibernate throws, the exception is logged and false is returned.
        /// </summary>
        public bool Edit(SystemConfiguration systemConfiguration)
        {
            var success = false;

            try
            {
                using (var transaction = Connection.Session.BeginTransaction())
                {
                    Connection.Session.Update(systemConfiguration);
                    transaction.Commit();
                }
                success = true;
            }
            catch (Exception ex)
            {
                SystemLogger.Exception(Logger, 
                    string.Format("Edit failed [{0}]", systemConfiguration.Id), ex);
            }

            return success;
        }
    }
}
