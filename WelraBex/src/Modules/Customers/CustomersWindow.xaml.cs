/*
 * Shows the customers view as a framework window bound to its view model, and disposes its three
 * grids when the window closes.
 */
using System;
using CogUiFramework.CogUiBase.CogWindow;
using WelraBex.Controls.AccountControls;

namespace WelraBex.Modules.Customers;

/// <summary>
/// Interaction logic for CustomersWindow.xaml
/// </summary>
public partial class CustomersWindow : CogBaseWindow
{
    public CustomersWindow(CustomersViewModel vm) : base(vm)
    {
        // DataContext is set before InitializeComponent, so bindings created from the XAML find
        // the view model already in place.
        DataContext = vm;
        InitializeComponent();
    }

    // Parameterless constructor for XAML instantiation
    public CustomersWindow()
    {
        // No view model reaches the base class here, and DataContext stays unset.
        InitializeComponent();
    }

    protected override void OnClosed(EventArgs e)
    {
        this.ContactsGrid.Dispose();
        this.HistoryGrid.Dispose();
        this.SearchWindowGrid.Dispose();
        base.OnClosed(e);
    }
}
