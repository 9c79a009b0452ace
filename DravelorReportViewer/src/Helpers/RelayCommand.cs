using System;
using System.Threading.Tasks;

namespace DravelorReportViewer.Helpers
{
    /// <summary>
    /// Command that runs an async handler with the command parameter; it can always execute.
    /// </summary>
    public class RelayCommand : AsyncCommandBase
    {
        private readonly Func<object, Task> _execute;

        public RelayCommand(Func<object, Task> execute)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
        }

        public override bool CanExecute(object parameter) => true;

        public override Task ExecuteAsync(object parameter) => _execute(parameter);
    }
}
