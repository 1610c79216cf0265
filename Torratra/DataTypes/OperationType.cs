namespace Torratra.DataTypes
{
    /* To convert the serialized data back into a C# object,
     * call System.Enum.Parse() */
    public enum OperationType
    {
        /* A single scan */
        Single = 0,
        /* Multiple scans */
        Multi = 1,
        /* Continuous */
        Continuous = 2
    }
}
