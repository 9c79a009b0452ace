/*
 * Window for the healthcare validation view, optionally built around a supplied view model that it
 * then uses as its data context.
 */
using CogUiFramework.CogUiBase.CogWindow;
using WelraBex.Modules.HumanResources;

namespace WelraBex.Modules.HumanResources;

/// <summary>
/// Interaction logic for HealthcareValidationWindow.xaml
/// </summary>
public partial class HealthcareValidationWindow : CogBaseWindow
{
    public HealthcareValidationWindow()
    {
        InitializeComponent();
    }

    public HealthcareValidationWindow(HealthcareValidationViewModel vm) : base(vm)
    {
        InitializeComponent();
        // Unlike the tax reporting window, the data context is assigned here after the markup has
        // loaded.
        DataContext = vm;
    }
}
