/*
 * Window for the fund breakdown, bound to its view model, which disposes fundbreakdowngrid on
 * close before the base close runs.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using CogUiFramework.CogUiBase.CogWindow;

namespace WelraBex.Modules.Payroll;

public partial class FundBreakdownWindow
    : CogBaseWindow
{
    public FundBreakdownWindow(FundBreakdownViewModel vm) : base(vm)
    {
        // DataContext is set before InitializeComponent, so the XAML elements are built with the
        // view model already in place.
        DataContext = vm;
        InitializeComponent();
    }

    public FundBreakdownWindow()
    {
        InitializeComponent();
    }

    protected override void OnClosed(EventArgs e)
    {
        fundbreakdowngrid.Dispose();

        base.OnClosed(e);
    }
}
