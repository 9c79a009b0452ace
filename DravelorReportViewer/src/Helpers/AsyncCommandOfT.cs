using System;
using System.Threading;
using System.Threading.Tasks;

namespace DravelorReportViewer.Helpers
{
    /// <summary>
    /// Command around a (parameter, token) delegate, built by the AsyncCommand.Create factories.
    /// While the work runs the command can't execute again; Cancel signals the running token.
    /// </summary>
    public class AsyncCommand<TResult> : AsyncCommandBase
    {
        private readonly Func<object, CancellationToken, Task<TResult>> _command;
        private CancellationTokenSource _cancellation;

        public AsyncCommand(Func<object, CancellationToken, Task<TResult>> command)
        {
            _command = command;
        }

        /// <summary>
        /// The cancel message, title and flag say how a running command offers to be cancelled.
        /// </summary>
        public AsyncCommand(Func<object, CancellationToken, Task<TResult>> command, string cancelMessage, string cancelTitle, bool showCancel)
            : this(command)
        {
            CancelMessage = cancelMessage;
            CancelTitle = cancelTitle;
            ShowCancel = showCancel;
        }

        public string CancelMessage { get; }
        public string CancelTitle { get; }
        public bool ShowCancel { get; }
        public bool IsExecuting => _cancellation != null;

        /// <summary>
        /// Result of the last completed run.
        /// </summary>
        public TResult Result { get; private set; }

        public override bool CanExecute(object parameter) => !IsExecuting;

        public override async Task ExecuteAsync(object parameter)
        {
            _cancellation = new CancellationTokenSource();
            RaiseCanExecuteChanged();
            try
            {
                Result = await _command(parameter, _cancellation.Token);
            }
            finally
            {
                _cancellation.Dispose();
                _cancellation = null;
                RaiseCanExecuteChanged();
            }
        }

        public void Cancel() => _cancellation?.Cancel();
    }
}
