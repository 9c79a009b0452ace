/*
 * Declares a command that can also be executed and awaited as a Task.
 */
using System.Threading.Tasks;
using System.Windows.Input;

namespace DravelorReportViewer.Helpers {
    public interface IAsyncCommand: ICommand {
        Task ExecuteAsync(object parameter);
    }
}
