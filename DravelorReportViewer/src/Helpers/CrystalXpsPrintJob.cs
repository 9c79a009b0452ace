using CogUiFramework.Services;
using CrystalDecisions.CrystalReports.Engine;
using CrystalDecisions.Shared;
using System;
using System.Diagnostics;
using System.Drawing.Printing;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Input;

namespace DravelorReportViewer.Helpers
{
    public class CrystalXpsPrintJob
    {
        private readonly PrinterSettings _printSettings;
        private readonly PageSettings _pageSettings;
        private string _tmpPdfPath;
        private Process _specialPrintProcess;
        public CrystalXpsPrintJob(PrinterSettings ps, PageSettings pgs)
        {
            _printSettings = ps;
            _pageSettings = pgs;
        }

        public void Print(ReportDocument rptDoc, string reportName)
        {
            try
            {
                using (new OverrideCursor(Cursors.Wait))
                {
                    // Here is some dirty magic to get a .pdf file instead of a .tmp file
                    string tmpName = Path.GetTempFileName();
                    // GetTempFileName creates an empty .tmp file; moving it reserves a unique .pdf
                    // name for the print output.
                    string pdfName = Path.ChangeExtension(tmpName, "pdf");
                    File.Move(tmpName, pdfName);
                    tmpName = pdfName;

                    // Clone the original printer settings and set them to PDF printer.
                    PrinterSettings ps = (PrinterSettings)_printSettings.Clone();
                    ps.PrintToFile = true;
                    ps.PrintFileName = tmpName;
                    ps.PrinterName = "Microsoft Print to PDF";
                    // The relay program applies copies, duplex and collation from the original
                    // settings, so the PDF is produced once and plain.
                    ps.Copies = 1;  // We do all the printing copies logic in the Special Print.
                    ps.Duplex = Duplex.Default; // same here
                    ps.Collate = false; // and here

                    PrintLayoutSettings pls = new PrintLayoutSettings()
                    {
                        FitHorizontalPages = false
                    };
                    // Dissociated page size may only shrink to fit; otherwise the page is centred
                    // at its own size.
                    if (rptDoc.PrintOptions.DissociatePageSizeAndPrinterPaperSize)
                    {
                        pls.Centered = false;
                        pls.Scaling = PrintLayoutSettings.PrintScaling.ShrinkOnly;
                    }
                    else
                    {
                        pls.Centered = true;
                        pls.Scaling = PrintLayoutSettings.PrintScaling.DoNotScale;
                    }

                    // Call the original CR extension method to print the report to the other virtual PDF printer.
                    rptDoc.PrintToPrinter(ps, _pageSettings, false, pls);

                    // Sleep for 1 second to be ensure .pdf file is ready
                    Thread.Sleep(1000);

                    // Build a path to the auxiliary printing exe - must reside in the <SOLUTIONDIR>/bin directory.
                    string specialPrint = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) ?? string.Empty, "SpecialPrint.exe");

                    // Compose arguments for the auxiliary printing program.
                    // Each argument is 'key=value'  pair.

                    // Here, we will enclose each value with double quotes. Any existing double quotes must be escaped (tripled).
                    // Bool values will be converted to integers, of course.
                    // Seprate each pair with a blank.
                    var args = new System.Collections.Generic.List<string>
                    {
                        "REPORT=" + EscapeCmdLineArg(reportName),
                        "PRINTER=" + EscapeCmdLineArg(_printSettings.PrinterName),
                        "PDF=" + EscapeCmdLineArg(tmpName),
                        string.Format("DUPLEX={0}", (int)_printSettings.Duplex),
                        string.Format("COPIES={0}", _printSettings.Copies),
                        string.Format("COLLATE={0}", Convert.ToInt32(_printSettings.Collate)),
                        string.Format("LANDSCAPE={0}", Convert.ToInt32(_pageSettings?.Landscape ?? _printSettings.DefaultPageSettings.Landscape))
                    };
                    // Each key=value pair is separated by a single space; values that may hold
                    // spaces are quoted.
                    var arguments = string.Join(" ", args);

                    // Run the auxiliary printing program. This is another, secondary or relay PDF printing.
                    // This is necessary to introduce a certain delay after the pdf has been generated before printing.
                    // Without the delay, the pdf contents is not ready for printing on some systems and we wind up with partial or no output.
                    _specialPrintProcess = Process.Start(specialPrint, arguments);
                    // The process will delete the pdf file when finished.

                    if (_specialPrintProcess == null)
                        return;

                    // Recorded only once the process has started, so the Exited handler deletes
                    // the right file; if start returns null the PDF stays on disk.
                    _tmpPdfPath = tmpName;
                    _specialPrintProcess.EnableRaisingEvents = true;
                    _specialPrintProcess.Exited += SpecialPrintProcess_Exited;
                }

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Print Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void SpecialPrintProcess_Exited(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(_tmpPdfPath))
                File.Delete(_tmpPdfPath); // just to make sure; the special print program deletes the file when it finishes.
            // Runs on a thread-pool thread, not the UI thread.
            _specialPrintProcess.Exited -= SpecialPrintProcess_Exited;
        }

        // Enclose a command line argument in double quotes and
        // escape any double quotes within by tripling them up,
        // because this is supposed to reside within a command line argument.
        // This is not thoroughly tested.
        private static string EscapeCmdLineArg(string arg) => "\"" + arg.Replace("\"", "\"\"\"") + "\"";

    }
}
