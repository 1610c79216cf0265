namespace Torratra.DataTypes
{
    /// <summary>
    /// The instrument model. The first group comes from model names ("Mira M-1", "CBEx", "Sierra"…), the second from
    /// the firmware families the Linux instruments report.
    /// </summary>
    public enum SpectrometerType
    {
        /// <summary>
        /// Numbers follow position, with Unknown as 0. Adding a member anywhere but the end shifts
        /// every member after it.
        /// </summary>
        Unknown,
        M1,
        M2,
        M3,
        M4,
        CBEx,
        CBExM,
        IDRaman,
        FFI,
        FFIR,
        LCR,
        Benchtop,
        Custom,
        Comqas,
        FoxCreek,
        NorthFork,
        NorthForkOriginal,
        MiraM1,
        MiraM2,
        RochesterMini,
        WagonHound_FIT,
        WagonHould_NIR,
        XposeYou,
        XposeYouOriginal
    }
}
