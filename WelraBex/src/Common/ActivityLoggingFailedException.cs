/*
 * Signals that writing a login-history record failed. The constructors cover plain, formatted and
 * wrapping forms, and the format variants build the message with string.Format.
 */
namespace WelraBex.Common;

public class ActivityLoggingFailedException : Exception
{
    public ActivityLoggingFailedException() { }
    public ActivityLoggingFailedException(string message) : base(message) { }
    /// <summary>
    /// If the format has more placeholders than args, string.Format throws FormatException while
    /// the exception is being built.
    /// </summary>
    public ActivityLoggingFailedException(string format, params object?[] args) : base(string.Format(format, args)) { }
    public ActivityLoggingFailedException(string message, Exception innerException) : base(message, innerException) { }
    public ActivityLoggingFailedException(string format, Exception innerException, params object?[] args)
        : base(string.Format(format, args), innerException) { }
}
