/*
 * Every Show overload hands its arguments to ShowCore and fills the ones it lacks with fixed
 * values: no default result, no options, no timeout, no exception, and the box shown in the
 * taskbar. ShowCore takes the owner's dispatcher, or the application's when there is no owner.
 * When called from another thread, it re-enters itself through a blocking Invoke on that
 * dispatcher and returns whatever the nested call returns. On the dispatcher's thread it builds a
 * WpfMessageBoxWindow, shows it modally and returns the window's Result, which can carry an extra
 * bit when the suppress check box was ticked.
 */
using System;
using System.Windows;

namespace CogUiFramework.CogUiBase.WpfMessageBox;

/// <summary>
/// Modal message box shown over an owner window. Besides the MessageBox choices it takes a default
/// result, a timeout after which the box closes with that default result, and an exception whose
/// details can be expanded under the text. It may be called from any thread; the box always runs on
/// the UI thread.
/// </summary>
/// <remarks>
/// Callers name the exception argument in several ways (exception, ex, err, details, ...) and the
/// image as icon, image or messageBoxImage. C# tells overloads apart only by their parameter types,
/// so each such name comes in its own overload, set apart by the trailing options it carries. The
/// overloads with no optional parameters serve the plain positional calls, which would otherwise
/// match several of the named ones.
/// </remarks>
public static class WpfMessageBox
{
    #region Without an owner

    /// <summary>
    /// The only overload without an owner: the box centres on the screen, and ShowCore takes its
    /// dispatcher from Application.Current.
    /// </summary>
    public static MessageBoxResult Show(string messageBoxText, string caption = "",
        MessageBoxButton button = MessageBoxButton.OK, MessageBoxImage icon = MessageBoxImage.None,
        MessageBoxResult defaultResult = MessageBoxResult.None, MessageBoxOptions options = MessageBoxOptions.None,
        int timeout = 0)
    {
        return ShowCore(null, messageBoxText, caption, button, icon, defaultResult, options, timeout, null, true);
    }

    #endregion Without an owner

    #region Positional

    /// <summary>
    /// A five-argument positional call also fits several overloads below that have optional
    /// parameters, but C# prefers the candidate that needs no default values filled in, so this one
    /// wins.
    /// </summary>
    public static MessageBoxResult Show(Window? owner, string message, string caption, MessageBoxButton button,
        MessageBoxImage icon)
    {
        return ShowCore(owner, message, caption, button, icon, MessageBoxResult.None, MessageBoxOptions.None, 0, null, true);
    }

    /// <summary>
    /// Same as above, with the sixth argument taken as the default result.
    /// </summary>
    public static MessageBoxResult Show(Window? owner, string message, string caption, MessageBoxButton button,
        MessageBoxImage icon, MessageBoxResult defaultResult)
    {
        return ShowCore(owner, message, caption, button, icon, defaultResult, MessageBoxOptions.None, 0, null, true);
    }

    /// <summary>
    /// Adds the options, which can also carry MessageBoxOptionsExt.ShowSuppressOption to add the
    /// check box.
    /// </summary>
    public static MessageBoxResult Show(Window? owner, string message, string caption, MessageBoxButton button,
        MessageBoxImage icon, MessageBoxResult defaultResult, MessageBoxOptions options)
    {
        return ShowCore(owner, message, caption, button, icon, defaultResult, options, 0, null, true);
    }

    /// <summary>
    /// The timeout is in milliseconds, because the window turns it into a DispatcherTimer interval.
    /// For example, 5000 closes the box after five seconds with defaultResult.
    /// </summary>
    public static MessageBoxResult Show(Window? owner, string message, string caption, MessageBoxButton button,
        MessageBoxImage icon, MessageBoxResult defaultResult, int timeout)
    {
        return ShowCore(owner, message, caption, button, icon, defaultResult, MessageBoxOptions.None, timeout, null, true);
    }

    /// <summary>
    /// The exception goes in the sixth position with no default result, so a timeout or close
    /// answer falls back to the window's rules.
    /// </summary>
    public static MessageBoxResult Show(Window? owner, string message, string caption, MessageBoxButton button,
        MessageBoxImage icon, Exception exception)
    {
        return ShowCore(owner, message, caption, button, icon, MessageBoxResult.None, MessageBoxOptions.None, 0, exception, true);
    }

    /// <summary>
    /// Options and exception, with no timeout.
    /// </summary>
    public static MessageBoxResult Show(Window? owner, string message, string caption, MessageBoxButton button,
        MessageBoxImage icon, MessageBoxResult defaultResult, MessageBoxOptions options, Exception exception)
    {
        return ShowCore(owner, message, caption, button, icon, defaultResult, options, 0, exception, true);
    }

    #endregion Positional

    #region Full form

    /// <summary>
    /// The full form. A timeout of zero or less never closes the box by itself.
    /// </summary>
    public static MessageBoxResult Show(Window? owner, string messageBoxText, string caption,
        MessageBoxButton button = MessageBoxButton.OK, MessageBoxImage icon = MessageBoxImage.None,
        MessageBoxResult defaultResult = MessageBoxResult.None, MessageBoxOptions options = MessageBoxOptions.None,
        int timeout = 0, Exception? exception = null, bool showInTaskbar = true)
    {
        // One of the three overloads that pass showInTaskbar through; every other overload passes
        // true.
        return ShowCore(owner, messageBoxText, caption, button, icon, defaultResult, options, timeout, exception, showInTaskbar);
    }

    #endregion Full form

    #region Other names for the exception and the image

    /// <summary>
    /// The exception comes before the timeout, so a call naming ex: lands here, while err: lands in
    /// the next overload.
    /// </summary>
    public static MessageBoxResult Show(Window? owner, string message, string caption, MessageBoxButton button,
        MessageBoxImage icon, MessageBoxResult defaultResult = MessageBoxResult.None,
        MessageBoxOptions options = MessageBoxOptions.None, Exception? ex = null, int timeout = 0)
    {
        return ShowCore(owner, message, caption, button, icon, defaultResult, options, timeout, ex, true);
    }

    public static MessageBoxResult Show(Window? owner, string message, string caption, MessageBoxButton button,
        MessageBoxImage icon, MessageBoxResult defaultResult = MessageBoxResult.None,
        MessageBoxOptions options = MessageBoxOptions.None, int timeout = 0, Exception? err = null)
    {
        return ShowCore(owner, message, caption, button, icon, defaultResult, options, timeout, err, true);
    }

    /// <summary>
    /// A named loggingException is followed only by the default result; options stay None and there
    /// is no timeout.
    /// </summary>
    public static MessageBoxResult Show(Window? owner, string message, string caption, MessageBoxButton button,
        MessageBoxImage icon, Exception? loggingException, MessageBoxResult defaultResult = MessageBoxResult.None)
    {
        return ShowCore(owner, message, caption, button, icon, defaultResult, MessageBoxOptions.None, 0, loggingException, true);
    }

    public static MessageBoxResult Show(Window? owner, string message, string caption, MessageBoxButton button,
        MessageBoxImage icon, Exception? innerException, MessageBoxResult defaultResult = MessageBoxResult.None,
        MessageBoxOptions options = MessageBoxOptions.None)
    {
        return ShowCore(owner, message, caption, button, icon, defaultResult, options, 0, innerException, true);
    }

    public static MessageBoxResult Show(Window? owner, string message, string caption, MessageBoxButton button,
        MessageBoxImage icon, Exception? exceptionToShow, MessageBoxResult defaultResult = MessageBoxResult.None,
        MessageBoxOptions options = MessageBoxOptions.None, int timeout = 0)
    {
        return ShowCore(owner, message, caption, button, icon, defaultResult, options, timeout, exceptionToShow, true);
    }

    /// <summary>
    /// The widest of the exception-sixth overloads, taking showInTaskbar as well.
    /// </summary>
    public static MessageBoxResult Show(Window? owner, string message, string caption, MessageBoxButton button,
        MessageBoxImage icon, Exception? ExceptionMessage, MessageBoxResult defaultResult = MessageBoxResult.None,
        MessageBoxOptions options = MessageBoxOptions.None, int timeout = 0, bool showInTaskbar = true)
    {
        return ShowCore(owner, message, caption, button, icon, defaultResult, options, timeout, ExceptionMessage, showInTaskbar);
    }

    /// <summary>
    /// The exception is followed directly by showInTaskbar, with the default result fixed at None.
    /// </summary>
    public static MessageBoxResult Show(Window? owner, string message, string caption, MessageBoxButton button,
        MessageBoxImage icon, Exception? innerMostException, bool showInTaskbar = true)
    {
        return ShowCore(owner, message, caption, button, icon, MessageBoxResult.None, MessageBoxOptions.None, 0, innerMostException, showInTaskbar);
    }

    /// <summary>
    /// The exception comes before the image, and the button set is fixed to OK.
    /// </summary>
    public static MessageBoxResult Show(Window? owner, string messageBoxText, string caption, Exception? ex,
        MessageBoxImage icon = MessageBoxImage.None)
    {
        return ShowCore(owner, messageBoxText, caption, MessageBoxButton.OK, icon, MessageBoxResult.None, MessageBoxOptions.None, 0, ex, true);
    }

    /// <summary>
    /// A call (owner, text, caption, image, exception) also fits the two overloads below, but this
    /// one needs no defaults filled in, so it is chosen.
    /// </summary>
    public static MessageBoxResult Show(Window? owner, string messageBoxText, string caption, MessageBoxImage image,
        Exception? exception = null)
    {
        return ShowCore(owner, messageBoxText, caption, MessageBoxButton.OK, image, MessageBoxResult.None, MessageBoxOptions.None, 0, exception, true);
    }

    public static MessageBoxResult Show(Window? owner, string messageBoxText, string caption,
        MessageBoxImage messageBoxImage, Exception? exception, MessageBoxResult defaultResult = MessageBoxResult.None)
    {
        return ShowCore(owner, messageBoxText, caption, MessageBoxButton.OK, messageBoxImage, defaultResult, MessageBoxOptions.None, 0, exception, true);
    }

    /// <summary>
    /// The button set is the last argument here, so an image-and-exception call can still ask for
    /// more than OK.
    /// </summary>
    public static MessageBoxResult Show(Window? owner, string messageBoxText, string caption, MessageBoxImage icon,
        Exception? details, MessageBoxButton button = MessageBoxButton.OK)
    {
        return ShowCore(owner, messageBoxText, caption, button, icon, MessageBoxResult.None, MessageBoxOptions.None, 0, details, true);
    }

    #endregion Other names for the exception and the image

    private static MessageBoxResult ShowCore(Window? owner, string text, string caption, MessageBoxButton button,
        MessageBoxImage icon, MessageBoxResult defaultResult, MessageBoxOptions options, int timeout,
        Exception? exception, bool showInTaskbar)
    {
        // Callers run on worker threads too (timers, awaited tasks); the box belongs to the UI
        // thread, and the caller waits for the answer.
        var dispatcher = owner?.Dispatcher ?? Application.Current?.Dispatcher;
        // With no owner and no Application there is no dispatcher, and the box is built on the
        // calling thread. CheckAccess is false only when the caller is off the dispatcher's
        // thread.
        if (dispatcher is not null && !dispatcher.CheckAccess())
        {
            // Invoke blocks the caller until the nested call returns. That call finds CheckAccess
            // true and falls through, so it recurses only once.
            return dispatcher.Invoke(() => ShowCore(owner, text, caption, button, icon, defaultResult, options,
                timeout, exception, showInTaskbar));
        }

        var box = new WpfMessageBoxWindow(owner, text, caption, button, icon, defaultResult, options, timeout,
            exception, showInTaskbar);
        // ShowDialog's own return value is ignored. The answer lives in Result, which Answer or
        // the Closing handler set before the window finishes closing.
        box.ShowDialog();
        return box.Result;
    }
}
