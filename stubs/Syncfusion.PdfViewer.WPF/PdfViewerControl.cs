// Stand-in for Syncfusion.Windows.PdfViewer.PdfViewerControl (Syncfusion.PdfViewer.WPF). A PDF
// renderer is not rebuilt: the control shows the loaded file's name, and Print hands the file to
// the system's print path (the shell's "printto" verb of the PDF handler, once per copy) for the
// named printer. The print settings are kept; the shell path takes the printer's own duplex,
// orientation and page size.
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing.Printing;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.syncfusion.com/wpf", "Syncfusion.Windows.PdfViewer")]

namespace Syncfusion.Windows.PdfViewer;

public enum PdfViewerPrintOrientation
{
    Default,
    Portrait,
    Landscape
}

public enum PdfViewerPrintSize
{
    Default,
    Fit
}

public class PdfViewerPrinterSettings
{
    public Duplex Duplex { get; set; } = Duplex.Default;
    public int Copies { get; set; } = 1;
    public PdfViewerPrintOrientation PageOrientation { get; set; }
    public PdfViewerPrintSize PageSize { get; set; }
    public string DocumentName { get; set; }
    public bool ShowPrintStatusDialog { get; set; } = true;
}

public class PdfViewerControl : ContentControl
{
    private static readonly TimeSpan PrintTimeout = TimeSpan.FromMinutes(2);

    public PdfViewerControl()
    {
        Content = new TextBlock { HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };
    }

    public PdfViewerPrinterSettings PrinterSettings { get; } = new();

    /// <summary>The file loaded last.</summary>
    public string DocumentPath { get; private set; }

    /// <summary>Loads a PDF file; a missing file throws FileNotFoundException.</summary>
    public void Load(string filePath)
    {
        if (!File.Exists(filePath))
            throw new FileNotFoundException("The PDF file was not found.", filePath);
        DocumentPath = filePath;
        ((TextBlock)Content).Text = Path.GetFileName(filePath);
    }

    /// <summary>Prints the loaded file on the named printer, PrinterSettings.Copies times.</summary>
    public void Print(string printerName)
    {
        if (DocumentPath == null)
            throw new InvalidOperationException("No document is loaded.");
        for (var copy = 0; copy < PrinterSettings.Copies; copy++)
        {
            var start = new ProcessStartInfo(DocumentPath)
            {
                Verb = "printto",
                Arguments = "\"" + printerName + "\"",
                UseShellExecute = true,
                CreateNoWindow = true,
                WindowStyle = ProcessWindowStyle.Hidden
            };
            try
            {
                using var process = Process.Start(start);
                process?.WaitForExit((int)PrintTimeout.TotalMilliseconds);
            }
            catch (Win32Exception e)
            {
                throw new InvalidOperationException($"The system could not print {Path.GetFileName(DocumentPath)} on {printerName}: {e.Message}", e);
            }
        }
    }

    /// <summary>Prints on the default printer.</summary>
    public void Print() => Print(new PrinterSettings().PrinterName);
}
