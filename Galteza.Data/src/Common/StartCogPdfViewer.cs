using System.Diagnostics;
using System.IO;
using System.Windows;

namespace Galteza.Data.Common;

/// <summary>
/// Shows a PDF (tax forms, reports, exports, stored documents) to the user: the file is handed to
/// the viewer Windows has registered for PDF files. WelraBex and the document manager both use it.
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
