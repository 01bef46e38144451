/*
 * Converts a .docx file to a PDF by walking the top-level paragraphs and tables of the Word body
 * and drawing them with PdfSharp, starting a new page whenever the running vertical position nears
 * the bottom margin. Paragraphs are drawn run by run on a single line, with a font chosen from the
 * run's bold and italic settings or the paragraph's heading style. Tables are drawn by
 * ProcessTable as rows of equal-width, fixed-height boxes. ProcessTable takes the current page,
 * graphics and formatter by reference, so any page it adds carries back to the paragraph loop.
 * ConvertToPdfBytes and ConvertToPdfAsync both delegate to ConvertToPdf.
 */
using System;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using PdfSharp.Pdf;
using PdfSharp.Drawing;
using PdfSharp.Drawing.Layout;
using PdfSharp.Fonts;
using System.IO;
using System.Threading.Tasks;
using System.Linq;

namespace HelloWorldLibrary
{
    public class WordToPdfConverter
    {
        private const double PointsPerInch = 72.0;
        /// <summary>
        /// Margin in points, used as the left edge, the starting vertical offset on each page and
        /// part of the bottom reserve.
        /// </summary>
        private const double DefaultMargin = 50.0;

        /// <summary>
        /// A static constructor runs before the type is first used, so the resolver is in place
        /// before ConvertToPdf creates any XFont; a resolver that was already set is left
        /// unchanged.
        /// </summary>
        static WordToPdfConverter()
        {
            if (GlobalFontSettings.FontResolver == null)
            {
                GlobalFontSettings.FontResolver = new SimpleFontResolver();
            }
        }

        public void ConvertToPdf(string wordFilePath, string pdfFilePath)
        {
            // The input is checked before any PDF object is created, so a missing file produces no
            // output.
            if (!File.Exists(wordFilePath))
            {
                throw new FileNotFoundException($"Word file not found: {wordFilePath}");
            }

            var document = new PdfDocument();
            // The title is the bare file name, so "report.docx" gives "report".
            document.Info.Title = Path.GetFileNameWithoutExtension(wordFilePath);

            var page = document.AddPage();
            var gfx = XGraphics.FromPdfPage(page);
            var tf = new XTextFormatter(gfx);

            var normalFont = new XFont("Arial", 12, XFontStyleEx.Regular);
            var boldFont = new XFont("Arial", 12, XFontStyleEx.Bold);
            var italicFont = new XFont("Arial", 12, XFontStyleEx.Italic);
            var headingFont = new XFont("Arial", 16, XFontStyleEx.Bold);

            // Running vertical offset from the top of the current page, in points, shared by
            // paragraphs and tables.
            double yPosition = DefaultMargin;

            // Passing false opens the package read-only; the using block closes it before the PDF
            // is saved.
            using (WordprocessingDocument wordDoc = WordprocessingDocument.Open(wordFilePath, false))
            {
                Body? body = wordDoc.MainDocumentPart?.Document?.Body;
                if (body == null)
                {
                    throw new InvalidOperationException("Document body not found");
                }

                // Elements() yields only direct children of the body, so only top-level paragraphs
                // and tables are drawn and every other element is skipped.
                foreach (var element in body.Elements())
                {
                    if (element is DocumentFormat.OpenXml.Wordprocessing.Paragraph paragraph)
                    {
                        // The page check runs once per paragraph, not per run. For a page 842
                        // points tall, the threshold is 842 - 50 - 20 = 772.
                        if (yPosition > page.Height - DefaultMargin - 20)
                        {
                            page = document.AddPage();
                            // An XGraphics is tied to one page, so the graphics object and the
                            // formatter built on it must be recreated for the new page.
                            gfx = XGraphics.FromPdfPage(page);
                            tf = new XTextFormatter(gfx);
                            yPosition = DefaultMargin;
                        }

                        // Each paragraph starts at the left margin, and each run is drawn where
                        // the previous one ended.
                        double xPosition = DefaultMargin;
                        double currentLineHeight = 0;
                        bool hasText = false;

                        foreach (var run in paragraph.Elements<Run>())
                        {
                            // Only the first Text child of a run is drawn; runs with no text are
                            // skipped and do not count toward hasText.
                            var text = run.GetFirstChild<Text>()?.Text;
                            if (string.IsNullOrEmpty(text)) continue;

                            hasText = true;
                            XFont currentFont = normalFont;
                            var runProps = run.RunProperties;

                            // A Bold or Italic element counts as set unless its value attribute is
                            // false, as a run uses to turn off a style's bold or italic.
                            bool isBold = (runProps?.Bold != null && runProps.Bold.Val?.Value != false) ||
                                (runProps?.BoldComplexScript != null && runProps.BoldComplexScript.Val?.Value != false);
                            bool isItalic = (runProps?.Italic != null && runProps.Italic.Val?.Value != false) ||
                                (runProps?.ItalicComplexScript != null && runProps.ItalicComplexScript.Val?.Value != false);
                            // A heading style takes priority over run-level bold and italic, and
                            // every run in a heading uses the 16-point bold font.
                            bool isHeading = IsHeading(paragraph);

                            if (isHeading)
                            {
                                currentFont = headingFont;
                            }
                            else if (isBold && isItalic)
                            {
                                currentFont = new XFont("Arial", 12, XFontStyleEx.BoldItalic);
                            }
                            else if (isBold)
                            {
                                currentFont = boldFont;
                            }
                            else if (isItalic)
                            {
                                currentFont = italicFont;
                            }

                            gfx.DrawString(text, currentFont, XBrushes.Black, xPosition, yPosition);
                            var size = gfx.MeasureString(text, currentFont);
                            xPosition += size.Width;
                            // The line advance comes from the tallest font on the line: its height
                            // multiplied by 1.2.
                            currentLineHeight = Math.Max(currentLineHeight, currentFont.Height * 1.2);
                        }

                        // Paragraphs with no drawn text add no vertical space.
                        if (hasText)
                        {
                            yPosition += currentLineHeight + 10;
                        }
                    }
                    else if (element is Table table)
                    {
                        // ProcessTable returns the offset below the table, and through the ref
                        // arguments it also updates the page, graphics and formatter if it added
                        // pages.
                        yPosition = ProcessTable(table, document, ref page, ref gfx, ref tf, yPosition, normalFont);
                    }
                }
            }

            // Save runs after the Word package has been closed by the using block.
            document.Save(pdfFilePath);
        }

        public byte[] ConvertToPdfBytes(string wordFilePath)
        {
            // Converts into the empty file that GetTempFileName creates, so the finally removes it.
            var tempFile = Path.GetTempFileName();
            try
            {
                // ConvertToPdf writes over the empty temp file, and the bytes are read back before
                // the finally block deletes it.
                ConvertToPdf(wordFilePath, tempFile);
                return File.ReadAllBytes(tempFile);
            }
            finally
            {
                // The finally block also runs when conversion throws, so the temp file is removed
                // on failure as well.
                if (File.Exists(tempFile))
                    File.Delete(tempFile);
            }
        }

        public async Task ConvertToPdfAsync(string wordFilePath, string pdfFilePath)
        {
            // The synchronous conversion is moved to a thread-pool thread, and its exceptions
            // surface when the task is awaited.
            await Task.Run(() => ConvertToPdf(wordFilePath, pdfFilePath));
        }

        private string GetParagraphText(DocumentFormat.OpenXml.Wordprocessing.Paragraph paragraph)
        {
            // Text from every run under the paragraph is concatenated with no separator, and a run
            // without a Text child contributes "".
            return string.Join("", paragraph.Descendants<Run>()
                .Select(r => r.GetFirstChild<Text>()?.Text ?? ""));
        }

        private bool IsHeading(DocumentFormat.OpenXml.Wordprocessing.Paragraph paragraph)
        {
            var props = paragraph.ParagraphProperties;
            // A paragraph with no style id is never treated as a heading.
            if (props?.ParagraphStyleId?.Val?.Value == null) return false;

            var styleId = props.ParagraphStyleId.Val.Value;
            // This is a case-insensitive substring test: "Heading1" and "Subheading" both match.
            return styleId.ToLower().Contains("heading");
        }

        private bool IsBold(DocumentFormat.OpenXml.Wordprocessing.Paragraph paragraph)
        {
            // Returns true if any run in the paragraph has a Bold or complex-script Bold element,
            // whatever its value attribute holds.
            return paragraph.Descendants<Run>().Any(r =>
                r.RunProperties?.Bold != null ||
                r.RunProperties?.BoldComplexScript != null);
        }

        private bool IsItalic(DocumentFormat.OpenXml.Wordprocessing.Paragraph paragraph)
        {
            // Returns true if any run has an Italic or complex-script Italic element, whatever its
            // value attribute holds.
            return paragraph.Descendants<Run>().Any(r =>
                r.RunProperties?.Italic != null ||
                r.RunProperties?.ItalicComplexScript != null);
        }

        private double ProcessTable(Table table, PdfDocument pdfDocument, ref PdfPage page,
            ref XGraphics gfx, ref XTextFormatter textFormatter, double yPosition, XFont font)
        {
            var rows = table.Elements<TableRow>().ToList();
            // An empty table returns the offset unchanged, so it adds none of the 10-point gap.
            if (!rows.Any()) return yPosition;

            double cellPadding = 5;
            // Rows span the width between the margins and are split evenly among their cells. For
            // example, 595 - 100 = 495 points shared by 3 cells gives 165 points per cell.
            double maxWidth = page.Width - 2 * DefaultMargin;

            foreach (var row in rows)
            {
                var cells = row.Elements<TableCell>().ToList();
                // Rows with no cells draw nothing and take up no height.
                if (!cells.Any()) continue;

                double cellWidth = maxWidth / cells.Count;
                double maxCellHeight = 0;
                double cellX = DefaultMargin;

                // Each row checks for a page break on its own, reserving 50 points above the
                // bottom margin for a row that is 30 points tall.
                if (yPosition > page.Height - DefaultMargin - 50)
                {
                    page = pdfDocument.AddPage();
                    gfx = XGraphics.FromPdfPage(page);
                    textFormatter = new XTextFormatter(gfx);
                    yPosition = DefaultMargin;
                }

                foreach (var cell in cells)
                {
                    // The paragraphs in a cell are joined with spaces into one string for the text
                    // formatter.
                    string cellText = string.Join(" ", cell.Descendants<DocumentFormat.OpenXml.Wordprocessing.Paragraph>()
                        .Select(p => GetParagraphText(p)));

                    var cellRect = new XRect(cellX, yPosition, cellWidth, 30);
                    gfx.DrawRectangle(XPens.Black, cellRect);

                    // The text area is the 30-point cell inset by the padding on every side,
                    // leaving 20 points of height.
                    var textRect = new XRect(
                        cellX + cellPadding,
                        yPosition + cellPadding,
                        cellWidth - (2 * cellPadding),
                        30 - (2 * cellPadding));

                    textFormatter.DrawString(cellText, font, XBrushes.Black, textRect, XStringFormats.TopLeft);

                    cellX += cellWidth;
                    // Every cell is 30 points tall, so each row advances the offset by 30.
                    maxCellHeight = Math.Max(maxCellHeight, 30);
                }

                yPosition += maxCellHeight;
            }

            // A 10-point gap is left below the table, matching the gap after a paragraph.
            return yPosition + 10;
        }
    }
}
