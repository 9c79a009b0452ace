// Part of the stand-in for Syncfusion.Pdf: font resolving for PDFsharp. Under Windows PDFsharp takes
// the installed fonts; elsewhere (and for any family not found) the fonts shipped inside the
// PDFsharp package (Segoe WP) are used, so text always renders.
using PdfSharp.Fonts;
using PdfSharp.WPFonts;

namespace Syncfusion.Pdf;

internal sealed class StandInFontResolver : IFontResolver
{
    private static readonly object Gate = new();
    private static bool _installed;

    /// <summary>Installs the resolver once, before the first font is made.</summary>
    public static void EnsureInstalled()
    {
        if (_installed)
            return;
        lock (Gate)
        {
            if (_installed)
                return;
            try
            {
                GlobalFontSettings.UseWindowsFontsUnderWindows = true;
                GlobalFontSettings.FallbackFontResolver ??= new StandInFontResolver();
            }
            catch (InvalidOperationException)
            {
                // Fonts were already in use; the settings in force stay.
            }
            _installed = true;
        }
    }

    public FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic)
        => new(isBold ? "SegoeWP-Bold" : "SegoeWP", false, isItalic);

    public byte[] GetFont(string faceName)
        => faceName == "SegoeWP-Bold" ? FontDataHelper.SegoeWPBold : FontDataHelper.SegoeWP;
}
