namespace Torratra.DataTypes
{
    /* To convert the serialized data back into a C# object,
     * call System.Enum.Parse() */
    public enum XaxisTitles
    {
        /// <summary>
        /// Enum.Parse takes either the name or the number as text, so keep both fixed for saved
        /// values.
        /// </summary>
        Pixels = 0,
        Wavenumber = 1
    }
}
