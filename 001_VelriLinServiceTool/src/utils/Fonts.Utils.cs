using System;
using System.IO;
using PdfSharp.Fonts;

namespace VelriLin.ServiceTool.utils
{
    /// <summary>
    /// Serves the Calibri faces of the PDF report from the Windows fonts folder; the PDFsharp Core
    /// build resolves no font without a resolver.
    /// </summary>
    public class WindowsFontResolver : IFontResolver
    {
        public FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic)
        {
            if (!familyName.Equals("Calibri", StringComparison.OrdinalIgnoreCase))
                return null;

            // calibri.ttf, calibrib.ttf (bold), calibrii.ttf (italic), calibriz.ttf (bold italic)
            return new FontResolverInfo("calibri" + (isBold ? (isItalic ? "z" : "b") : (isItalic ? "i" : "")));
        }

        public byte[] GetFont(string faceName)
        {
            return File.ReadAllBytes(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Fonts), faceName + ".ttf"));
        }
    }
}
