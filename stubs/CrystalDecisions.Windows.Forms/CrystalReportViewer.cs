// Stand-in for CrystalReportViewer of the Crystal Reports assembly CrystalDecisions.Windows.Forms,
// written from the callers in DravelorReportViewer. It draws no pages (the report engine is not
// here); it keeps the viewer's state (source, page, zoom, panel) and raises Navigate on page moves.
using System;
using System.Windows.Forms;
using CrystalDecisions.CrystalReports.Engine;

namespace CrystalDecisions.Windows.Forms;

public enum ToolPanelViewType
{
	None,
	GroupTree,
	ParameterPanel,
}

public class NavigateEventArgs : EventArgs
{
	public NavigateEventArgs(int newPageNumber)
	{
		NewPageNumber = newPageNumber;
	}

	public int NewPageNumber { get; }
}

public delegate void NavigateEventHandler(object source, NavigateEventArgs e);

public class CrystalReportViewer : UserControl
{
	private object _reportSource;
	private int _currentPage = 1;

	public event NavigateEventHandler Navigate;

	/// <summary>
	/// The report shown; a new source starts on page 1.
	/// </summary>
	public object ReportSource
	{
		get => _reportSource;
		set
		{
			_reportSource = value;
			_currentPage = 1;
		}
	}

	public int AllowedExportFormats { get; set; }
	public int ActiveViewIndex { get; set; }
	public bool ShowGroupTreeButton { get; set; } = true;
	public bool DisplayStatusBar { get; set; } = true;
	public ToolPanelViewType ToolPanelView { get; set; } = ToolPanelViewType.GroupTree;
	/// <summary>
	/// Percent, or -1 for the whole page and -2 for the page width.
	/// </summary>
	public int ZoomLevel { get; private set; } = 100;

	private int LastPage => Math.Max(1, (_reportSource as ReportDocument)?.ReportRequestStatus.NumberOfPages ?? 1);

	public void Zoom(int zoomLevel) => ZoomLevel = zoomLevel;

	public int GetCurrentPageNumber() => _currentPage;

	public void ShowFirstPage() => ShowNthPage(1);

	public void ShowLastPage() => ShowNthPage(LastPage);

	public void ShowNextPage() => ShowNthPage(_currentPage + 1);

	public void ShowPreviousPage() => ShowNthPage(_currentPage - 1);

	/// <summary>
	/// Moves to the page, kept within the report's pages.
	/// </summary>
	public void ShowNthPage(int pageNumber)
	{
		var newPage = Math.Min(Math.Max(pageNumber, 1), LastPage);
		if (newPage == _currentPage) return;
		Navigate?.Invoke(this, new NavigateEventArgs(newPage));
		_currentPage = newPage;
	}

	/// <summary>
	/// Finds the next match after the current position; the stand-in's pages hold no text.
	/// </summary>
	public bool SearchForText(string text) => false;

	/// <summary>
	/// The viewer's own print and export dialogs; there are no rendered pages to send.
	/// </summary>
	public void PrintReport()
	{
	}

	public void ExportReport()
	{
	}
}
