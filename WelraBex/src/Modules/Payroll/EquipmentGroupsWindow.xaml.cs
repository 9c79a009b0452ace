/*
 * Window for equipment groups that takes its view model from the constructor and disposes its two
 * data grids when it closes.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using CogUiFramework.CogUiBase.CogWindow;

namespace WelraBex.Modules.Payroll;

public partial class EquipmentGroupsWindow
    : CogBaseWindow
{
    public EquipmentGroupsWindow(EquipmentGroupsViewModel vm) : base(vm)
    {
        DataContext = vm;
        InitializeComponent();
    }

    public EquipmentGroupsWindow()
    {
        InitializeComponent();
    }

    protected override void OnClosed(EventArgs e)
    {
        // Both grids are disposed before the base close logic runs.
        MainDataGrid.Dispose();
        EquGrid.Dispose();

        base.OnClosed(e);
    }
}
