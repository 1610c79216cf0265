/*
 * Stores and reads VersionInfo rows through the shared NHibernate session. Add saves a new row in
 * its own transaction, and SaveFlush inserts or updates and then flushes through the connection.
 * The two Get overloads fetch one row by VersionId with an HQL query, or list every row. Failures
 * are logged and returned as false, null or an empty list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NHibernate.Linq;
using Torratra.Common;
using Torratra.Compliance.ORM.VirtualObjects;
using Torratra.Compliance.SQL;

namespace Torratra.Compliance.Sql
{
    public class VersionInfoQuery : QueryBase
    {
        private readonly string Logger = "Torratra.Compliance.Sql.VersionInfoQuery";

        internal VersionInfoQuery(IDatabaseConnection dbConnection)
            : base(dbConnection)
        {
        }

        /// <summary>
        /// Save inserts the row, and the commit writes it. No separate flush follows, unlike
        /// SaveFlush.
        /// </summary>
        public bool Add(VersionInfo versionInfo)
        {
            var success = false;

            try
            {
                using (var transaction = Connection.Session.BeginTransaction())
                {
                    Connection.Session.Save(versionInfo);
                    transaction.Commit();
                }

                success = true;
            }
            catch (Exception ex)
            {
                SystemLogger.Exception(Logger,
                    string.Format("Add failed [{0}]", versionInfo.VersionId), ex);
            }

            return success;
        }

        /// <summary>
        /// The id is bound to the named parameter :versionId with SetInt32, not spliced into the
        /// HQL text. UniqueResult returns null for no match and throws when several rows match,
        /// which the catch also turns into null.
        /// </summary>
        public VersionInfo Get(int versionId)
        {
            VersionInfo dbVersion = null;
            try
            {
                var queryOver = Connection.Session.CreateQuery("From VersionInfo where VersionId = :versionId");
                queryOver.SetInt32("versionId", versionId);
                dbVersion = queryOver.UniqueResult<VersionInfo>();
            }
            catch (Exception ex)
            {
                SystemLogger.Exception(Logger, string.Format("Get failed [{0}]", versionId), ex);
            }

            return dbVersion;
        }

        /// <summary>
        /// Returns every row, or the empty list when the query fails.
        /// </summary>
        public List<VersionInfo> Get()
        {
            var versionInfo = new List<VersionInfo>();
            try
            {
                return Connection.Session.QueryOver<VersionInfo>().List().ToList();
            }
            catch (Exception ex)
            {
                SystemLogger.Exception(Logger, "Get failed", ex);
            }
            return versionInfo;
        }

        /// <summary>
        /// SaveOrUpdate inserts when NHibernate treats the entity as unsaved and updates it
        /// otherwise. The flush then goes through Connection.Flush rather than the session
        /// directly.
        /// </summary>
        public bool SaveFlush(VersionInfo versionInfo)
        { 
            var success = false;

            try
            {
                using (var transaction = Connection.Session.BeginTransaction())
                {
                    Connection.Session.SaveOrUpdate(versionInfo);
                    transaction.Commit();
                }
                Connection.Flush();
                success = true;
            }
            catch (Exception ex)
            {
                SystemLogger.Exception(Logger, "SaveFlush failed", ex);
            }
            return success;
        }
    }
}
