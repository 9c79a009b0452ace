/*
 * Registers the Syncfusion license, then reads KEY=value command-line arguments into public fields
 * that the window reads to print a PDF. Keys match case-insensitively, and a repeated key keeps
 * its last valid value. If either the PDF path or the printer name is missing, the application
 * shuts down.
 */
using Syncfusion.Licensing;
using System;
using System.Drawing.Printing;
using System.Windows;
using System.Windows.Controls;

namespace SpecialPrint;

public partial class App : Application
{
	public Boolean? Landscape;

	public Boolean Collate;

	public String PdfPath = String.Empty;

	public String PrinterName = String.Empty;

	public String ReportName = String.Empty;

	public Duplex Duplex = Duplex.Default;

	public Int32 Copies = 1;

	public App()
	{
		SyncfusionLicenseProvider.RegisterLicense("YOUR-SYNCFUSION-LICENSE-KEY");
		String[] Arguments = Environment.GetCommandLineArgs();
		foreach (String Argument in Arguments)
		{
			// Takes everything after the first '='. With no '=', IndexOf gives -1, so the whole
			// argument is kept, as with the executable path that GetCommandLineArgs returns first.
			String ArgumentValue = Argument[(Argument.IndexOf('=') + 1)..];
			if (Argument.StartsWith("REPORT=", StringComparison.OrdinalIgnoreCase))
				ReportName = ArgumentValue;
			else if (Argument.StartsWith("PRINTER=", StringComparison.OrdinalIgnoreCase))
				PrinterName = ArgumentValue;
			else if (Argument.StartsWith("PDF=", StringComparison.OrdinalIgnoreCase))
				PdfPath = ArgumentValue;
			else if (Argument.StartsWith("DUPLEX=", StringComparison.OrdinalIgnoreCase))
			{
				Int32 DuplexSetting;

				// Only a number that names a defined Duplex member is taken; otherwise the
				// previous setting stays.
				if (Int32.TryParse(ArgumentValue, out DuplexSetting) == true &&
					Enum.IsDefined<Duplex>((Duplex)DuplexSetting) == true)
					Duplex = (Duplex)DuplexSetting;
			}
			else if (Argument.StartsWith("COPIES=", StringComparison.OrdinalIgnoreCase))
			{
				// TryParse writes 0 on failure, so Copies is reset to 1 here; zero or negative
				// counts still parse and are kept.
				if (Int32.TryParse(ArgumentValue, out Copies) == false)
					Copies = 1;
			}
			else if (Argument.StartsWith("LANDSCAPE=", StringComparison.OrdinalIgnoreCase))
			{
				Int32 LandscapeValue;

				// Any nonzero number means landscape and 0 means portrait; unparsable text leaves
				// the value unchanged.
				if (Int32.TryParse(ArgumentValue, out LandscapeValue) == true)
					Landscape = Convert.ToBoolean(LandscapeValue);
			}
			else if (Argument.StartsWith("COLLATE=", StringComparison.OrdinalIgnoreCase))
			{
				Int32 CollateValue;

				if (Int32.TryParse(ArgumentValue, out CollateValue) == true)
					Collate = Convert.ToBoolean(CollateValue);
			}
		}

		if (String.IsNullOrEmpty(PdfPath) == true ||
			String.IsNullOrEmpty(PrinterName) == true)
			Shutdown();
	}
}
