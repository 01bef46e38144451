using System.IO;
using System.Linq;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using PdfSharp.Pdf;
using PdfSharp.Pdf.Content;
using PdfSharp.Pdf.Content.Objects;
using PdfSharp.Pdf.IO;

// The tests change HOME, TMPDIR and INSTALLER_APP_VERSION, so they run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Builds .docx input with the Open XML SDK and reads the converter's PDF back with PDFsharp.
    /// </summary>
    static class TestFiles
    {
        /// <summary>
        /// Writes a .docx in the temp folder; a null body leaves the document without one.
        /// </summary>
        public static string Docx(Body? body)
        {
            var path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".docx");
            using var doc = WordprocessingDocument.Create(path, DocumentFormat.OpenXml.WordprocessingDocumentType.Document);
            doc.AddMainDocumentPart().Document = body == null ? new Document() : new Document(body);
            return path;
        }

        public static Run R(string text, bool bold = false, bool italic = false)
        {
            var props = new RunProperties();
            if (bold) props.Append(new Bold());
            if (italic) props.Append(new Italic());
            return new Run(props, new Text(text));
        }

        public static ParagraphProperties Style(string styleId) =>
            new ParagraphProperties(new ParagraphStyleId { Val = styleId });

        public static TableRow Row(params string[] cells) =>
            new TableRow(cells.Select(c => new TableCell(new Paragraph(R(c)))));

        public static PdfDocument Pdf(string path) => PdfReader.Open(path, PdfDocumentOpenMode.Import);

        /// <summary>
        /// The base font names a page uses, without the subset prefix, in order.
        /// </summary>
        public static string[] Fonts(PdfPage page)
        {
            var fonts = page.Resources.Elements.GetDictionary("/Font")!;
            return fonts.Elements.Keys
                .Select(k => fonts.Elements.GetDictionary(k)!.Elements.GetName("/BaseFont").Split('+').Last())
                .OrderBy(n => n).ToArray();
        }

        public static COperator[] Ops(PdfPage page, string name) =>
            ContentReader.ReadContent(page).OfType<COperator>().Where(o => o.OpCode.Name == name).ToArray();
    }
}
