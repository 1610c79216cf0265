/*
 * Reads and writes audit version rows through the NHibernate session of the connection passed to
 * the base class. GetAll loads every DbAuditVersions row. Add inserts one row and Edit updates
 * one, each in its own transaction that is committed before the session is flushed. No method lets
 * an exception escape: failures are logged under the Logger name and returned as an empty list or
 * false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Torratra.Common;
using Torratra.Compliance.ORM.VirtualObjects;

namespace Torratra.Compliance.SQL
{
    public class AuditVersionsQuery : QueryBase
    {
        private readonly string Logger = "Torratra.Compliance.Sql.AudiVersionsQuery";

        internal AuditVersionsQuery(IDatabaseConnection dbConnection)
            : base(dbConnection)
        {

        }

        public List<DbAuditVersions> GetAll()
        {
            List<DbAuditVersions> auditVersionsVirtualObject = null;
            try
            {
                // QueryOver with no restriction returns the whole table, and ToList copies
                // NHibernate's IList into a List.
                auditVersionsVirtualObject = Connection.Session.QueryOver<DbAuditVersions>().List().ToList();
            }
            catch (Exception ex)
            {
                SystemLogger.Exception(Logger, "Get All failed", ex);
                // Returning an empty list instead of null lets callers iterate without a null
                // check, but a failed query then looks the same as an empty table.
                auditVersionsVirtualObject = new List<DbAuditVersions>();
            }
            return auditVersionsVirtualObject;
        }

        public bool Add(DbAuditVersions auditVersions)
        {
            bool returnValue = false;
            try
            {
                using (var transaction = Connection.Session.BeginTransaction())
                {
                    // Save attaches the object and schedules an insert, and Commit writes it. If
                    // Save throws, disposing the uncommitted transaction rolls it back.
                    Connection.Session.Save(auditVersions);
                    transaction.Commit();
                }

                Connection.Session.Flush();
                returnValue = true;
            }
            catch (Exception ex)
            {
                SystemLogger.Exception(Logger, string.Format("Add audit version failed [{0}]", auditVersions.Component), ex);
            }

            return returnValue;

        }

        public bool Edit(DbAuditVersions dbAuditVersions)
        {
            bool returnValue = false;
            try
            {
                using (var transaction = Connection.Session.BeginTransaction())
                {
                    // Update attaches the detached object so that its current state is written
                    // when the transaction commits.
                    Connection.Session.Update(dbAuditVersions);
                    transaction.Commit();
                }

                Connection.Session.Flush();
                returnValue = true;
            }
            catch (Exception ex)
            {
                SystemLogger.Exception(Logger, string.Format("Edit failed [{0}]", dbAuditVersions.Component), ex);
            }

            return returnValue;
        }
    }
}
