/*
 * Inserts and deletes library signature rows of two kinds, level one and level two, through the
 * shared NHibernate session. Each method opens a transaction, calls Save or Delete on the given
 * object, commits, and then flushes the session. Success is returned as true. Any exception is
 * logged with the signature id and returned as false. The events query passed to the constructor
 * is kept in a field.
 */
using System;
using Torratra.Common;
using Torratra.Compliance.Sql;
using Torratra.DataTypes.VirtualObjects.Signatures;
using Torratra.DataTypes.VirtualObjects;

namespace Torratra.Compliance.SQL
{
    public class LibSignatureQuery : QueryBase
    {
        private readonly EventsQuery _eventsQuery;
        internal readonly string Logger = "Torratra.Compliance.Sql.LibrarySignatureQuery";

        internal LibSignatureQuery(IDatabaseConnection dbConnection, EventsQuery eventsQuery)
            : base(dbConnection)
        {
            // Stored once at construction and never reassigned, because the field is readonly.
            this._eventsQuery = eventsQuery;
        }

        public bool AddLevelOne(DbLibraryLevelOneSignature libSignature)
        {
            bool returnValue = false;
            try
            {
                // Disposing the transaction without a Commit, as happens when Save throws, rolls
                // it back, so a failed insert leaves nothing written.
                using (var transaction = Connection.Session.BeginTransaction())
                {
                    Connection.Session.Save(libSignature);
                    transaction.Commit();
                }

                Connection.Session.Flush();
                returnValue = true;
            }
            catch (Exception ex)
            {
                SystemLogger.Exception(Logger, string.Format("Add Level One failed [{0}]", libSignature.SignatureId), ex);
            }

            return returnValue;
        }

        public bool AddLevelTwo(DbLibraryLevelTwoSignature libSignature)
        {
            bool returnValue = false;
            try
            {
                using (var transaction = Connection.Session.BeginTransaction())
                {
                    // Same pattern as AddLevelOne, but for level two rows. The SignatureId in the
                    // log message identifies which row failed.
                    Connection.Session.Save(libSignature);
                    transaction.Commit();
                }

                Connection.Session.Flush();
                returnValue = true;
            }
            catch (Exception ex)
            {
                SystemLogger.Exception(Logger, string.Format("Add Level Two failed [{0}]", libSignature.SignatureId), ex);
            }

            return returnValue;
        }

        public bool RemoveLevelOne(DbLibraryLevelOneSignature libSignature)
        {
            bool returnValue = false;
            try
            {
                using (var transaction = Connection.Session.BeginTransaction())
                {
                    // Delete marks the row for removal, and the DELETE statement is issued when
                    // the transaction commits. If it fails, the rollback keeps the row.
                    Connection.Session.Delete(libSignature);
                    transaction.Commit();
                }

                Connection.Session.Flush();
                returnValue = true;
            }
            catch (Exception ex)
            {
                SystemLogger.Exception(Logger, string.Format("Remove Level One failed [{0}]", libSignature.SignatureId), ex);
            }

            return returnValue;
        }

        public bool RemoveLevelTwo(DbLibraryLevelTwoSignature libSignature)
        {
            bool returnValue = false;
            try
            {
                using (var transaction = Connection.Session.BeginTransaction())
                {
                    // Mirrors RemoveLevelOne for level two rows, with the same commit-then-flush
                    // order.
                    Connection.Session.Delete(libSignature);
                    transaction.Commit();
                }

                Connection.Session.Flush();
                returnValue = true;
            }
            catch (Exception ex)
            {
                SystemLogger.Exception(Logger, string.Format("Remove Level Two failed [{0}]", libSignature.SignatureId), ex);
            }

            return returnValue;
        }
    }
}
