namespace Torratra.DataTypes.DeviceFactoryInformation
{
    /// <summary>
    /// The processor of a spectrometer, which decides how the program talks to it.
    /// </summary>
    public enum ProcessorType
    {
        /// <summary>
        /// Arm is 0, the value of an unset ProcessorType.
        /// </summary>
        Arm,
        Arm9,
        Benchtop
    }
}
