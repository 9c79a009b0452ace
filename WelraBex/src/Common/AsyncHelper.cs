using System.Threading;

namespace WelraBex.Common;

/// <summary>
/// See <see href="https://devblogs.microsoft.com/pfxteam/should-i-expose-synchronous-wrappers-for-asynchronous-methods/"/>
/// </summary>
internal static class AsyncHelper
{
    /// <summary>
    /// The default scheduler runs the delegate on the thread pool. Its awaits therefore never need
    /// the caller's UI thread, which would deadlock while GetResult blocks it.
    /// </summary>
    private static readonly TaskFactory MyTaskFactory = new TaskFactory(CancellationToken.None,
        TaskCreationOptions.None, TaskContinuationOptions.None, TaskScheduler.Default);

    /// <summary>
    /// Synchronously awaits an asynchronous method. For more information, see:
    /// https://devblogs.microsoft.com/pfxteam/should-i-expose-synchronous-wrappers-for-asynchronous-methods/
    /// </summary>
    public static TResult RunSync<TResult>(Func<Task<TResult>> func)
    {
        // Unwrap yields the inner task. GetResult rethrows the original exception rather than an
        // AggregateException.
        return MyTaskFactory.StartNew<Task<TResult>>(func).Unwrap<TResult>().GetAwaiter().GetResult();
    }

    /// <summary>
    /// Synchronously awaits an asynchronous method. For more information, see:
    /// https://devblogs.microsoft.com/pfxteam/should-i-expose-synchronous-wrappers-for-asynchronous-methods/
    /// </summary>
    public static void RunSync(Func<Task> func)
    {
        MyTaskFactory.StartNew<Task>(func).Unwrap().GetAwaiter().GetResult();
    }
}
