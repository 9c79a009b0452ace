/*
 * Lets a view model set and read the report view's active tab.
 */
using DravelorReportViewer.ViewModel;

namespace DravelorReportViewer.Helpers
{
	public interface IReportView
	{
		void SetReportTab(ReportViewerViewModel.TabPageIndex tabIndex);
		int GetReportTab();
	}
}
