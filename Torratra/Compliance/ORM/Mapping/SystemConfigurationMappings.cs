/*
 * Maps SystemConfiguration objects to the SystemConfiguration table with FluentNHibernate, as an
 * id plus one JSON text column.
 */
using FluentNHibernate.Mapping;
using Torratra.Compliance.ORM.VirtualObjects;

namespace Torratra.Compliance.ORM.Mapping
{
    public class SystemConfigurationMappings : ClassMap<SystemConfiguration>
    {
        public SystemConfigurationMappings()
        {
            Table("SystemConfiguration");
            // With Assigned ids, the caller sets Id before saving.
            Id(x => x.Id).Column("Id").GeneratedBy.Assigned();
            Map(x => x.ConfigurationJson).Column("ConfigurationJson");
        }
    }
}
