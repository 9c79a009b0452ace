using System.Diagnostics;
using Xunit;

namespace Program.Tests.Payroll;

/// <summary>
/// A view model's refusal ends in WpfMessageBox.Show, which can't show its window here and throws. This finds the
/// source line that called WpfMessageBox.Show from the exception's stack (the test build carries its symbols), so a
/// test can assert which message the code meant to show rather than accept any exception.
/// </summary>
static class MessageBoxCall
{
	public static string SourceLine(Exception ex)
	{
		if (ex is System.Reflection.TargetInvocationException { InnerException: not null } invoked) ex = invoked.InnerException;
		var frames = new StackTrace(ex, true).GetFrames();
		var show = Array.FindLastIndex(frames, f => f.GetMethod()?.DeclaringType?.Name == "WpfMessageBox");
		Assert.True(show >= 0, $"The exception did not come from a message box: {ex}");
		var caller = frames[show + 1];
		return File.ReadLines(caller.GetFileName()!).ElementAt(caller.GetFileLineNumber() - 1);
	}
}

/// <summary>
/// Keeps the exceptions a view model logs: where its catch shows an error box of its own (which throws here too),
/// the logged exception is the one from the message the code meant to show.
/// </summary>
sealed class ExceptionLog<T> : Microsoft.Extensions.Logging.ILogger<T>
{
	public List<Exception> Exceptions { get; } = [];

	public IDisposable BeginScope<TState>(TState state) where TState : notnull => null;

	public bool IsEnabled(Microsoft.Extensions.Logging.LogLevel logLevel) => true;

	public void Log<TState>(Microsoft.Extensions.Logging.LogLevel logLevel, Microsoft.Extensions.Logging.EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
	{
		if (exception is not null) Exceptions.Add(exception);
	}
}
