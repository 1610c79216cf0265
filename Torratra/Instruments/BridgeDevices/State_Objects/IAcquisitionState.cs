/*
 * Groups the settings of an acquisition as typed state members, together with an overall IsDirty
 * flag and the two stepper positions held in SteppersState.
 */
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Runtime.Remoting.Contexts;

namespace Torratra.Instruments.BridgeDevices.State_Objects
{
    public interface IAcquisitionState
    {
        /// <summary>
        /// Unlike StateBase, this flag is settable by any caller, and the interface does not tie it
        /// to the members' own state.
        /// </summary>
        bool IsDirty { get; set; }
        IntState Method { get; set; }
        IntState LaserPower { get; set; }
        BoolState Raster { get; set; }
        BoolState Referencing { get; set; }
        BoolState Calibrated { get; set; }
        BoolState Baselining { get; set; }
        BoolState AutoIntegration { get; set; }
        IntState InternalAverages { get; set; }
        FloatState IntegrationTime { get; set; }
        FloatState MaxAutoIntegrationTime { get; set; }
        
        /// <summary>
        /// A plain class with no change tracking of its own, unlike the other members.
        /// </summary>
        SteppersState SteppersState { get; set; }
    }
}
