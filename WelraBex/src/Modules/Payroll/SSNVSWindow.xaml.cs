/*
 * Code-behind for a window bound to SSNVSViewModel that releases its two grids when the window
 * closes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using CogUiFramework.CogUiBase;
using CogUiFramework.CogUiBase.CogWindow;
using Syncfusion.Themes.Office2019Black.WPF;

namespace WelraBex.Modules.Payroll;

public partial class SSNVSWindow : CogBaseWindow
{
    public SSNVSWindow(SSNVSViewModel vm) : base(vm)
    {
        DataContext = vm;
        InitializeComponent();
    }

    public SSNVSWindow() =>
        InitializeComponent();

    protected override void OnClosed(EventArgs e)
    {
        // The detail view definitions are cleared before the grid is disposed, and the base close
        // handler runs last.
        PrFileGrid.DetailsViewDefinition.Clear();
        PrFileGrid.Dispose();
        resultsgrid.Dispose();
        base.OnClosed(e);
    }
}
