using System.Windows;
using System.Windows.Controls;

using CogUiFramework.CogUiBase.CogWindow;

using IntelliReports.Helpers;

namespace IntelliReports.Modules;

/// <summary>
/// The report viewer: a Parameters tab with the parameter controls and saved sets, a Report tab
/// with the viewer, and a Margins tab. Selecting the Report tab runs the view model's checks
/// (TabSelectionChanged); when they pass, the report's tables are loaded with the entered
/// parameters and the report is shown.
/// </summary>
public partial class ReportViewerWindow : CogBaseWindow
{
    private readonly IntelliReportsViewModel? _viewModel;

    public ReportViewerWindow()
    {
        InitializeComponent();
    }

    public ReportViewerWindow(IntelliReportsViewModel vm) : base(vm)
    {
        DataContext = _viewModel = vm;
        InitializeComponent();
    }

    private async void reporttabs_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // Selection changes of the combo boxes inside the tabs bubble up to here too.
        if (_viewModel == null || !ReferenceEquals(e.OriginalSource, reporttabs)) return;

        // The binding may not have pushed the new index yet.
        _viewModel.TabSelection = reporttabs.SelectedIndex;
        if (_viewModel.TabSelection != (int)IntelliReportsViewModel.TabPageIndex.Report) return;

        _viewModel.TabSelectionChanged();

        // A failed check has sent the user back to the Parameters tab.
        if (!_viewModel.CanReportBeDisplayed || _viewModel.StimReport == null)
        {
            _ = Dispatcher.BeginInvoke(() => reporttabs.SelectedIndex = _viewModel.TabSelection);
            return;
        }

        try
        {
            await ReportController.LoadTablesData(_viewModel.TableDefList, _viewModel.ParamDefList, _viewModel.StimReport);

            // The report's images (and their passwords) are read once, on the first run.
            if (!_viewModel.ReportLoaded)
                await _viewModel.LoadGraphicsDataAsync();

            stiwpfviewer.ShowBookmarks = _viewModel.StimReport.Bookmark != null && _viewModel.IsShowGroupTreeChecked;
            stiwpfviewer.Report = null;
            stiwpfviewer.Report = _viewModel.StimReport;
            _viewModel.ReportLoaded = true;
        }
        catch (Exception ex)
        {
            CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox.Show(this, "Unable to run the report.", "IntelliReports",
                MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None, MessageBoxOptions.None, 0, ex);
            _viewModel.TabSelection = (int)IntelliReportsViewModel.TabPageIndex.Parameters;
        }
    }
}
