using System;
using System.IO;
using System.Runtime.CompilerServices;

namespace Torratra.Common {
    /// <summary>
    ///     The application's log. Every entry goes to the log file (errors\error.log); errors, fatal errors and
    ///     exceptions also go to the software error log (errors\LogError.txt). Both are named by DataLocations.
    /// </summary>
    public static class SystemLogger {
        private static readonly object _fileLock = new object();

        public static void Trace(string logger, string message) {
            Write("TRACE", logger, message, false);
        }

        public static void Info(string logger, string message) {
            Write("INFO", logger, message, false);
        }

        public static void Warn(string logger, string message) {
            Write("WARN", logger, message, false);
        }

        public static void Error(string logger, string message) {
            Write("ERROR", logger, message, true);
        }

        public static void Fatal(string logger, string message) {
            Write("FATAL", logger, message, true);
        }

        /// <summary>
        /// The entry holds the exception's ToString, with its stack trace and inner exceptions.
        /// </summary>
        public static void Exception(string logger, string location, Exception ex) {
            Write("ERROR", logger, string.Format("{0}: {1}", location, ex), true);
        }

        /// <summary>
        ///     The name of the calling member, for the location of a log entry.
        /// </summary>
        public static string MemberLocation([CallerMemberName] string memberName = "") {
            return memberName;
        }

        private static void Write(string level, string logger, string message, bool isError) {
            // Local time, one line per entry, in the form time|level|logger|message.
            var entry = string.Format("{0:yyyy-MM-dd HH:mm:ss.fff}|{1}|{2}|{3}{4}", DateTime.Now, level, logger, message, Environment.NewLine);
            try {
                // The paths are asked of DataLocations on every write.
                var locations = DataLocations.Load();
                // Serializes writers within this process only.
                lock (_fileLock) {
                    File.AppendAllText(locations.NlogFilePath, entry);
                    if (isError) {
                        File.AppendAllText(locations.SoftwareLogFilePath, entry);
                    }
                }
            } catch (IOException) {
            } catch (UnauthorizedAccessException) {
            }
        }
    }
}
