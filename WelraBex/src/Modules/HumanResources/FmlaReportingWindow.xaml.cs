/*
 * Hosts the FMLA reporting view; one constructor binds the passed view model as DataContext before
 * building the XAML, the other builds it unbound.
 */
using CogUiFramework.CogUiBase.CogWindow;

namespace WelraBex.Modules.HumanResources;

/// <summary>
/// Interaction logic for FmlaReportingWindow.xaml
/// </summary>
public partial class FmlaReportingWindow : CogBaseWindow
{
    public FmlaReportingWindow(FmlaReportingViewModel vm) : base(vm)
    {
        DataContext = vm;
        InitializeComponent();
    }

    public FmlaReportingWindow()
    {
        InitializeComponent();
    }
}
