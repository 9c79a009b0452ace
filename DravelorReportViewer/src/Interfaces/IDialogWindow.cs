/*
 * Exposes a WPF window's dialog members behind an interface for display services.
 */
using System.Windows;

namespace DravelorReportViewer.Interfaces
{
	public interface IDialogWindow
	{
		bool? DialogResult { get; set; }
		object DataContext { get; set; }
		bool? ShowDialog();
		Window Owner { get; set; }
	}
}
