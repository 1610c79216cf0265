/*
 * Event arguments that carry one value of any type, set once at construction.
 */
using System;

namespace Torratra.Common {
    public class TypedEventArgs<T> : EventArgs {
        public TypedEventArgs(T data) {
            Data = data;
        }

        public T Data { get; }
    }
}
