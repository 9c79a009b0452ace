/*
 * Window that takes its view model as data context and disposes the credit grid when closed.
 */
using System.Windows;
using CogUiFramework.CogUiBase.CogWindow;
using Syncfusion.UI.Xaml.Grid;

namespace WelraBex.Modules.Customers;

public partial class ApplyCreditBalancesWindow : CogBaseWindow
{
    public ApplyCreditBalancesWindow(ApplyCreditBalancesViewModel vm) : base(vm)
    {
        DataContext = vm;
        InitializeComponent();
    }

    public ApplyCreditBalancesWindow()
    {
        InitializeComponent();
    }

    protected override void OnClosed(EventArgs e)
    {
        // The grid is disposed before the base close handling runs.
        CreditGrid.Dispose();

        base.OnClosed(e);
    }
}
