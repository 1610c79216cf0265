namespace Torratra.DataTypes
{
    /// <summary>
    /// Who made a record and when; the times are unix seconds.
    /// </summary>
    public class ComplianceMetaData
    {
        public long Created { get; set; }

        /// <summary>
        /// ToSample sets this equal to Created when it converts a spectrum.
        /// </summary>
        public long LastModified { get; set; }

        public User Author { get; set; }
    }
}
