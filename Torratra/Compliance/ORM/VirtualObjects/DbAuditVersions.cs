namespace Torratra.Compliance.ORM.VirtualObjects
{
    /// <summary>
    /// The version last recorded for a software or firmware component.
    /// </summary>
    public class DbAuditVersions
    {
        /// <summary>
        /// Members are virtual so NHibernate can proxy the entity.
        /// </summary>
        public virtual string Component { get; set; }

        public virtual string VersionInfo { get; set; }
    }
}
