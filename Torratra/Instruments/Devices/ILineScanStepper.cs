using System.Threading.Tasks;
using Torratra.DataTypes;
using Torratra.DataTypes.DeviceFactoryInformation;

namespace Torratra.Instruments.Devices
{
    /// <summary>
    /// LineScan interface for altering properties of a LineScan device.
    /// </summary>
    public interface ILineScanStepper
    {
        Raster StepperInfo();

        /// <summary>
        /// Run and direction return ERR at once. Homing and stepping are asynchronous and must be
        /// awaited.
        /// </summary>
        ERR StepperRun(int stepperSelection, bool onOff);

        Task<ERR> StepperHome(int stepperSelection);

        ERR StepperDirection(int stepperSelection, int direction);

        Task<ERR> StepperStep(int stepperSelection, int steps);
    }
}
