namespace Torratra.DataTypes
{
    /* To convert the serialized data back into a C# object,
     * call System.Enum.Parse() */
    public enum EnableDisable
    {
        /// <summary>
        /// Unlike the Off/On enums, 0 here means Enable, the default.
        /// </summary>
        Enable = 0,
        Disable = 1
    }
}
