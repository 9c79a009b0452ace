/*
 * A view model for a report center opened from a menu item. OnLoadedAsync reads the passed menu
 * item to pick a help context id and a report section, fills the shared user report list if it is
 * empty, and loads archive database names. Selecting a report detail loads its preview image from
 * the local report data folder. The run commands hand the selected report, the menu item's command
 * line and the chosen database name to ReportLoader. Changing the section clears the preview.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using WelraBex.Common;
using CogUiFramework.CogUiBase.WpfMessageBox;
using Galteza.Data.Common;
using Galteza.Data.Tables;
using WahooORM;
using System.Windows.Media.Imaging;

namespace WelraBex.Modules.SharedView;

public partial class ReportCenterViewModel(ILogger<ReportCenterViewModel>? logger) : GaltezaBaseViewModel
{
    /// <summary>
    /// Default help context, kept until a menu item maps to another one.
    /// </summary>
    [ObservableProperty]
    private string _helpContextId = "26";
    
    /// <summary>
    /// Set only by OnLoadedAsync; the run commands read its ExecuteCommandLine and pass an empty
    /// string while it is null.
    /// </summary>
    private MenuItem? _menuitem;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(ShowArchiveDbSelector))]
    private SynchronizedObservableCollection<SqlDatabaseName>? _sqlDatabaseNamesList;
    
    [ObservableProperty]
    private SqlDatabaseName? _selectedDbName;
    
    [ObservableProperty]
    private ReportSections? _selectedReportSection;
    
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(CanRunReport))]
    private ReportDetail? _selectedReportDetail;
    
    [ObservableProperty]
    private BitmapImage? _reportPreviewImage;

    /// <summary>
    /// False when the list is null or holds only one name, so the selector shows only when there
    /// are at least two databases to choose from.
    /// </summary>
    public bool ShowArchiveDbSelector => SqlDatabaseNamesList?.Count > 1;
    public bool CanRunReport => SelectedReportDetail is not null;

    /// <summary>
    /// Parameterless constructor with no logger, which is why each logger call below is
    /// null-conditional.
    /// </summary>
    public ReportCenterViewModel() : this(null)
    {
        
    }

    [RelayCommand]
    private void ReportDetailSelectionChanged()
    {
        // With the selection cleared, the previous preview image is left as it is.
        if (SelectedReportDetail is null)
        {
            return;
        }

        // The file name is the report file name plus .jpg, prefixed with the report id and an
        // underscore for engine type 2; for example, id 7 and file Trial give 7_Trial.jpg, while
        // other engines give Trial.jpg.
        string imagePath = System.IO.Path.Combine(
            GaltezaLocalFilePaths.ReportDataPath,
            $"{(SelectedReportDetail.EngineType == 2 ? $"{SelectedReportDetail.ReportId}_" : string.Empty)}{SelectedReportDetail.ReportFileName}.jpg");

        // When no preview exists on disk, the image is cleared so a previous report's preview is
        // not left showing.
        if (!File.Exists(imagePath))
        {
            ReportPreviewImage = null;
            return;
        }

        var image = new BitmapImage();
        image.BeginInit();
        // OnLoad reads the whole image into memory at EndInit, so the file is not kept open after
        // loading.
        image.CacheOption = BitmapCacheOption.OnLoad;
        image.UriSource = new Uri(imagePath);
        image.EndInit();
        ReportPreviewImage = image;
    }

    [RelayCommand]
    private void RunTestReport()
    {
        // Without a selection both run commands do nothing; CanRunReport exposes the same
        // condition for binding.
        if (SelectedReportDetail is null)
        {
            return;
        }

        try
        {
            // Copies the listed fields of the selection into a new detail with EngineType forced
            // to 2, leaving SelectedReportDetail itself unchanged.
            ReportDetail reportToLoad = new()
            {
                DatabaseName = SelectedReportDetail.DatabaseName,
                EffectivePermissionValue = SelectedReportDetail.EffectivePermissionValue,
                EngineType = 2,
                GroupPermissionValue = SelectedReportDetail.GroupPermissionValue,
                HasParameters = SelectedReportDetail.HasParameters,
                Hide = SelectedReportDetail.Hide,
                ImmediateExec = SelectedReportDetail.ImmediateExec,
                InheritedFromGroup = SelectedReportDetail.InheritedFromGroup,
                PassedParams = SelectedReportDetail.PassedParams,
                PrintOnly = SelectedReportDetail.PrintOnly,
                ProtectedFields = SelectedReportDetail.ProtectedFields,
                ReportDescription = SelectedReportDetail.ReportDescription,
                ReportFileName = SelectedReportDetail.ReportFileName,
                ReportFilePath = SelectedReportDetail.ReportFilePath,
                ReportId = SelectedReportDetail.ReportId,
                ReportName = SelectedReportDetail.ReportName,
                ReportSectionId = SelectedReportDetail.ReportSectionId,
                Show = SelectedReportDetail.Show,
                UseSpecialPrint = SelectedReportDetail.UseSpecialPrint
            };

            // An empty database name is passed when no archive database is selected.
            ReportLoader.LoadReportAutomatically(
                reportToLoad,
                WpfWindow,
                _menuitem?.ExecuteCommandLine ?? string.Empty,
                SelectedDbName?.DatabaseName ?? string.Empty);
        }
        catch (Exception ex)
        {
            // Load failures are logged and shown to the user instead of escaping the command.
            logger?.LogError(ex, "The selected report cannot be loaded.");
            WpfMessageBox.Show(
                WpfWindow,
                "The selected report cannot be loaded. Please try again.",
                "Report Cannot Be Loaded",
                MessageBoxButton.OK,
                MessageBoxImage.Error,
                MessageBoxResult.None,
                MessageBoxOptions.None,
                0,
                ex);
        }
    }

    [RelayCommand]
    private void RunReport()
    {
        if (SelectedReportDetail is null)
        {
            return;
        }

        try
        {
            // Runs the selection as it is, with its own engine type, unlike RunTestReport.
            ReportLoader.LoadReportAutomatically(
                SelectedReportDetail,
                WpfWindow,
                _menuitem?.ExecuteCommandLine ?? string.Empty,
                SelectedDbName?.DatabaseName ?? string.Empty);
        }
        catch (Exception ex)
        {
            logger?.LogError(ex, "The selected report cannot be loaded.");
            WpfMessageBox.Show(
                WpfWindow,
                "The selected report cannot be loaded. Please try again.",
                "Report Cannot Be Loaded",
                MessageBoxButton.OK,
                MessageBoxImage.Error,
                MessageBoxResult.None,
                MessageBoxOptions.None,
                0,
                ex);
        }
    }

    public override async Task OnLoadedAsync(object passed)
    {
        await base.OnLoadedAsync(passed);

        try
        {
            // Only a MenuItem argument configures the center; anything else returns early, keeping
            // help id 26, no section and no database list.
            _menuitem = passed as MenuItem;
            if (_menuitem is null)
            {
                return;
            }

            // Menu ids not listed fall back to help context 26, the same value as the listed
            // UpgradeToolsUi and HelpAbout entries.
            HelpContextId = (MenuId)_menuitem.MenuIdentifier switch
            {
                MenuId.CorporateActions => "1280",
                MenuId.FundAccounting => "540",
                MenuId.UserReports => "590",
                MenuId.UpgradeToolsUi => "26",
                MenuId.Filter => "470",
                MenuId.Integration => "480",
                MenuId.Security => "1230",
                MenuId.Reconciliation => "1150",
                MenuId.Taxes => "1240",
                MenuId.Utility => "1290",
                MenuId.UtilityMonthly => "1290",
                MenuId.HelpAbout => "26",
                _ => "26"
            };
            
            // Menus without a report section yield null, which leaves SelectedReportSection null
            // below. The main menu's report entries (12, 19, 28, ...) each name their section.
            ReportSectionId? reportSectionId = (MenuId)_menuitem.MenuIdentifier switch
            {
                MenuId.Taxes => ReportSectionId.Taxes,
                MenuId.HelpAbout => ReportSectionId.HelpAbout,
                MenuId.DailyValuation => ReportSectionId.DailyProcesses,
                MenuId.UpgradeToolsUi => ReportSectionId.UpgradeToolsUi,
                MenuId.Security => ReportSectionId.Security,
                MenuId.CorporateActions => ReportSectionId.CorporateActions,
                MenuId.Filter => ReportSectionId.Filter,
                MenuId.FundAccounting => ReportSectionId.FundAccounting,
                MenuId.Accounts => ReportSectionId.Accounts,
                MenuId.Utility => ReportSectionId.Utilities,
                MenuId.Integration => ReportSectionId.Integration,
                MenuId.UserReports => ReportSectionId.UserReports,
                MenuId.Reconciliation => ReportSectionId.Reconciliation,
                MenuId.GeneralLedger => ReportSectionId.GeneralLedger,
                MenuId.UtilityMonthly => ReportSectionId.UtilityMonthly,
                // The report entries of the main menu, each opening its own module's section.
                MenuId.GeneralLedgerReports => ReportSectionId.GeneralLedger,
                MenuId.AccountsPayableReports => ReportSectionId.AccountsPayable,
                MenuId.AccountsReceivableReports => ReportSectionId.AccountsReceivable,
                MenuId.CallLogReports => ReportSectionId.CallLog,
                MenuId.PayrollReports => ReportSectionId.Payroll,
                MenuId.MyWorkReports => ReportSectionId.MyWork,
                MenuId.InventoryReports => ReportSectionId.Inventory,
                MenuId.EquipmentReports => ReportSectionId.Equipment,
                MenuId.FixedAssetReports => ReportSectionId.FixedAssets,
                MenuId.HumanResourcesReports => ReportSectionId.HumanResources,
                MenuId.CustomReports => ReportSectionId.Custom,
                _ => null
            };
            // The main menu fills the shared user report list as it loads; a report center opened
            // before then fills it here.
            if (StaticCode.UserReportList.Count == 0)
            {
                // The fetched list is stored in the shared StaticCode field, so later report
                // centers skip this query.
                StaticCode.UserReportList = await GaltezaReportController.GetReportsForUser(WahooConnection);
            }

            // Picks the first entry of the shared list whose ReportSectionId matches the menu's
            // section; no match also gives null.
            SelectedReportSection = reportSectionId is null
                ? null
                : StaticCode.UserReportList.FirstOrDefault(rw => rw.ReportSectionId == (int)reportSectionId.Value);

            // Get list of available reports
            
            await GaltezaReportController.GetReportsForUserWithSavedParams(WahooConnection);

            // Get list archive databases
            SqlDatabaseNamesList = await GaltezaReportController.GetListOfArchiveDatabaseNames(WahooConnection);
            // Selects the first database name, or null when the list is null or empty.
            SelectedDbName = SqlDatabaseNamesList?.FirstOrDefault();
        }
        catch (Exception ex)
        {
            // Any failure while loading, including the report list queries, is logged and shown;
            // properties set before the failure keep their values.
            logger?.LogError(ex, "Unable to load Report Center.");
            WpfMessageBox.Show(
                WpfWindow,
                "Unable to load Report Center.",
                "Load Error",
                MessageBoxButton.OK,
                MessageBoxImage.Error,
                MessageBoxResult.None,
                MessageBoxOptions.None,
                0,
                ex);
        }
    }

    partial void OnSelectedReportSectionChanged(ReportSections? value)
    {
        // Clearing the preview stops a report image from the previous section from showing after
        // the section changes.
        ReportPreviewImage = null;
    }
}
