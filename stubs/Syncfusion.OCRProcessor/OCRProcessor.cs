// Stand-in for Syncfusion.OCRProcessor: no OCR engine runs here. PerformOCR adds no text layer and
// returns no text, so a scanned page's stored text stays whatever the PDF already holds.
using Syncfusion.Pdf.Parsing;

namespace Syncfusion.OCRProcessor;

public class OCRSettings
{
    public string Language { get; set; } = "eng";
}

public class OCRProcessor : IDisposable
{
    public OCRProcessor(string tesseractBinariesPath)
    {
        TesseractPath = tesseractBinariesPath;
    }

    public string TesseractPath { get; }

    public OCRSettings Settings { get; set; } = new();

    public string PerformOCR(PdfLoadedDocument document, int startPageIndex, int endPageIndex, string tessdataPath) => string.Empty;

    public void Dispose()
    {
    }
}
