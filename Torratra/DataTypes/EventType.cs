namespace Torratra.DataTypes
{
    /// <summary>
    /// The kind of an audit trail event; stored as an integer.
    /// </summary>
    public enum EventType
    {
        /// <summary>
        /// Stored as an integer, so members keep their positions; add new ones at the end. Error is
        /// 0.
        /// </summary>
        Error,
        Information,
        Warning,
        ToolControl,
        System,
        Software,
        DataBase,
        Sample,
        ElectronicSignature,
        UserAccount,
        MinDetailEvent,
        Audit,
        /// <summary>
        /// An alias: Info and Information are the same value, 1.
        /// </summary>
        Info = Information
    }
}
