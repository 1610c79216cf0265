/*
 * Raises a parameterless Event with EventArgs.Empty. Both raise methods copy the delegate to a
 * local before the null check and the call.
 */
using System;

namespace Torratra.Common {
    public class EventSource {
        public event EventHandler<EventArgs> Event;

        public void Raise() {
            var handler = Event;
            handler?.Invoke(this, EventArgs.Empty);
        }

        public void RaiseInvoked() {
            var handler = Event;
            handler?.Invoke(this, EventArgs.Empty);
        }
    }
}
