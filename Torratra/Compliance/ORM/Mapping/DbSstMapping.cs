/*
 * Maps DbSst to the DbSst table, keyed by a caller-assigned SstId. Each row stores the creation
 * time, device serial number, user name, a pass flag and JSON.
 */
using FluentNHibernate.Mapping;
using Torratra.Compliance.ORM.VirtualObjects;

namespace Torratra.Compliance.ORM.Mapping
{
    public class DbSstMapping : ClassMap<DbSst>
    {
        public DbSstMapping()
        {
            Table("DbSst");
            Id(x => x.SstId).Column("SstId").GeneratedBy.Assigned();
            // CustomType<long> stores Created as a 64-bit integer.
            Map(x => x.Created).CustomType<long>().Column("Created");
            Map(x => x.DeviceSerialNum).Column("DeviceSerialNum");
            Map(x => x.UserName).Column("UserName");
            Map(x => x.Passed).Column("Passed");
            Map(x => x.Json).Column("Json");
        }
    }
}
