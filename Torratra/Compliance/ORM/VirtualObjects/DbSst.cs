using System;

namespace Torratra.Compliance.ORM.VirtualObjects
{
    /// <summary>
    /// A system suitability test result synced from a device.
    /// </summary>
    public class DbSst
    {
        public virtual Guid SstId { get; set; }

        public virtual long Created { get; set; }

        public virtual string DeviceSerialNum { get; set; }

        public virtual string UserName { get; set; }

        public virtual bool Passed { get; set; }

        /// <summary>
        /// The whole result as JSON text; Passed and the other fields are stored beside it.
        /// </summary>
        public virtual string Json { get; set; }
    }
}
