using System;
using System.Threading;

namespace Torratra.Common {
    /// <summary>
    ///     An event that may be raised from any thread: its subscribers are called on the thread that created it
    ///     (through that thread's synchronization context, the UI dispatcher for the controllers), so they may touch
    ///     what that thread owns. Without a context they are called on the raising thread.
    /// </summary>
    public class ThreadedEvent<T> where T : EventArgs {
        private readonly SynchronizationContext _context;
        private readonly int _threadId;

        /// <summary>
        /// Must be created on the thread whose context should run the subscribers.
        /// </summary>
        public ThreadedEvent() {
            _context = SynchronizationContext.Current;
            _threadId = Thread.CurrentThread.ManagedThreadId;
        }

        public event EventHandler<T> Event;

        public void Raise() {
            // EventArgs.Empty as T is null unless T is EventArgs itself, so subscribers then get
            // null args.
            Raise(EventArgs.Empty as T);
        }

        public void Raise(T args) {
            // The subscribers present at this moment are the ones called, even when the call is
            // posted.
            var handler = Event;
            if (handler == null) {
                return;
            }

            if (_context == null || Thread.CurrentThread.ManagedThreadId == _threadId) {
                handler(this, args);
            } else {
                // Asynchronous: Raise returns before the subscribers run.
                _context.Post(state => handler(this, args), null);
            }
        }
    }
}
