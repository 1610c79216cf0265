using System;
using System.Timers;

namespace Controllers
{
    /// <summary>
    /// Counts the time without user activity; elapses once when it has lasted the logout time.
    /// </summary>
    public class LogOffTimer : IDisposable
    {
        public LogOffTimer(TimeSpan logoutTime)
        {
            // AutoReset false raises Elapsed once; logout time must be positive.
            Timer = new Timer(logoutTime.TotalMilliseconds) { AutoReset = false };
            Timer.Start();
        }

        public Timer Timer { get; private set; }

        /// <summary>
        /// Starts the count again (the user did something).
        /// </summary>
        public void ResetTime()
        {
            // Stop then Start restarts the full logout time, also after it has elapsed.
            Timer.Stop();
            Timer.Start();
        }

        public void Dispose()
        {
            Timer.Dispose();
        }
    }
}
