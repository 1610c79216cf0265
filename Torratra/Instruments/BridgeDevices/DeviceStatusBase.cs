/*
 * Holds a mutable status snapshot of a device: connection, laser firing, and an error flag with
 * its message. The constructor starts every flag false and the message empty rather than null.
 */
namespace Torratra.Instruments.BridgeDevices
{
    public class DeviceStatusBase
    {

        public DeviceStatusBase()
        {
            IsConnected = false;
            IsLaserFiring = false;
            HasError = false;
            ErrorMessage = string.Empty;
        }

        public bool IsConnected { get; set; }
        public bool IsLaserFiring { get; set; }

        public bool HasError { get; set; }
        public string ErrorMessage { get; set; }

    }
}
