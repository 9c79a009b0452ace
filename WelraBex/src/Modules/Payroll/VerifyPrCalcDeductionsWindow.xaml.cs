/*
 * Code-behind for the deduction verification window: it binds the view model and disposes the grid
 * when the window closes.
 */
using System;
using CogUiFramework.CogUiBase;
using CogUiFramework.CogUiBase.CogWindow;

namespace WelraBex.Modules.Payroll;

public partial class VerifyPrCalcDeductionsWindow : CogBaseWindow
{
    public VerifyPrCalcDeductionsWindow(VerifyPrCalcDeductionsViewModel vm) : base(vm)
    {
        DataContext = vm;
        InitializeComponent();
    }

    public VerifyPrCalcDeductionsWindow()
    {
        InitializeComponent();
    }

    protected override void OnClosed(EventArgs e)
    {
        // The grid is disposed before the base class's close handling runs.
        this.DedsGrid.Dispose();
        base.OnClosed(e);
    }
}
