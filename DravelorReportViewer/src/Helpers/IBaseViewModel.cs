/*
 * Defines the members a view model exposes beyond the load and release steps of IViewSupport:
 * window state such as dialog result, wait indicator and owner, grid data and a data connection,
 * and asynchronous save, undo and pending-change checks tied to window closing.
 */
using DravelorReportViewer.Interfaces;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using WahooORM;

namespace DravelorReportViewer.Helpers
{
	/// <summary>
	/// Provides the base structure for view models, extending IViewSupport with UI-specific properties and methods.
	/// </summary>
	public interface IBaseViewModel : IViewSupport
	{
		bool DlgResult { get; set; }
		bool ShowWait { get; set; }
		string WaitMessage { get; set; }
		object WindowOwner { get; set; }
		Task ModifyCommandAsync();
		bool CheckIfWahooRecordHasPendingChanges(WahooRecord record);
		Task CheckPendingChangesOnWindowClose(CancelEventArgs cancelEventArgs);
		/// <summary>
		/// Takes separate callbacks for the cancel, no and yes answers, plus the message box
		/// service, owner window, record and closing arguments, so the caller supplies the prompt's
		/// outcomes.
		/// </summary>
		Task<bool> CheckIfWahooRecordHasPendingChanges(Func<Task> cancelAction, Func<object, CancellationToken, Task> noAction, Func<bool, object, CancellationToken, Task<bool>> yesAction, IMessageBoxService messageBoxService, object windowOwner, object record, CancelEventArgs cancelEventArgs);
		Task<bool> SaveChangesAsync(bool showSuccessMessage, object param, CancellationToken token);
		Task UndoChangesAsync(object param, CancellationToken token);
		List<object> ChildWindowList { get; set; }
		object SearchGridColumns { get; set; }
		IMessageBoxService MessageBoxService { get; set; }
		IEnumerable GridItemsSource { get; set; }
		ISqlInterfaceCalls WahooConnection { get; set; }
		string HelpContext { get; set; }
		bool IsAdding { get; set; }
		Action CloseWindow { get; set; }
	}

}
