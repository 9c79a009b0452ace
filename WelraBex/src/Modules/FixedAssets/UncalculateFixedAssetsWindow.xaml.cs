/*
 * Window for the uncalculate view model; one constructor sets the view model as DataContext, and
 * closing disposes its data grid before the base close handling runs.
 */
using CogUiFramework.CogUiBase.CogWindow;

namespace WelraBex.Modules.FixedAssets;

public partial class UncalculateFixedAssetsWindow : CogBaseWindow
{
    public UncalculateFixedAssetsWindow(UncalculateFixedAssetsViewModel vm) : base(vm)
    {
        DataContext = vm;
        InitializeComponent();
    }

    public UncalculateFixedAssetsWindow()
    {
        InitializeComponent();
    }

    protected override void OnClosed(EventArgs e)
    {
        this.DataGrid.Dispose();
        base.OnClosed(e);
    }

}
