/*
 * Provides a first-contact connection that identifies an instrument over an ICommunicationSession.
 * Connect, Disconnect and Ping pass straight through to the session. GetDeviceInformation sends a
 * fixed sequence of text commands to fill in processor type, model and firmware version. The
 * sampling and acquisition steps do no I/O and return a false RetVal.
 */
using System.Runtime.CompilerServices;
using System.Threading;
using Torratra.DataTypes;
using Torratra.DataTypes.DeviceFactoryInformation;

namespace Torratra.Instruments.BridgeDevices
{
    public class DiscoveryCommunication : SpectrometerCommunication
    {

        public DiscoveryCommunication(ICommunicationSession session)
            : base(session)
        {
            _session = session;
        }

        private ICommunicationSession _session;

        public override void Connect()
        {
            _session.InitializeSession();
        }


        public override void Disconnect()
        {
            _session.CloseSession();
        }


        public override bool Ping()
        {
            return _session.Ping();
        }

        public override RetVal PreSample()
        {
            return new RetVal(false);
        }

        public override RetVal Sample(bool initialize)
        {
            return new RetVal(false);
        }

        public override RetVal PostSample(bool initialize)
        {
            return new RetVal(false);
        }

        public override RetVal PreAcquire()
        {
            return new RetVal(false);
        }



        public override RetVal PostAcquire()
        {
            return new RetVal(false);
        }

        /// <summary>
        /// Order matters here. "software on" goes first and its reply is ignored. An answer of 1 to
        /// "has processor" means Arm9, and any other integer means Benchtop. Every command uses the
        /// session's own Timeout. Any exception discards the partly filled object and returns null,
        /// so callers must handle a null result.
        /// </summary>
        public override DeviceInformationBase GetDeviceInformation()
        {
            var info = new DeviceInformationBase();

            try
            {
                _session.SendCommandReturnString("software on", _session.Timeout);
                var hasProcessor = _session.SendCommandReturnInteger("has processor", _session.Timeout);

                info.ProcessorType = hasProcessor.Response == 1 ? ProcessorType.Arm9 : ProcessorType.Benchtop;

                var modelResponse = _session.SendCommandReturnString("software model", _session.Timeout);

                info.Model = modelResponse.Response;

                var versionResponse = _session.SendCommandReturnString("a5version", _session.Timeout);

                info.FirmwareVersions = new VersionData { VcommNorthForkVersion = versionResponse.Response };
            }
            catch (System.Exception)
            {
                info = null;
            }

            return info;
        }


        /// <summary>
        /// Passes any text command through unchanged. The RetVal is true when the session reported
        /// no error, and its Message carries the reply text.
        /// </summary>
        public override RetVal SendGenericCommand(string command)
        {
            var response = _session.SendCommandReturnString(command, _session.Timeout);

            return new RetVal(!response.Error.IsAnError){Message = response.Response,};

        }
    }
}
