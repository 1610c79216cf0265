/*
 * Maps event records onto the Events table for NHibernate. Every column is NOT NULL and the key is
 * set by the application.
 */
using System;
using FluentNHibernate.Mapping;
using Torratra.Compliance.ORM.VirtualObjects;
using Torratra.DataTypes.VirtualObjects;
using Torratra.DataTypes.VirtualObjects.Signatures;

namespace Torratra.Compliance.ORM.Mapping
{
    internal class EventsMapping:ClassMap<DbEvents>
    {
        public EventsMapping()
        {
            Table("Events");
            // Assigned ids are never generated by NHibernate, so EventId must be set before the
            // entity is saved.
            Id(x => x.EventId).Column("EventId").GeneratedBy.Assigned().Not.Nullable();
            // Type and Action are stored as 32-bit integer columns through a custom type.
            Map(x => x.Type).Column("Type").CustomType<Int32>().Not.Nullable();
            Map(x => x.Action).Column("Action").CustomType<Int32>().Not.Nullable();
            Map(x => x.Created).Column("Created").CustomType<long>().Not.Nullable();
            Map(x => x.UserId).Column("UserId").Not.Nullable();
            Map(x => x.DeviceSerialNum).Column("DeviceSerialNum").Not.Nullable();
            Map(x => x.Details).Column("Details").Not.Nullable();
        }
    }
}
