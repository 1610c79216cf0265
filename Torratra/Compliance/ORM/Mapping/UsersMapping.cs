/*
 * Maps DbUser objects onto the Users table with FluentNHibernate, with each property in a column
 * of the same name.
 */
using FluentNHibernate.Mapping;
using Torratra.Compliance.ORM.VirtualObjects;

namespace Torratra.Compliance.ORM.Mapping
{
    public class UsersMapping : ClassMap<DbUser>
    {
        public UsersMapping()
        {
            Table("Users");
            // NHibernate never generates Assigned ids, so UserId must be set before a save.
            Id(x => x.UserId).Column("UserId").GeneratedBy.Assigned();
            Map(x => x.UserName).Column("UserName");
            Map(x => x.FullName).Column("FullName");
            Map(x => x.Password).Column("Password");
            Map(x => x.GroupId).Column("GroupId");
            Map(x => x.Enabled).Column("Enabled");
            // CustomType<long>() makes NHibernate read and write these three columns as 64-bit
            // integers instead of inferring a type from the property.
            Map(x => x.Created).Column("Created").CustomType<long>();
            Map(x => x.LastLogin).Column("LastLogin").CustomType<long>();
            Map(x => x.PasswordChanged).Column("PasswordChanged").CustomType<long>();
            Map(x => x.ChangePassword).Column("ChangePassword");
            Map(x => x.PasswordFailCount).Column("PasswordFailCount");
            Map(x => x.RsaXmlParameters).Column("RsaXmlParameters");
            Map(x => x.RecentPasswords).Column("RecentPasswords");
        }
    }
}
