/*
 * Hosts the funds screen in a window bound to its view model, and disposes the main grid once the
 * window closes.
 */
using System;
using System.Windows;
using CogUiFramework.CogUiBase.CogWindow;
using CommunityToolkit.Mvvm.Messaging;
using WelraBex.Controls;
using Syncfusion.XlsIO;

namespace WelraBex.Modules.GeneralLedger;

public partial class FundsWindow : CogBaseWindow
{
    public FundsWindow(FundsViewModel vm) : base(vm)
    {
        DataContext = vm;
        InitializeComponent();
    }

    /// <summary>
    /// Leaves DataContext unset, so bindings have no view model.
    /// </summary>
    public FundsWindow()
    {
        InitializeComponent();
    }

    protected override void OnClosed(EventArgs e)
    {
        // Runs before base close handling; the grid must not be used afterward.
        MainDataGrid.Dispose();
        base.OnClosed(e);
    }
}
