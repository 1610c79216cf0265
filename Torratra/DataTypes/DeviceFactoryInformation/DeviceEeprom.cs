using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Torratra.DataTypes.DeviceFactoryInformation
{
    /// <summary>
    /// The factory EEPROM of a device, as the device keeps it in /torratra/depot/eeprom.json.
    /// </summary>
    public class DeviceEeprom
    {
        /// <summary>
        /// With no other properties, JsonExtensionData sends every JSON member into Values, and
        /// serializing writes them back as top-level members. Values starts empty, never null.
        /// </summary>
        public DeviceEeprom()
        {
            Values = new Dictionary<string, JToken>();
        }

        /// <summary>
        /// Gets or sets the members of the JSON, by name.
        /// </summary>
        [JsonExtensionData]
        public IDictionary<string, JToken> Values { get; set; }
    }
}
