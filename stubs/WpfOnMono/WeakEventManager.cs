// Stands in, where the build is not on Windows, for WPF's generic WeakEventManager<TEventSource, TEventArgs>, which
// Mono's WindowsBase lacks: the logic under the windows subscribes through it and must run in the tests under Mono.
// The handler's target is held weakly, as WPF's does: a collected listener is no longer called.
using System;
using System.Reflection;

namespace System.Windows
{
    public static class WeakEventManager<TEventSource, TEventArgs> where TEventArgs : EventArgs
    {
        public static void AddHandler(TEventSource source, string eventName, EventHandler<TEventArgs> handler)
        {
            var target = handler.Target == null ? null : new WeakReference(handler.Target);
            var method = handler.Method;
            var eventInfo = typeof(TEventSource).GetEvent(eventName, BindingFlags.Instance | BindingFlags.Public);
            EventHandler<TEventArgs> forward = null;
            forward = (sender, args) =>
            {
                if (target == null)
                {
                    method.Invoke(null, new[] { sender, args });
                    return;
                }

                var listener = target.Target;
                if (listener == null)
                {
                    eventInfo.RemoveEventHandler(source, forward);
                }
                else
                {
                    method.Invoke(listener, new[] { sender, args });
                }
            };
            eventInfo.AddEventHandler(source, forward);
        }
    }
}
