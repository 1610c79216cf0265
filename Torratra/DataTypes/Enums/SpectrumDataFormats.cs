namespace Torratra.DataTypes.Enums
{
    /// <summary>
    /// The file formats a sample store reads and writes. No code names a format yet, so it has no members.
    /// </summary>
    public enum SpectrumDataFormats
    {
    }
}
