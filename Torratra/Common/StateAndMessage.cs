/*
 * Pairs a GenericState with an optional message; with no arguments, the state is Valid and the
 * message is null.
 */
using SlxdiEnumsAndConstants;

namespace Torratra.Common
{
    public class StateAndMessage
    {
        public GenericState State;
        public string Message;

        public StateAndMessage()
        {
            Message = null;
            State = GenericState.Valid;
        }

        public StateAndMessage(GenericState state, string message = null)
        {
            State = state;
            Message = message;
        }
    }
}
