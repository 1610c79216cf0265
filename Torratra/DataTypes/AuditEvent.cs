using System;

namespace Torratra.DataTypes
{
    /// <summary>
    /// An event of the device's own audit trail, as the sync downloads it.
    /// </summary>
    public class AuditEvent
    {
        public Guid EventId { get; set; }

        public EventType EventType { get; set; }

        /// <summary>
        /// AsString turns this into text; an action it doesn't list gives UNDEFINED.
        /// </summary>
        public EventAction Action { get; set; }

        public long Created { get; set; }

        public string UserId { get; set; }

        public string DeviceSerialNum { get; set; }

        public string Details { get; set; }
    }
}
