using DravelorReportViewer.Helpers;
using System.Windows;

namespace DravelorReportViewer.Interfaces
{
	/// <summary>
	/// Provides window services like opening, closing, etc.
	/// </summary>
	public interface IShowWindowService
	{
		/// <summary>
		/// Unless multiple instances are allowed, a window of the same type may be reused instead
		/// of a second one opened.
		/// </summary>
		void ShowWindow<T>(object windowOwner, object tagParameter = null, object windowPlacement = null, bool allowMultipleInstances = false) where T : Window, new();
		void ShowWindow<T>(object windowOwner, object dataContext, object tagParameter, object windowPlacement = null, bool allowMultipleInstances = false) where T : Window, new();
		/// <summary>
		/// Same parameters as ShowWindow, for a window run on its own thread.
		/// </summary>
		void ShowThreadedWindow<T>(object windowOwner, object tagParameter = null, object windowPlacement = null, bool allowMultipleInstances = false) where T : Window, new();
		/// <summary>
		/// Null, as with IDialogWindow, when no result was set.
		/// </summary>
		bool? ShowDialog<T>(object windowOwner, object tagParameter = null) where T : Window, new();

		/// <summary>
		/// Opens a dialog window with the associated view model, window, and owner window.
		/// </summary>
		/// <param name="viewModel">The view model to be used in the dialog.</param>
		/// <param name="window">The dialog window to be shown.</param>
		/// <param name="windowOwner">The owner window of the dialog.</param>
		T OpenDialog<T>(DialogViewModelBase<T> viewModel, IDialogWindow window, object windowOwner);

	}
}
