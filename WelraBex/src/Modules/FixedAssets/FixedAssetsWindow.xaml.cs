/*
 * Window for the fixed assets view model; the view-model constructor sets DataContext before
 * InitializeComponent, and closing disposes both data grids before the base close handling runs.
 */
using CogUiFramework.CogUiBase.CogWindow;
using WelraBex.Common;
using WelraBex.Controls;
using WelraBex.Controls.AccountControls;


namespace WelraBex.Modules.FixedAssets;

public partial class FixedAssetsWindow : CogBaseWindow
{
    public FixedAssetsWindow(FixedAssetsViewModel vm) : base(vm)
    {
        DataContext = vm;

        InitializeComponent();
    }

    public FixedAssetsWindow()
    {
        InitializeComponent();
    }

    protected override void OnClosed(EventArgs e)
    {
        MainDataGrid.Dispose();
        ActivityListDataGrid.Dispose();
        base.OnClosed(e);
    }



}
