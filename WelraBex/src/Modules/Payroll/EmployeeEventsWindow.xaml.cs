/*
 * Window that takes an event view model as its data context and disposes its data grid on close.
 */
using System;
using CogUiFramework.CogUiBase.CogWindow;
using WelraBex.Modules.Payroll;

namespace WelraBex.Modules.Payroll;

public partial class EmployeeEventsWindow : CogBaseWindow
{
    public EmployeeEventsWindow(EmployeeEventsViewModel vm) : base(vm)
    {
        DataContext = vm;
        InitializeComponent();
    }

    /// <summary>
    /// This constructor sets no DataContext and passes no view model to the base.
    /// </summary>
    public EmployeeEventsWindow()
    {
        InitializeComponent();
    }

    protected override void OnClosed(EventArgs e)
    {
        dataGrid.Dispose();
        base.OnClosed(e);
    }
}
