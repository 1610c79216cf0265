namespace Torratra.Records
{
    /// <summary>
    /// The spectrum file formats a spectrum or a group is saved in; the names are the auto save file types.
    /// </summary>
    public enum RecordTypes
    {
        /// <summary>
        /// Reordering the members changes their underlying values, 0 to 2.
        /// </summary>
        Rmn,
        Spc,
        Ascii
    }
}
