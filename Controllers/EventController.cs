using System;
using System.Collections.Generic;
using Torratra.Common;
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

        /// <summary>
        /// Raised after an event is written, so that the audit trail on show is brought up to date.
        /// </summary>
        public ThreadedEvent<EventArgs> EventAdded { get; } = new ThreadedEvent<EventArgs>();

        /// <summary>
        /// Raises EventAdded only when the store reports the event written, so listeners never
        /// refresh for a failed write. The caller gets the store's result either way.
        /// </summary>
        public bool Add(DbEvents dbEvents)
        {
            var added = _eventsQuery.Add(dbEvents);
            if (added)
            {
                EventAdded.Raise();
            }
            return added;
        }

        public bool GetAll()
        {
            DbEvents = _eventsQuery.GetAll();
            // The constructor starts DbEvents as an empty list, but a null from the query replaces
            // it with null and returns false, so readers of DbEvents must allow for null.
            return DbEvents != null;
        }

        public bool ClearEvents()
        {
            return _eventsQuery.ClearEvents();
        }
    }
}
