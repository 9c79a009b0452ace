using System.Diagnostics;
using System.IO;
using System.Windows;

namespace WelraBex.Common;

/// <summary>
/// Shows a PDF the program made (tax forms, reports, exports) to the user: the file is handed to
/// the viewer Windows has registered for PDF files.
/// </summary>
public class StartCogPdfViewer
{
    private readonly string _pdfPath;
    private readonly string? _reportName;

    public StartCogPdfViewer(string pdfPath, Window? owner = null, string? reportName = null)
    {
        _pdfPath = pdfPath;
        _reportName = reportName;
    }

    public void DisplayPdf()
    {
        if (!File.Exists(_pdfPath))
        {
            throw new FileNotFoundException($"{_reportName ?? "The document"} could not be found.", _pdfPath);
        }

        Process.Start(new ProcessStartInfo(_pdfPath) { UseShellExecute = true });
    }
}
