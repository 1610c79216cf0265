/*
 * Stores, reads, deletes and archives samples. Writes take two routes: Add and SaveFlush merge
 * through the shared NHibernate session, while Insert and ArchiveSample open a short-lived
 * stateless session. Because a stateless session does not cascade, those two insert the parent
 * object and its Data object explicitly. Add and Insert first call Get and skip the write when the
 * sample id already exists. ArchiveSample builds a separate DbArchiveSample snapshot from a live
 * sample. On failure the archive readers return an empty list, while GetAll returns null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NHibernate.Linq;
using Torratra.Common;
using Torratra.Compliance.ORM.VirtualObjects;
using Torratra.Compliance.SQL;
using Torratra.DataTypes.VirtualObjects;


namespace Torratra.Compliance.Sql
{
    public class SampleQuery : QueryBase
    {
        private readonly string Logger = "Torratra.Compliance.Sql.SampleQuery";

        internal SampleQuery(IDatabaseConnection dbConnection)
            : base(dbConnection)
        {
        }

        /// <summary>
        /// Returns true both when the sample was written and when a sample with the same SampleId
        /// already exists, so true does not prove a row was written. Merge copies the state onto a
        /// session-managed instance, so the caller's object itself stays detached.
        /// </summary>
        public bool Add(DbSample sample)
        {
            var success = false;

            try
            {
                // A Get that fails also returns null, so a lookup error falls through to an
                // attempted write.
                if (Get(sample.SampleId) == null)
                {
                    using (var transaction = Connection.Session.BeginTransaction())
                    {
                        Connection.Session.Merge(sample);
                        transaction.Commit();
                    }
                    Connection.Session.Flush();
                }
                success = true;
            }
            catch (Exception ex)
            {
                SystemLogger.Exception(Logger, 
                    string.Format("Add Sample failed [{0}]", sample.Name), ex);
            }

            return success;
        }

        /// <summary>
        /// Writes through a stateless session, which has no first-level cache, so the inserted
        /// sample is not added to the shared session's cache. sample.Data is inserted explicitly
        /// after sample in the same transaction. If either insert throws, Commit is never reached
        /// and the transaction is disposed uncommitted.
        /// </summary>
        public bool Insert(DbSample sample)
        {
            var success = false;

            try
            {
                if (Get(sample.SampleId) == null)
                {
                    using (var statelessSession = Connection.Session.SessionFactory.OpenStatelessSession())
                    {
                        using (var transaction = statelessSession.BeginTransaction())
                        {
                            statelessSession.Insert(sample);
                            statelessSession.Insert(sample.Data);
                            transaction.Commit();
                        }
                    }
                }

                success = true;
            }
            catch (Exception ex)
            {
                SystemLogger.Exception(Logger, 
                    string.Format("Insert Sample failed [{0}]", sample.Name), ex);
            }

            return success;
        }

        /// <summary>
        /// Deletes the sample inside a transaction and flushes. On failure it logs the sample's
        /// Name and returns false.
        /// </summary>
        public bool Delete(DbSample sample)
        {
            var success = false;

            try
            {
                using (var transaction = Connection.Session.BeginTransaction())
                {
                    Connection.Session.Delete(sample);
                    transaction.Commit();
                }
                Connection.Session.Flush();
                success = true;
            }
            catch (Exception ex)
            {
                SystemLogger.Exception(Logger, 
                    string.Format("Delete Sample failed [{0}]", sample.Name), ex);
            }

            return success;
        }

        /// <summary>
        /// Unlike Add, it opens no transaction and does no existence check. Merge updates the
        /// stored row when the id is known and saves a new copy otherwise, and Flush then pushes
        /// the change. Failures are logged with SampleId.
        /// </summary>
        public bool SaveFlush(DbSample dbSample)
        {
            var success = false;

            try
            {
                Connection.Session.Merge(dbSample);
                Connection.Session.Flush();
                success = true;
            }
            catch (Exception ex)
            {
                SystemLogger.Exception(Logger,
                    string.Format("SaveFlush failed [{0}]", dbSample.SampleId), ex);
            }

            return success;
        }

        /// <summary>
        /// Returns null for no match, for a failed query, or when more than one row has the id,
        /// because SingleOrDefault throws and the catch absorbs it. Add and Insert rely on this
        /// null to decide whether to write.
        /// </summary>
        public DbSample Get(Guid sampleId)
        {
            DbSample dbSample = null;

            try
            {
                dbSample = Connection.Session.QueryOver<DbSample>()
                    .Where(x => x.SampleId == sampleId).SingleOrDefault();
            }
            catch (Exception ex)
            {
                SystemLogger.Exception(Logger, 
                    "Get Sample" + string.Format(" [{0}] failed", sampleId), ex);
            }

            return dbSample;
        }

        /// <summary>
        /// On failure it returns null rather than an empty list, so callers must null-check here,
        /// unlike with GetAllArchived.
        /// </summary>
        public List<DbSample> GetAll()
        {
            List<DbSample> dbSample = null;
            try
            {
                dbSample = Connection.Session.QueryOver<DbSample>().List().ToList();
            }
            catch (Exception ex)
            {
                SystemLogger.Exception(Logger, "Get All failed", ex);
            }
            return dbSample;
        }

        /// <summary>
        /// Loads every archive record. On failure it logs and returns an empty list, so callers can
        /// iterate without a null check.
        /// </summary>
        public List<DbArchiveSample> GetAllArchived()
        {
            List<DbArchiveSample> dbSample = null;
            try
            {
                dbSample = Connection.Session.QueryOver<DbArchiveSample>().List().ToList();
            }
            catch (Exception ex)
            {
                SystemLogger.Exception(Logger, "Get All Archived failed", ex);
                dbSample = new List<DbArchiveSample>();
            }
            return dbSample;
        }

        /// <summary>
        /// Returns every archived snapshot of one sample. The list is empty when none exist or when
        /// the query fails, and the failure log text is the same as GetAllArchived's.
        /// </summary>
        public List<DbArchiveSample> GetAllArchivedById(Guid sampleId)
        {
            List<DbArchiveSample> dbSamples = null;
            try
            {
                dbSamples = Connection.Session.QueryOver<DbArchiveSample>().Where(x => x.SampleId == sampleId).List().ToList();
            }
            catch (Exception ex)
            {
                SystemLogger.Exception(Logger, "Get All Archived failed", ex);
                dbSamples = new List<DbArchiveSample>();
            }
            return dbSamples;
        }

        /// <summary>
        /// Copies the live sample into a new DbArchiveSample tagged with eventId and comment. It
        /// inserts that record and its Data through a stateless session in one transaction and
        /// leaves the sample itself untouched. Modified is wrapped in a GlobalDateTime for the
        /// constructor, and Version is copied so the snapshot records which revision was archived.
        /// </summary>
        public bool ArchiveSample(DbSample sample, Guid eventId, string comment)
        {
            var result = false;
            try
            {
                using (var statelessSession = Connection.Session.SessionFactory.OpenStatelessSession())
                {
                    using (var transaction = statelessSession.BeginTransaction())
                    {
                        // EventId is passed to the constructor and set again in the initializer.
                        // The initializer runs after the constructor, so its value is the one that
                        // remains.
                        var archiveSample = new DbArchiveSample(eventId,
                                                                     sample.SampleId,
                                                                     sample.Name,
                                                                     sample.Json,
                                                                     new GlobalDateTime(sample.Modified),
                                                                     sample.DeviceSerialNum)
                        {
                            EventId = eventId,
                            Comment = comment,
                            Version = sample.Version
                        };
                        statelessSession.Insert(archiveSample);
                        statelessSession.Insert(archiveSample.Data);
                        transaction.Commit();
                    }
                }

                result = true;
            }
            catch (Exception ex)
            {
                SystemLogger.Exception(Logger, "ArchivedSample", ex);
            }
            return result;
        }
    }
}
