/*
 * Asynchronous view model hooks to initialize or load from a passed object, reset and release.
 */
using System.Threading.Tasks;

namespace DravelorReportViewer.Interfaces
{
	public interface IViewSupport
	{
		Task InitializeViewModel(object passed);
		Task LoadData(object passed);
		Task ResetData();
		Task ReleaseViewModel();
	}
}
