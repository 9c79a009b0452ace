/*
 * Hosts the payroll year start dates view model as its DataContext and holds the DataGrid that the
 * view model scrolls and selects in.
 */
using System.Windows;
using System.Windows.Controls;
using CogUiFramework.CogUiBase;
using CogUiFramework.CogUiBase.CogWindow;
using Syncfusion.SfSkinManager;

namespace WelraBex.Modules.Payroll;

public partial class PayrollYearStartDatesWindow : CogBaseWindow
{
    public PayrollYearStartDatesWindow(PayrollYearStartDatesViewModel vm) : base(vm)
    {
        DataContext = vm;
        InitializeComponent();
    }

    public PayrollYearStartDatesWindow()
    {
        InitializeComponent();
    }

    protected override void OnClosed(EventArgs e)
    {
        // The grid is disposed before the base close handling runs.
        DataGrid.Dispose();
        base.OnClosed(e);
    }
}
