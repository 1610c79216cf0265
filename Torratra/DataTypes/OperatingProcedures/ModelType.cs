namespace Torratra.DataTypes.OperatingProcedures
{
    /// <summary>
    /// The kind of an identification model.
    /// </summary>
    public enum ModelType
    {
        /// <summary>
        /// Members take their numbers from position: Pearson is 0, Ratio is 1, so keep the order.
        /// </summary>
        Pearson,
        Ratio
    }
}
