using System;
using Torratra.Common;
using Torratra.DataTypes;

namespace Torratra.Compliance.ORM.VirtualObjects
{
    /// <summary>
    /// An audit trail event.
    /// </summary>
    public class DbEvents
    {
        /// <summary>
        /// Parameterless constructor that NHibernate uses to build loaded rows.
        /// </summary>
        public DbEvents()
        {
        }

        /// <summary>
        /// A new event, happening now.
        /// </summary>
        public DbEvents(EventType type, EventAction action, string userId, string deviceSerialNum, string details)
            : this(Guid.NewGuid(), type, action, new GlobalDateTime(true).UnixTime, userId, deviceSerialNum, details)
        {
        }

        /// <summary>
        /// Takes every value as given, for events read back or copied; nothing is checked.
        /// </summary>
        public DbEvents(Guid eventId, EventType type, EventAction action, long created, string userId, string deviceSerialNum, string details)
        {
            EventId = eventId;
            Type = type;
            Action = action;
            Created = created;
            UserId = userId;
            DeviceSerialNum = deviceSerialNum;
            Details = details;
        }

        public virtual Guid EventId { get; set; }

        public virtual EventType Type { get; set; }

        public virtual EventAction Action { get; set; }

        /// <summary>
        /// Unix time; the short constructor sets it from GlobalDateTime at creation.
        /// </summary>
        public virtual long Created { get; set; }

        /// <summary>
        /// Gets or sets the name of the user the event belongs to.
        /// </summary>
        public virtual string UserId { get; set; }

        public virtual string DeviceSerialNum { get; set; }

        public virtual string Details { get; set; }
    }
}
