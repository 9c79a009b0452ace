using CogUiFramework.CogUiBase.CogWindow;

namespace WelraBex.Modules.HumanResources;

// Code-behind for the Export to The Standard window.
//   The VM parameter is the instance handed to the window; it becomes the
//   window's DataContext before the XAML is loaded.
public partial class TheStandardExportWindow : CogBaseWindow
{
    public TheStandardExportWindow(TheStandardExportViewModel vm) : base(vm)
    {
        // DataContext is set before InitializeComponent so bindings resolved while the XAML loads
        // already see the view model.
        DataContext = vm;
        InitializeComponent();
    }

    /// <summary>
    /// Parameterless constructor leaves DataContext unset; bindings stay empty until one is
    /// assigned.
    /// </summary>
    public TheStandardExportWindow()
    {
        InitializeComponent();
    }
}
