/*
 * Records and lists license library entries. Add builds a DbLicenseLibrary from the given id, name
 * and version, and sets Created to the UnixTime of a new GlobalDateTime. It then merges the entry
 * in a committed transaction and flushes. GetAll returns every row, or an empty list after logging
 * a failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Torratra.Common;
using Torratra.Compliance.ORM.VirtualObjects;

namespace Torratra.Compliance.SQL
{
    public class LicenseLibraryQuery : QueryBase
    {
        private readonly string Logger = "Torratra.Compliance.Sql.LicenseLibraryQuery";

        internal LicenseLibraryQuery(IDatabaseConnection dbConnection)
            : base(dbConnection)
        {

        }

        public bool Add(Guid libraryId, string libraryName, string versionNumber)
        {
            var dbLibrary = new DbLicenseLibrary();
            dbLibrary.LibraryId = libraryId;
            // The timestamp is taken before the save is attempted, so it is set on the object even
            // when the merge fails.
            GlobalDateTime created = new GlobalDateTime(true);
            dbLibrary.Created = created.UnixTime;
            dbLibrary.LibraryName = libraryName;
            dbLibrary.VersionNumber = versionNumber;

            bool returnValue = false;
            try
            {
                using (var transaction = Connection.Session.BeginTransaction())
                {
                    // Merge inserts when no row exists for the entity's identifier and otherwise
                    // overwrites the stored row. Adding the same entry again therefore replaces
                    // its name, version and Created.
                    Connection.Session.Merge(dbLibrary);
                    transaction.Commit();
                }

                Connection.Session.Flush();
                returnValue = true;
            }
            catch (Exception ex)
            {
                SystemLogger.Exception(Logger, string.Format("Add failed [{0}]", dbLibrary.LibraryName), ex);
            }

            return returnValue;
        }

        public List<DbLicenseLibrary> GetAll()
        {
            List<DbLicenseLibrary> libraries = null;
            try
            {
                // Returns the whole table unfiltered. On failure, the empty list returned by the
                // catch is indistinguishable from an empty table.
                libraries = Connection.Session.QueryOver<DbLicenseLibrary>().List().ToList();
            }
            catch (Exception ex)
            {
                SystemLogger.Exception(Logger, "Get All failed", ex);
                libraries = new List<DbLicenseLibrary>();
            }
            return libraries;
        }
    }
}
