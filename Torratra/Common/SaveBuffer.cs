/*
 * Wraps an object or text for saving, stamped with its UTC creation time and a new Guid. The typed
 * constructors chain to the default one, so every instance gets both.
 */
using System;

namespace Torratra.Common {
    public class SaveBuffer {
        public SaveBuffer() {
            Created = DateTime.UtcNow;
            UniqueId = Guid.NewGuid();
        }

        public SaveBuffer(object o) : this() {
            Object = o;
        }

        public SaveBuffer(string s) : this() {
            Text = s;
        }

        public Guid UniqueId { get; private set; }

        public DateTime Created { get; private set; }

        public bool Boolean { get; set; }

        public object Object { get; set; }

        public string Text { get; set; }
    }
}
