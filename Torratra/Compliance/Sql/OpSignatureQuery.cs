/*
 * Persists and looks up level-one and level-two operating procedure signatures through the
 * NHibernate session that the shared connection holds. Each add or remove runs one Save or Delete
 * in its own transaction, commits, flushes the session, and returns a success flag rather than
 * throwing. Failures are logged with the signature id. The single-item getters match on
 * SignatureId and return null when there is no single match or when the query fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NHibernate.Linq;
using Torratra.Common;
using Torratra.Compliance.ORM.VirtualObjects;
using Torratra.Compliance.SQL;
using Torratra.DataTypes.VirtualObjects.Signatures;


namespace Torratra.Compliance.Sql
{
    public class OpSignatureQuery : QueryBase
    {
        private readonly EventsQuery _eventsQuery;
        /// <summary>
        /// Source name passed to SystemLogger with every failure, so entries from this class can be
        /// told apart in the log.
        /// </summary>
        internal readonly string Logger = "Torratra.Compliance.Sql.OpSignatureQuery";

        /// <summary>
        /// The connection is handed to QueryBase, and every method below works through its
        /// Connection.Session.
        /// </summary>
        internal OpSignatureQuery(IDatabaseConnection dbConnection, EventsQuery eventsQuery)
            : base(dbConnection)
        {
            _eventsQuery = eventsQuery;
        }

        /// <summary>
        /// Returns true only when Save, Commit and Flush all complete. Otherwise the exception is
        /// logged with the signature id and false is returned.
        /// </summary>
        public bool AddLevelOne(DbOpLevelOneSignature opSignature)
        {
            var success = false;

            try
            {
                // If Save throws, the transaction is disposed without a Commit, so NHibernate
                // rolls it back. The flush after the block is then skipped.
                using (var transaction = Connection.Session.BeginTransaction())
                {
                    Connection.Session.Save(opSignature);
                    transaction.Commit();
                }
                Connection.Session.Flush();
                success = true;
            }
            catch (Exception ex)
            {
                SystemLogger.Exception(Logger, 
                    string.Format("Add Level One failed [{0}]", opSignature.SignatureId), ex);
            }

            return success;
        }

        /// <summary>
        /// Runs the same save, commit and flush sequence as AddLevelOne, applied to the level-two
        /// signature type.
        /// </summary>
        public bool AddLevelTwo(DbOpLevelTwoSignature opSignature)
        {
            var success = false;

            try
            {
                using (var transaction = Connection.Session.BeginTransaction())
                {
                    Connection.Session.Save(opSignature);
                    transaction.Commit();
                }
                Connection.Session.Flush();
                success = true;
            }
            catch (Exception ex)
            {
                SystemLogger.Exception(Logger, 
                    string.Format("Add Level Two failed [{0}]", opSignature.SignatureId), ex);
            }

            return success;
        }

        /// <summary>
        /// Deletes the row for the given signature inside a transaction and then flushes. On any
        /// failure it logs the signature id and returns false.
        /// </summary>
        public bool RemoveLevelOne(DbOpLevelOneSignature opSignature)
        {
            var success = false;

            try
            {
                using (var transaction = Connection.Session.BeginTransaction())
                {
                    Connection.Session.Delete(opSignature);
                    transaction.Commit();
                }
                Connection.Session.Flush();
                success = true;
            }
            catch (Exception ex)
            {
                SystemLogger.Exception(Logger, 
                    string.Format("Remove Level One failed [{0}]", opSignature.SignatureId), ex);
            }

            return success;
        }

        /// <summary>
        /// Level-two counterpart of RemoveLevelOne, with the same success flag.
        /// </summary>
        public bool RemoveLevelTwo(DbOpLevelTwoSignature opSignature)
        {
            var success = false;

            try
            {
                using (var transaction = Connection.Session.BeginTransaction())
                {
                    Connection.Session.Delete(opSignature);
                    transaction.Commit();
                }
                Connection.Session.Flush();
                success = true;
            }
            catch (Exception ex)
            {
                SystemLogger.Exception(Logger, 
                    string.Format("Remove Level Two failed [{0}]", opSignature.SignatureId), ex);
            }

            return success;
        }

        /// <summary>
        /// SingleOrDefault yields null when no row has the id, and throws when more than one row
        /// does. The catch turns that into null as well, so null means either missing or failed,
        /// and only the log tells them apart.
        /// </summary>
        public DbOpLevelOneSignature GetLevelOne(Guid signatureGuid)
        {
            DbOpLevelOneSignature dbSignature = null;

            try
            {
                dbSignature = Connection.Session.QueryOver<DbOpLevelOneSignature>()
                    .Where(x => x.SignatureId == signatureGuid).SingleOrDefault();
            }
            catch (Exception ex)
            {
                SystemLogger.Exception(Logger, 
                    string.Format("Get Level One Operating Procedure Signature [{0}] failed", signatureGuid), ex);
            }

            return dbSignature;
        }

        /// <summary>
        /// Mirror of GetLevelOne for level-two signatures, with the same rule that null means
        /// missing or failed.
        /// </summary>
        public DbOpLevelTwoSignature GetLevelTwo(Guid signatureGuid)
        {
            DbOpLevelTwoSignature dbSignature = null;

            try
            {
                dbSignature = Connection.Session.QueryOver<DbOpLevelTwoSignature>()
                    .Where(x => x.SignatureId == signatureGuid).SingleOrDefault();

            }
            catch (Exception ex)
            {
                SystemLogger.Exception(Logger,
                    string.Format("Get Level Two Operating Procedure Signature [{0}] failed", signatureGuid), ex);
            }

            return dbSignature;
        }

        public List<DbOpLevelOneSignature> GetAllLevelOne(Guid opGuid)
        {
            return new List<DbOpLevelOneSignature>();
        }

        public List<DbOpLevelTwoSignature> GetAllLevelTwo(Guid opGuid)
        {
            return new List<DbOpLevelTwoSignature>();
        }
    }
}
