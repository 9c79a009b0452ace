// Stand-in for ReportDocument of the Crystal Reports assembly CrystalDecisions.CrystalReports.Engine,
// written from the callers in DravelorReportViewer. The report engine (reading .rpt files,
// rendering and printing pages) is not here: a loaded report has no parameters, tables, objects or
// pages, so the viewer's code runs through its paths and shows an empty report.
using System;
using System.Drawing.Printing;
using System.IO;
using CrystalDecisions.Shared;

namespace CrystalDecisions.CrystalReports.Engine;

public class ReportDocument : IDisposable
{
	public string FileName { get; private set; }
	public bool IsLoaded { get; private set; }
	public ParameterFields ParameterFields { get; } = new ParameterFields();
	public DataDefinition DataDefinition { get; } = new DataDefinition();
	public ReportDefinition ReportDefinition { get; } = new ReportDefinition();
	public Database Database { get; } = new Database();
	public Subreports Subreports { get; } = new Subreports();
	public PrintOptions PrintOptions { get; } = new PrintOptions();
	public ReportRequestStatus ReportRequestStatus { get; } = new ReportRequestStatus();

	/// <summary>
	/// Opens the report file; a missing file throws as the engine does.
	/// </summary>
	public void Load(string filename, OpenReportMethod openMethod)
	{
		if (!File.Exists(filename))
			throw new FileNotFoundException("Load report failed: the report file was not found.", filename);
		FileName = filename;
		IsLoaded = true;
	}

	/// <summary>
	/// Checks the tables' logons against the database; the stand-in has no tables to check.
	/// </summary>
	public void VerifyDatabase()
	{
		if (!IsLoaded)
			throw new InvalidOperationException("No report is loaded.");
	}

	/// <summary>
	/// Discards saved data so the next view reads the database again; nothing is saved here.
	/// </summary>
	public void Refresh()
	{
	}

	/// <summary>
	/// Sends the pages to the printer; the stand-in renders no pages, so nothing is printed.
	/// </summary>
	public void PrintToPrinter(PrinterSettings printerSettings, PageSettings pageSettings, bool reformatReportPageSettings, PrintLayoutSettings layoutSettings)
	{
		if (!IsLoaded)
			throw new InvalidOperationException("No report is loaded.");
	}

	public void Close()
	{
		IsLoaded = false;
	}

	public void Dispose() => Close();
}

public class Subreports : System.Collections.ObjectModel.Collection<ReportDocument>
{
}

public class ReportRequestStatus
{
	public int NumberOfPages { get; set; }
}
