using System;
using System.Windows;
using CogUiFramework.CogUiBase.CogWindow;
using Galteza.Data.Extensions;
using Galteza.Data.Tables;
using WelraBex.Controls;
using Syncfusion.Data;
using Syncfusion.UI.Xaml.Grid;

namespace WelraBex.Modules.Customers;

/// <summary>
/// Interaction logic for CashReceiptingWindow.xaml.
/// </summary>
public partial class CashReceiptingWindow
{
    /// <summary>
    /// DataContext is set before InitializeComponent so the proxy's {Binding} resolves to this view
    /// model when the resources load.
    /// </summary>
    public CashReceiptingWindow(CashReceiptingViewModel vm) : base(vm)
    {
        DataContext = vm;
        CashViewModel = vm;
        InitializeComponent();
    }
    
    /// <summary>
    /// Without a view model CashViewModel stays null and the selection handler returns immediately.
    /// </summary>
    public CashReceiptingWindow()
    {
        InitializeComponent();
    }
    
    protected CashReceiptingViewModel? CashViewModel;

    /// <summary>
    /// A bill code picked in the lines grid's drop-down column fills the current line from it,
    /// as the bill-code drop-down in the cell template does.
    /// </summary>
    private void CashReceiptLinesGrid_OnCurrentCellDropDownSelectionChanged(object sender, CurrentCellDropDownSelectionChangedEventArgs e)
    {
        if (e.SelectedItem is BillingCodes selectedBillingCode && CurrentLine(CashReceiptLinesGrid) is { } line)
            line.UpdateFromBillCode(selectedBillingCode);
    }

    /// <summary>
    /// After a cell of a line is edited, the line's amount follows its quantity and rate.
    /// </summary>
    private void CashReceiptLinesGrid_OnCurrentCellEndEdit(object sender, CurrentCellEndEditEventArgs e)
    {
        CurrentLine(CashReceiptLinesGrid)?.UpdateTotal();
    }

    /// <summary>The line of the grid's current cell (or its selected line).</summary>
    private static CashReceiptLine? CurrentLine(Syncfusion.UI.Xaml.Grid.SfDataGrid grid) =>
        (grid.CurrentItem ?? grid.SelectedItem) as CashReceiptLine;

    /// <summary>The line a cell editor belongs to: its DataContext, or the record it wraps.</summary>
    private static CashReceiptLine? LineOf(object sender) => (sender as FrameworkElement)?.DataContext switch
    {
        CashReceiptLine line => line,
        RecordEntry { Data: CashReceiptLine line } => line,
        _ => null
    };

    protected override void OnClosed(EventArgs e)
    {
        // The grids are disposed on close so they no longer hold their item sources.
        MainDataGrid.Dispose();
        CashReceiptLinesGrid.Dispose();
        base.OnClosed(e);
    }

    /// <summary>
    /// Due to improper implementation of Syncfusion's ComboBoxEditControl and
    /// Controls, we have to manually update each row item when the user changes
    /// the account # combo box. Otherwise, the combobox gets out of sync
    /// with the parent data.
    /// </summary>
    private void SfMultiColumnDropDownControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if (CashViewModel?.CurrentItem is null)
        {
            return;
        }

        // The customer drop-down also routes here, and its items are not BillingCodes, so only
        // bill-code selections update a line.
        if (e.SelectedItem is not BillingCodes selectedBillingCode)
        {
            return;
        }

        var dropDownControl = (Syncfusion.UI.Xaml.Grid.SfMultiColumnDropDownControl)sender;

        // A cell template's DataContext is the line itself (the grid's record wrapper elsewhere).
        var rowRecord = LineOf(dropDownControl);

        rowRecord?.UpdateFromBillCode(selectedBillingCode);
    }

    /// <summary>
    /// When the quantity or rate box loses the keyboard focus, its line's amount is recalculated.
    /// </summary>
    private void DoubleTextBox_IsKeyboardFocusWithinChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        if (e.NewValue is false)
            LineOf(sender)?.UpdateTotal();
    }
}
