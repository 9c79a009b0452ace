/*
 * Static factory that adapts each shape of async delegate a caller may have into the single
 * (parameter, cancellation token) to Task<TResult> delegate that AsyncCommand<TResult> is built
 * from. Overloads whose delegate takes no parameter or no token ignore the one they are handed.
 * Those whose delegate returns a plain Task produce an AsyncCommand<object> whose result is always
 * null. Two overloads also pass a cancel message, title and show flag to the constructor
 * unchanged.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace DravelorReportViewer.Helpers
{
    public static class AsyncCommand
    {
        /// <summary>
        /// The wrapper lambda discards both the command parameter and the token, so a command built
        /// this way cannot observe cancellation.
        /// </summary>
        public static AsyncCommand<object>  Create(Func<Task> command) => new    (async (param, _) => { await command(); return null; });
        public static AsyncCommand<object>  Create(Func<object, Task> command) => new(async (param, _) => { await command(param); return null;});
        public static AsyncCommand<TResult> Create<TResult>(Func<object, Task<TResult>> command) => new(async (param, _) => await command(param));
        public static AsyncCommand<TResult> Create<TResult>(Func<Task<TResult>> command) => new(async (param, _) => await command());
        public static AsyncCommand<object>  Create(Func<CancellationToken,Task> command) => new(async (param, token) => { await command(token); return null; });
        public static AsyncCommand<object>  Create(Func<object, CancellationToken, Task> command) => new(async (param, token) => { await command(param, token); return null; });

        /// <summary>
        /// Same wrapping as the token-aware overload above; only this overload and the next pass
        /// the cancel text and flag through.
        /// </summary>
        public static AsyncCommand<object> Create(Func<object, CancellationToken, Task> command
                                                , string cancelMessage
                                                , string cancelTitle
                                                , bool showCancel) => new(
                                                    async (param, token) => { await command(param, token); return null; }
                                                        , cancelMessage
                                                        , cancelTitle
                                                        , showCancel);

        public static AsyncCommand<object> Create(Func<CancellationToken, Task> command
                                                , string cancelMessage
                                                , string cancelTitle
                                                , bool showCancel) => new(
                                                        async (param, token) => { await command(token); return null; }
                                                        , cancelMessage
                                                        , cancelTitle
                                                        , showCancel);

        /// <summary>
        /// The delegate's own result is passed through, so TResult is inferred from the delegate:
        /// for example, a Task&lt;int&gt; delegate gives an AsyncCommand&lt;int&gt;.
        /// </summary>
        public static AsyncCommand<TResult> Create<TResult>(Func<CancellationToken, Task<TResult>> command) => new(async (_, token) => await command(token));
        public static AsyncCommand<TResult> Create<TResult>(Func<object, CancellationToken, Task<TResult>> command) => new(async (param, token) => await command(param, token));
    }
}
