namespace Torratra.DataTypes.Sample
{
    /// <summary>
    /// The kind of a sample result.
    /// </summary>
    public enum ResultType
    {
        Pearson,
        Mixture,
        /// <summary>
        /// SampleAdapter.LibraryMatch skips PValue results when it picks a name.
        /// </summary>
        PValue
    }
}
