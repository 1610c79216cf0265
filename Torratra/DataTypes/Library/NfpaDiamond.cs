namespace Torratra.DataTypes.Library
{
    /// <summary>
    /// The NFPA 704 hazard diamond of a substance. No code reads its ratings yet, so it holds none.
    /// </summary>
    public class NfpaDiamond
    {
        public NfpaDiamond()
        {
        }

        /// <summary>
        /// Nothing to copy, as the diamond holds no ratings.
        /// </summary>
        public NfpaDiamond(NfpaDiamond diamond)
        {
        }
    }
}
