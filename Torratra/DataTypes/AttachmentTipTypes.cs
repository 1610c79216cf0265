namespace Torratra.DataTypes
{
    /// <summary>
    /// The attachment (smart tip) on the instrument. Each value is the tip code the instrument reports and that an
    /// operating procedure stores (<c>AcquisitionMethod.SmartTip</c>), so the values must not change.
    /// </summary>
    public enum AttachmentTipTypes
    {
        /// <summary>
        /// Aliases below share these codes, so ToString on 0 or 1 may give either name, and a
        /// switch can't list both.
        /// </summary>
        Undefined = 0,
        TACalibrationSample = 1,
        NistYStandard = 2,
        VialHolder = 100,
        TabletHolder = 101,
        PointShootShort_SWD = 1001,
        PointShootLong_LWD = 1002,
        PointShootExtraLong_XLWD = 1003,

        // Other names for the codes above.
        NoAttachment = Undefined,
        CalStandard = TACalibrationSample,

        // Tips offered by the operating procedure editor; their codes are not known from the instrument.
        RedVialSolutionAdapter = 102,
        BluteVialSolutionAdapter = 103,
        GreenVialSolutionAdapter = 104,
        RATTip = 1004,
        FibinaceTip = 1005
    }
}
