namespace Torratra.DataTypes
{
    /// <summary>
    /// The acquisition methods that the device is told with <c>method N</c> besides the plain ones (0, 1).
    /// </summary>
    public enum MethodType
    {
        /// <summary>
        /// Sent to the device as method 2.
        /// </summary>
        DRS_INT = 2
    }

    public enum RasterType
    {
        Maximize,
        Derived
    }

    public enum ShutterType
    {
        ThreeWayPolarize,
        StatesPolarize
    }

    /// <summary>
    /// The control characters of the device protocol.
    /// </summary>
    public enum ControlCharacters
    {
        /// <summary>
        /// 21 is the ASCII NAK code.
        /// </summary>
        NacK = 21
    }

    /// <summary>
    /// The kind of a bridge device.
    /// </summary>
    public enum DeviceType
    {
    }

    /// <summary>
    /// What a sync command moves between the device and the desktop; sent lower-cased (<c>sync audittrail tar 500</c>).
    /// </summary>
    public enum SyncCommandType
    {
        /// <summary>
        /// Sent lower-cased by name, so renaming a member changes the command the device gets.
        /// </summary>
        AuditTrail,
        Spectra,
        SST,
        LicenseLibrary,
        LicensedRegisters,
        Records,
        Disable,
        OperatingProcedure,
        Library,
        TrainingSetModel
    }
}
