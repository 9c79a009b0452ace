using System;
using Microsoft.Extensions.Logging;

namespace Program.Tests.PayablesInventory;

/// <summary>
/// Keeps the first exception a view model logs, so a test can tell which step failed first when
/// the view model's own error box (which needs WPF) ends the command.
/// </summary>
sealed class FirstErrorLogger<T> : ILogger<T>
{
    public Exception? Error { get; private set; }

    public IDisposable? BeginScope<TState>(TState state) where TState : notnull => null;

    public bool IsEnabled(LogLevel logLevel) => true;

    public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception? exception, Func<TState, Exception?, string> formatter)
        => Error ??= exception;
}
