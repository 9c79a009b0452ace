/*
 * Prints the command-line PDF as soon as the window loads, using the settings parsed by App, then
 * closes the window.
 */
using Syncfusion.Windows.PdfViewer;

using System;
using System.Windows;

namespace SpecialPrint;

public partial class MainWindow : Window
{
	public MainWindow()
	{
		InitializeComponent();
		Loaded += (_, _) => PrintPdf();
	}

	private void PrintPdf()
	{
		try
		{
			App CurrentApp = (App)Application.Current;
			// Returning here still runs the finally block, so the window closes without printing.
			if (CurrentApp.Copies <= 0)
				return;
			PdfControl.Load(CurrentApp.PdfPath);
			PdfControl.PrinterSettings.Duplex = CurrentApp.Duplex;
			PdfControl.PrinterSettings.Copies = CurrentApp.Copies;
			// Null means LANDSCAPE= was absent or unparsable, which leaves the printer's default
			// orientation.
			PdfControl.PrinterSettings.PageOrientation = CurrentApp.Landscape switch
			{
				null => PdfViewerPrintOrientation.Default,
				false => PdfViewerPrintOrientation.Portrait,
				_ => PdfViewerPrintOrientation.Landscape
			};
			PdfControl.PrinterSettings.DocumentName = CurrentApp.ReportName;
			PdfControl.PrinterSettings.PageSize = PdfViewerPrintSize.Default;
			PdfControl.PrinterSettings.ShowPrintStatusDialog = true;
			PdfControl.Print(CurrentApp.PrinterName);
			MessageBox.Show(this, $"Finished printing {CurrentApp.ReportName}.", "Special Print", MessageBoxButton.OK, MessageBoxImage.Information);
		}
		catch (Exception Failure)
		{
			MessageBox.Show(this, Failure.Message, "Special Print Error", MessageBoxButton.OK, MessageBoxImage.Error);
		}
		finally
		{
			// Runs after success, failure or the early return, so every call ends with the window
			// closed.
			Close();
		}
	}

	private void ButtonPrint_OnClick(Object sender, RoutedEventArgs e) =>
		PrintPdf();
}
