/*
 * Reads and writes audit event rows through the shared NHibernate session. Writes run in a
 * transaction and are then flushed. Reads log any exception and return null or an empty list.
 * Lists are returned in reverse of the order the query yields them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NHibernate;
using Torratra.Common;
using Torratra.Compliance.ORM.VirtualObjects;
using Torratra.Compliance.SQL;

namespace Torratra.Compliance.Sql
{
  public class EventsQuery : QueryBase
  {
    private readonly string _logger = "Torratra.Compliance.Sql.EventsQuery";

    internal EventsQuery(IDatabaseConnection dbConnection) : base(dbConnection)
    {
    }

    public bool Add(DbEvents events)
    {
      var returnValue = false;
      try
      {
        // Duplicate detection: an event whose EventId already exists is not saved and the method
        // returns false. Get returns null on a lookup failure, so a failed lookup also leads to a
        // save attempt.
        if (Get(events.EventId) == null)
        {
          using (var transaction = Connection.Session.BeginTransaction())
          {
            Connection.Session.Save(events);
            transaction.Commit();
          }
          Connection.Session.Flush();
          returnValue = true;
        }
      }
      catch (Exception ex)
      {
        SystemLogger.Exception(_logger, $"Add event failed [{events.EventId}]", ex);
      }

      return returnValue;
    }

    public DbEvents Get(Guid eventId)
    {
      DbEvents events = null;
      try
      {
        // SingleOrDefault throws if more than one row matches; that is caught and null is
        // returned.
        events = Connection.Session.QueryOver<DbEvents>().Where(x => x.EventId == eventId).SingleOrDefault();
      }
      catch (Exception ex)
      {
        SystemLogger.Exception(_logger, $"Get Event [{eventId}] failed", ex);
      }
      return events;
    }

    public List<DbEvents> GetAll()
    {
      List<DbEvents> returnList = null;
      try
      {
        // No ordering is requested, so this is the reverse of whatever order the database returns
        // rows in.
        returnList = Connection.Session.QueryOver<DbEvents>().List()
          .Reverse().ToList();
      }
      catch (Exception ex)
      {       
          SystemLogger.Exception(_logger, "GetListAll Events failed", ex);
        // On failure an empty list is returned rather than null.
        returnList = new List<DbEvents>();
      }
      return returnList;
    }
    public List<DbEvents> GetRange(long startDateTime, long endDateTime)
    {
      var returnList = new List<DbEvents>();
      try
      {
        // The bounds are swapped if given in reverse order, and both ends are inclusive. Equal
        // bounds take the else branch and match rows with exactly that Created value.
        if (startDateTime < endDateTime)
          returnList = Connection.Session.QueryOver<DbEvents>().Where(x => x.Created >= startDateTime &&
                                                                           x.Created <= endDateTime).List()
            .Reverse().ToList();
        else
          returnList = Connection.Session.QueryOver<DbEvents>().Where(x => x.Created >= endDateTime &&
                                                                           x.Created <= startDateTime).List()
            .Reverse().ToList();
      }
      catch (Exception ex)
      {
        SystemLogger.Exception(_logger, "GetListRange Events failed", ex);
      }
      return returnList;
    }

    public bool ClearEvents()
    {
      var returnValue = false;
      try
      {
        using (var transaction = Connection.Session.BeginTransaction())
        {

          // All deletes share one transaction. If GetAll fails it yields an empty list, so nothing
          // is deleted and the method still returns true.
          foreach (var dbEvent in GetAll())
          {
            Connection.Session.Delete(dbEvent);
          }

          transaction.Commit();
          Connection.Session.Flush();
          returnValue = true;
        }
      }
      catch (Exception ex)
      {
        
          SystemLogger.Exception(_logger, "Clear Events failed", ex);

      }
      return returnValue;
    }
  }
}
