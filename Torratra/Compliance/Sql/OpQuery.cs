/*
 * Stores, reads, archives and deletes operating procedure rows, each identified by a procedure
 * Guid plus a version number, through the shared NHibernate session. Adds and updates run in a
 * transaction and then flush. SaveFlush merges without a transaction and flushes through the
 * connection. Every method logs exceptions instead of throwing. Failures come back as false, 0,
 * null or an empty list, depending on the method.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Torratra.Common;
using Torratra.DataTypes;
using Torratra.DataTypes.VirtualObjects;
using Torratra.Compliance.SQL;

namespace Torratra.Compliance.Sql
{
  public class OperatingProcedureQuery : QueryBase
  {
    private readonly string Logger = "Torratra.Compliance.Sql.OperatingProcedureQuery";

    internal OperatingProcedureQuery(IDatabaseConnection dbConnection) : base(dbConnection)
    {
    }

    public bool Add(DbOperatingProcedure op)
    {
      var returnValue = false;
      try
      {
        using (var transaction = Connection.Session.BeginTransaction())
        {
          // Merge is used rather than Save, so a row with an existing identifier is updated
          // instead of inserted.
          Connection.Session.Merge(op);
          transaction.Commit();
        }
        Connection.Session.Flush();
        returnValue = true;
      }
      catch (Exception ex)
      {
        SystemLogger.Exception(Logger,
          $"Add failed [{op.Name} - {op.Version}]", ex);
      }


      return returnValue;
    }

    public bool SaveFlush(DbOperatingProcedure op)
    {
      var returnValue = false;
      try
      {
        // Unlike Add, no transaction is opened; the change is written by the connection-level
        // Flush.
        Connection.Session.Merge(op);
        Connection.Flush();
        returnValue = true;
      }
      catch (Exception ex)
      {
        SystemLogger.Exception(Logger,
          $"SaveFlush failed [{op.Name} - {op.Version}]", ex);
      }
      return returnValue;
    }

    public bool Update(DbOperatingProcedure dbOperatingProcedure)
    {
      var returnValue = false;
      try
      {
        using (var transaction = Connection.Session.BeginTransaction())
        {
          // Session.Update reattaches the given instance; if another instance with the same
          // identifier is already in the session, it throws and false is returned.
          Connection.Session.Update(dbOperatingProcedure);
          transaction.Commit();
        }
        Connection.Session.Flush();
        returnValue = true;
      }
      catch (Exception ex)
      {
        SystemLogger.Exception(Logger,
          $"Update OP failed [{dbOperatingProcedure.Name} - {dbOperatingProcedure.Version}]", ex);
      }


      return returnValue;
    }
    /// <summary>
    /// Returns every stored version of one procedure. On failure it returns null, not an empty
    /// list.
    /// </summary>
    public List<DbOperatingProcedure> GetFromOpGuid(Guid opGuid)
    {
      List<DbOperatingProcedure> ops = null;
      try
      {
        ops = Connection.Session
          .QueryOver<DbOperatingProcedure>()
          .Where(x => x.OperatingProcedureId == opGuid)
          .List<DbOperatingProcedure>().ToList();
      }
      catch (Exception ex)
      {
        SystemLogger.Exception(Logger, $"Get From Op Guid failed [{opGuid}]", ex);
      }
      return ops;
    }

    /// <summary>
    /// Same lookup against the archive table; null on failure.
    /// </summary>
    public List<DbArchivedOp> GetArchivedFromOpGuid(Guid opGuid)
    {
      List<DbArchivedOp> ops = null;
      try
      {
        ops = Connection.Session
          .QueryOver<DbArchivedOp>()
          .Where(x => x.OperatingProcedureId == opGuid)
          .List<DbArchivedOp>().ToList();
      }
      catch (Exception ex)
      {
        SystemLogger.Exception(Logger, $"Get Archived From Op Guid failed [{opGuid}]", ex);
      }
      return ops;
    }

    /// <summary>
    /// Unlike the Guid lookups, failure here leaves an empty list.
    /// </summary>
    public List<DbOperatingProcedure> GetAll()
    {
      var returnList = new List<DbOperatingProcedure>();
      try
      {
        returnList = Connection.Session.QueryOver<DbOperatingProcedure>().List<DbOperatingProcedure>().ToList();
      }
      catch (Exception ex)
      {
        SystemLogger.Exception(Logger, "Get All failed", ex);
      }
      return returnList;

    }
    /// <summary>
    /// Returns null on failure, unlike GetAll.
    /// </summary>
    public List<DbArchivedOp> GetAllArchived()
    {
      List<DbArchivedOp> returnList = null;
      try
      {
        returnList = Connection.Session.QueryOver<DbArchivedOp>().List<DbArchivedOp>().ToList();
      }
      catch (Exception ex)
      {
        SystemLogger.Exception(Logger, "Get All Archived failed", ex);
      }
      return returnList;

    }
    public DbOperatingProcedure GetFromEventId(Guid eventGuid)
    {
      DbOperatingProcedure op = null;
      try
      {
        // More than one row with the same EventId makes SingleOrDefault throw; that is logged and
        // null is returned.
        op = Connection.Session.QueryOver<DbOperatingProcedure>().Where(x => x.EventId == eventGuid).SingleOrDefault();
      }
      catch (Exception ex)
      {
        SystemLogger.Exception(Logger, $"Get From Event OperatingProcedureId failed", ex);
      }
      return op;
    }

    public DbOperatingProcedure GetFromGuidAndVersion(Guid opGuid, int version)
    {
      DbOperatingProcedure op = null;
      try
      {
        // A Guid and version pair is expected to match at most one row; no match or an error gives
        // null.
        op = Connection.Session.QueryOver<DbOperatingProcedure>()
          .Where(x => x.OperatingProcedureId == opGuid && x.Version == version).SingleOrDefault();
      }
      catch (Exception ex)
      {
        SystemLogger.Exception(Logger, $"Get From OperatingProcedureId And Version", ex);
      }
      return op;
    }

    /// <summary>
    /// Returns false when no row matches the Guid and version; otherwise the result of Update.
    /// </summary>
    public bool UpdateSync(Guid opGuid, int version, bool sync)
    {
      var op = GetFromGuidAndVersion(opGuid, version);
      if (op == null)
      {
        return false;
      }
      op.Sync = sync;
      return Update(op);
    }

    /// <summary>
    /// Saves a DbArchivedOp copy built from the procedure, stamped with the given event id and
    /// comment. The source row is not removed here; that is a separate DeleteOperatingProcedure
    /// call.
    /// </summary>
    public bool ArchiveOperatingProcedure(DbOperatingProcedure op, Guid eventId, string comment)
    {
      var returnValue = false;
      try
      {
        using (var transaction = Connection.Session.BeginTransaction())
        {
          var dbArchivedop = new DbArchivedOp(op)
          {
            EventId = eventId,
            Comment = comment
          };
          Connection.Session.Save(dbArchivedop);
          transaction.Commit();
        }
        Connection.Session.Flush();
        returnValue = true;
      }
      catch (Exception ex)
      {
        SystemLogger.Exception(Logger, "ArchiveOperatingProcedure", ex);
      }
      return returnValue;
    }

    /// <summary>
    /// Deletes the given entity in its own transaction and flushes.
    /// </summary>
    public bool DeleteOperatingProcedure(DbOperatingProcedure op)
    {
      var returnValue = false;
      try
      {
        using (var transaction = Connection.Session.BeginTransaction())
        {
          Connection.Session.Delete(op);
          transaction.Commit();
        }
        Connection.Session.Flush();
        returnValue = true;
      }
      catch (Exception ex)
      {
        SystemLogger.Exception(Logger, $"DeleteOperatingProcedure", ex);
      }
      return returnValue;
    }

    public int GetHighestVersion(Guid opGuid)
    {
      int version = 0;
      try
      {
        // All versions are loaded and sorted in memory. With stored versions 1, 2 and 3, the
        // result is 3.
        var highestVersion = Connection.Session.QueryOver<DbOperatingProcedure>().Where(x => x.OperatingProcedureId == opGuid).List<DbOperatingProcedure>().OrderByDescending(x=>x.Version).FirstOrDefault();
        if (highestVersion != null)
        {
          version = highestVersion.Version;
        }
      }
      catch(Exception ex)
      {
        SystemLogger.Exception(Logger, "Get Highest Version Failed", ex);
      }
      // 0 means no stored version or a failed query; callers cannot tell the two apart.
      return version;
    }
  }
}
