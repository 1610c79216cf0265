namespace Torratra.Instruments.Devices
{
    /// <summary>
    /// The device functions that the service portal runs by name (the command parameter of each of its buttons), as
    /// the spectrometer view model's TerminalExecuteMethod hands them to the device.
    /// </summary>
    public enum TerminalMethods
    {
        /// <summary>
        /// The portal sends these names, so they must match its buttons' command parameters.
        /// </summary>
        LaserPowerOn,
        LaserPowerOff,
        InterlockStatus,
        TerminateAcquisition,
        ListUserLibraries,
        QcReport
    }
}
