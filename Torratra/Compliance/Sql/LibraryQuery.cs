/*
 * Reads, writes and archives library rows through the shared NHibernate session. Get looks up one
 * DbLibrary by LibraryId, and Exists and Delete both reuse it. GetAll and the two archive readers
 * return an empty list rather than null on failure. Add merges a library, SaveFlush saves or
 * updates one, and Delete removes one, each in its own committed transaction. ArchiveLibrary
 * copies a library into a DbArchiveLibrary tagged with an event id and a comment. Every failure is
 * logged and returned as false, null or an empty list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Torratra.Common;
using Torratra.Compliance.ORM.VirtualObjects;
using Torratra.DataTypes.VirtualObjects;

namespace Torratra.Compliance.SQL
{
    public class LibraryQuery : QueryBase
    {
        private readonly string Logger = "Torratra.Compliance.Sql.LibraryQuery";

        internal LibraryQuery(IDatabaseConnection dbConnection)
            : base(dbConnection)
        {

        }

        /// <summary>
        /// Returns false both when no row has this id and when the lookup throws, because Get
        /// returns null in both cases.
        /// </summary>
        public bool Exists(Guid libraryId)
        {
            return this.Get(libraryId) is not null;
        }

        public bool Add(DbLibrary dbLibrary)
        {
            bool returnValue = false;
            try
            {
                using (var transaction = Connection.Session.BeginTransaction())
                {
                    // Merge copies dbLibrary's state onto the session's persistent instance. It
                    // inserts when no row exists for the identifier and updates otherwise, and
                    // dbLibrary itself stays detached.
                    Connection.Session.Merge(dbLibrary);
                    transaction.Commit();
                }

                Connection.Session.Flush();
                returnValue = true;
            }
            catch (Exception ex)
            {
                SystemLogger.Exception(Logger, string.Format("Add failed [{0}]", dbLibrary.Name), ex);
            }

            return returnValue;
        }

        public bool SaveFlush(DbLibrary dbLibrary)
        {
            bool returnValue = false;
            try
            {
                using (var transaction = Connection.Session.BeginTransaction())
                {
                    // SaveOrUpdate attaches dbLibrary itself rather than a copy, unlike Add, which
                    // merges. Later changes to the same object are therefore tracked by the
                    // session.
                    Connection.Session.SaveOrUpdate(dbLibrary);
                    transaction.Commit();
                }

                // Goes through the connection's Flush, which does nothing when no session is open.
                Connection.Flush();
                returnValue = true;
            }
            catch (Exception ex)
            {
                SystemLogger.Exception(Logger, string.Format(string.Format("SaveFlush failed [{0}]", dbLibrary.LibraryId)), ex);
            }

            return returnValue;
        }

        public DbLibrary Get(Guid libraryId)
        {
            DbLibrary library = null;
            try
            {
                // SingleOrDefault gives null when no row matches and throws when more than one
                // matches. In that case the catch logs the error and null is returned.
                library = Connection.Session.QueryOver<DbLibrary>().Where(x => x.LibraryId == libraryId).SingleOrDefault();
            }
            catch (Exception ex)
            {
                SystemLogger.Exception(Logger, string.Format("Get Library [{0}] failed", libraryId), ex);
            }
            return library;
        }

        public List<DbLibrary> GetAll()
        {
            List<DbLibrary> libraries = null;
            try
            {
                libraries = Connection.Session.QueryOver<DbLibrary>().List().ToList();
            }
            catch (Exception ex)
            {
                SystemLogger.Exception(Logger, "Get All failed", ex);
                libraries = new List<DbLibrary>();
            }
            return libraries;
        }

        public List<DbArchiveLibrary> GetAllArchived()
        {
            List<DbArchiveLibrary> libraries = null;
            try
            {
                libraries = Connection.Session.QueryOver<DbArchiveLibrary>().List().ToList();
            }
            catch (Exception ex)
            {
                SystemLogger.Exception(Logger, "Get All Archived failed", ex);
                libraries = new List<DbArchiveLibrary>();
            }
            return libraries;
        }

        public List<DbArchiveLibrary> GetAllArchivedById(Guid libraryGuid)
        {
            List<DbArchiveLibrary> libraries = null;
            try
            {
                // Returns every archive row whose LibraryId matches. An id that was never archived
                // gives an empty list.
                libraries = Connection.Session.QueryOver<DbArchiveLibrary>().Where(x => x.LibraryId == libraryGuid).List().ToList();
            }
            catch (Exception ex)
            {
                SystemLogger.Exception(Logger, "Get All Archived failed", ex);
                libraries = new List<DbArchiveLibrary>();
            }
            return libraries;
        }

        public bool Delete(Guid libraryId)
        {
            bool returnValue = false;
            try
            {
                using (var transaction = Connection.Session.BeginTransaction())
                {
                    // The lookup runs on the same session inside the open transaction, so Delete
                    // receives the instance that the session already tracks.
                    var dbLibrary = Get(libraryId);
                    Connection.Session.Delete(dbLibrary);
                    transaction.Commit();
                }

                Connection.Session.Flush();
                returnValue = true;
            }
            catch (Exception ex)
            {
                SystemLogger.Exception(Logger, string.Format("Delete failed [{0}]", libraryId), ex);
            }

            return returnValue;
        }

        public bool ArchiveLibrary(DbLibrary lib, Guid eventId, string comment)
        {
            bool result = false;
            try
            {
                using (var transaction = Connection.Session.BeginTransaction())
                {
                    // The DbArchiveLibrary constructor builds the archive entry from lib. It is
                    // then stamped with the event id and comment before Save schedules the insert,
                    // which Commit writes.
                    var dbLib = new DbArchiveLibrary(lib);
                    dbLib.EventId = eventId;
                    dbLib.Comment = comment;
                    Connection.Session.Save(dbLib);
                    transaction.Commit();
                }

                result = true;
            }
            catch (Exception ex)
            {
                SystemLogger.Exception(Logger, "ArchiveOperatingProcedure", ex);
            }

            return result;
        }

    }
}
