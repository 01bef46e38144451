/*
 * Supplies PdfSharp with font data read from the operating system's Fonts folder. ResolveTypeface
 * turns a family name and style flags into a face name, and PdfSharp later hands that face name
 * back to GetFont, which maps it to a TrueType file name. For example, "Arial" with bold set
 * becomes "Arial Bold", then "arial bold", and finally arialbd.ttf.
 */
using System;
using System.IO;
using PdfSharp.Fonts;

namespace HelloWorldLibrary
{
    public class SimpleFontResolver : IFontResolver
    {
        public byte[] GetFont(string faceName)
        {
            string fontPath = Environment.GetFolderPath(Environment.SpecialFolder.Fonts);
            string fontFile;

            // Matching is done on the lowercased name, so "Arial BOLD" and "arial bold" pick the
            // same file, and any name not listed here falls back to arial.ttf.
            switch (faceName.ToLower())
            {
                case "arial":
                    fontFile = "arial.ttf";
                    break;
                case "arial bold":
                    fontFile = "arialbd.ttf";
                    break;
                case "arial italic":
                    fontFile = "ariali.ttf";
                    break;
                case "arial bold italic":
                    fontFile = "arialbi.ttf";
                    break;
                case "times new roman":
                    fontFile = "times.ttf";
                    break;
                case "courier new":
                    fontFile = "cour.ttf";
                    break;
                default:
                    fontFile = "arial.ttf";
                    break;
            }

            var fullPath = Path.Combine(fontPath, fontFile);
            if (File.Exists(fullPath))
            {
                return File.ReadAllBytes(fullPath);
            }
            // A listed or fallback file that is absent from the Fonts folder ends font loading
            // with this exception instead of returning empty data.
            throw new FileNotFoundException($"Font file not found: {fullPath}");
        }

        public FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic)
        {
            // With neither flag set, the family name is passed through unchanged as the face name.
            var faceName = familyName;

            if (isBold && isItalic)
            {
                faceName = $"{familyName} Bold Italic";
            }
            else if (isBold)
            {
                faceName = $"{familyName} Bold";
            }
            else if (isItalic)
            {
                faceName = $"{familyName} Italic";
            }

            return new FontResolverInfo(faceName);
        }
    }
}
