/*
 * WPF dialog code-behind: one constructor binds a view model as the data context, the other loads
 * the layout alone, and cancel closes the dialog with a false result.
 */
using System.Windows;
using CogUiFramework.CogUiBase.CogWindow;

namespace WelraBex.Modules.GeneralLedger;

public partial class FinancialCreationMunicipalWindow : CogBaseWindow
{
    public FinancialCreationMunicipalWindow(FinancialCreationMunicipalViewModel vm) : base(vm)
    {
        // Set before InitializeComponent so bindings resolve against the view model as the markup
        // loads.
        DataContext = vm;
        InitializeComponent();
    }

    public FinancialCreationMunicipalWindow()
    {
        InitializeComponent();
    }

    private void Button_ClickCancel(object sender, RoutedEventArgs e)
    {
        // On a window opened with ShowDialog, this closes it and makes ShowDialog return false.
        DialogResult = false;
    }
}
