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
        SpecifiedLength = 2
    }
}
