using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace CogUiFramework.CogUiBase.Help;

/// <summary>
/// Opens a compiled HTML help file (.chm) through the Windows HTML Help viewer.
/// </summary>
public static class Help
{
    private const int HH_DISPLAY_TOPIC = 0x0000;
    private const int HH_DISPLAY_TOC = 0x0001;
    private const int HH_DISPLAY_INDEX = 0x0002;
    private const int HH_HELP_CONTEXT = 0x000F;

    /// <summary>
    /// Shows the help file at the place the navigator names: a topic path (Topic), a keyword in the
    /// index (Index), a numeric context id (TopicId), or the table of contents. The other navigators
    /// open the table of contents. A relative file name is taken from the program's folder.
    /// </summary>
    public static void ShowHelp(string url, HelpNavigator navigator, string param)
    {
        var file = Path.IsPathRooted(url) ? url : Path.Combine(AppContext.BaseDirectory, url);
        var owner = Application.Current?.MainWindow is { } main ? new WindowInteropHelper(main).Handle : IntPtr.Zero;

        switch (navigator)
        {
            case HelpNavigator.Topic when !string.IsNullOrEmpty(param):
                HtmlHelp(owner, file + "::/" + param.TrimStart('/'), HH_DISPLAY_TOPIC, IntPtr.Zero);
                break;
            case HelpNavigator.Index:
                HtmlHelp(owner, file, HH_DISPLAY_INDEX, param ?? string.Empty);
                break;
            case HelpNavigator.TopicId when int.TryParse(param, out var contextId):
                HtmlHelp(owner, file, HH_HELP_CONTEXT, contextId);
                break;
            default:
                HtmlHelp(owner, file, HH_DISPLAY_TOC, IntPtr.Zero);
                break;
        }
    }

    [DllImport("hhctrl.ocx", CharSet = CharSet.Unicode, EntryPoint = "HtmlHelpW")]
    private static extern IntPtr HtmlHelp(IntPtr hwndCaller, string pszFile, int uCommand, IntPtr dwData);

    [DllImport("hhctrl.ocx", CharSet = CharSet.Unicode, EntryPoint = "HtmlHelpW")]
    private static extern IntPtr HtmlHelp(IntPtr hwndCaller, string pszFile, int uCommand, string dwData);
}
