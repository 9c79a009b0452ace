/*
 * Shows a message box with buttons and icon, returning the chosen button.
 */
namespace DravelorReportViewer.Interfaces
{
	#region Other Interfaces

	public interface IMessageBoxService
	{ 
		MsgBoxResult ShowWithResult(object ownerWindow, string message, string title, MsgBoxButton button, MsgBoxImage image); 
	}
	#endregion
}
