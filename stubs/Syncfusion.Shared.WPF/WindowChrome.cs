// Stand-in for Syncfusion.Windows.WindowChrome (Syncfusion.Shared.WPF): hands on to WPF's own
// System.Windows.Shell.WindowChrome, which the ChromelessWindow template uses for its title bar.
using System.Windows;

namespace Syncfusion.Windows;

public static class WindowChrome
{
    public static void SetIsHitTestVisibleInChrome(IInputElement inputElement, bool hitTestVisible)
        => System.Windows.Shell.WindowChrome.SetIsHitTestVisibleInChrome(inputElement, hitTestVisible);
}
