/*
 * WPF window code-behind that binds a financial creation view model and closes with a false dialog
 * result on cancel.
 */
using System.Windows;
using CogUiFramework.CogUiBase.CogWindow;

namespace WelraBex.Modules.GeneralLedger;

public partial class FinancialCreationWindow : CogBaseWindow
{
    public FinancialCreationWindow(FinancialCreationViewModel vm) : base(vm)
    {
        // Set before InitializeComponent, so XAML bindings resolve against the view model.
        DataContext = vm;
        InitializeComponent();
    }

    public FinancialCreationWindow()
    {
        InitializeComponent();
    }

    private void Button_ClickCancel(object sender, RoutedEventArgs e)
    {
        // This closes a window opened with ShowDialog and returns false to the caller.
        DialogResult = false;
    }
}
