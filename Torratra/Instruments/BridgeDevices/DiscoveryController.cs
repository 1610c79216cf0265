/*
 * Builds the long-lived instrument connection from the ProcessorType found during discovery.
 * GetSpectrometerCommunication stores the given information, runs the builder for that processor
 * type, and returns whatever connection field the builder left. For Benchtop, the discovery
 * connection is closed first. A BenchtopCommunication over a VirtualComPortSession is then opened
 * on the same port name, and its own device information replaces the stored one.
 */
using Torratra.DataTypes;
using Torratra.DataTypes.DeviceFactoryInformation;

namespace Torratra.Instruments.BridgeDevices
{
    public class DiscoveryController
    {

        /// <summary>
        /// Holds the caller's discovery result at first; after a benchtop build it holds the
        /// information reported by the new connection.
        /// </summary>
        public DeviceInformationBase DeviceInformationBase;

        private SpectrometerCommunication _spectrometerCommunication;

        private SpectrometerCommunication _discoveryCommunication;
        private string _comPort;

        public DiscoveryController(SpectrometerCommunication discoveryCommunication, string comPort)
        {
            _discoveryCommunication = discoveryCommunication;
            _comPort = comPort;
        }

        public SpectrometerCommunication GetSpectrometerCommunication(DeviceInformationBase deviceInformationBase)
        {
            DeviceInformationBase = deviceInformationBase;

            switch (DeviceInformationBase.ProcessorType)
            {
                case ProcessorType.Benchtop:
                    BuildBenchtopCommunication();
                    break;
                case ProcessorType.Arm9:
                    BuildHandheldCommunication();
                    break;
            }

            return _spectrometerCommunication;
        }

        private void BuildBenchtopCommunication()
        {
            // The discovery session is closed before a new session is opened on the same port
            // name.
            _discoveryCommunication.Disconnect();

            _spectrometerCommunication = new BenchtopCommunication(new VirtualComPortSession(_comPort));
            _spectrometerCommunication.Connect();

            DeviceInformationBase = _spectrometerCommunication.GetDeviceInformation();

        }

        private void BuildHandheldCommunication()
        {

        }
    }
}
