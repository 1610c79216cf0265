/*
 * Holds a value with a dirty flag that starts true on construction and is reset only by Clear,
 * though subclasses may set it again.
 */
namespace Torratra.Instruments.BridgeDevices.State_Objects
{
    public abstract class StateBase<T>
    {
        protected StateBase()
        {
            IsDirty = true;
        }
        
        public abstract T Value { get; set; }

        public bool IsDirty { get; protected set; }
        public void Clear()
        {
            IsDirty = false;
        }

        /// <summary>
        /// Lets a state be tested directly as a bool, which reads IsDirty, so a null reference
        /// throws here.
        /// </summary>
        public static implicit operator bool(StateBase<T> stateBase)
        {
            return stateBase.IsDirty;
        }
    }
}
