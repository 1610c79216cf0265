/*
 * Raises Event with caller-supplied TypedEventArgs<object> as the args. Nothing happens when there
 * are no subscribers.
 */
using System;

namespace Torratra.Common {
    public class TypedEventSource {
        public event EventHandler<EventArgs> Event;

        public void RaiseInvoked(TypedEventArgs<object> ea) {
            var handler = Event;
            handler?.Invoke(this, ea);
        }
    }
}
