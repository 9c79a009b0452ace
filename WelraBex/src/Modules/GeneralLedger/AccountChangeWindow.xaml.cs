using System.Windows;
using CogUiFramework.CogUiBase.CogWindow;

namespace WelraBex.Modules.GeneralLedger;

/// <summary>
/// Popup window that allows the user to change an account number.
/// </summary>
public partial class AccountChangeWindow : CogBaseWindow
{
    /// <summary>
    /// Constructor that accepts a view model.
    /// </summary>
    /// <param name="vm">The view model for the window.</param>
    public AccountChangeWindow(AccountChangeViewModel vm) : base(vm)
    {
        // DataContext is set before InitializeComponent, so bindings created while the XAML loads
        // resolve against this view model from the start.
        DataContext = vm;
        InitializeComponent();
    }

    /// <summary>
    /// Parameterless constructor.
    /// </summary>
    public AccountChangeWindow()
    {
        // No DataContext is set here, so bindings stay unresolved until one is assigned.
        InitializeComponent();
    }
}
