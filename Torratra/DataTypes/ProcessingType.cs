namespace Torratra.DataTypes
{
    /* To convert the serialized data back into a C# object,
     * call System.Enum.Parse() */
    public enum ProcessingType
    {
        /// <summary>
        /// None is 0, so a default ProcessingType applies no processing.
        /// </summary>
        None = 0,
        SavitzkyGolay = 1,
        LinearBaseline = 2,
        QubicBaseline = 3,
        HermitBaseline = 4,
        MaxNormalize = 5,
        AreaNormalize = 6
    }
}
