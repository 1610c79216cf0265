using System;
using Newtonsoft.Json;

namespace Torratra.Common {
    /// <summary>
    ///     Usage: serializableObject.property = "the object is raw text";
    ///     On Serialization append [JsonConverter(typeof(RawJsonConverter))] to the property that is string but should be treated as raw text.
    ///     https://stackoverflow.com/questions/19040946/serialize-html-string-with-json
    /// </summary>
    public class RawJsonConverter : JsonConverter {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) {
            // The string is written unquoted and unescaped, so it must already be valid JSON on
            // its own.
            writer.WriteRawValue(value.ToString());
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer) {
            throw new NotSupportedException();
        }

        public override bool CanConvert(Type objectType) {
            return typeof(string).IsAssignableFrom(objectType);
        }

        /// <summary>
        /// With CanRead false, Json.NET reads the property with its default handling and never
        /// reaches ReadJson.
        /// </summary>
        public override bool CanRead => false;
    }
}
