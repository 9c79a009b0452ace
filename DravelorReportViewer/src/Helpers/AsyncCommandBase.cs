/*
 * Base for async commands that ties CanExecuteChanged to WPF's global
 * CommandManager.RequerySuggested, so RaiseCanExecuteChanged makes every bound command requery,
 * and routes the synchronous Execute entry point to the subclass's ExecuteAsync.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace DravelorReportViewer.Helpers
{
    public abstract class AsyncCommandBase : IAsyncCommand
    {
        public event EventHandler? CanExecuteChanged
        {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }

        protected void RaiseCanExecuteChanged() => CommandManager.InvalidateRequerySuggested();
        public abstract bool CanExecute(object? parameter);
        public abstract Task ExecuteAsync(object? parameter);

        public async void Execute(object? parameter) => await ExecuteAsync(parameter);
    }
}
