/*
 * Code-behind for a window that is built with or without a view model, uses that view model as its
 * data context, and disposes its three data grids once it closes.
 */
using CogUiFramework.CogUiBase;
using CogUiFramework.CogUiBase.CogWindow;
using WelraBex.Controls.AccountControls;
using System;
using System.Windows.Controls;


namespace WelraBex.Modules.Payables;

/// <summary>
/// Interaction logic for VendorWindow.xaml
/// </summary>
public partial class VendorWindow : CogBaseWindow
{
    public VendorWindow(VendorViewModel vm): base(vm)
    {
        DataContext = vm;
        InitializeComponent();
    }
    /// <summary>
    /// Without a view model, DataContext stays unset and the base class is built through its
    /// parameterless constructor.
    /// </summary>
    public VendorWindow()
    {
        InitializeComponent();
    }

    protected override void OnClosed(EventArgs e)
    {
        MainDataGrid.Dispose();
        ContactsDataGrid.Dispose();
        HistoryDataGrid.Dispose();
        base.OnClosed(e);
    }
}
