/*
 * Stores a moment as whole seconds since the Unix epoch, built from the current UTC time, a raw
 * count or a DateTime. It is shown in local time using GlobalParams.DateTimeString.
 */
using System;

namespace Torratra.Common {
    public class GlobalDateTime {
        public GlobalDateTime(bool utcNow) {
            // When utcNow is false, UnixTime stays 0, which is the epoch itself.
            if (utcNow) UnixTime = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }

        public GlobalDateTime(long unixTime) {
            UnixTime = unixTime;
        }

        public GlobalDateTime(DateTime dateTimeUtc) {
            // DateTimeOffset treats Local and Unspecified kinds as local time and applies the
            // machine's offset.
            var dateTimeOffset = new DateTimeOffset(dateTimeUtc);
            UnixTime = dateTimeOffset.ToUnixTimeSeconds();
        }

        public long UnixTime { get; }

        public bool Equals(DateTime dateTime) {
            var dateTimeOffset = new DateTimeOffset(dateTime);
            // Matches only UTC-kind values in the same second, because ToUnixTimeSeconds drops
            // sub-second parts.
            return dateTime.Kind == DateTimeKind.Utc && UnixTime == dateTimeOffset.ToUnixTimeSeconds();
        }

        public bool Equals(long unixTime) {
            return UnixTime == unixTime;
        }

        public override string ToString() {
            var time = DateTimeOffset.FromUnixTimeSeconds(UnixTime);
            time = time.ToLocalTime();
            return time.ToString(GlobalParams.DateTimeString);
        }

        public DateTimeOffset ToDateTime() {
            return DateTimeOffset.FromUnixTimeSeconds(UnixTime).ToLocalTime();
        }
    }
}
