/*
 * WPF window for renumbering payroll checks, bound to the view model it is given.
 */
using CogUiFramework.CogUiBase;
using CogUiFramework.CogUiBase;
using CogUiFramework.CogUiBase.CogWindow;
using Microsoft.Extensions.Logging;
using WelraBex.Common;
using System;
using System.Windows;

namespace WelraBex.Modules.Payroll;

/// <summary>
/// Interaction logic for RenumberPrChecksWindow.xaml
/// </summary>
public partial class RenumberPrChecksWindow : CogBaseWindow
{
    public RenumberPrChecksWindow(RenumberPrChecksViewModel vm) : base(vm)
    {
        DataContext = vm;
        InitializeComponent();
    }

    public RenumberPrChecksWindow()
    {
        InitializeComponent();
    }

    protected override void OnClosed(EventArgs e)
    {
        // Disposes the payroll grid when the window closes, before the base close handling runs.
        PayrollSelectionGrid.Dispose();
        base.OnClosed(e);
    }
}
