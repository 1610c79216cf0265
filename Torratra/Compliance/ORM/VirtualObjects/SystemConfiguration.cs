using System;
using Torratra.Compliance.Resources;

namespace Torratra.Compliance.ORM.VirtualObjects
{
    /// <summary>
    /// Configuration data for whole system.
    /// </summary>
    public class SystemConfiguration
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SystemConfiguration" /> class.
        /// </summary>
        public SystemConfiguration()
        {
        }

        /// <summary>
        /// Intializes a new instance of the SystemConfiguration class.
        /// </summary>
        /// <param name="id">The id of the system configuration.</param>
        /// <param name="configurationJson">The json of the system configuration.</param>
        public SystemConfiguration(SystemConfigurationType id, string configurationJson)
        {
            // The enum is stored as its numeric value, so renumbering SystemConfigurationType
            // changes which Id an existing entry matches.
            Id = (int) id;
            ConfigurationJson = configurationJson;
        }

        /// <summary>
        /// Gets or sets the id.
        /// </summary>
        public virtual int Id { get; set; }

        /// <summary>
        /// Gets or sets the configuration data.
        /// </summary>
        public virtual string ConfigurationJson { get; set; }

        /// <summary>
        /// Determines whether the specified <see cref="System.Object" />, is equal to this instance.
        /// </summary>
        /// <param name="obj">The <see cref="System.Object" /> to compare with this instance.</param>
        /// <returns>
        ///   <c>true</c> if the specified <see cref="System.Object" /> is equal to this instance; otherwise, <c>false</c>.
        /// </returns>
        public override bool Equals(object obj)
        {
            // Null or another type gives false. ConfigurationJson must be non-null here;
            // comparison is ordinal, so JSON differing only in spacing or key order is unequal.
            var eq = obj is SystemConfiguration;
            if (eq)
            {
                var x = (SystemConfiguration) obj;
                eq &= Id == x.Id;
                eq &= ConfigurationJson.Equals(x.ConfigurationJson, StringComparison.Ordinal);
            }
            return eq;
        }
    }
}
