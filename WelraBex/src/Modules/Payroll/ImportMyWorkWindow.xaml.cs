/*
 * Code-behind for an import window whose data context is an ImportMyWorkViewModel. It forwards
 * events from the grid, the date picker, the employee dropdown, the numeric box and the check box
 * to that view model, and disposes both grids when the window closes. If the window is built with
 * the parameterless constructor, the view model field stays null, so every forwarding handler
 * checks for null and does nothing.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using CogUiFramework.CogUiBase;
using CogUiFramework.CogUiBase.CogWindow;
using Syncfusion.Windows.Tools.Controls;
using Syncfusion.Windows.Shared;
using Syncfusion.UI.Xaml.Grid;

namespace WelraBex.Modules.Payroll;

public partial class ImportMyWorkWindow : CogBaseWindow
{
    /// <summary>
    /// Set only by the view-model constructor and otherwise left null.
    /// </summary>
    protected readonly ImportMyWorkViewModel ImportMyWorkVM;

    public ImportMyWorkWindow(ImportMyWorkViewModel vm) : base(vm)
    {
        DataContext = vm;
        ImportMyWorkVM = vm;
        InitializeComponent();
    }

    public ImportMyWorkWindow()
    {
        InitializeComponent();
    }

    private void DataGrid_ItemsSourceChanged(object sender, GridItemsSourceChangedEventArgs e)
    {
        // Refreshes the grid's view after a new items source is assigned; View can be null, and
        // then nothing happens.
        dataGrid.View?.Refresh();
    }

    private void Dateload_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        ImportMyWorkVM?.DateSelectionChanged();
    }

    private void PageRoot_Closing(object sender, CancelEventArgs e)
    {
        ImportMyWorkVM?.WindowClosing();
    }

    /// <summary>
    /// The dropdown selection, the double box value and both check box states all rerun the same
    /// employee validation.
    /// </summary>
    private async void SfMultiColumnDropDownControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if (ImportMyWorkVM == null) return;
        await ImportMyWorkVM.ValidateSelectedEmployee();
    }

    private async void DoubleTextBox_ValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (ImportMyWorkVM == null) return;
        await ImportMyWorkVM.ValidateSelectedEmployee();
    }

    private async void CheckBox_Checked(object sender, RoutedEventArgs e)
    {
        if (ImportMyWorkVM == null) return;
        await ImportMyWorkVM.ValidateSelectedEmployee();
    }

    private async void CheckBox_Unchecked(object sender, RoutedEventArgs e)
    {
        if (ImportMyWorkVM == null) return;
        await ImportMyWorkVM.ValidateSelectedEmployee();
    }

    protected override void OnClosed(EventArgs e)
    {
        // Both grids are disposed before the base close handling runs.
        dataGrid.Dispose();
        errorgrid.Dispose();
        base.OnClosed(e);
    }
}
