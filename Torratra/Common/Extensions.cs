/*
 * TimeSpan helpers. Zero ignores its receiver and returns a zero span, and IsZero tests for
 * exactly zero ticks.
 */
using System;

namespace Torratra.Common {
    public static class Extensions {
        public static TimeSpan Zero(this TimeSpan timeSpan) {
            return new TimeSpan(0, 0, 0, 0, 0);
        }

        public static bool IsZero(this TimeSpan timeSpan) {
            return timeSpan.Equals(new TimeSpan(0, 0, 0, 0, 0));
        }
    }
}
