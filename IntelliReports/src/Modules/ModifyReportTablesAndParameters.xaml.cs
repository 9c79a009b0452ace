/*
 * Window that takes its view model as data context and, once loaded, hides a fixed set of property
 * names from two property grids.
 */
using System.Windows;
using Syncfusion.Windows.PropertyGrid;

namespace IntelliReports.Modules;

public partial class ModifyReportTablesAndParameters : CogUiFramework.CogUiBase.CogWindow.CogBaseWindow
{
    private readonly ModifyReportTablesAndParametersViewModel? _viewModel;
    public ModifyReportTablesAndParameters(ModifyReportTablesAndParametersViewModel vm) : base(vm)
    {
        // Stores the view model so Window_Loaded can tell this constructor was used.
        DataContext = _viewModel = vm;
        InitializeComponent();
    }
    /// <summary>
    /// Leaves _viewModel null, so Window_Loaded returns early and neither grid hides anything.
    /// </summary>
    public ModifyReportTablesAndParameters() { InitializeComponent(); }

    private async void Window_Loaded(object sender, RoutedEventArgs e)
    {
        if (_viewModel == null) return;
        tbvarpropgrid.HidePropertiesCollection.Add("ProgressSpeed");
        tbvarpropgrid.HidePropertiesCollection.Add("CloseWindow");
        tbvarpropgrid.HidePropertiesCollection.Add("ShowWait");
        pmvarpropgrid.HidePropertiesCollection.Add("ProgressSpeed");
        pmvarpropgrid.HidePropertiesCollection.Add("CloseWindow");
        pmvarpropgrid.HidePropertiesCollection.Add("ShowWait");
        // Only the second grid also hides ParamWhereValue; the other three names are hidden in
        // both.
        pmvarpropgrid.HidePropertiesCollection.Add("ParamWhereValue");
    }
}
