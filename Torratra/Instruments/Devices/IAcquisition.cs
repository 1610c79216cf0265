using System.Collections.Generic;
using System.Threading.Tasks;
using Torratra.DataTypes;

namespace Torratra.Instruments.Devices
{

    /// <summary>
    /// Stepper control for devices with two steppers. Each stepper is picked by an int and each
    /// call returns a string.
    /// </summary>
    public interface IDualStepperAcquisition
    {
        string StepperDuo(bool on);
        string HomeStepper(int stepper);
        string StepStepper(int stepper, int position);
        string SpinStepper(int stepper, bool on);
        string QueryStepper(int stepper);
        void RasterOn();
        void RasterOff();
    }

    /// <summary>
    /// Every async operation takes an ERR and returns Task&lt;ERR&gt;, so one level can be passed
    /// along a chain of calls.
    /// </summary>
    public interface IAcquisition
    {
        bool IsNewStateCommands { get; set; }

        /// <summary>
        /// Generic acquisition turns the laser on
        /// </summary>
        /// <param name="err">error level
        /// <see cref="ERR"/>
        /// </param>
        /// <returns></returns>
        Task<ERR> LaserPowerOn(ERR err);

        /// <summary>
        /// Follows the same ERR in, ERR out pattern as the start and laser calls.
        /// </summary>
        Task<ERR> TerminateAcquisition(ERR err);

        /// <summary>
        /// Generic acquisition
        /// </summary>
        /// <param name="err">error level
        /// <see cref="ERR"/>
        /// </param>
        /// <param name="matching"></param>
        /// <returns></returns>
        Task<ERR> StartAcquisition(ERR err, bool matching);

        /// <summary>
        /// Takes the same inputs as StartAcquisition plus an OpId Guid.
        /// </summary>
        Task<ERR> StartOpAcquisition(ERR err, bool matching, System.Guid OpId);

        /// <summary>
        /// Generic acquisition see interface definition for parameters.
        /// </summary>
        /// <param name="err">error level
        /// <see cref="ERR"/>
        /// </param>
        /// <param name="laserPower"></param>
        /// <param name="rasterPower"></param>
        /// <param name="referencing"></param>
        /// <param name="calibrated"></param>
        /// <param name="baselined"></param>
        /// <param name="autoIntegration"></param>
        /// <param name="averages"></param>
        /// <param name="methodNumber"></param>
        /// <param name="integrationTime"></param>
        /// <param name="maxAutoIntegrationTime"></param>
        /// <param name="polarize"></param>
        /// <returns></returns>
        Task<ERR> InitiateAcquisition(ERR err,
            int laserPower,
            string rasterPower,
            bool referencing,
            bool calibrated,
            bool baselined,
            bool autoIntegration,            
            int averages,
            int methodNumber,
            double integrationTime,
            double maxAutoIntegrationTime,
            bool polarize);
        
        ShutterType ShutterType { get; set; }
        RasterType RasterType { get; set; }
        int FirstWavenumber { get; set; }
        string SerialNumber { get; set; }
        int Wavelength { get; set; }
        List<int> Laserpwrs { get; set; }

        bool ReferenceFirst { get; set; }
        bool Continuous { get; set; }


        /// <summary>
        /// Asynchronous, unlike RaserOff, which returns an ERR directly and takes none.
        /// </summary>
        Task<ERR> LaserPowerOff(ERR arg);

        ERR RaserOff();

        Task<ERR> InterlockStatus(ERR arg);
    }
}
