/*
 * Drives a handheld spectrometer through a serial command session. Each device operation sends a
 * text command ending in "\r" and passes an ERR along, and most operations return at once when
 * that ERR already holds an error. A run goes in this order: InitiateAcquisition caches the
 * acquisition settings and sends them to the device; StartAcquisition starts the scan with a wait
 * computed from the cached settings; DownloadSpectrum picks a read command, decodes the reply and
 * stores one SpectrumItem in LastDownloadedSpectraList. The cached settings, LastReadData and
 * LastParsedData carry results from one call to the next, so the calls must keep that order. When
 * matching is requested, match data from the device is decoded as a second spectrum and attached
 * as a correlation.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using Torratra.DataTypes;
using Torratra.Helpers;
using Torratra.Instruments.Connections;

namespace Torratra.Instruments.Devices
{
    /// <summary>
    /// Implements the device, acquisition and firmware-settings interfaces for this instrument.
    /// Only the acquisition path and its configuration commands talk to the device; the
    /// library-management, upload and firmware members answer without sending anything.
    /// </summary>
    internal class MqxHandheld : DeviceBase, IOs, IAcquisition, IFirmwareSettings
    {
        /// <summary>
        /// Extracts numbers and substrings from device replies: the auto-integration time, the
        /// library count and the calibration date.
        /// </summary>
        private readonly RxValidate _rxValidate;
        /// <summary>
        /// Every device command in this class goes through this session, which is also handed to
        /// the base class; InterlockStatus is the only method that checks it for null first.
        /// </summary>
        private readonly IComPortSession _session;

        /// <summary>
        /// Passes null as the base's first argument, together with the session. Both lists are
        /// created here so that CreateSpectrumItem can clear and add to LastDownloadedSpectraList
        /// on the first download.
        /// </summary>
        public MqxHandheld(IComPortSession session) : base(null, session)
        {
            _session = session;
            _rxValidate = new RxValidate();
            LastParsedData = new List<float>();
            LastDownloadedSpectraList = new List<SpectrumItem>();
        }

        #region Ios Fields & Methods

        #region Settable Fields

        public List<int> Laserpwrs { get; set; }

        public string AutoAcquisitionWaitTime { get; set; }

        public string SpectraDownloadFilePath { get; set; }

        public List<string> CurrentUserLibraryContents { get; set; }

        public string MqxFirmwareFilePath { get; set; }

        public string VcommFirmwareFilePath { get; set; }

        /// <summary>
        /// The only firmware version read in this class: CreateSpectrumItem writes its string form
        /// into each spectrum's FirmwareVersion.
        /// </summary>
        public Version MqxFoxCreekFirmwareVersion { get; set; }

        public Version VcommNorthForkFirmwareVersion { get; set; }

        public Version KernelFirmwareVersion { get; set; }

        #region Unsupported
        /// <summary>
        /// Awaits an empty task and returns err untouched, so callers see no error and
        /// CombinedLogFiles is not filled here.
        /// </summary>
        public async Task<ERR> DownloadLogFiles(ERR err)
        {
            await Task.Run(() =>
            {

            });
            return err;
        }

        #endregion
       
        //field to hold all logs returned from the device as a single string
        public StringBuilder CombinedLogFiles { get; set; }

        #region Unsupported
        /// <summary>
        /// After an empty task, sets an INSTRUMENT error on the ERR it was passed, logs it and
        /// returns that same object, whatever state it was in before.
        /// </summary>
        public async Task<ERR> EnableDisableWysriLibrary(ERR err, EnableDisable enableDisable, string libraryName)
        {
            await Task.Run(() =>
            {

            });
            err.SetError(ErrorCodeEnum.INSTRUMENT,
                "Mqx Cannot Enable/Disable Wysri Libraries");
            err.LogError();
            return err;
        }
        /// <summary>
        /// Returns err unchanged without querying the device, so StjLibraryVersion keeps whatever
        /// value a caller assigned.
        /// </summary>
        public async Task<ERR> GetStjLibraryVersion(ERR err)
        {
            await Task.Run(() =>
            {

            });
            return err;
        }
        #endregion

        public string StjLibraryVersion { get; set; }

        #region Unsupported

        public RasterType RasterType { get; set; }

        #endregion

        /// <summary>
        /// Copied into a spectrum only when Calibrated is set (0 is used otherwise) and copied into
        /// every match correlation.
        /// </summary>
        public int FirstWavenumber { get; set; }

        public string SerialNumber { get; set; }

        public int Wavelength { get; set; }


        #region Private Fields

        /// <summary>
        /// Reply of the last read command with its trailing five characters removed;
        /// ParseIntensities decodes each pair of characters as one intensity. A read that starts
        /// with an error already present sets it to null.
        /// </summary>
        private string LastReadData { get; set; }

        /// <summary>
        /// Intensities decoded by the latest ParseIntensities call. It is null when the data
        /// averaged to zero, and also when a read began with an error already present.
        /// </summary>
        private List<float> LastParsedData { get; set; }

        /// <summary>
        /// Holds only the spectrum built by the most recent CreateSpectrumItem, because the list is
        /// cleared before each add.
        /// </summary>
        public List<SpectrumItem> LastDownloadedSpectraList { get; set; }

        /// <summary>
        /// Settings cached by InitiateAcquisition. StartAcquisition uses them to size its wait,
        /// DownloadSpectrum uses them to choose a read command, and CreateSpectrumItem copies them
        /// into spectrum metadata.
        /// </summary>
        private bool Referencing { get; set; }
        private bool Calibrated { get; set; }
        private bool Baselined { get; set; }
        private int Averages { get; set; }
        /// <summary>
        /// Multiplied by 1000 when waits are sized. After a start with auto-integration, it is
        /// replaced by the value parsed from the device reply.
        /// </summary>
        private double IntegrationTime { get; set; }
        private bool AutoIntegration { get; set; }
        private double MaxAutoIntegrationTime { get; set; }
        private int LaserPower { get; set; }

        /// <summary>
        /// Set by StartAcquisition and read by CreateSpectrumItem to decide whether match data is
        /// fetched after the spectrum.
        /// </summary>
        private bool _matching;
        /// <summary>
        /// Filled only by LastCalibrationDate. It is converted to a DateTime for each spectrum, and
        /// while it is null that conversion gives DateTime.MinValue.
        /// </summary>
        private string LastCalDate { get; set; }

        #endregion

        #region Unsupported
        /// <summary>
        /// Returns err unchanged; no firmware is sent to the device.
        /// </summary>
        public async Task<ERR> UpdateDeviceFirmware(ERR err)
        {
            await Task.Run(() =>
            {

            });
            return err;
        }

        #endregion
        #endregion

        #region IAcquisition Fields & Methods
        /// <summary>
        /// Caches the requested settings, then sends them in a fixed order: interlock check, laser,
        /// raster, referencing, baselining, averages, integration time and the auto-integration
        /// limit. No calibration or auto-integration command is sent here; those two flags only
        /// steer the later start and read steps.
        /// </summary>
        public async Task<ERR> InitiateAcquisition(ERR err, int laserPower, string rasterPower, bool referencing,
            bool calibrated, bool baselined,
            bool autoIntegration, int averages, int methodNumber, double integrationTime,
            double maxAutoIntegrationTime, bool polarize)
        {
            if (err.IsAnError)
                return err;

            //methods function not supported, so give an error 
            if (methodNumber != 0)
            {
                // Execution continues past this point. Any step below that finds err marked as an
                // error returns it without sending its command.
                err.SetError(ErrorCodeEnum.OPERATION_NOT_CONFIGURED, "MQX Cannot Execute Methods");
                err.LogError();
            }

            // The fields are cached before any command goes out, so they hold the requested values
            // even if a later command fails.
            Referencing = referencing;
            Calibrated = calibrated;
            Baselined = baselined;
            Averages = averages;
            IntegrationTime = integrationTime;
            AutoIntegration = autoIntegration;
            LaserPower = laserPower;
            MaxAutoIntegrationTime = maxAutoIntegrationTime;

            // The interlock is checked before the laser is touched. An INACTIVE switch marks err,
            // and each following step then skips its command.
            err = await InterlockStatus(err);

            // A power of 0 turns the laser off. Any other value first selects that power and then
            // switches the laser on; for example, 50 sends "laserpwr select 50" followed by
            // "laserpwr on".
            if (LaserPower == 0)
            {
                err = await LaserPowerOff(err);
            }
            else
            {
                err = await LaserPowerSet(err, laserPower);
                err = await LaserPowerOn(err);
            }


            //turn raster on/off
            switch (rasterPower)
            {
                // Only the exact strings On and Off have an effect. Any other value, null
                // included, leaves the raster as it is.
                case "On":
                    err = await RasterOn(err);
                    break;
                case "Off":
                    err = await RasterOff(err);
                    break;
            }

            // Referencing and baselining are sent on every call, either on or off, so the device
            // always matches the flags just cached.
            if (referencing)
            {
                err = await ReferencingOn(err);
            }
            else
            {
                err = await ReferencingOff(err);
            }

            if (baselined)
            {
                err = await BaseliningOn(err);
            }
            else
            {
                err = await BaseliningOff(err);
            }

            // These three values are sent last. Both times are formatted with the invariant
            // culture inside their setters.
            err = await SetAverages(err, averages);

            err = await SetIntegrationTime(err, integrationTime);

            err = await SetMaxAutoIntegrationTime(err, maxAutoIntegrationTime);

            return err;
        }

        #endregion

        public ShutterType ShutterType { get; set; }

        /// <summary>
        /// Ends an acquisition only by turning the raster off; the laser is left in whatever state
        /// it was in.
        /// </summary>
        public async Task<ERR> TerminateAcquisition(ERR err)
        {
            if (err.IsAnError)
                return err;

            err = await RasterOff(err);
            return err;
        }

        /// <summary>
        /// Starts a scan and waits for it, sending "start auto" when AutoIntegration is cached and
        /// "start" otherwise. Exceptions are logged on a separate ERR, so the err that is returned
        /// does not carry them.
        /// </summary>
        public async Task<ERR> StartAcquisition(ERR err, bool matching)
        {
            try
            {
                if (err.IsAnError)
                    return err;
                // Stored before the scan so that CreateSpectrumItem, called later from
                // DownloadSpectrum, knows whether to fetch match data.
                _matching = matching;
                await Task.Run(() =>
                {
                    string resp;
                    //calculate int time on mqx with referencing
                    var intTime = (int) Math.Ceiling(IntegrationTime * 1000);
                    // The cached time is multiplied by 1000 and rounded up, then doubled when
                    // referencing: 0.25 gives 250, or 500 with referencing.
                    if (Referencing)
                    {
                        intTime *= 2;
                    }

                    //calculate return time
                    var returnTime = intTime * Averages + 500;


                    // The wait is the time multiplied by the number of averages, plus 500. For
                    // example, 500 with 4 averages gives 2500, and auto-integration adds 10000
                    // more for a total of 12500.
                    if (AutoIntegration)
                    {
                        err = _session.SendCommandGetResponse(err, "start auto\r", out resp, ResponseType.STANDARD, 0,
                            returnTime + 10000);
                    }
                    else
                    {
                        err = _session.SendCommandGetResponse(err, "start\r", out resp, ResponseType.STANDARD, 0,
                            returnTime);
                    }


                    //if we used auto int, return that back
                    if (AutoIntegration)
                    {
                        // The float parsed from the reply replaces IntegrationTime. Later read
                        // waits and the spectrum's IntTime therefore use this value.
                        _rxValidate.RxParseFloat(resp, 2, 6, out var temp);
                        IntegrationTime = temp;
                    }
                });
            }
            catch (Exception ex)
            {
                var err2 = new ERR();
                err2.LogException(ex);
            }

            return err;
        }

        #region Sample testing methods

        /// <summary>
        /// Reads the last scan with one of three read commands and turns the reply into a
        /// SpectrumItem through CreateSpectrumItem. It must run after InitiateAcquisition and
        /// StartAcquisition, because their cached flags choose the command.
        /// </summary>
        public async Task<ERR> DownloadSpectrum(ERR err)
        {
            //if there was an error, return nulls
            if (err.IsAnError)
            {
                LastReadData = null;
                LastParsedData = null;
                return err;
            }

            try
            {
                // Calibrated without baselining uses "read cal". Otherwise, auto-integration or
                // baselining uses "read clean", and plain "read" is used only when none of these
                // hold. So Calibrated together with Baselined reads clean.
                if (Calibrated && !Baselined)
                {
                    err = await ReadCal(err);
                }
                else if (AutoIntegration || Baselined)
                {
                    err = await ReadClean(err);
                }
                else
                {
                    err = await Read(err);
                }

                //error check the reads
                err = await CreateSpectrumItem(err);
            }
            catch (Exception ex)
            {
                err.LogException(ex);
            }

            return err;
        }


        /// <summary>
        /// Sends "read" and stores the reply minus its last five characters in LastReadData. A null
        /// reply, or one of five characters or fewer, marks an INSTRUMENT error and leaves
        /// LastReadData as it was.
        /// </summary>
        public async Task<ERR> Read(ERR err)
        {
            //if there was an error, return nulls
            if (err.IsAnError)
            {
                LastReadData = null;
                LastParsedData = null;
                return err;
            }

            try
            {
                await Task.Run(() =>
                {
                    err = _session.SendCommandGetResponse(err, "read\r", out var resp, ResponseType.STANDARD, 0,
                        (int) IntegrationTime * 1000);
                    if (resp != null && resp.Length > 5)
                    {
                        LastReadData = resp.Remove(resp.Length - 5);
                    }
                    else
                    {
                        err.SetError(ErrorCodeEnum.INSTRUMENT);
                    }
                });
            }
            catch (Exception ex)
            {
                err.LogException(ex);
            }

            return err;
        }

        /// <summary>
        /// Same as Read but sends "read cal"; DownloadSpectrum uses it for calibrated data without
        /// baselining.
        /// </summary>
        public async Task<ERR> ReadCal(ERR err)
        {
            //if there was an error, return nulls
            if (err.IsAnError)
            {
                LastReadData = null;
                LastParsedData = null;
                return err;
            }

            try
            {
                await Task.Run(() =>
                {
                    err = _session.SendCommandGetResponse(err, "read cal\r", out var resp, ResponseType.STANDARD, 0,
                        (int) IntegrationTime * 1000);
                    if (resp != null && resp.Length > 5)
                    {
                        LastReadData = resp.Remove(resp.Length - 5);
                    }
                    else
                    {
                        err.SetError(ErrorCodeEnum.INSTRUMENT);
                    }
                });
            }
            catch (Exception ex)
            {
                err.LogException(ex);
            }

            return err;
        }

        /// <summary>
        /// Same as Read but sends "read clean"; DownloadSpectrum uses it when auto-integration or
        /// baselining is cached, unless the calibrated-only case applies.
        /// </summary>
        public async Task<ERR> ReadClean(ERR err)
        {
            //if there was an error, return nulls
            if (err.IsAnError)
            {
                LastReadData = null;
                LastParsedData = null;
                return err;
            }

            try
            {
                await Task.Run(() =>
                {
                    err = _session.SendCommandGetResponse(err, "read clean\r", out var resp, ResponseType.STANDARD, 0,
                        (int) IntegrationTime * 1000);
                    if (resp != null && resp.Length > 5)
                    {
                        LastReadData = resp.Remove(resp.Length - 5);
                    }
                    else
                    {
                        err.SetError(ErrorCodeEnum.INSTRUMENT);
                    }
                });
            }
            catch (Exception ex)
            {
                err.LogException(ex);
            }

            return err;
        }


        /// <summary>
        /// Stores the trimmed reply in LastReadReference rather than LastReadData, so nothing in
        /// this class decodes it or puts it into a spectrum. Unlike the other reads, a reply of
        /// exactly five characters is accepted and yields an empty string.
        /// </summary>
        public async Task<ERR> ReadReference(ERR err)
        {
            //if there was an error, return nulls
            if (err.IsAnError)
            {
                LastReadData = null;
                LastParsedData = null;
                return err;
            }

            try
            {
                await Task.Run(() =>
                {
                    err = _session.SendCommandGetResponse(err, "read reference\r", out var resp, ResponseType.STANDARD,
                        0, 0);
                    if (resp != null && resp.Length >= 5)
                    {
                        LastReadReference = resp.Remove(resp.Length - 5);
                    }
                    else
                    {
                        err.SetError(ErrorCodeEnum.INSTRUMENT);
                    }
                });
            }
            catch (Exception ex)
            {
                err.LogException(ex);
            }

            return err;
        }

        public string LastReadReference { get; set; }

        #endregion

        #region Instrument Configurations

        /// <summary>
        /// Queries the interlock switch. When there is no session it returns without sending
        /// anything or setting an error. A reply containing INACTIVE sets MAGSWITCH.
        /// </summary>
        public async Task<ERR> InterlockStatus(ERR err)
        {
            if (err.IsAnError)
                return err;

            try
            {
                await Task.Run(() =>
                {
                    if (_session == null)
                        return;

                    err = _session.SendCommandGetResponse(err, "status magsw\r", out var resp, ResponseType.STANDARD, 0,
                        0);
                    TerminalExecutionResponse = resp;

                    // A failed query stops here, so its reply is never searched.
                    if (err.IsAnError)
                        return;

                    //Check the response for an indication that the interlock is inactive
                    if (resp.Contains("INACTIVE"))
                        err.SetError(ErrorCodeEnum.MAGSWITCH);
                });
            }
            catch (Exception ex)
            {
                var err2 = new ERR();
                err2.LogException(ex);
            }

            return err;
        }


        /// <summary>
        /// Invariant formatting keeps a point as the decimal separator, so 0.5 goes out as
        /// "int_time 0.5" even on a machine whose culture uses a comma.
        /// </summary>
        public async Task<ERR> SetIntegrationTime(ERR err, double integrationTime)
        {
            if (err.IsAnError)
                return err;

            try
            {
                await Task.Run(() =>
                {
                    err = _session.SendCommandGetResponse(err, "int_time " + integrationTime.ToString(CultureInfo.InvariantCulture) + "\r", out var resp,
                        ResponseType.STANDARD, 0, 0);
                    TerminalExecutionResponse = resp;
                });
            }
            catch (Exception ex)
            {
                var err2 = new ERR();
                err2.LogException(ex);
            }

            return err;
        }

        /// <summary>
        /// Sends the auto-integration limit as "int_time max" followed by the invariantly formatted
        /// value.
        /// </summary>
        public async Task<ERR> SetMaxAutoIntegrationTime(ERR err, double integrationTime)
        {
            if (err.IsAnError)
                return err;

            try
            {
                await Task.Run(() =>
                {
                    err = _session.SendCommandGetResponse(err, "int_time max " + integrationTime.ToString(CultureInfo.InvariantCulture) + "\r",
                        out var resp, ResponseType.STANDARD, 0, 0);
                    TerminalExecutionResponse = resp;
                });
            }
            catch (Exception ex)
            {
                var err2 = new ERR();
                err2.LogException(ex);
            }

            return err;
        }

        /// <summary>
        /// Switches the laser on. InitiateAcquisition always calls LaserPowerSet first, so the
        /// power is chosen before the laser turns on.
        /// </summary>
        public async Task<ERR> LaserPowerOn(ERR err)
        {
            if (err.IsAnError)
                return err;

            try
            {
                await Task.Run(() =>
                {
                    err = _session.SendCommandGetResponse(err, "laserpwr on\r", out var resp, ResponseType.STANDARD,
                        0,
                        0);
                    TerminalExecutionResponse = resp;
                });
            }
            catch (Exception ex)
            {
                var err2 = new ERR();
                err2.LogException(ex);
            }

            return err;
        }

        /// <summary>
        /// Builds "laserpwr select N" from the integer power. This is the only command in this
        /// class that passes 5000 as the fourth argument of SendCommandGetResponse.
        /// </summary>
        public async Task<ERR> LaserPowerSet(ERR err, int power)
        {
            if (err.IsAnError)
                return err;

            try
            {
                await Task.Run(() =>
                {
                    var sendCommand = "laserpwr" + " " + "select" + " " + power + "\r";
                    err = _session.SendCommandGetResponse(err, sendCommand, out var resp, ResponseType.STANDARD,
                        5000, 0);
                    TerminalExecutionResponse = resp;
                });
            }
            catch (Exception ex)
            {
                var err2 = new ERR();
                err2.LogException(ex);
            }

            return err;
        }

        /// <summary>
        /// Unlike LaserPowerOn, the off command is sent with ResponseType.NONE.
        /// </summary>
        public async Task<ERR> LaserPowerOff(ERR err)
        {
            if (err.IsAnError)
                return err;

            try
            {
                await Task.Run(() =>
                {
                    err = _session.SendCommandGetResponse(err, "laserpwr off\r", out var resp, ResponseType.NONE,
                        0,
                        0);
                    TerminalExecutionResponse = resp;
                });
            }
            catch (Exception ex)
            {
                var err2 = new ERR();
                err2.LogException(ex);
            }

            return err;
        }

        /// <summary>
        /// Sent with ResponseType.NONE, like the other on/off toggles below.
        /// </summary>
        public async Task<ERR> RasterOn(ERR err)
        {
            if (err.IsAnError)
                return err;

            try
            {
                await Task.Run(() =>
                {
                    err = _session.SendCommandGetResponse(err, "raster on\r", out var resp, ResponseType.NONE, 0,
                        0);
                    TerminalExecutionResponse = resp;
                });
            }
            catch (Exception ex)
            {
                var err2 = new ERR();
                err2.LogException(ex);
            }

            return err;
        }

        /// <summary>
        /// InitiateAcquisition never sends this; the cached Calibrated flag only changes which read
        /// command DownloadSpectrum uses.
        /// </summary>
        public async Task<ERR> CalibrationOn(ERR err)
        {
            if (err.IsAnError)
                return err;

            try
            {
                await Task.Run(() =>
                {
                    err = _session.SendCommandGetResponse(err, "cal on\r", out var resp, ResponseType.NONE, 0,
                        0);
                    TerminalExecutionResponse = resp;
                });
            }
            catch (Exception ex)
            {
                var err2 = new ERR();
                err2.LogException(ex);
            }

            return err;
        }

        /// <summary>
        /// Counterpart of CalibrationOn, sending "cal off"; the acquisition path does not call it
        /// either.
        /// </summary>
        public async Task<ERR> CalibrationOff(ERR err)
        {
            if (err.IsAnError)
                return err;

            try
            {
                await Task.Run(() =>
                {
                    err = _session.SendCommandGetResponse(err, "cal off\r", out var resp, ResponseType.NONE, 0,
                        0);
                    TerminalExecutionResponse = resp;
                });
            }
            catch (Exception ex)
            {
                var err2 = new ERR();
                err2.LogException(ex);
            }

            return err;
        }

        /// <summary>
        /// InitiateAcquisition sends either this or BaseliningOff on every call.
        /// </summary>
        public async Task<ERR> BaseliningOn(ERR err)
        {
            if (err.IsAnError)
                return err;

            try
            {
                await Task.Run(() =>
                {
                    err = _session.SendCommandGetResponse(err, "baselining on\r", out var resp, ResponseType.NONE,
                        0,
                        0);
                    TerminalExecutionResponse = resp;
                });
            }
            catch (Exception ex)
            {
                var err2 = new ERR();
                err2.LogException(ex);
            }

            return err;
        }

        public async Task<ERR> BaseliningOff(ERR err)
        {
            if (err.IsAnError)
                return err;

            try
            {
                await Task.Run(() =>
                {
                    err = _session.SendCommandGetResponse(err, "baselining off\r", out var resp, ResponseType.NONE,
                        0,
                        0);
                    TerminalExecutionResponse = resp;
                });
            }
            catch (Exception ex)
            {
                var err2 = new ERR();
                err2.LogException(ex);
            }

            return err;
        }

        /// <summary>
        /// InitiateAcquisition does not send this. The cached AutoIntegration flag alone decides
        /// whether StartAcquisition sends "start auto".
        /// </summary>
        public async Task<ERR> AutoIntegrationOn(ERR err)
        {
            if (err.IsAnError)
                return err;

            try
            {
                await Task.Run(() =>
                {
                    err = _session.SendCommandGetResponse(err, "int_time auto on\r", out var resp, ResponseType.NONE,
                        0,
                        0);
                    TerminalExecutionResponse = resp;
                });
            }
            catch (Exception ex)
            {
                var err2 = new ERR();
                err2.LogException(ex);
            }

            return err;
        }

        /// <summary>
        /// Counterpart of AutoIntegrationOn, sending "int_time auto off".
        /// </summary>
        public async Task<ERR> AutoIntegratinoOff(ERR err)
        {
            if (err.IsAnError)
                return err;

            try
            {
                await Task.Run(() =>
                {
                    err = _session.SendCommandGetResponse(err, "int_time auto off\r", out var resp, ResponseType.NONE,
                        0,
                        0);
                    TerminalExecutionResponse = resp;
                });
            }
            catch (Exception ex)
            {
                var err2 = new ERR();
                err2.LogException(ex);
            }

            return err;
        }

        /// <summary>
        /// Sends the count as plain text, for example "averages 4". StartAcquisition multiplies its
        /// wait by the cached copy of this value.
        /// </summary>
        public async Task<ERR> SetAverages(ERR err, int averages)
        {
            if (err.IsAnError)
                return err;

            try
            {
                await Task.Run(() =>
                {
                    err = _session.SendCommandGetResponse(err, "averages " + averages + "\r", out var resp,
                        ResponseType.NONE, 0, 0);
                    TerminalExecutionResponse = resp;
                });
            }
            catch (Exception ex)
            {
                var err2 = new ERR();
                err2.LogException(ex);
            }

            return err;
        }

        /// <summary>
        /// Called both by InitiateAcquisition, when the raster is requested Off, and by
        /// TerminateAcquisition.
        /// </summary>
        public async Task<ERR> RasterOff(ERR err)
        {
            if (err.IsAnError)
                return err;

            try
            {
                await Task.Run(() =>
                {
                    err = _session.SendCommandGetResponse(err, "raster off\r", out var resp, ResponseType.NONE, 0,
                        0);
                    TerminalExecutionResponse = resp;
                });
            }
            catch (Exception ex)
            {
                var err2 = new ERR();
                err2.LogException(ex);
            }

            return err;
        }

        /// <summary>
        /// With referencing on, StartAcquisition doubles the per-average time it waits for.
        /// </summary>
        public async Task<ERR> ReferencingOn(ERR err)
        {
            if (err.IsAnError)
                return err;

            try
            {
                await Task.Run(() =>
                {
                    err = _session.SendCommandGetResponse(err, "referencing on\r", out var resp, ResponseType.NONE,
                        0, 0);
                    TerminalExecutionResponse = resp;
                });
            }
            catch (Exception ex)
            {
                var err2 = new ERR();
                err2.LogException(ex);
            }

            return err;
        }

        public async Task<ERR> ReferencingOff(ERR err)
        {
            if (err.IsAnError)
                return err;

            try
            {
                await Task.Run(() =>
                {
                    err = _session.SendCommandGetResponse(err, "referencing off\r", out var resp, ResponseType.NONE,
                        0, 0);
                    TerminalExecutionResponse = resp;
                });
            }
            catch (Exception ex)
            {
                var err2 = new ERR();
                err2.LogException(ex);
            }

            return err;
        }

        /// <summary>
        /// Reads the calibration date. When RxSubstring succeeds on the reply with 2 and 5, the
        /// extracted text replaces resp and is stored in LastCalDate, while
        /// TerminalExecutionResponse keeps the full reply.
        /// </summary>
        public async Task<ERR> LastCalibrationDate(ERR err)
        {
            if (err.IsAnError)
                return err;

            try
            {
                await Task.Run(() =>
                {
                    err = _session.SendCommandGetResponse(err, "cal date\r", out var resp, ResponseType.STANDARD, 0,
                        0);
                    TerminalExecutionResponse = resp;
                    if (_rxValidate.RxSubstring(resp, 2, 5, out resp))
                    {
                        LastCalDate = resp;
                    }
                });
            }
            catch (Exception ex)
            {
                var err2 = new ERR();
                err2.LogException(ex);
            }

            return err;
        }

        #endregion

        #region Private Methods

        //parses intensity data from mqx device
        private async Task<ERR> ParseIntensities(ERR err, string response)
        {
            // An earlier error or empty input sets BAD_PARAMETER and returns before the try block,
            // so LastParsedData keeps its previous value.
            if (err.IsAnError || string.IsNullOrEmpty(response))
            {
                err.SetError(ErrorCodeEnum.BAD_PARAMETER);
                return err;
            }

            // A new list is built on each call, so a list already handed to a SpectrumItem is
            // never changed by a later parse.
            List<float> outIntensities = new List<float>();
            try
            {
                await Task.Run(() =>
                {
                    //parse bytes into unsigned int 16, it is returned high -> low
                    var size = response.Length / 2;
                    // Each pair of characters forms one 16-bit value, high part first: character
                    // codes 1 and then 2 give (1 << 8) + 2 = 258. A trailing odd character is
                    // skipped, because size is Length / 2.
                    for (var i = 0; i < size; i++)
                    {
                        var lowByte = (int) response[2 * i] << 8;
                        lowByte += response[2 * i + 1];
                        outIntensities.Add(lowByte);
                    }

                    //If no intensities were parsed or the average intensity is essentially 0 then the acquisition
                    // was likely terminated and an empty spectrum received
                    if (outIntensities.Count == 0 || Math.Abs(outIntensities.Average()) < 0.000001)
                    {
                        outIntensities = null;
                    }
                });
            }
            catch (Exception ex)
            {
                // Exceptions are logged on a separate ERR. The finally block still stores whatever
                // had been collected into LastParsedData.
                var err2 = new ERR();
                err2.LogException(ex);
            }
            finally
            {
                //save values so we don't have to recalculate them when its time to create our spectrum item
                LastParsedData = outIntensities;
            }

            return err;
        }

        /// <summary>
        /// Asks the device to match the last scan against its libraries, then reads the match
        /// spectrum into LastReadData for CreateSpectrumItem to decode. A correlation is added to
        /// tempItem only when the match reply contains no ERROR, in any letter case.
        /// </summary>
        private async Task<ERR> LibraryMatch(ERR err, SpectrumItem tempItem)
        {
            if (err.IsAnError)
                return err;

            try
            {
                await Task.Run(() =>
                {
                    //create a blank correlation item
                    var correlation = new CorrelationItem();

                    //populate static correlation elements
                    correlation.FirstWavenumber = FirstWavenumber;
                    // These flags are set to true for every correlation, whatever settings were
                    // cached for the acquisition.
                    correlation.Calibrated = true;
                    correlation.Baselined = true;
                    correlation.Referencing = true;
                    correlation.AutoInt = true;

                    //give correlation a refrence to parent item
                    correlation.Parent = tempItem;


                    err = _session.SendCommandGetResponse(err, "lib count\r", out var resp,
                        ResponseType.STANDARD, 0, 0);

                    // The library count sizes the match wait at 100 per library, so 30 libraries
                    // give 3000.
                    _rxValidate.RxParseI32(resp, 2, 4, out var count, false);

                    //wait a certain number of millisec per library depending on how slow the device is
                    var returnTime = count * 100;

                    err = _session.SendCommandGetResponse(err, "lib match\r", out resp,
                        ResponseType.STANDARD, 0, returnTime);


                    //if correlation did not time out parse all the data and stop waiting
                    if (!resp.ToUpper().Contains("ERROR"))
                    {
                        //parse correlation library name
                        if (resp.Length > 9)
                        {
                            // The library name is the reply without its first four and last five
                            // characters; a 20-character reply yields the 11 characters starting
                            // at index 4. A reply of nine characters or fewer leaves Comment
                            // unset.
                            correlation.Comment = resp.Substring(4, resp.Length - 9);
                            tempItem.Comment = correlation.Comment;
                        }

                        err = _session.SendCommandGetResponse(err, "read match\r", out resp,
                             ResponseType.STANDARD, 0, 0);
                         if (resp != null && resp.Length > 5)
                         {
                             LastReadData = resp.Remove(resp.Length - 5);
                         }
                         else
                         {
                             err.SetError(ErrorCodeEnum.INSTRUMENT);
                         }
                        // The correlation is added even when "read match" fails. In that case err
                        // is marked and LastReadData still holds the scan data.
                        tempItem.Correlations.Add(correlation);
                    }
                });
            }
            catch (Exception ex)
            {
                var err2 = new ERR();
                err2.LogException(ex);
            }

            return err;
        }

        /// <summary>
        /// Builds one SpectrumItem from the cached settings and the last read, and makes it the
        /// only entry of LastDownloadedSpectraList. LastCalDate passes through Convert.ToDateTime,
        /// which gives DateTime.MinValue while no date has been read. When matching is on, it then
        /// runs LibraryMatch and decodes the match spectrum as the first correlation's intensities.
        /// </summary>
        private async Task<ERR> CreateSpectrumItem(ERR err)
        {
            if (err.IsAnError)
                return err;

            //single datapoint intensities we reference as we go as we create our spectrum item
            var tempItem = new SpectrumItem
            {
                AcquireDateTime = DateTime.Now,
                AutoInt = AutoIntegration,
                Averages = Averages,
                Baselined = Baselined,
                Referencing = Referencing,
                Calibrated = Calibrated,
                FirmwareVersion = MqxFoxCreekFirmwareVersion.ToString(),
                IntTime = IntegrationTime,
                LaserPwr = LaserPower,
                Wavelength = Wavelength,
                LastCalDateTime = Convert.ToDateTime(LastCalDate)
            };
            
            tempItem.SerialNum = SerialNumber;

            //setting some static values
            tempItem.FirstWavenumber = Calibrated ? FirstWavenumber : 0;

            // Intensities are decoded after the metadata is set. If decoding produces null because
            // the data averaged to zero, the item is still stored with null intensities.
            err = await ParseIntensities(err, LastReadData);
            tempItem.Intensities = LastParsedData;




            //if we are matching get a sample sync back and continue to parse new data
            if (_matching)
            {
                
                
                // LibraryMatch overwrites LastReadData with the match spectrum, so this second
                // parse decodes that spectrum. tempItem.Intensities keeps the earlier list because
                // each parse builds a new one.
                err = await LibraryMatch(err, tempItem);
                err = await ParseIntensities(err, LastReadData);
                // Only a match that added a correlation receives the decoded match intensities.
                if (tempItem.Correlations.Count > 0)
                {
                    tempItem.Correlations[0].Intensities = LastParsedData;
                }
            }

            //clear previous parsed data
            LastDownloadedSpectraList.Clear();

            //add our completed spectrum item to the list of spectra.
            LastDownloadedSpectraList.Add(tempItem);

            return err;
        }

        #endregion

        #region Unsupported

        /// <summary>
        /// Delegates to the base class's Unsupported helper with an INSTRUMENT code and a message;
        /// the next five members do the same.
        /// </summary>
        public Task<ERR> StartOpAcquisition(ERR err, bool matching, Guid OpId)
        {
            return Unsupported(err, ErrorCodeEnum.INSTRUMENT, "Mqx Cannot Run Operating Procedures");
        }

        public Task<ERR> UploadLinuxPackage(ERR err, byte[] byteArray, string fileName)
        {
            return Unsupported(err, ErrorCodeEnum.INSTRUMENT, "Mqx Cannot Upload Linux Packages");
        }

        public Task<ERR> FirmwareUpdate(ERR err, string scriptFileName)
        {
            return Unsupported(err, ErrorCodeEnum.INSTRUMENT, "Mqx Cannot Run Firmware Update Scripts");
        }

        public Task<ERR> RebootDevice(ERR err)
        {
            return Unsupported(err, ErrorCodeEnum.INSTRUMENT, "Mqx Cannot Reboot");
        }

        public Task<ERR> UploadEncryptedLibrary(ERR err, IEnumerable<string> filePathList)
        {
            return Unsupported(err, ErrorCodeEnum.INSTRUMENT, "Mqx Cannot Upload Encrypted Libraries");
        }

        public Task<ERR> ListWysriLibraries(ERR err)
        {
            return Unsupported(err, ErrorCodeEnum.INSTRUMENT, "Mqx Cannot List Wysri Libraries");
        }

        #region Firmware Upgrade
        /// <summary>
        /// Both firmware-update overloads set and log an INSTRUMENT error on the ERR they were
        /// passed, without looking at the byte data.
        /// </summary>
        public async Task<ERR> UpdateLinuxMqxFirmware(ERR err, byte[] mqxByteArray, byte[] vcommByteArray)
        {
            await Task.Run(() =>
            {

            });
            err.SetError(ErrorCodeEnum.INSTRUMENT,"Mqx Cannot Update This Version of Firmware");
            err.LogError();
            return err;
        }

        public async Task<ERR> UpdateLinuxMqxFirmware(ERR err, List<Tuple<string, byte[]>> files)
        {
            await Task.Run(() =>
            {

            });
            err.SetError(ErrorCodeEnum.INSTRUMENT, "Mqx Cannot Update This Version of Firmware");
            err.LogError();
            return err;
        }
       
        #endregion

        /// <summary>
        /// Like every member from here through EnableDisableStjLibrary, this awaits an empty task
        /// and then sets and logs an INSTRUMENT error on err.
        /// </summary>
        public async Task<ERR> UploadAccessFile(ERR err, byte[] byteArray)
        {
            await Task.Run(() =>
            {

            });
            err.SetError(ErrorCodeEnum.INSTRUMENT,
                "Mqx Cannot Upload Access File");
            err.LogError();
            return err;
        }

       
        /// <summary>
        /// The three Stj upload members report the same message.
        /// </summary>
        public async Task<ERR> UploadFullStjLibrary(ERR err, byte[] byteArray, uint checkSum, int count)
        {
            await Task.Run(() =>
            {

            });
            err.SetError(ErrorCodeEnum.INSTRUMENT,
                "Mqx Cannot Upload Stj Components");
            err.LogError();
            return err;
        }


        public async Task<ERR> UploadStjMetaData(ERR err, byte[] byteArray, uint checkSum, int count)
        {
            await Task.Run(() =>
            {

            });
            err.SetError(ErrorCodeEnum.INSTRUMENT,
                "Mqx Cannot Upload Stj Components");
            err.LogError();
            return err;
        }


        public async Task<ERR> UploadStjNames(ERR err, byte[] byteArray, uint checkSum, int count)
        {
            await Task.Run(() =>
            {

            });
            err.SetError(ErrorCodeEnum.INSTRUMENT,
                "Mqx Cannot Upload Stj Components");
            err.LogError();
            return err;
        }


        public async Task<ERR> UploadUserLibrarySpectra(ERR err, byte[] byteArray, string libraryName, string spectraName)
        {
            await Task.Run(() =>
            {

            });
            err.SetError(ErrorCodeEnum.INSTRUMENT,
                "Mqx Cannot Upload User Components");
            err.LogError();
            return err;
        }


        public async Task<ERR> RenameLibrary(ERR err, string oldLibraryName, string newLibraryName)
        {
            await Task.Run(() =>
            {

            });
            err.SetError(ErrorCodeEnum.INSTRUMENT,
                "Mqx Cannot Rename Components");
            err.LogError();
            return err;
        }


        public async Task<ERR> DeleteLibrary(ERR err, string libraryName, SpectrometerType type)
        {
            await Task.Run(() =>
            {

            });
            err.SetError(ErrorCodeEnum.INSTRUMENT,
                "Mqx Cannot Delete Components");
            err.LogError();
            return err;
        }


        public async Task<ERR> ListUserLibraries(ERR err)
        {
            await Task.Run(() =>
            {

            });
            err.SetError(ErrorCodeEnum.INSTRUMENT,
                "Mqx Cannot List User Components");
            err.LogError();
            return err;
        }


        public async Task<ERR> ListStjLibraries(ERR err)
        {
            await Task.Run(() =>
            {

            });
            err.SetError(ErrorCodeEnum.INSTRUMENT,
                "Mqx Cannot List Stj Components");
            err.LogError();
            return err;
        }


        public async Task<ERR> ListUserLibraryContents(ERR err, string libraryName)
        {
            await Task.Run(() =>
            {

            });
            err.SetError(ErrorCodeEnum.INSTRUMENT,
                "Mqx Cannot List User Component Contents");
            err.LogError();
            return err;
        }


        /// <summary>
        /// Reports failure to callers. Matching is available only inside DownloadSpectrum, through
        /// the _matching flag and LibraryMatch.
        /// </summary>
        public async Task<ERR> ListLibraryMatches(ERR err)
        {
            await Task.Run(() =>
            {

            });
            err.SetError(ErrorCodeEnum.INSTRUMENT,
                "Mqx Cannot Match");
            err.LogError();
            return err;
        }


        public async Task<ERR> EnableDisableUserLibrary(ERR err, EnableDisable enableDisable, string libraryName)
        {
            await Task.Run(() =>
            {

            });
            err.SetError(ErrorCodeEnum.INSTRUMENT,
                "Mqx Cannot Enable User Components");
            err.LogError();
            return err;
        }


        public async Task<ERR> EnableDisableStjLibrary(ERR err, EnableDisable enableDisable, string libraryName)
        {
            await Task.Run(() =>
            {

            });
            err.SetError(ErrorCodeEnum.INSTRUMENT,
                "Mqx Cannot Enable Stj Components");
            err.LogError();
            return err;
        }

        /// <summary>
        /// Ignores the incoming err and arg, and returns a new ERR(false) paired with an empty
        /// string. DeviceModel below does the same.
        /// </summary>
        public async Task<Tuple<ERR, string>> EepromUpdate(ERR err, string arg)
        {
            await Task.Run(() =>
            {

            });
            return new Tuple<ERR, string>(new ERR(false), "");
        }


        public async Task<Tuple<ERR, string>> DeviceModel(ERR err, string arg)
        {
            await Task.Run(() =>
            {

            });
            return new Tuple<ERR, string>(new ERR(false), "");
        }

        #endregion

        #region Unimplemented Methods

        public string Response { get; set; }

        /// <summary>
        /// Sends nothing and returns a new ERR(false); the raster is switched off only by
        /// RasterOff.
        /// </summary>
        public ERR RaserOff()
        {
            return new ERR(false);
        }

        #endregion
    }
}
    #endregion
