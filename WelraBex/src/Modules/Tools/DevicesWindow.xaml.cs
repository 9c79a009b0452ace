/*
 * Code-behind for a device window: it binds the view model as data context and disposes the main
 * data grid when the window closes, before the base close handling.
 */
using System;
using System.Windows;
using System.CodeDom.Compiler;
using WelraBex.Common;
using System.Diagnostics.CodeAnalysis;
using CogUiFramework.CogUiBase.CogWindow;

namespace WelraBex.Modules.Tools;

/// <summary>
/// Interaction logic for DevicesWindow.xaml
/// </summary>
public partial class DevicesWindow
{
    public DevicesWindow(DevicesViewModel vm) : base(vm)
    {
        DataContext = vm;
        InitializeComponent();
    }

    public DevicesWindow()
    {
        InitializeComponent();
    }

    protected override void OnClosed(EventArgs e)
    {
        MainDataGrid.Dispose();
        base.OnClosed(e);
    }
}
