namespace Torratra.DataTypes
{
    /* To convert the serialized data back into a C# object,
     * call System.Enum.Parse() */
    public enum Calibrated
    {
        /// <summary>
        /// Off is 0, so a default Calibrated value reads as Off.
        /// </summary>
        Off = 0,
        On = 1
    }
}
