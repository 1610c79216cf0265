using System.Threading.Tasks;
using Torratra.DataTypes;

namespace Torratra.Instruments.Devices
{
   
    public interface IProfilerAcquisition
    {
        /// <summary>
        /// Begins experiment setup to ready device for correlations.
        /// </summary>
        /// <param name="err">error level
        /// <see cref="ERR"/>
        /// </param>
        /// <param name="laserPower">Laser Power
        /// 0 - (int)MaxLaserPower</param>
        /// <param name="threshold">Match Threshold (The threshold for match or No-match)
        /// 0-100%
        /// </param>
        /// <param name="calibrated">Uses correction and instrument function enable/disable.
        /// True = Enabled
        /// False = Disabled
        /// </param>
        /// <returns>ERR</returns>
        Task<ERR> InitiateExperiment(ERR err, int laserPower, double threshold, bool calibrated);

        /// <summary>
        /// Unlike InitiateExperiment, this takes no match threshold, and the laser is only switched
        /// on or off here rather than set to a power level.
        /// </summary>
        Task<ERR> InitiateProfilerSettings(ERR err, double integrationTime, bool referencingOn, int gimbalPosition, bool laserpwrOn, int averages);

        /// <summary>
        /// At the end of each individual correlation this also 'Commits' the correlation to memory on the device.
        /// </summary>
        /// <param name="item">The spectrum item containing the spectrum to correlate.</param>
        /// <returns>Boolean returns False on failure to send a spectrum to correlate.</returns>
        bool UploadSpectrumItemToCorrelate(SpectrumItem item);

        /// <summary>
        /// Triggers a correlation with the libraries on the device.
        /// </summary>
        /// <returns><see cref="SpectrumItem" /></returns>
        Task<SpectrumItem> CorrelateAndDownload();

        /// <summary>
        /// Gimbal homing and switching the profiler on or off take the current ERR and return the
        /// resulting one.
        /// </summary>
        Task<ERR> ProfilerGimbalHome(ERR err);

        Task<ERR> ProfilerOn(ERR err);

        Task<ERR> ProfilerOff(ERR err);

    }
}
