/*
 * Saves training records and their archived versions through the shared NHibernate session. Each
 * write runs inside a transaction that is committed and then flushed; any exception is logged and
 * becomes a false result, and reads return null or an empty list on failure. Add merges a detached
 * copy, while SaveFlush attaches the given instance itself. Delete loads the row before removing
 * it, and ArchiveTraining inserts a new archive row tagged with an event id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NHibernate;
using Torratra.Common;
using Torratra.Compliance.ORM.VirtualObjects;
using Torratra.DataTypes.VirtualObjects;

namespace Torratra.Compliance.SQL
{
    public class TrainingQuery : QueryBase
    {
        private readonly string Logger = "Torratra.Compliance.Sql.LibraryQuery";

        internal TrainingQuery(IDatabaseConnection dbConnection) : base(dbConnection)
        {
        }

        public bool Exists(Guid trainingId)
        {
            // Returns false both when no row exists and when the query fails, because Get logs its
            // errors and returns null.
            return Get(trainingId) != null;
        }

        public bool Add(DbTraining dbTraining)
        {
            var retVal = false;
            try
            {
                using (var tx = Connection.Session.BeginTransaction())
                {
                    // Merge copies the state onto an instance the session manages, inserting or
                    // updating by TrainingId. The object passed in stays detached.
                    Connection.Session.Merge(dbTraining);
                    tx.Commit();
                }

                // Flush runs only after Commit succeeds. An exception from either step skips the
                // line that sets retVal to true.
                Connection.Session.Flush();
                retVal = true;
            }
            catch (Exception ex)
            {
                SystemLogger.Exception(Logger, $"Add failed [{dbTraining.Name}]", ex);
            }

            return retVal;
        }

        public bool SaveFlush(DbTraining dbTraining)
        {
            var retVal = false;
            try
            {
                using (var tx = Connection.Session.BeginTransaction())
                {
                    // Unlike Add, SaveOrUpdate makes this very instance persistent. If the session
                    // already holds a different instance with the same TrainingId, NHibernate
                    // raises an error, which is logged and returned as false.
                    Connection.Session.SaveOrUpdate(dbTraining);
                    tx.Commit();
                }

                Connection.Session.Flush();
                retVal = true;
            }
            catch (Exception ex)
            {
                SystemLogger.Exception(Logger, $"{$"SaveFlush failed [{dbTraining.TrainingId}] [{dbTraining.Name}]"}", ex);
            }

            return retVal;
        }

        public DbTraining Get(Guid trainingId)
        {
            DbTraining dbTraining = null;
            try
            {
                dbTraining = Connection.Session.QueryOver<DbTraining>()
                    .Where(x => x.TrainingId == trainingId)
                    .SingleOrDefault();
            }
            catch (Exception ex)
            {
                SystemLogger.Exception(Logger, $"Get trainingId [{trainingId}] failed", ex);
            }

            return dbTraining;
        }

        public List<DbTraining> GetAll()
        {
            List<DbTraining> retVal = null;
            try
            {
                // On failure the list is empty rather than null, so callers can loop over it
                // without a null check.
                retVal = Connection.Session.QueryOver<DbTraining>().List().ToList();
            }
            catch (Exception ex)
            {
                SystemLogger.Exception(Logger, "Get All failed", ex);
                retVal = new List<DbTraining>();
            }

            return retVal;
        }

        public bool Delete(Guid trainingId)
        {
            var retVal = false;
            try
            {
                using (ITransaction tx = Connection.Session.BeginTransaction())
                {
                    // The row is loaded through Get in the same session, so Delete receives an
                    // instance the session manages. Get catches its own errors and returns null
                    // for an id it can't find.
                    DbTraining streamConf = Get(trainingId);
                    Connection.Session.Delete(streamConf);
                    tx.Commit();
                }

                Connection.Session.Flush();
                retVal = true;
            }
            catch (Exception ex)
            {
                SystemLogger.Exception(Logger, $"Delete failed [{trainingId}]", ex);
            }

            return retVal;
        }

        public bool ArchiveTraining(DbTraining train, Guid eventId, string comment)
        {
            var retVal = false;
            try
            {
                using (ITransaction tx = Connection.Session.BeginTransaction())
                {
                    // The archive row is built from the current training and then given the event
                    // id and comment. Save always inserts, so each successful call adds one more
                    // archived version for this training.
                    var archive = new DbArchiveTraining(train)
                    {
                        EventId = eventId,Comment = comment
                    };

                    Connection.Session.Save(archive);
                    tx.Commit();
                }

                Connection.Session.Flush();
                retVal = true;
            }
            catch (Exception ex)
            {
                SystemLogger.Exception(Logger, "ArchiveOperatingProcedure", ex);
            }

            return retVal;
        }

        public List<DbArchiveTraining> GetAllArchived()
        {
            List<DbArchiveTraining> retVal = null;
            try
            {
                retVal = Connection.Session.QueryOver<DbArchiveTraining>().List().ToList();
            }
            catch (Exception ex)
            {
                SystemLogger.Exception(Logger, "Get All Archived failed", ex);
                retVal = new List<DbArchiveTraining>();
            }

            return retVal;
        }
        /// <summary>
        /// Returns every archived version of one training, in no fixed order because the query has
        /// no ordering. An empty list means either that none exist or that the query failed.
        /// </summary>
        public List<DbArchiveTraining> GetAllArchivedById(Guid trainingGuid)
        {
            List<DbArchiveTraining> retVal = null;
            try
            {
                retVal = Connection.Session.QueryOver<DbArchiveTraining>()
                    .Where(x => x.TrainingId == trainingGuid)
                    .List()
                    .ToList();
            }
            catch (Exception ex)
            {
                SystemLogger.Exception(Logger, "Get All Archived failed", ex);
                retVal = new List<DbArchiveTraining>();
            }

            return retVal;
        }
    }
}
