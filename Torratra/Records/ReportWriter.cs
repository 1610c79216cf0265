/*
 * Builds a PDF report top to bottom with a single cursor: _y is the top of the next thing to draw
 * on the current page, and every drawing method moves it down. Heading, Field and Table each check
 * whether their content fits above Bottom and call NewPage first when it does not, which starts a
 * page and resets _y to the margin. Wrap measures text with the current page's graphics, so a page
 * must exist before any text is laid out. Save must be the last call: it closes the last page and
 * then draws a footer on every page.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using PdfSharp;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;
using Torratra.Common;
using Torratra.DataTypes;
using Torratra.DataTypes.Signatures;

namespace Torratra.Records
{
    /// <summary>
    /// Lays out one PDF report on A4 pages: the report logo when there is one, the title, then headings, fields and
    /// tables, going on to a new page when one is full. <see cref="Save" /> numbers the pages and writes the file.
    /// </summary>
    internal class ReportWriter
    {
        private const string FontFamily = "Arial";
        private const double Margin = 40;
        /// <summary>
        /// The margin applies on all four sides; content stops FooterHeight above the bottom
        /// margin, which leaves room for the footer that Save draws at the bottom margin line.
        /// </summary>
        private const double FooterHeight = 20;
        /// <summary>
        /// Field draws its labels in this fixed column, and the values start after it.
        /// </summary>
        private const double LabelWidth = 150;
        private const double CellPadding = 2;
        private const double LogoHeight = 40;

        private static readonly XPen RulePen = new XPen(XColors.Gray, 0.5);

        private readonly PdfDocument _document;
        private readonly string _title;
        private readonly XFont _textFont;
        private readonly XFont _boldFont;
        private readonly XFont _headingFont;
        private readonly XFont _titleFont;
        private XGraphics _graphics;
        /// <summary>
        /// The top of the next line to draw on the current page, in points from the page's top
        /// edge.
        /// </summary>
        private double _y;

        /// <summary>
        /// PDFsharp takes the platform's fonts where it finds them (Arial under Windows), and asks
        /// <see cref="ReportFontResolver" /> where it does not.
        /// </summary>
        static ReportWriter()
        {
            // The static constructor runs before the first report is constructed, so the fonts
            // created in the constructor already use these settings.
            GlobalFontSettings.UseWindowsFontsUnderWindows = true;
            GlobalFontSettings.FallbackFontResolver = new ReportFontResolver();
        }

        public ReportWriter(string title)
        {
            _title = title;
            _textFont = new XFont(FontFamily, 9, XFontStyleEx.Regular);
            _boldFont = new XFont(FontFamily, 9, XFontStyleEx.Bold);
            _headingFont = new XFont(FontFamily, 12, XFontStyleEx.Bold);
            _titleFont = new XFont(FontFamily, 18, XFontStyleEx.Bold);

            _document = new PdfDocument();
            _document.Info.Title = title;
            _document.Info.Creator = GlobalParams.VersionText;
            // The first page must exist before the logo and title are drawn, because both drawing
            // and Wrap use _graphics.
            NewPage();

            var logoPath = Path.Combine(DataLocations.Load().CommonData, "ReportLogo.jpg");
            if (File.Exists(logoPath))
            {
                using (var logo = XImage.FromFile(logoPath))
                {
                    // The logo is scaled to LogoHeight and keeps its aspect ratio: a 400 by 100
                    // pixel image is drawn 160 points wide and 40 high.
                    _graphics.DrawImage(logo, Margin, _y, LogoHeight * logo.PixelWidth / logo.PixelHeight, LogoHeight);
                }

                _y += LogoHeight + 10;
            }

            DrawLines(new List<string> { title }, _titleFont, Margin);
            DrawLines(new List<string> { string.Format(ReportStrings.Generated, new GlobalDateTime(true), GlobalParams.VersionText) }, _textFont, Margin);
            _y += 6;
        }

        private double Width
        {
            // On A4, which is about 595 by 842 points, this is about 515 points; it follows the
            // current page.
            get { return _graphics.PageSize.Width - 2 * Margin; }
        }

        private double Bottom
        {
            // On A4 this is about 842 - 40 - 20 = 782 points from the top.
            get { return _graphics.PageSize.Height - Margin - FooterHeight; }
        }

        public void Heading(string text)
        {
            _y += 8;
            // There must be room for the heading and two text lines after it, so that a heading is
            // not left alone at the foot of a page.
            if (_y + _headingFont.GetHeight() + 2 * _textFont.GetHeight() > Bottom)
            {
                NewPage();
            }

            DrawLines(new List<string> { text }, _headingFont, Margin);
            _y += 2;
        }

        /// <summary>
        /// Writes a label and its value on one line; a long value wraps under itself.
        /// </summary>
        public void Field(string label, object value)
        {
            // Wrap always returns at least one line, so an empty or null value still takes up one
            // line.
            var lines = Wrap(Convert.ToString(value, CultureInfo.CurrentCulture), Width - LabelWidth, _textFont);
            if (_y + lines.Count * _textFont.GetHeight() > Bottom)
            {
                NewPage();
            }

            var top = _y;
            DrawLines(new List<string> { label }, _boldFont, Margin);
            // _y goes back to the label's line so that the value starts beside the label; it ends
            // below the value's last line.
            _y = top;
            DrawLines(lines, _textFont, Margin + LabelWidth);
        }

        /// <summary>
        /// Writes a table across the page. The columns share the width in the given proportions; cells wrap, and the
        /// header row is repeated on each new page. A table without rows says <see cref="ReportStrings.None" />.
        /// </summary>
        public void Table(string[] headers, double[] proportions, IEnumerable<string[]> rows)
        {
            var total = proportions.Sum();
            // The proportions need not add up to one. With 0.2, 0.35, 0.25 and 0.2 over 515
            // points, the columns are 103, 180.25, 128.75 and 103 wide.
            var widths = proportions.Select(x => Width * x / total).ToArray();
            TableRow(headers, widths, _boldFont);

            var empty = true;
            foreach (var row in rows)
            {
                empty = false;
                // Passing the headers lets TableRow repeat them when this row starts a new page;
                // each row must have no more cells than there are widths.
                TableRow(row, widths, _textFont, headers);
            }

            if (empty)
            {
                DrawLines(new List<string> { ReportStrings.None }, _textFont, Margin + CellPadding);
            }
        }

        public void Signatures(List<BaseSignature> signatures)
        {
            // A null list gives a signature table that says None.
            SignatureTable((signatures ?? new List<BaseSignature>()).Select(x => new[]
            {
                x.Level.ToString(CultureInfo.CurrentCulture), x.UserName, x.Reason, x.Comment, new GlobalDateTime(x.Created).ToString()
            }));
        }

        public void Signatures(List<SignatureAdapter> signatures)
        {
            SignatureTable((signatures ?? new List<SignatureAdapter>()).Select(x => new[]
            {
                x.Level.ToString(CultureInfo.CurrentCulture), x.UserName, x.Reason, x.Comment, x.Created.ToString(GlobalParams.DateTimeString)
            }));
        }

        /// <summary>
        /// Numbers the pages and writes the document to <paramref name="path" />.
        /// </summary>
        public void Save(string path)
        {
            // The last page's graphics is closed first. Each page is then reopened in Append mode,
            // so the footer is drawn over the page's existing content.
            _graphics.Dispose();
            for (var i = 0; i < _document.PageCount; i++)
            {
                using (var graphics = XGraphics.FromPdfPage(_document.Pages[i], XGraphicsPdfPageOptions.Append))
                {
                    var y = graphics.PageSize.Height - Margin;
                    graphics.DrawLine(RulePen, Margin, y, graphics.PageSize.Width - Margin, y);
                    graphics.DrawString(_title, _textFont, XBrushes.Gray, Margin, y + 4, XStringFormats.TopLeft);
                    // Page numbers start at one: the second of three pages passes 2 and 3 to the
                    // format.
                    graphics.DrawString(string.Format(ReportStrings.PageNumber, i + 1, _document.PageCount), _textFont, XBrushes.Gray,
                        graphics.PageSize.Width - Margin, y + 4, XStringFormats.TopRight);
                }
            }

            _document.Save(path);
        }

        private void SignatureTable(IEnumerable<string[]> rows)
        {
            Heading(ReportStrings.Signatures);
            Table(new[] { ReportStrings.Level, ReportStrings.Signer, ReportStrings.Reason, ReportStrings.Comment, ReportStrings.Time },
                new[] { 0.08, 0.2, 0.22, 0.3, 0.2 }, rows);
        }

        private void NewPage()
        {
            // _graphics is null only before the first page; disposing it finishes the drawing on
            // the previous page.
            _graphics?.Dispose();
            var page = _document.AddPage();
            page.Size = PageSize.A4;
            _graphics = XGraphics.FromPdfPage(page);
            _y = Margin;
        }

        /// <summary>
        /// Draws one table row with a rule under it; when it does not fit, it goes to a new page under the repeated
        /// <paramref name="headers" />.
        /// </summary>
        private void TableRow(string[] cells, double[] widths, XFont font, string[] headers = null)
        {
            // Each cell wraps within its column width less the padding on both sides. The row is
            // as tall as its tallest cell: three lines of the 9-point font plus twice CellPadding.
            var lines = cells.Select((x, i) => Wrap(x, widths[i] - 2 * CellPadding, font)).ToList();
            var height = lines.Max(x => x.Count) * font.GetHeight() + 2 * CellPadding;
            if (_y + height > Bottom)
            {
                NewPage();
                if (headers != null)
                {
                    // No headers are passed here, so the repeated header row cannot recurse; the
                    // current row is then drawn below it.
                    TableRow(headers, widths, _boldFont);
                }
            }

            var top = _y;
            var x0 = Margin;
            for (var i = 0; i < cells.Length; i++)
            {
                // Every cell starts at the same top, and x0 steps across the column widths.
                _y = top + CellPadding;
                DrawLines(lines[i], font, x0 + CellPadding);
                x0 += widths[i];
            }

            _y = top + height;
            _graphics.DrawLine(RulePen, Margin, _y, Margin + Width, _y);
        }

        private void DrawLines(List<string> lines, XFont font, double x)
        {
            foreach (var line in lines)
            {
                // TopLeft makes _y the top of the text, so each line moves _y down by the font's
                // height.
                _graphics.DrawString(line, font, XBrushes.Black, x, _y, XStringFormats.TopLeft);
                _y += font.GetHeight();
            }
        }

        /// <summary>
        /// Breaks a text into lines no wider than <paramref name="width" />: at its line breaks, between words, and
        /// inside a word that is wider by itself.
        /// </summary>
        private List<string> Wrap(string text, double width, XFont font)
        {
            var lines = new List<string>();
            // CRLF is turned into LF so that both kinds of line break start a new paragraph. Every
            // paragraph, empty ones too, adds at least one line.
            foreach (var paragraph in (text ?? string.Empty).Replace("\r\n", "\n").Split('\n'))
            {
                var line = string.Empty;
                foreach (var word in paragraph.Split(' '))
                {
                    var joined = line.Length == 0 ? word : line + " " + word;
                    // Words are added to the line while the joined line still fits.
                    if (_graphics.MeasureString(joined, font).Width <= width)
                    {
                        line = joined;
                        continue;
                    }

                    if (line.Length > 0)
                    {
                        lines.Add(line);
                    }

                    line = word;
                    // A word wider than the line is cut into the longest prefixes that fit. If
                    // five characters fit, abcdefghijkl gives abcde and fghij, and kl stays as the
                    // current line for the next word. A single character is kept even when it is
                    // wider, and each piece has at least one character, so the loop always ends.
                    while (line.Length > 1 && _graphics.MeasureString(line, font).Width > width)
                    {
                        var length = line.Length - 1;
                        while (length > 1 && _graphics.MeasureString(line.Substring(0, length), font).Width > width)
                        {
                            length--;
                        }

                        lines.Add(line.Substring(0, length));
                        line = line.Substring(length);
                    }
                }

                // The rest of the paragraph is added even when it is empty.
                lines.Add(line);
            }

            return lines;
        }
    }
}
