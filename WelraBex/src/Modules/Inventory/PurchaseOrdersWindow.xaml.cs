/*
 * Code-behind for the purchase orders window, which sends grid editing events on purchase order
 * lines to PurchaseOrdersViewModel. A line-number, quantity, manufacturer number, price or amount
 * cell can lose keyboard focus, or an inventory code can be picked. In each case the handlers take
 * the POLines row from the sender's DataContext and call the view model. A Freezable proxy carries
 * the view model as a dependency property, and a one-way converter marks return lines.
 */
namespace WelraBex.Modules.Inventory;

using System;
using System.Windows;
using System.Windows.Data;
using CogUiFramework.CogUiBase.CogWindow;
using Galteza.Data.Tables;
using Syncfusion.UI.Xaml.Grid;

public class PurchaseOrdersViewModelProxy : Freezable
{
    public static readonly DependencyProperty ViewModelProperty = DependencyProperty.Register(
        "ViewModel", typeof(PurchaseOrdersViewModel), typeof(PurchaseOrdersViewModelProxy),
        new UIPropertyMetadata(null));

    protected override Freezable CreateInstanceCore() => new PurchaseOrdersViewModelProxy();

    public PurchaseOrdersViewModel ViewModel
    {
        get => (PurchaseOrdersViewModel)GetValue(ViewModelProperty);
        set => SetValue(ViewModelProperty, value);
    }
}

public partial class PurchaseOrdersWindow : CogBaseWindow
{
    public PurchaseOrdersWindow(PurchaseOrdersViewModel vm) : base(vm)
    {
        // DataContext is assigned before InitializeComponent so bindings created while the XAML
        // loads already resolve against the view model.
        DataContext = vm;
        InitializeComponent();
    }

    /// <summary>
    /// Leaves DataContext unset; the handlers below cast DataContext to PurchaseOrdersViewModel, so
    /// it must hold one before they fire.
    /// </summary>
    public PurchaseOrdersWindow()
    {
        InitializeComponent();
    }

    private void PoLineNumber_OnIsKeyboardFocusWithinChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        // Acts only when focus has just left the element (NewValue false); gaining focus or a
        // sender that is not a FrameworkElement returns early.
        if (e.NewValue is not false || sender is not FrameworkElement element) return;

        if (element.DataContext is not POLines line) return;

        // Unchanged line numbers are ignored, so renumbering runs only after the number actually
        // differs from OldLine.
        if (line.OldLine == line.POLineNumber) return;

        ((PurchaseOrdersViewModel)DataContext).UpdatePoLineNumbers(line);
    }

    private void DeleteReturnsOnIsKeyboardFocusWithinChanged(object sender, DependencyPropertyChangedEventArgs e,
        string columnName)
    {
        if (e.NewValue is not false || sender is not FrameworkElement element) return;

        if (element.DataContext is not POLines item) return;

        // Return lines are skipped; only ordinary lines call DeleteReturnsAsync, passing the
        // edited column's property name.
        if (item.IsReturn) return;

        ((PurchaseOrdersViewModel)DataContext).DeleteReturnsAsync(columnName, item);
    }

    private void Qty_OnIsKeyboardFocusWithinChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        // nameof keeps the column name in step with the POLines property if it is renamed.
        DeleteReturnsOnIsKeyboardFocusWithinChanged(sender, e, nameof(POLines.Quantity));
    }

    private void ManufactureNbr_OnIsKeyboardFocusWithinChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        DeleteReturnsOnIsKeyboardFocusWithinChanged(sender, e, nameof(POLines.ManufactureNbr));
    }

    private void PriceEach_OnIsKeyboardFocusWithinChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        DeleteReturnsOnIsKeyboardFocusWithinChanged(sender, e, nameof(POLines.PriceEach));
    }

    private void Amount_OnIsKeyboardFocusWithinChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        DeleteReturnsOnIsKeyboardFocusWithinChanged(sender, e, nameof(POLines.Amount));
    }

    private void InvCode_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if (e.SelectedItem is not Inventor item) return;

        // Get the DataContext our row so we can set the custom fields.
        if (sender is not FrameworkElement element) return;

        if (element.DataContext is not POLines line) return;

        ((PurchaseOrdersViewModel)DataContext).UpdatePoLineFromInv(item, line);
    }

    // Make sure any created DataGridControl columns are disposed of.
    protected override void OnClosed(EventArgs e)
    {
        // Order is important for this weird disposed of exception
        PoLinesGrid.Dispose();
        MainDataGrid.Dispose();
        base.OnClosed(e);
    }
}

public class PoLineToLineTypeConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        if (value is not POLines poLine) return null;

        // Yields a boxed 1 for return lines and null for ordinary lines or any value that is not a
        // POLines.
        return poLine.IsReturn ? 1 : null;
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        // Only Convert is supported, so bindings using this converter must be one-way.
        throw new NotImplementedException();
    }
}
