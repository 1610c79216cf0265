/*
 * Holds a step value for each of two steppers as plain settable integers, with no change tracking.
 */
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Runtime.Remoting.Contexts;

namespace Torratra.Instruments.BridgeDevices.State_Objects
{
    public class SteppersState
    {
        public int StepperOneStep { get; set; }

        public int StepperTwoStep { get; set; }
    }
}
