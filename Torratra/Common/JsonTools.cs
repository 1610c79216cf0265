/*
 * Wraps Newtonsoft.Json for round trips through strings, files and encrypted BSON. Each method
 * catches its own exceptions and logs them through SystemLogger under this class's logger name.
 * Failure comes back as default(T), an empty string or false, never as an exception, so callers
 * must check results. The BSON pair mirrors each other: writing produces AES-encrypted Base64 of
 * BSON bytes, and reading undoes those steps in reverse. A change to one side must be matched on
 * the other.
 */
using System;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Bson;

namespace Torratra.Common {
    public static class JsonTools {
        private const string _logger = "Torratra.Common.JsonTools";

        public static T Deserialize<T>(this string data) {
            var result = default(T);

            try {
                // Null input makes Newtonsoft throw. The exception is caught and logged, and the
                // result is default(T).
                result = JsonConvert.DeserializeObject<T>(data);
            } catch (Exception ex) {
                SystemLogger.Exception(_logger, SystemLogger.MemberLocation(), ex);
            }

            return result;
        }

        public static T DeserializeFile<T>(string fileName) {
            var result = default(T);

            try {
                // A missing file returns default(T) without logging anything.
                if (File.Exists(fileName)) {
                    result = Deserialize<T>(File.ReadAllText(fileName));
                }
            } catch (Exception ex) {
                SystemLogger.Exception(_logger, SystemLogger.MemberLocation(), ex);
            }

            return result;
        }

        public static string Serialize<T>(T data) {
            var result = string.Empty;

            try {
                result = JsonConvert.SerializeObject(data, Formatting.Indented);
            } catch (Exception ex) {
                SystemLogger.Exception(_logger, SystemLogger.MemberLocation(), ex);
            }

            return result;
        }

        public static string SerializeNull<T>(T data) {
            var result = string.Empty;

            try {
                // Properties whose value is null are left out of the output instead of being
                // written as null.
                result = JsonConvert.SerializeObject(data, Formatting.Indented, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
            } catch (Exception ex) {
                SystemLogger.Exception(_logger, SystemLogger.MemberLocation(), ex);
            }

            return result;
        }

        public static bool SerializeFile<T>(T data, string fileName) {
            var complete = false;
            try {
                var json = Serialize(data);
                // Serializing a null object gives the text "null", which still counts as non-empty
                // and is written.
                if (!string.IsNullOrEmpty(json)) {
                    File.WriteAllText(fileName, json);
                    complete = true;
                }

                // True only when this call wrote the file and the file exists afterwards.
                complete = complete && File.Exists(fileName);
            } catch (Exception ex) {
                SystemLogger.Exception(_logger, SystemLogger.MemberLocation(), ex);
            }

            return complete;
        }

        public static bool SerializeFileToBson<T>(T data, string fileName) {
            var complete = false;
            try {
                byte[] outData;
                using (var ms = new MemoryStream()) {
                    using (var writer = new BsonWriter(ms)) {
                        var serializer = new JsonSerializer();
                        serializer.Serialize(writer, data);
                        if (!string.IsNullOrEmpty(ms.ToString())) {
                            // Order matters here. BSON bytes become Base64 text, and
                            // StringTools.AesEncryptString turns that text into the bytes stored
                            // on disk.
                            outData = StringTools.AesEncryptString(Convert.ToBase64String(ms.ToArray()));
                            File.WriteAllBytes(fileName, outData);
                        }
                    }
                }

                // Reports only whether the file exists after the attempt.
                complete = File.Exists(fileName);
            } catch (Exception ex) {
                SystemLogger.Exception(_logger, SystemLogger.MemberLocation(), ex);
            }

            return complete;
        }

        public static T DeserializeFileFromBson<T>(string fileName) {
            var result = default(T);

            try {
                if (File.Exists(fileName)) {
                    // Reverses SerializeFileToBson: decrypt to Base64 text, decode to BSON bytes,
                    // then deserialize.
                    var fileData = StringTools.AesDecryptString(File.ReadAllBytes(fileName));
                    using (var ms = new MemoryStream(Convert.FromBase64String(fileData))) {
                        using (var reader = new BsonReader(ms)) {
                            var serializer = new JsonSerializer();
                            result = serializer.Deserialize<T>(reader);
                        }
                    }
                }
            } catch (Exception ex) {
                SystemLogger.Exception(_logger, SystemLogger.MemberLocation(), ex);
            }

            return result;
        }

        /// <summary>
        /// Each call returns a new settings object, so a caller can change it without affecting
        /// others. Unknown JSON members, nulls and default values are skipped.
        /// </summary>
        public static JsonSerializerSettings SpectrumItemSerializerSettings() {
            return new JsonSerializerSettings {
                ContractResolver = new SpectrumItemContractResolver(),
                Formatting = Formatting.Indented,
                MissingMemberHandling = MissingMemberHandling.Ignore,
                NullValueHandling = NullValueHandling.Ignore,
                DefaultValueHandling = DefaultValueHandling.Ignore
            };
        }
    }
}
