/*
 * Publishes COM device detection. Raise and RaiseInvoked both invoke Event with args that carry
 * the port name. Event starts with an empty handler, so raising it with no subscribers does not
 * throw a null reference.
 */
using System;
using System.IO.Ports;

namespace Torratra.Common {
    public class ComEventSource {
        public event EventHandler<ComDeviceDetectedEventArgs> Event = (c, e) => { };

        public void Raise(string comPort) {
            Event(this, new ComDeviceDetectedEventArgs(comPort));
        }

        public void RaiseInvoked(string comPort) {
            Event(this, new ComDeviceDetectedEventArgs(comPort));
        }
    }

    public class ComDeviceDetectedEventArgs : EventArgs {
        public ComDeviceDetectedEventArgs(string comPort) {
            ComPort = comPort;
        }

        public string ComPort { get; set; }
    }
}
