/*
 * Window whose Loaded handler takes a HealthcareTaxReportingViewModel passed through Tag, makes it
 * the data context, registers itself on it as PlanWindow, and then asks it to load health plan
 * information.
 */
using CogUiFramework.CogUiBase;
using CogUiFramework.CogUiBase.CogWindow;
using System.Windows;
using SfDataGrid = Syncfusion.UI.Xaml.Grid.SfDataGrid;

namespace WelraBex.Modules.HumanResources;
/// <summary>
/// Interaction logic for HealthPlansWindow.xaml
/// </summary>
public partial class HealthPlansWindow : CogBaseWindow
{
    private HealthcareTaxReportingViewModel _mainViewModel;
    public HealthPlansWindow() : base(null)
    {
        InitializeComponent();
    }

    private void HealthPlanWindow_Loaded(object sender, RoutedEventArgs e)
    {
        // If Tag holds anything else, the window keeps no data context and nothing is loaded.
        if (Tag is HealthcareTaxReportingViewModel vm)
        {
            DataContext = vm;
            _mainViewModel = vm;
            _mainViewModel.PlanWindow = this;
            _mainViewModel.LoadHealthPlanInfo();
        }
    }
}
