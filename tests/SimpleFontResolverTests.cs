/*
 * Tests the font resolver that the converter uses. Constructing a WordToPdfConverter must install
 * a SimpleFontResolver as PDFsharp's global resolver. Face names from ResolveTypeface must map to
 * the bytes of Arial files in the system fonts folder. Another test points HOME at a folder
 * holding only an empty .fonts directory and expects GetFont to throw.
 */
using System;
using System.IO;
using HelloWorldLibrary;
using PdfSharp.Fonts;
using Xunit;

namespace Tests
{
    public class SimpleFontResolverTests
    {
        private readonly SimpleFontResolver resolver = new SimpleFontResolver();

        /// <summary>
        /// The expected bytes come from the OS fonts folder, so these tests need the Arial files
        /// installed there.
        /// </summary>
        private static byte[] FontFile(string name) =>
            File.ReadAllBytes(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Fonts), name));

        [Fact]
        public void ConverterInstallsTheResolver_WhoseFaceNamesMapToTheFontFiles()
        {
            // The instance is discarded; only the constructor's effect on
            // GlobalFontSettings.FontResolver is checked.
            new WordToPdfConverter();
            Assert.IsType<SimpleFontResolver>(GlobalFontSettings.FontResolver);

            var face = resolver.ResolveTypeface("Arial", true, true).FaceName;
            Assert.Equal("Arial Bold Italic", face);
            Assert.Equal(FontFile("arialbi.ttf"), resolver.GetFont(face));
            // Upper-case "ARIAL" with italic only still resolves to ariali.ttf.
            Assert.Equal(FontFile("ariali.ttf"), resolver.GetFont(resolver.ResolveTypeface("ARIAL", false, true).FaceName));
            // An unmapped name such as "Verdana" gets the regular Arial file.
            Assert.Equal(FontFile("arial.ttf"), resolver.GetFont("Verdana"));
        }

        [Fact]
        public void GetFont_ThrowsWhenTheMappedFileIsMissing()
        {
            var oldHome = Environment.GetEnvironmentVariable("HOME");
            var home = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(Path.Combine(home, ".fonts"));
            try
            {
                Environment.SetEnvironmentVariable("HOME", home);
                Assert.Throws<FileNotFoundException>(() => resolver.GetFont("Courier New"));
            }
            finally
            {
                // Restored in finally so later tests see the real home folder.
                Environment.SetEnvironmentVariable("HOME", oldHome);
            }
        }
    }
}
