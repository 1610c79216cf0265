namespace Torratra.ViewModels.ComplianceViewModels
{
    /// <summary>
    /// A row of the sync summary: what the sync did, to which item, and in which direction.
    /// </summary>
    public class SyncGridItem
    {
        /// <summary>
        /// Values are set only here; private setters keep a row unchanged after it is built.
        /// </summary>
        public SyncGridItem(string operation, string name, string direction)
        {
            Operation = operation;
            Name = name;
            Direction = direction;
        }

        public string Operation { get; private set; }

        public string Name { get; private set; }

        public string Direction { get; private set; }
    }
}
