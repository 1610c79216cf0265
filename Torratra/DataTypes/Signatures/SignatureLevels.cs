using Torratra.DataTypes.Enums;

namespace Torratra.DataTypes.Signatures
{
    /// <summary>
    /// Signature levels as the library lists compare them with a record's <c>int</c> signature level; constants, as
    /// <see cref="Level" /> is.
    /// </summary>
    public static class SignatureLevels
    {
        /// <summary>
        /// const needs Level.Unsigned to be a constant, and callers compile its value in.
        /// </summary>
        public const int NoSignature = Level.Unsigned;
    }
}
