namespace Torratra.DataTypes
{
    /* To convert the serialized data back into a C# object,
     * call System.Enum.Parse() */
    public enum ResponseType
    {
        /* Normal measurement */
        Standard = 0,
        /* Budget versions */
        StdTerminated = 1,
        /* Flame and QE Pro */
        SpecifiedLength = 2,
        /* No reply is read */
        None = 3,
        /* Whatever the device sends, unframed */
        Raw = 4,

        /* The reply up to and with the prompt, under the names the device classes use */
        Terminated = StdTerminated,
        /// <summary>
        /// These aliases share StdTerminated's number, so Enum.ToString may give any of their
        /// names, while Enum.Parse accepts each.
        /// </summary>
        StdTerm = StdTerminated,
        StandardTerminated = StdTerminated,
        STANDARD = StdTerminated,
        TERMINATOR = StdTerminated,
        Regex = StdTerminated,
        NONE = None
    }
}
