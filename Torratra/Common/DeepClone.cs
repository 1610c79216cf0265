/*
 * Deep-copies an object through a BinaryFormatter round trip in memory. The whole object graph
 * must be serializable, or Serialize throws.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace Torratra.Common {
    public static class DeepClone {
        public static T CloneObject<T>(this T obj) {
            using (var ms = new MemoryStream()) {
                var formatter = new BinaryFormatter();
                formatter.Serialize(ms, obj);
                ms.Position = 0;

                return (T)formatter.Deserialize(ms);
            }
        }
    }
}
