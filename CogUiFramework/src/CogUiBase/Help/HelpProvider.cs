using System.Diagnostics;
using System.Windows;
using System.Windows.Input;

namespace CogUiFramework.CogUiBase.Help;

/// <summary>
/// Help settings attached to a window, and the handler of ApplicationCommands.Help (F1 or the Help
/// button) that uses them: the online help page when online help is on and a URL is set, else the
/// local help file at the window's context id.
/// </summary>
public static class HelpProvider
{
    public static readonly DependencyProperty FilenameProperty = DependencyProperty.RegisterAttached(
        "Filename", typeof(string), typeof(HelpProvider), new PropertyMetadata(null));

    public static readonly DependencyProperty UseOnlineHelpProperty = DependencyProperty.RegisterAttached(
        "UseOnlineHelp", typeof(bool), typeof(HelpProvider), new PropertyMetadata(false));

    public static readonly DependencyProperty OnlineHelpUrlProperty = DependencyProperty.RegisterAttached(
        "OnlineHelpUrl", typeof(string), typeof(HelpProvider), new PropertyMetadata(null));

    public static readonly DependencyProperty ContextIdProperty = DependencyProperty.RegisterAttached(
        "ContextId", typeof(string), typeof(HelpProvider), new PropertyMetadata(null));

    static HelpProvider()
    {
        // One class binding serves every window; the command routes up from the focused element or
        // the title bar button to its window.
        CommandManager.RegisterClassCommandBinding(typeof(Window),
            new CommandBinding(ApplicationCommands.Help, OnHelpExecuted, OnHelpCanExecute));
    }

    public static string GetFilename(DependencyObject d) => (string)d.GetValue(FilenameProperty);
    public static void SetFilename(DependencyObject d, string value) => d.SetValue(FilenameProperty, value);

    public static bool GetUseOnlineHelp(DependencyObject d) => (bool)d.GetValue(UseOnlineHelpProperty);
    public static void SetUseOnlineHelp(DependencyObject d, bool value) => d.SetValue(UseOnlineHelpProperty, value);

    public static string GetOnlineHelpUrl(DependencyObject d) => (string)d.GetValue(OnlineHelpUrlProperty);
    public static void SetOnlineHelpUrl(DependencyObject d, string value) => d.SetValue(OnlineHelpUrlProperty, value);

    public static string GetContextId(DependencyObject d) => (string)d.GetValue(ContextIdProperty);
    public static void SetContextId(DependencyObject d, string value) => d.SetValue(ContextIdProperty, value);

    private static bool HasHelp(DependencyObject d) =>
        !string.IsNullOrEmpty(GetFilename(d)) || !string.IsNullOrEmpty(GetOnlineHelpUrl(d));

    private static void OnHelpCanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
        // A window without help settings leaves the command to its own bindings.
        if (sender is not DependencyObject d || !HasHelp(d)) return;
        e.CanExecute = true;
        e.Handled = true;
    }

    private static void OnHelpExecuted(object sender, ExecutedRoutedEventArgs e)
    {
        if (sender is not DependencyObject d || !HasHelp(d)) return;
        e.Handled = true;
        var contextId = GetContextId(d);
        var url = GetOnlineHelpUrl(d);
        if (GetUseOnlineHelp(d) && !string.IsNullOrEmpty(url))
        {
            try
            {
                Process.Start(new ProcessStartInfo { FileName = url, UseShellExecute = true });
                return;
            }
            catch
            {
                // Online help could not be opened: fall back to the local help file.
            }
        }

        var filename = GetFilename(d);
        if (string.IsNullOrEmpty(filename)) return;
        Help.ShowHelp(filename,
            string.IsNullOrEmpty(contextId) ? HelpNavigator.TableOfContents : HelpNavigator.TopicId,
            contextId);
    }
}
