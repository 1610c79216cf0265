using System.Collections.Generic;
using Torratra.Compliance.ORM.VirtualObjects;
using Torratra.Compliance.Sql;

namespace Controllers
{
    /// <summary>
    /// The audit trail.
    /// </summary>
    public class EventController
    {
        private readonly EventsQuery _eventsQuery;

        public EventController(EventsQuery eventsQuery)
        {
            _eventsQuery = eventsQuery;
            DbEvents = new List<DbEvents>();
        }

        /// <summary>
        /// Gets the events that <see cref="GetAll" /> read, newest first.
        /// </summary>
        public List<DbEvents> DbEvents { get; private set; }

        public bool Add(DbEvents dbEvents)
        {
            return _eventsQuery.Add(dbEvents);
        }

        public bool GetAll()
        {
            DbEvents = _eventsQuery.GetAll();
            return DbEvents != null;
        }

        public bool ClearEvents()
        {
            return _eventsQuery.ClearEvents();
        }
    }
}
