/*
 * Drives a profiler instrument by sending text commands over a command session, passing an ERR
 * value through each step. Each setter builds one command, and some first check a numeric argument
 * against a fixed range. InitiateExperiment and InitiateProfilerSettings chain these setters into
 * setup sequences, and TerminateAcquisition switches the lasers and rastering off. The gimbal
 * offset read from the device is cached in a field. A spectrum can be uploaded to a fixed path,
 * correlated on the device and the result downloaded, so the upload must come before
 * CorrelateAndDownload, whose command names that same path.
 */
using Newtonsoft.Json;
using Torratra.Common;
using Torratra.DataTypes;
using Torratra.DataTypes.UserSettings;
using Torratra.Instruments.Connections;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace Torratra.Instruments.Devices
{
    public class Profiler : Linux, IProfilerAcquisition
    {
        /// <summary>
        /// Kept alongside the base class so that CorrelateAndDownload can issue a command on the
        /// session directly, with its own 35-second timeout.
        /// </summary>
        IComPortSession _session;
        /// <summary>
        /// Source name passed to every SystemLogger call in this class.
        /// </summary>
        private const string _logger = "Torratra.Instruments.Devices.Profiler";


        /// <summary>
        /// Written only by ProfilerGimbalOffsetQuery, as the out target when the device's reply is
        /// parsed.
        /// </summary>
        private int _profilerGimbalOffset;

        public Profiler(UserSettings userSettings, ProfilerSettings profilerSettings, IComPortSession session) : base(userSettings, session)
        {
            _session = session;
        }

        public async Task<ERR> ProfilerQuery(ERR err)
        {
            // The tuple returned by the send is discarded, so the caller gets back the same ERR it
            // passed in; the plain on/off and set commands below work the same way.
            var _ = await BaseSendCommandGetStdTerminatedResponse(err, "profiler", 0);
            return err;
        }

        public async Task<ERR> ProfilerOn(ERR err)
        {
            var _ = await BaseSendCommandGetStdTerminatedResponse(err, "profiler on", 0);
            return err;
        }

        public async Task<ERR> ProfilerOff(ERR err)
        {
            var _ = await BaseSendCommandGetStdTerminatedResponse(err, "profiler off", 0);
            return err;
        }

        public async Task<ERR> ProfilerLaserpwrOn(ERR err)
        {
            var _ = await BaseSendCommandGetStdTerminatedResponse(err, "profiler laserpwr on", 0);
            return err;
        }

        public async Task<ERR> ProfilerLaserpwrOff(ERR err)
        {
            var _ = await BaseSendCommandGetStdTerminatedResponse(err, "profiler laserpwr off", 0);
            return err;
        }

        public async Task<ERR> CalibratedOn(ERR err)
        {
            var _ = await BaseSendCommandGetStdTerminatedResponse(err, "cal on", 0);
            return err;
        }

        public async Task<ERR> CalibratedOff(ERR err)
        {
            var _ = await BaseSendCommandGetStdTerminatedResponse(err, "cal off", 0);
            return err;
        }

        public async Task<ERR> ProfilerLaserpwrSet(ERR err, int laserpower)
        {
            try
            {
                // Range(1, 5) yields 1 through 5 inclusive, so 0 or 6 is rejected: a warning is
                // logged, nothing is sent and err comes back unchanged.
                if (Enumerable.Range(1, 5).Contains(laserpower))
                {
                    var _ = await BaseSendCommandGetStdTerminatedResponse(err, "profiler laserpwr " + laserpower, 0);
                }
                else
                {
                    SystemLogger.Warn(_logger, "ProfilerLaserpwrSet");
                    
                }
            }
            catch (Exception e)
            {
                SystemLogger.Exception(_logger, "ProfilerLaserpwrSet", e);
            }

            return err;
        }
        public async Task<ERR> ProfilerLaserpwrLevelsSet(ERR err, List<int> dacLevels)
        {
            try
            {
                // Exactly five levels are required; null or any other count logs a warning and
                // sends nothing.
                if (dacLevels != null && dacLevels.Count == 5)
                {
                    StringBuilder levelStrings = new StringBuilder();
                    foreach (int dacLevel in dacLevels)
                    {
                        // Each level gets a leading space, so [10, 20, 30, 40, 50] produces
                        // "profiler laserpwr levels 10 20 30 40 50", with no space needed after
                        // "levels".
                        levelStrings.Append(" " + dacLevel);
                    }

                    var _ = await BaseSendCommandGetStdTerminatedResponse(err, "profiler laserpwr levels" + levelStrings, 0);
                }
                else
                {
                    SystemLogger.Warn(_logger, "ProfilerLaserpwrLevelsSet");

                }
            }
            catch (Exception e)
            {
                SystemLogger.Exception(_logger, "ProfilerLaserpwrLevelsSet", e);
            }

            return err;
        }

        public async Task<ERR> ProfilerThresholdSet(ERR err, double threshold)
        {
            // Invariant culture keeps '.' as the decimal separator, so 0.25 is sent as "profiler
            // threshold 0.25" even where the local culture would write "0,25".
            var _ = await BaseSendCommandGetStdTerminatedResponse(err, "profiler threshold " + threshold.ToString(CultureInfo.InvariantCulture), 0);
            return err;
        }

        public async Task<ERR> ProfilerIntegrationTimeSet(ERR err, double integrationTime)
        {
            // Same invariant formatting as the threshold, so the number always reaches the device
            // with a dot separator.
            var _ = await BaseSendCommandGetStdTerminatedResponse(err, "profiler int_time " + integrationTime.ToString(CultureInfo.InvariantCulture), 0);
            return err;
        }

        public async Task<ERR> ProfilerReferencingOn(ERR err)
        {
            var res = await BaseSendCommandGetStdTerminatedResponse(err, "profiler referencing on", 0);
            return err;
        }

        public async Task<ERR> ProfilerReferencingOff(ERR err)
        {
            var _ = await BaseSendCommandGetStdTerminatedResponse(err, "profiler referencing off", 0);
            return err;
        }

        public async Task<ERR> ProfilerReferencingOnce(ERR err)
        {
            var _ = await BaseSendCommandGetStdTerminatedResponse(err, "profiler referencing once", 0);
            return err;
        }

        public async Task<ERR> ProfilerGimbalHome(ERR err)
        {
            var _ = await BaseSendCommandGetStdTerminatedResponse(err, "profiler gimbal home", 0);
            return err;
        }

        public async Task<ERR> ProfilerGimbal(ERR err, int gimbalPosition)
        {
            try
            {
                // Accepts 0 through 999; unlike most setters here, the ERR returned by the send
                // replaces err, so a failed send reaches the caller.
                if (Enumerable.Range(0, 1000).Contains(gimbalPosition))
                {
                    (err, var _) = await BaseSendCommandGetStdTerminatedResponse(err, $"profiler gimbal {gimbalPosition}", 0);
                }
                else
                {
                    SystemLogger.Warn(_logger, "ProfilerGimbalSet");

                }
            }
            catch (Exception e)
            {
                SystemLogger.Exception(_logger, "ProfilerGimbalSet", e);
            }

            return err;
        }

        public async Task<ERR> ProfilerGimbalOffsetSet(ERR err, int gimbalOffset)
        {
            try
            {
                // Range(0, 1280) covers 0 through 1279; 1280 or any negative value only logs a
                // warning.
                if (Enumerable.Range(0, 1280).Contains(gimbalOffset))
                {
                    var _ = await BaseSendCommandGetStdTerminatedResponse(err, "profiler gimbal offset " + gimbalOffset, 0);
                }
                else
                {
                    SystemLogger.Warn(_logger, "ProfilerGimbalOffsetSet");

                }
            }
            catch (Exception e)
            {
                SystemLogger.Exception(_logger, "ProfilerGimbalOffsetSet", e);
            }

            return err;
        }


        public async Task<ERR> ProfilerGimbalOffsetQuery(ERR err)
        {
            try
            {
                (ERR retErr, var queryResult) = await BaseSendCommandGetStdTerminatedResponse(err, $"profiler gimbal offset", 0);
                err = retErr;
                // When parsing succeeds, the integer lands in _profilerGimbalOffset; when it
                // fails, err is marked INVALID_RESPONSE, so a reply that cannot be parsed shows as
                // an error even if the send itself succeeded.
                if (_rxValidate.RxParseI32(queryResult, 2, 4, out _profilerGimbalOffset, false) == false)
                {
                    err.SetError(ErrorCodeEnum.INVALID_RESPONSE);
                    SystemLogger.Warn(_logger, "ProfilerGimbalOffsetQueryParseFailed");

                }
            }
            catch (Exception e)
            {
                SystemLogger.Exception(_logger, "ProfilerGimbalOffsetQuery", e);
            }
            return err;
        }


        public override async Task<ERR> TerminateAcquisition(ERR err)
        {
            // Nothing is sent if err already holds an error, so the incoming error is returned
            // without touching the lasers.
            if (!err.IsAnError)
            {
                err = await ProfilerLaserpwrOff(err);
                err = await LaserPowerOff(err);
                // Rastering is switched off only when both laser-off steps left err clean; Raster
                // is synchronous and its ERR replaces err.
                if (!err.IsAnError)
                {
                    err = Raster(false);
                }
            }
            return err;
        }


        public async Task<ERR> InitiateExperiment(ERR err, int laserPower, double threshold, bool calibrated)
        {
            if (!err.IsAnError)
            {
                try
                {
                    if (calibrated)
                    {
                        err = await CalibratedOn(err);
                    }
                    else
                    {
                        err = await CalibratedOff(err);
                    }
                    // MethodSet is called with 3 between the calibration switch and the laser
                    // power; each step receives the err returned by the step before it.
                    err = await MethodSet(err, 3);
                    err = await ProfilerLaserpwrSet(err, laserPower);
                    err = await ProfilerThresholdSet(err, threshold);
                    // Querying the offset here refreshes _profilerGimbalOffset every time an
                    // experiment starts.
                    err = await ProfilerGimbalOffsetQuery(err);
                    // Set after the sequence whether or not the individual steps reported errors;
                    // only an exception skips it.
                    DeviceState.Rastor = true;
                }
                catch (Exception e)
                {
                    SystemLogger.Exception(_logger, "InitiateExperiment", e);
                }

            }
            return err;
        }


        public async Task<ERR> InitiateProfilerSettings(
            ERR err, 
            double integrationTime, bool referencingOn, int gimbalPosition,
            bool laserpwrOn, int averages)
        {
            if (!err.IsAnError)
            {
                try
                {
                    // The IntegrationTime property is assigned before any command is sent, using
                    // the same value that is later sent as int_time.
                    IntegrationTime = integrationTime;
                    // AveragesChange runs through Task.Run and is awaited; the lambda stores its
                    // result in err before the gimbal command reads it.
                    await Task.Run(() => err = AveragesChange(averages));
                    err = await ProfilerGimbal(err, gimbalPosition);
                    if (referencingOn)
                    {
                        err = await ProfilerReferencingOn(err);
                    }
                    else
                    {
                        err = await ProfilerReferencingOff(err);
                    }
                    err = await ProfilerIntegrationTimeSet(err, integrationTime);
                    if (laserpwrOn)
                    {
                        err = await ProfilerLaserpwrOn(err);
                    }
                    else
                    {
                        err = await ProfilerLaserpwrOff(err);
                    }
                }
                catch (Exception e)
                {
                    SystemLogger.Exception(_logger, "InitiateProfilerSettings", e);
                }

            }
            return err;
        }

        public bool UploadSpectrumItemToCorrelate(SpectrumItem item)
        {
            // The custom contract resolver decides which members are serialized; nulls are left
            // out, but default values are written.
            var setting = new JsonSerializerSettings
            {
                ContractResolver = new SpectrumItemContractResolver(),
                Formatting = Formatting.Indented,
                MissingMemberHandling = MissingMemberHandling.Ignore,
                NullValueHandling = NullValueHandling.Ignore,
                DefaultValueHandling = DefaultValueHandling.Include
            };
            var serializedItem = JsonConvert.SerializeObject(item, setting);

            // The brackets turn the single object into a one-element JSON array, so {...} becomes
            // [{...}].
            var bytes = Encoding.UTF8.GetBytes("[" + serializedItem + "]");

            // Returns IsAnError, so true means the upload failed and false means it succeeded.
            return UploadFile(bytes, "/torratra/userspectra/fileToCorrelate.json").IsAnError;
        }


        public async Task<SpectrumItem> CorrelateAndDownload()
        {
            SpectrumItem retVal = null;

            // Synchronous call on the session with a 35-second timeout; the reply text is used as
            // the path of the correlation result.
            var res = _session.StandardTerminated("correlate /torratra/userspectra/fileToCorrelate.json", new TimeSpan(0,0,0,35));

            var filename = res.Response;
            // Collapses doubled slashes in a single pass, so /torratra//out.json becomes
            // /torratra/out.json.
            filename = filename.Replace("//", "/");

            SpectraDownloadFilePath = filename;
            // A fresh non-error ERR is passed in and the returned ERR is ignored; the result is
            // read from LastDownloadedSpectraList instead.
            await DownloadSpectrum(new ERR(false));

            // Only the first downloaded spectrum is returned, and null comes back when the list is
            // empty.
            if (LastDownloadedSpectraList.Any())
            {
                retVal = LastDownloadedSpectraList[0];
            }
            return retVal;
        }
    }
}
