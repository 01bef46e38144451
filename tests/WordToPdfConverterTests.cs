/*
 * Builds small .docx files with TestFiles, converts them and inspects the PDF. Checks cover the
 * title, page count, embedded font names, font sizes from Tf operators, cell rectangles from re
 * operators and drawn strings from Tj operators. Pagination, missing input, a document without a
 * body, the in-memory variant and the async variant are also tested.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using DocumentFormat.OpenXml.Wordprocessing;
using HelloWorldLibrary;
using Xunit;
using static Tests.TestFiles;

namespace Tests
{
    public class WordToPdfConverterTests
    {
        private readonly WordToPdfConverter converter = new WordToPdfConverter();

        /// <summary>
        /// Operand 1 of Tf is the font size, and Distinct keeps first-seen order, so "16 12" means
        /// the 16-point size was set before the 12-point one.
        /// </summary>
        private static string Sizes(PdfSharp.Pdf.PdfPage page) =>
            string.Join(" ", Ops(page, "Tf").Select(o => o.Operands[1].ToString()).Distinct());

        [Fact]
        public void ConvertToPdf_DrawsRunsInTheirFontsAndTakesTheTitleFromTheFileName()
        {
            var docx = Docx(new Body(new Paragraph(
                R("plain "), R("bold ", bold: true), R("italic ", italic: true), R("both", true, true))));
            var pdfPath = Path.ChangeExtension(docx, ".pdf");

            converter.ConvertToPdf(docx, pdfPath);

            using var pdf = Pdf(pdfPath);
            Assert.Equal(Path.GetFileNameWithoutExtension(docx), pdf.Info.Title);
            Assert.Equal(1, pdf.PageCount);
            var page = pdf.Pages[0];
            // Fonts sorts the names, so this order is alphabetical, not drawing order, and each
            // bold/italic combination is a separate font resource.
            Assert.Equal(new[] { "Liberation Sans", "Liberation Sans,Bold", "Liberation Sans,BoldItalic", "Liberation Sans,Italic" },
                Fonts(page));
            // All four runs are drawn at 12 points.
            Assert.Equal("12", Sizes(page));
        }

        [Fact]
        public void Heading_DrawsEveryRunInSixteenPointBold_OtherStylesKeepTheRunFont()
        {
            var docx = Docx(new Body(
                new Paragraph(Style("Heading1"), R("Title", italic: true)),
                new Paragraph(Style("Quote"), R("quoted", italic: true))));
            var pdfPath = Path.ChangeExtension(docx, ".pdf");

            converter.ConvertToPdf(docx, pdfPath);

            using var pdf = Pdf(pdfPath);
            // The italic run in the Heading1 paragraph shows up only as Bold, while the italic run
            // in the Quote paragraph keeps Italic.
            Assert.Equal(new[] { "Liberation Sans,Bold", "Liberation Sans,Italic" }, Fonts(pdf.Pages[0]));
            Assert.Equal("16 12", Sizes(pdf.Pages[0]));
        }

        [Fact]
        public void Table_DrawsBorderedCellsThatShareTheRowWidthEqually()
        {
            var docx = Docx(new Body(new Table(Row("a", "b", "c"), Row("d", "e"))));
            var pdfPath = Path.ChangeExtension(docx, ".pdf");

            converter.ConvertToPdf(docx, pdfPath);

            using var pdf = Pdf(pdfPath);
            var cells = Ops(pdf.Pages[0], "re").Select(o => string.Join(" ", o.Operands.Select(n => n.ToString()))).ToArray();
            // Operands are x, y, width and height. Each row spans 495 units from x = 50, so three
            // cells get 495 / 3 = 165 and two cells get 495 / 2 = 247.5. The second row sits 30
            // lower, at 762 − 30 = 732.
            Assert.Equal(new[] { "50 762 165 30", "215 762 165 30", "380 762 165 30", "50 732 247.5 30", "297.5 732 247.5 30" },
                cells);
            // One Tj per cell, for five cells in all.
            Assert.Equal(5, Ops(pdf.Pages[0], "Tj").Length);
        }

        [Fact]
        public void FullPage_StartsANewPage_AndWhatFollowsATableDrawsOnItsLastPage()
        {
            // Sixty one-line paragraphs must fill three pages, so at most 29 such lines fit on a
            // page.
            var paragraphs = Docx(new Body(Enumerable.Range(0, 60).Select(i => new Paragraph(R($"line {i}")))));
            // Thirty rows overflow the first page. The paragraph after the table must be the only
            // drawn string on page 2, not the start of a third page.
            var afterTable = Docx(new Body(
                new Table(Enumerable.Range(0, 30).Select(i => Row(""))), new Paragraph(R("after"))));

            // Output paths append ".pdf", so "x.docx" becomes "x.docx.pdf".
            converter.ConvertToPdf(paragraphs, paragraphs + ".pdf");
            converter.ConvertToPdf(afterTable, afterTable + ".pdf");

            using var paragraphsPdf = Pdf(paragraphs + ".pdf");
            Assert.Equal(3, paragraphsPdf.PageCount);
            using var afterTablePdf = Pdf(afterTable + ".pdf");
            Assert.Equal(2, afterTablePdf.PageCount);
            Assert.Single(Ops(afterTablePdf.Pages[1], "Tj"));
        }

        [Fact]
        public void ConvertToPdf_ThrowsForAMissingFileAndForADocumentWithoutBody()
        {
            var missing = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".docx");
            // A missing input path raises FileNotFoundException.
            Assert.Throws<FileNotFoundException>(() => converter.ConvertToPdf(missing, missing + ".pdf"));

            var noBody = Docx(null);
            // A document with no body raises InvalidOperationException.
            Assert.Throws<InvalidOperationException>(() => converter.ConvertToPdf(noBody, noBody + ".pdf"));
        }

        [Fact]
        public void ConvertToPdfBytes_ReturnsThePdfAndLeavesNoFileInTheTempFolder()
        {
            var docx = Docx(new Body(new Paragraph(R("bytes"))));
            var oldTemp = Environment.GetEnvironmentVariable("TMPDIR");
            // Path.GetTempPath is read here, before TMPDIR changes, so the new empty folder is
            // made under the real temp folder.
            var temp = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            byte[] bytes;
            try
            {
                // On Unix Path.GetTempPath follows TMPDIR, so any temp file the conversion writes
                // lands in the empty folder and is caught by the emptiness check after the call.
                Environment.SetEnvironmentVariable("TMPDIR", temp);
                bytes = converter.ConvertToPdfBytes(docx);
            }
            finally
            {
                Environment.SetEnvironmentVariable("TMPDIR", oldTemp);
            }

            Assert.Empty(Directory.GetFileSystemEntries(temp));
            // The PDF is read from the returned bytes, and its title still comes from the .docx
            // file name.
            using var pdf = PdfSharp.Pdf.IO.PdfReader.Open(new MemoryStream(bytes), PdfSharp.Pdf.IO.PdfDocumentOpenMode.Import);
            Assert.Equal(Path.GetFileNameWithoutExtension(docx), pdf.Info.Title);
            Assert.Equal(1, pdf.PageCount);
        }

        [Fact]
        public async Task ConvertToPdfAsync_WritesThePdf()
        {
            var docx = Docx(new Body(new Paragraph(R("async"))));
            var pdfPath = Path.ChangeExtension(docx, ".pdf");

            // The async variant must produce the same one-page result as the synchronous call.
            await converter.ConvertToPdfAsync(docx, pdfPath);

            using var pdf = Pdf(pdfPath);
            Assert.Equal(1, pdf.PageCount);
        }
    }
}
