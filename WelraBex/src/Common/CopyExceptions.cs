namespace WelraBex.Common;

/// <summary>
/// PostJournal.CopyTransaction was given no transaction to copy from.
/// </summary>
public class NullCopySourceException(string message) : ArgumentNullException(message, (Exception?)null);

/// <summary>
/// PostJournal.CopyTransaction was given no transaction to copy to.
/// </summary>
public class NullCopyDestinationException(string message) : ArgumentNullException(message, (Exception?)null);
