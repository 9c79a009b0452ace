/*
 * Code-behind for the bill codes window. The view-model constructor sets the data context before
 * the XAML loads, and closing the window disposes the main grid before the base close handling
 * runs.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Syncfusion.Windows.Shared;
using WahooORM;
using CogUiFramework.CogUiBase.CogWindow;
using WelraBex.Controls.AccountControls;
using CogUiFramework.CogUiBase;

namespace WelraBex.Modules.Customers;

/// <summary>
/// Interaction logic for BillCodesWindow.xaml
/// </summary>
public partial class BillCodesWindow
{
    public BillCodesWindow(BillCodesViewModel vm) : base(vm)
    {
        DataContext = vm;
        InitializeComponent();
    }

    public BillCodesWindow()
    {
        InitializeComponent();
    }

    protected override void OnClosed(EventArgs e)
    {
        MainDataGrid.Dispose();
        base.OnClosed(e);
    }

    private void DoubleTextBox_ValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        // A change is passed to UpdateAmount only when there is a current item that is already
        // flagged Modified. With no current item, or an unmodified one, the change is ignored.
        if(DataContext is BillCodesViewModel vm && vm.CurrentItem != null && vm.CurrentItem.WahooModified.HasFlag(WahooRecordStatus.Modified))
        {
            vm.UpdateAmount(vm.CurrentItem);
        }
    }
}
