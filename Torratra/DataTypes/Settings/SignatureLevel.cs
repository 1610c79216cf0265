namespace Torratra.DataTypes.Settings
{
    /// <summary>
    /// The signature level of a record; stored as an <c>int</c>.
    /// </summary>
    public enum SignatureLevel
    {
        /// <summary>
        /// Keep these numbers fixed, because records store the level as an int.
        /// </summary>
        Level0 = 0,
        Level1 = 1,
        Level2 = 2
    }
}
