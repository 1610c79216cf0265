using System.IO;
using PdfSharp.Fonts;

namespace Torratra.Records
{
    /// <summary>
    /// Gives PDFsharp the fonts of reports where the platform has none for it (under Windows PDFsharp finds Arial
    /// itself): DejaVu Sans from Debian's fonts-dejavu, read from the machine.
    /// </summary>
    internal class ReportFontResolver : IFontResolver
    {
        private const string FontFolder = "/usr/share/fonts/truetype/dejavu";
        private const string RegularFace = "DejaVuSans";
        private const string BoldFace = "DejaVuSans-Bold";

        /// <summary>
        /// Answers every family with DejaVu Sans, bold or regular; italic is not used in reports. Null when the font
        /// is not installed.
        /// </summary>
        public FontResolverInfo ResolveTypeface(string familyName, bool bold, bool italic)
        {
            var face = bold ? BoldFace : RegularFace;
            // The file is checked here so that GetFont is only asked for a face that is installed.
            // Null goes back to PDFsharp when it is missing.
            return File.Exists(FontFile(face)) ? new FontResolverInfo(face) : null;
        }

        public byte[] GetFont(string faceName)
        {
            // The face name is one this resolver handed out, so it is always DejaVuSans or
            // DejaVuSans-Bold.
            return File.ReadAllBytes(FontFile(faceName));
        }

        private static string FontFile(string faceName)
        {
            // "DejaVuSans-Bold" gives /usr/share/fonts/truetype/dejavu/DejaVuSans-Bold.ttf.
            return Path.Combine(FontFolder, faceName + ".ttf");
        }
    }
}
