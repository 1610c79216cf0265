namespace Torratra.DataTypes.Enums
{
    /// <summary>
    /// Signature levels. Constants rather than an enum, because callers pass them as <c>int</c>
    /// (<c>SignatureWindow(int)</c>, <c>ApplySignature(…, int level, …)</c>).
    /// </summary>
    public static class Level
    {
        /// <summary>
        /// Higher values mean further signing; LibraryAdapter.SignatureLevel reports the highest
        /// level reached.
        /// </summary>
        public const int Unsigned = 0;

        public const int SignedOne = 1;

        /// <summary>
        /// Level two: signed for release.
        /// </summary>
        public const int SignedRel = 2;
    }
}
