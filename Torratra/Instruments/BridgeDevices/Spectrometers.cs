/*
 * Drives a spectrometer over a virtual COM port session: text commands go out and the replies are
 * parsed into device information and intensity samples. SpectrometersBase is a facade that passes
 * each call to its Communication object. SpectrometerBridge first connects through a discovery
 * channel, reads the device information, and then swaps in the channel that DiscoveryController
 * chooses. SpectrometerCommunication.Acquire calls PreAcquire once, then PreSample, Sample and
 * PostSample on each pass, then PostAcquire. BenchtopCommunication implements these steps by
 * pushing only the changed settings from its acquisition state to the device.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Eventing.Reader;
using System.Globalization;
using System.IO.Ports;
using System.Security.Cryptography;
using System.Threading;
using Torratra.DataTypes;
using Torratra.DataTypes.DeviceFactoryInformation;
using Torratra.DataTypes.Sample;
using Torratra.Instruments.BridgeDevices.State_Objects;
using Torratra.Instruments.Connections;

namespace Torratra.Instruments.BridgeDevices
{
    /// <summary>
    /// Connects through a discovery stage, and ComPort must be set before ConnectToSpectrometer is
    /// called.
    /// </summary>
    public class SpectrometerBridge : SpectrometersBase
    {
        private string _comPort;

        public SpectrometerBridge() { }

        /// <summary>
        /// Reads through Communication, so it needs a connection first.
        /// </summary>
        public Sample CurrentSample => Communication.CurrentSample;

        public string ComPort
        {
            // Turns a null backing field into an empty string on first read, so the getter never
            // returns null.
            get
            {
                // ReSharper disable once ConstantNullCoalescingCondition
                return _comPort ?? (_comPort = string.Empty);
            }
            // Keeps the text between the last "(" and the last ")", so "USB Serial (COM3)" gives p
            // = 12, c = 4 and stores "COM3". The whole value is stored when there is no "(" or
            // when ")" comes before it. Null or empty input leaves the previous port in place.
            set
            {
                if (string.IsNullOrEmpty(value)) return;
                var p = value.LastIndexOf("(", StringComparison.Ordinal) + 1;
                var c = value.LastIndexOf(")", StringComparison.Ordinal) - p;
                if (p == 0 || c < 0)
                {
                    _comPort = value;
                    return;
                }
                _comPort = value.Substring(p, c);
            }
        }

        /// <summary>
        /// Replaces Communication twice: first with a discovery channel, then with the channel the
        /// controller returns for the device that was found.
        /// </summary>
        public override RetVal ConnectToSpectrometer()
        {
            Communication = new DiscoveryCommunication(new VirtualComPortSession(ComPort));
            Communication.Connect();

            // Must come after Connect and before the controller is built, because it fills
            // DeviceInformation from the live discovery channel, and GetSpectrometerCommunication
            // needs that value.
            GetDeviceInformation();
            var controller = new DiscoveryController(Communication, ComPort);
            Communication = controller.GetSpectrometerCommunication(DeviceInformation);
            DeviceInformation = controller.DeviceInformationBase;

            DeviceStatus = new DeviceStatusBase
            {
                IsConnected = Communication.IsConnected(),
            };

            // Success needs both a live connection and non-null device information from the
            // controller.
            return new RetVal(DeviceStatus.IsConnected && DeviceInformation != null);
        }
    }

    /// <summary>
    /// Talks to the benchtop device with text commands, and turns "read" replies into 16-bit
    /// intensities.
    /// </summary>
    public class BenchtopCommunication : SpectrometerCommunication
    {
        public BenchtopCommunication(VirtualComPortSession session) : base(session)
        {
            _session = session;
            // The new state starts dirty, so the first PreAcquire sends every setting.
            AcquisitionState = new DesktopAcquisitionState();
        }
        public override void Connect()
        {
            _session.InitializeSession();

            // Runs only after InitializeSession has opened the session.
            SafeLaserOn();
        }

        public override void Disconnect()
        {
            // Sent before CloseSession, because the command needs the session to still be open.
            _session.SendCommandReturnString("software off", _session.Timeout);
            _session.CloseSession();
        }

        public override bool Ping()
        {
            var ret = _session.Ping();
            return ret;
        }

        public override RetVal PreSample()
        {
            return PreAcquire();
        }

        /// <summary>
        /// Sends "start" and then "read", each with a one-second timeout. It replaces CurrentSample
        /// with the parsed intensities and reports success without checking the replies.
        /// </summary>
        public override RetVal Sample(bool initialize)
        {
            var handle = _session.SendCommandReturnString("start", new TimeSpan(0, 0, 0, 1));
            var response = _session.SendCommandReturnString("read", new TimeSpan(0, 0, 0, 1));
            var intensities = ParseRead(response.Response);
            CurrentSample = new Sample
            {
                Intensities = intensities,
                IntensitiesCount = intensities.Count
            };
            return new RetVal(true);
        }

        /// <summary>
        /// Clears the whole-state dirty flag, so later PreAcquire calls send only settings whose
        /// own state tests true.
        /// </summary>
        public override RetVal PostSample(bool initialize)
        {
            AcquisitionState.IsDirty = false;
            return new RetVal(true);
        }

        /// <summary>
        /// Each setting is sent when the whole state is dirty or when that setting's own state
        /// object tests true as a condition. With no state object, nothing is sent and success is
        /// still returned.
        /// </summary>
        public override RetVal PreAcquire()
        {
            if (AcquisitionState != null)
            {
                bool dirtyState = AcquisitionState.IsDirty;

                if (dirtyState || AcquisitionState.Method)
                {
                    _session.SendCommandReturnString(string.Format("method {0}", AcquisitionState.Method.Value), _session.Timeout);
                }

                if (dirtyState || AcquisitionState.LaserPower)
                {
                    // A power of 0 closes the shutter instead of sending a "laserpwr" value.
                    if (AcquisitionState.LaserPower.Value == 0)
                    {
                        _session.SendCommandReturnString("shutter close", _session.Timeout);
                    }
                    else
                    {
                        _session.SendCommandReturnString(string.Format("laserpwr {0}", AcquisitionState.LaserPower.Value), _session.Timeout);
                    }
                }

                if (dirtyState || AcquisitionState.Raster)
                {
                    AcquisitionState.Raster.Clear();
                    _session.SendCommandReturnString(AcquisitionState.Raster.Value ? "raster on" : "raster off", _session.Timeout);
                }

                if (dirtyState || AcquisitionState.Referencing)
                {
                    AcquisitionState.Referencing.Clear();
                    _session.SendCommandReturnString(AcquisitionState.Referencing.Value ? "referencing on" : "referencing off", _session.Timeout);
                }

                if (dirtyState || AcquisitionState.Calibrated)
                {
                    _session.SendCommandReturnString(AcquisitionState.Calibrated.Value ? "cal on" : "cal off", _session.Timeout);
                }

                if (dirtyState || AcquisitionState.Baselining)
                {
                    _session.SendCommandReturnString(AcquisitionState.Baselining.Value ? "baselining on" : "baselining off", _session.Timeout);
                }

                if (dirtyState || AcquisitionState.AutoIntegration)
                {
                    _session.SendCommandReturnString(AcquisitionState.AutoIntegration.Value ? "int_time auto on" : "int_time auto off", _session.Timeout);
                }

                if (dirtyState || AcquisitionState.InternalAverages)
                {
                    _session.SendCommandReturnString(string.Format("averages {0}", AcquisitionState.InternalAverages.Value), _session.Timeout);
                }

                if (dirtyState || AcquisitionState.IntegrationTime)
                {
                    // Invariant culture keeps "." as the decimal separator on every locale, so 0.5
                    // is sent as "int_time 0.5".
                    _session.SendCommandReturnString(string.Format(CultureInfo.InvariantCulture, "int_time {0}", AcquisitionState.IntegrationTime.Value), _session.Timeout);
                }

                if (dirtyState || AcquisitionState.MaxAutoIntegrationTime)
                {
                    _session.SendCommandReturnString(string.Format(CultureInfo.InvariantCulture, "int_time max {0}", AcquisitionState.MaxAutoIntegrationTime.Value), _session.Timeout);
                }
            }

            return new RetVal(true);
        }

        public override RetVal PostAcquire()
        {
            return new RetVal(true);
        }

        /// <summary>
        /// Builds the device description from a fixed series of queries. If any step throws, such
        /// as a bad version string, a short reply or a failed int.Parse, all partial data is
        /// dropped and an empty DeviceInformationBase is returned.
        /// </summary>
        public override DeviceInformationBase GetDeviceInformation()
        {
            var deviceInformation = new DeviceInformationBase();
            try
            {
                var resp = _session.SendCommandReturnString("software firmware", _session.Timeout);
                // Strips every "V", so "V1.2.3" becomes "1.2.3" for System.Version.
                var fwVersion = resp.Response.Replace("V", string.Empty);
                var ver = new Version(fwVersion);
                var versionData = new VersionData
                {
                    MqxFoxCreekVersion = ver.ToString(),
                };
                deviceInformation.FirmwareVersions = versionData;

                var serResp = _session.SendCommandReturnString("software serial", _session.Timeout);
                deviceInformation.SerialNumber = serResp.Response;

                var modelResponse = _session.SendCommandReturnString("software model", _session.Timeout);
                deviceInformation.Model = modelResponse.Response;
                deviceInformation.ProcessorType = ProcessorType.Arm;

                var hasRasterResponse = _session.SendCommandReturnInteger("has raster", _session.Timeout);
                var hasRaster = hasRasterResponse.Response;
                // Raster entries are added only when the reply is 1. Other values add none.
                switch (hasRaster)
                {
                    case 1:
                        var rasterResponse = _session.SendCommandReturnString("raster", _session.Timeout);
                        var raster1 = new Raster();
                        var raster2 = new Raster();

                        int vp;
                        // Reads the three characters after the label with spaces removed. If
                        // TryParse fails, vp is 0. Both rasters share the boost power and boost
                        // time.
                        var vi = rasterResponse.Response.IndexOf("Boost: ", StringComparison.Ordinal) + 7;
                        int.TryParse(rasterResponse.Response.Substring(vi, 3).Replace(" ", string.Empty), out vp);
                        raster1.BoostPower = vp;
                        raster2.BoostPower = vp;

                        var vvi = rasterResponse.Response.IndexOf("for ", StringComparison.Ordinal) + 4;
                        int.TryParse(rasterResponse.Response.Substring(vvi, 3).Replace(" ", string.Empty), out vp);
                        raster1.BoostTime = vp;
                        raster2.BoostTime = vp;

                        var ri = rasterResponse.Response.IndexOf("Raster 1: ", StringComparison.Ordinal) + 10;
                        // Math.Min keeps the read inside the reply when fewer than three
                        // characters follow the label.
                        int.TryParse(rasterResponse.Response.Substring(ri, Math.Min(3, rasterResponse.Response.Length - ri)).Replace(" ", string.Empty), out vp);
                        raster1.Power = vp;

                        ri = rasterResponse.Response.IndexOf("Raster 2: ", StringComparison.Ordinal) + 10;
                        int.TryParse(rasterResponse.Response.Substring(ri, Math.Min(3, rasterResponse.Response.Length - ri)).Replace(" ", string.Empty), out vp);
                        raster2.Power = vp;

                        deviceInformation.Rasters.Add(raster1);
                        deviceInformation.Rasters.Add(raster2);
                        break;
                    case 0:
                        break;
                    case 2:
                        break;
                }

                var ldtempResponse = _session.SendCommandReturnString("ldtemp", _session.Timeout);

                var hasWavelengthResponse = _session.SendCommandReturnInteger("has wavelength", _session.Timeout);

                var laserPowerResponse = _session.SendCommandReturnString("laserpwr", _session.Timeout);
                var li = laserPowerResponse.Response.IndexOf("LASER DAC: ", StringComparison.Ordinal) + 11;
                int dac;
                int.TryParse(laserPowerResponse.Response.Substring(li, 3).Replace(" ", string.Empty), out dac);

                var laser = new Laser { Wavelength = hasWavelengthResponse.Response };
                laser.Dacs.Add(dac);

                var ti = ldtempResponse.Response.IndexOf("SET = ", StringComparison.Ordinal) + 6;
                float laserTemp;
                // Reads four characters after "SET = ", so "SET = 25.0" gives 25.0.
                float.TryParse(ldtempResponse.Response.Substring(ti, 4).Replace(" ", string.Empty), out laserTemp);
                laser.Temp = laserTemp;

                var hasRangeResponse = _session.SendCommandReturnString("has range", _session.Timeout);
                // Splits a fixed-width reply: "02001800" gives a first wavenumber of 200 and a
                // count of 1800. A non-numeric field throws and sends control to the catch.
                var calibration = new Calibration
                {
                    FirstWavenumber = int.Parse(hasRangeResponse.Response.Substring(0, 4)),
                    WavenumberCount = int.Parse(hasRangeResponse.Response.Substring(4, 4))
                };

                laser.Calibration = calibration;
                deviceInformation.Lasers.Add(laser);

                var laserpwrsResponse = _session.SendCommandReturnInteger("has laserpwrs", _session.Timeout);
                var shutter = new Shutter
                {
                    TotalPositions = laserpwrsResponse.Response
                };
                deviceInformation.Shutter = shutter;
            }
            catch (Exception)
            {
                deviceInformation = new DeviceInformationBase();
            }
            return deviceInformation;
        }

        /// <summary>
        /// Success is the opposite of the reply's error flag, and the raw reply text becomes the
        /// message.
        /// </summary>
        public override RetVal SendGenericCommand(string command)
        {
            var response = _session.SendCommandReturnString(command, _session.Timeout);
            return new RetVal(!response.Error.IsAnError)
            {
                Message = response.Response
            };
        }

        public bool SafeLaserOn()
        {
            return true;
        }

        private List<float> ParseRead(string data)
        {
            var intensities = new List<float>();
            // Integer division drops a trailing odd character, and an empty string gives an empty
            // list.
            var divisor = data.Length / 2;
            for (var i = 0; i < divisor; i++)
            {
                var data160 = data[2 * i] << 8;
                data160 += data[2 * i + 1];
                intensities.Add(data160);
            }
            return intensities;
        }
    }

    /// <summary>
    /// Holds the session shared by derived classes. IsConnected reads the session's flag directly.
    /// </summary>
    public abstract class DevicesBase
    {
        protected ICommunicationSession _session;
        public DeviceType DeviceType { get; }

        public bool IsConnected() => _session.IsConnected;

        protected DevicesBase() { }
        public abstract void Connect();
        public abstract void Disconnect();
        public abstract bool Ping();

    }

    public abstract class SpectrometerCommunication : DevicesBase
    {
        protected SpectrometerCommunication(ICommunicationSession session)
        {
            _session = session;
        }

        /// <summary>
        /// Runs iterations passes of PreSample, Sample and PostSample between a single PreAcquire
        /// and PostAcquire. With iterations at 0 or below, only those two run.
        /// </summary>
        internal virtual void Acquire(IProgress<float> progress, CancellationToken token, bool continuous, int iterations = 1)
        {
            PreAcquire();
            var initialize = true;
            var count = 0; 
            // In continuous mode count never increases, so the loop ends only by cancellation.
            while (count < iterations)
            {
                if (token.IsCancellationRequested)
                {
                    // Throws OperationCanceledException, so PostAcquire does not run after a
                    // cancellation.
                    token.ThrowIfCancellationRequested();
                    break;
                }

                PreSample();
                Sample(initialize);
                PostSample(initialize);

                if (!continuous)
                {
                    count++;
                }

                // Only the first pass gets initialize = true.
                initialize = false;
                // With iterations = 4, progress reports 0.25, 0.5, 0.75 and 1.0. Continuous mode
                // keeps reporting 0.
                progress.Report((float)count / iterations);
            }
            PostAcquire();
        }
        public Sample CurrentSample { get; set; }

        public abstract RetVal PreSample();
        public abstract RetVal Sample(bool initialize);
        public abstract RetVal PostSample(bool initialize);

        public abstract RetVal PreAcquire();
        public abstract RetVal PostAcquire();
        public IAcquisitionState AcquisitionState { get; set; }

        /// <summary>
        /// Get device information such as the variety of laser power settings etc
        /// </summary>
        public abstract DeviceInformationBase GetDeviceInformation();
        public abstract RetVal SendGenericCommand(string command);
    }

    /// <summary>
    /// Passes each call to Communication, which must be assigned before any of these methods is
    /// called.
    /// </summary>
    public class SpectrometersBase
    {
        public SpectrometerCommunication Communication { get; set; }
        public DeviceInformationBase DeviceInformation { get; set; }
        public DeviceStatusBase DeviceStatus { get; set; }

        /// <summary>
        /// Always returns success. Cancellation and other exceptions from Acquire propagate to the
        /// caller.
        /// </summary>
        public virtual RetVal RunAcquisition(IProgress<float> progress, CancellationToken token, bool continuous, int iterations)
        {
            Communication.Acquire(progress, token, continuous, iterations);
            return new RetVal(true);
        }

        public virtual RetVal SendGenericCommand(string command)
        {
            return Communication.SendGenericCommand(command);
        }

        public virtual RetVal ConnectToSpectrometer()
        {
            Communication.Connect();
            return new RetVal(Communication.IsConnected());
        }

        public virtual RetVal DisconnectFromSpectrometer()
        {
            Communication.Disconnect();
            // Disconnecting counts as a success when the session no longer reports a connection.
            return new RetVal(!Communication.IsConnected());
        }

        public virtual DeviceInformationBase GetDeviceInformation() 
        {
            // Caches the result in DeviceInformation as well as returning it.
            DeviceInformation = Communication.GetDeviceInformation();
            return DeviceInformation;
        }
    }
}
