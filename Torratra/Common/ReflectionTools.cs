/*
 * Reads an assembly's manifest resources as bytes, as text, or straight into a file. Any exception
 * is logged, and the result is null, empty text or false instead of a throw.
 */
using System;
using System.IO;
using System.Reflection;

namespace Torratra.Common {
    public static class ReflectionTools {
        private const string _logger = "Torratra.Common.ReflectionTools";

        public static byte[] ExtractData(Assembly assembly, string resource) {
            byte[] data = null;

            try {
                using (var stream = assembly.GetManifestResourceStream(resource)) {
                    // GetManifestResourceStream returns null for an unknown name, so a missing
                    // resource gives null data without an exception.
                    if (stream != null) {
                        // The length is cast to int, so the resource must fit in an int-sized
                        // array.
                        var length = (int)stream.Length;
                        data = new byte[length];
                        stream.Read(data, 0, length);
                    }
                }
            } catch (Exception ex) {
                SystemLogger.Exception(_logger, SystemLogger.MemberLocation(), ex);
            }

            return data;
        }

        public static string ExtractTextFile(Assembly assembly, string resource) {
            var data = string.Empty;

            try {
                using (var stream = assembly.GetManifestResourceStream(resource)) {
                    if (stream != null) {
                        // StreamReader decodes as UTF-8 unless a byte order mark says otherwise.
                        using (var reader = new StreamReader(stream)) {
                            data = reader.ReadToEnd();
                        }
                    }
                }
            } catch (Exception ex) {
                SystemLogger.Exception(_logger, SystemLogger.MemberLocation(), ex);
            }

            return data;
        }

        public static bool ExtractToFile(Assembly assembly, string resource, string file) {
            var result = false;
            try {
                var data = ExtractData(assembly, resource);
                // No file is created when the resource is missing. True means the bytes were
                // written.
                if (data != null) {
                    File.WriteAllBytes(file, data);
                    result = true;
                }
            } catch (Exception ex) {
                SystemLogger.Exception(_logger, SystemLogger.MemberLocation(), ex);
            }

            return result;
        }
    }
}
