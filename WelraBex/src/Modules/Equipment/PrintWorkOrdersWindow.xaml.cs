/*
 * Dialog for printing work orders. The caller fills WorkOrderList and EmployeeList, which are
 * bindable dependency properties. Both buttons close the dialog with DialogResult true, so callers
 * must read PrintWorkOrders to tell Print from Done.
 */
using System.Collections;
using System.Windows;
using System.Windows.Controls.Primitives;
using CogUiFramework.CogUiBase.CogWindow;
using Galteza.Data;

namespace WelraBex.Modules.Equipment;

public partial class PrintWorkOrdersWindow : CogBaseWindow
{
    public static readonly DependencyProperty WorkOrderListProperty =
        DependencyProperty.Register(nameof(WorkOrderList),
            typeof(IEnumerable), typeof(PrintWorkOrdersWindow),
            new PropertyMetadata());
    public static readonly DependencyProperty EmployeeListProperty =
        DependencyProperty.Register(nameof(EmployeeList),
            typeof(IEnumerable), typeof(PrintWorkOrdersWindow),
            new PropertyMetadata());

    public PrintWorkOrdersWindow()
    {
        InitializeComponent();
    }

    public IEnumerable WorkOrderList
    {
        get => (IEnumerable) GetValue(WorkOrderListProperty);
        set => SetValue(WorkOrderListProperty, value);
    }

    public IEnumerable EmployeeList
    {
        get => (IEnumerable) GetValue(EmployeeListProperty);
        set => SetValue(EmployeeListProperty, value);
    }

    /// <summary>
    /// Set only by the Print button; stays false when Done closes the dialog.
    /// </summary>
    public bool PrintWorkOrders { get; set; }

    private void ButtonPrint_OnClick(object sender, RoutedEventArgs e)
    {
        PrintWorkOrders = true;
        DialogResult = true;
    }

    private void ButtonDone_OnClick(object sender, RoutedEventArgs e)
    {
        DialogResult = true;
    }

    /// <summary>
    /// Untagged controls get focus but skip the row-header height step. Tagged controls, or a
    /// sender that is not a FrameworkElement, get only the header height.
    /// </summary>
    private void MechanicBox_OnLoaded(object sender, RoutedEventArgs e)
    {
        // Skip FocusControlOnLoaded if the control has been tagged to skip initial focus
        if (sender is FrameworkElement fe && fe.Tag == null)
        {
            FocusControlOnLoaded(sender, e);
        }
        else
        {
            SetMultiColumnRowHeaderHeight(sender, e);
        }
    }

}
