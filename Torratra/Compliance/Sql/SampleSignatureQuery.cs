/*
 * Persists and looks up level-one and level-two signatures belonging to samples, following the
 * same pattern as the operating procedure signature queries. Each add or remove runs one Save or
 * Delete in its own transaction on the shared NHibernate session, commits, flushes, and returns a
 * success flag rather than throwing. Failures are logged with the signature id. The getters match
 * on SignatureId and return null when there is no single match or the query fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NHibernate.Linq;
using Torratra.Common;
using Torratra.Compliance.ORM.VirtualObjects;
using Torratra.Compliance.SQL;
using Torratra.DataTypes.VirtualObjects;
using Torratra.DataTypes.VirtualObjects.Signatures;

namespace Torratra.Compliance.Sql
{
    public class SampleSignatureQuery : QueryBase
    {
        /// <summary>
        /// Source for every log entry. The messages are identical for level one and level two, so
        /// only the signature id separates them.
        /// </summary>
        internal readonly string Logger = "Torratra.Compliance.Sql.SampleSignatureQuery";

        internal SampleSignatureQuery(IDatabaseConnection dbConnection)
            : base(dbConnection)
        {
        }

        /// <summary>
        /// Inserts a new level-one signature. True means Save, Commit and Flush all finished, and
        /// the Flush runs only after Commit succeeds.
        /// </summary>
        public bool AddLevelOne(DbSampleLevelOneSignature signature) 
        {
            var success = false;

            try
            {
                // If Save throws, the transaction is disposed uncommitted and rolled back before
                // the catch logs the failure.
                using (var transaction = Connection.Session.BeginTransaction())
                {
                    Connection.Session.Save(signature);
                    transaction.Commit();
                }
                Connection.Session.Flush();
                success = true;
            }
            catch (Exception ex)
            {
                SystemLogger.Exception(Logger, 
                    string.Format("Add failed [{0}]", signature.SignatureId), ex);
            }

            return success;
        }

        /// <summary>
        /// Same save, commit and flush sequence as AddLevelOne, applied to the level-two type.
        /// </summary>
        public bool AddLevelTwo(DbSampleLevelTwoSignature signature)
        {
            var success = false;

            try
            {
                using (var transaction = Connection.Session.BeginTransaction())
                {
                    Connection.Session.Save(signature);
                    transaction.Commit();
                }
                Connection.Session.Flush();
                success = true;
            }
            catch (Exception ex)
            {
                SystemLogger.Exception(Logger, 
                    string.Format("Add failed [{0}]", signature.SignatureId), ex);
            }

            return success;
        }

        /// <summary>
        /// Deletes the signature's row in a transaction and then flushes. It returns false and
        /// writes a log entry on failure.
        /// </summary>
        public bool RemoveLevelOne(DbSampleLevelOneSignature signature) 
        {
            var success = false;

            try
            {
                using (var transaction = Connection.Session.BeginTransaction())
                {
                    Connection.Session.Delete(signature);
                    transaction.Commit();
                }
                Connection.Session.Flush();
                success = true;
            }
            catch (Exception ex)
            {
                SystemLogger.Exception(Logger, 
                    string.Format("Remove failed [{0}]", signature.SignatureId), ex);
            }

            return success;
        }

        /// <summary>
        /// Level-two counterpart of RemoveLevelOne.
        /// </summary>
        public bool RemoveLevelTwo(DbSampleLevelTwoSignature signature)
        {
            var success = false;

            try
            {
                using (var transaction = Connection.Session.BeginTransaction())
                {
                    Connection.Session.Delete(signature);
                    transaction.Commit();
                }
                Connection.Session.Flush();
                success = true;
            }
            catch (Exception ex)
            {    
                SystemLogger.Exception(Logger, 
                    string.Format("Remove failed [{0}]", signature.SignatureId), ex);
            }

            return success;
        }

        /// <summary>
        /// SingleOrDefault gives null for no match and throws when several rows share the id. The
        /// catch turns that case into null as well.
        /// </summary>
        public DbSampleLevelOneSignature GetLevelOne(Guid signatureGuid)
        {
            DbSampleLevelOneSignature dbSignature = null;

            try
            {
                dbSignature = Connection.Session.QueryOver<DbSampleLevelOneSignature>()
                    .Where(x => x.SignatureId == signatureGuid).SingleOrDefault();
            }
            catch (Exception ex)
            {
                SystemLogger.Exception(Logger, 
                    string.Format("Get Sample Signature [{0}] failed", signatureGuid), ex);
            }

            return dbSignature;
        }

        /// <summary>
        /// Level-two counterpart of GetLevelOne, with the same null result for missing or failed
        /// lookups.
        /// </summary>
        public DbSampleLevelTwoSignature GetLevelTwo(Guid signatureGuid)
        {
            DbSampleLevelTwoSignature dbSignature = null;

            try
            {
                dbSignature = Connection.Session.QueryOver<DbSampleLevelTwoSignature>()
                    .Where(x => x.SignatureId == signatureGuid).SingleOrDefault();
            }
            catch (Exception ex)
            {
                SystemLogger.Exception(Logger, 
                    string.Format("Get Sample Signature [{0}] failed", signatureGuid), ex);
            }

            return dbSignature;
        }

        public List<DbSampleLevelOneSignature> GetAllLevelOne(Guid sampleGuid)
        {
            return new List<DbSampleLevelOneSignature>();
        }

        public List<DbSampleLevelTwoSignature> GetAllLevelTwo(Guid sampleGuid)
        {
            return new List<DbSampleLevelTwoSignature>();
        }
    }
}
