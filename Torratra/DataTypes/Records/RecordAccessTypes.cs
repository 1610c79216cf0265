namespace Torratra.DataTypes.Records
{
    /// <summary>
    /// Where a record store keeps its records.
    /// </summary>
    public enum RecordAccessTypes
    {
        /// <summary>
        /// The only member; OpRecordBase starts every store with it.
        /// </summary>
        Unknown
    }
}
