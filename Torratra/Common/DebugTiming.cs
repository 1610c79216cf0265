/*
 * Console stopwatch built on one shared static start time. Start records that time, ReadTime
 * prints and returns the elapsed span, and ReadTimeRestart does the same and then restarts.
 */
using System;

namespace Torratra.Common {
    public static class DebugTiming {
        private static DateTimeOffset _time;

        public static void Start(string message = "") {
            _time = DateTimeOffset.UtcNow;
            Console.WriteLine(string.Format("\nStart Time: {0}\t{1}\n", _time.TimeOfDay, message));
        }

        public static TimeSpan ReadTime(string message = "") {
            var currentTime = DateTimeOffset.UtcNow;
            var ts = currentTime - _time;
            Console.WriteLine(string.Format("\nTimeSpan: {0}\t{1}\n", ts.TotalMilliseconds, message));
            return currentTime - _time;
        }

        public static TimeSpan ReadTimeRestart(string message = "") {
            var ts = DateTimeOffset.UtcNow - _time;
            Console.WriteLine(string.Format("\nTimeSpan: {0}\t{1}\n", ts.TotalMilliseconds, message));
            // Start prints its own start line with an empty message, so each restart writes two
            // console outputs.
            Start();
            return ts;
        }
    }
}
