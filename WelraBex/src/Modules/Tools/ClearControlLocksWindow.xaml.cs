/*
 * Code-behind for a window bound to ClearControlLocksViewModel that disposes its two grids,
 * menugrid and journalgrid, when it closes.
 */
using CogUiFramework.CogUiBase.CogWindow;

namespace WelraBex.Modules.Tools;

/// <summary>
/// Interaction logic for ClearControlLocksWindow.xaml
/// </summary>
public partial class ClearControlLocksWindow : CogBaseWindow
{
    public ClearControlLocksWindow(ClearControlLocksViewModel vm) : base(vm)
    {
        DataContext = vm;
        InitializeComponent();
    }
    /// <summary>
    /// This constructor sets no DataContext and does not pass a view model to the base window.
    /// </summary>
    public ClearControlLocksWindow()
    {
        InitializeComponent();
    }
    protected override void OnClosed(EventArgs e)
    {
        menugrid.Dispose();
        journalgrid.Dispose();
        base.OnClosed(e);
    }
}
