/*
 * Starts the desktop application. The constructor builds a generic host that registers the
 * program's windows and view models, a shared GlAcctData and a CogIpcManager, and sends logging to
 * NLog. On startup the host is started on the dispatcher, then CreateShell takes a named mutex so
 * that a second copy in the same session exits. It then reads command-line switches, builds the
 * SQL connection strings from arguments or the global INI file, and opens either the login window
 * or the database update window. GetIoC exposes the host's services to the rest of the program,
 * and OnExit sends an EXIT message over IPC when needed and releases the single-instance mutex.
 */
using System;
using System.Data.Common;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Messaging;
using CommunityToolkit.Mvvm.Messaging.Messages;
using CogUiFramework.CogUiBase.CogWindow;
using CogUiFramework.CogUiBase.WpfMessageBox;
using CogUiFramework.Services;
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using NLog;
using NLog.Extensions.Logging;
using Galteza.Data;
using Galteza.Data.Common;
using Galteza.Data.CustomData;
using WelraBex.Common;
using WelraBex.Controls;
using WelraBex.Controls.AccountControls;
using WelraBex.Modules;
using WelraBex.Modules.Customers;
using WelraBex.Modules.Equipment;
using WelraBex.Modules.FixedAssets;
using WelraBex.Modules.GeneralLedger;
using WelraBex.Modules.HumanResources;
using WelraBex.Modules.Inventory;
using WelraBex.Modules.Payables;
using WelraBex.Modules.Payroll;
using WelraBex.Modules.Security;
using WelraBex.Modules.SharedView;
using WelraBex.Modules.Tools;
using Samsara.Net;
using Syncfusion.SfSkinManager;

namespace WelraBex;

/// <summary>
/// Interaction logic for App.xaml
/// </summary>
public partial class App : Application
{
    /// <summary>
    /// Public const values are compile-time constants, so any assembly that reads them embeds the
    /// value at build time; changing one requires rebuilding its callers as well.
    /// </summary>
    public const int MinSqlServerVersion = 15;

    public const int Mindbversion = 8121;

    /// <summary>
    /// Name passed to the singleton CogIpcManager registered below; any process that exchanges
    /// messages with this one through that manager must use the same string. OnExit writes through
    /// it.
    /// </summary>
    private const string MemoryShareName = "F86F7EBC-A4BC-44C7-B78F-B80014847DB7";

    /// <summary>
    /// Built once in the constructor and never replaced. GetIoC, startup, exit and the exception
    /// handler all go through this instance, so it must exist before any of them run.
    /// </summary>
    private IHost AppHost { get; set; }

    /// <summary>
    /// Static and settable from anywhere; nothing in this class reads it.
    /// </summary>
    public static bool SkipCloseConfirmation { get; set; }

    /// <summary>
    /// Holds the single-instance mutex from CreateShell until OnExit. It is set to null when this
    /// copy turns out to be a second instance, which tells OnExit to skip the release.
    /// </summary>
    private static Mutex _singleappmutex;

    public App()
    {
        // Subscribed before anything else, so exceptions raised on the UI thread from then on
        // reach the logging handler below.
        DispatcherUnhandledException += Current_DispatcherUnhandledException;

        // The theme follows later changes of the system message font.
        SystemParameters.StaticPropertyChanged += SystemParameters_StaticPropertyChanged;

        // The Syncfusion license is registered before any Syncfusion theme setting is touched in
        // the lines that follow.
        CogUiFramework.Services.CogApplication.ApplySyncfusionLicense();

        // The theme font size starts from the current system message font. The handler subscribed
        // above repeats this step whenever that font changes.
        CogTheme.SetThemeFontSize(SystemFonts.MessageFontSize);
        // Syncfusion themes are applied as the default style for controls; the font handler clears
        // this flag and sets it again while it reapplies the theme.
        SfSkinManager.ApplyThemeAsDefaultStyle = true;

        // The host supplies dependency injection and logging. It is started in Application_Startup
        // and stopped in Application_Exit. Build runs here, so every registration below must be in
        // place before the constructor returns, because later changes to the service collection do
        // not reach the built provider.
        AppHost = Host.CreateDefaultBuilder()
                .ConfigureServices((a, services) =>
                {
                    // Singleton: a single GlAcctData instance is created on first request and
                    // shared by every window and view model that asks for it.
                    services.AddSingleton<GlAcctData>();

                    // Factory registration, because the constructor needs the share name and a
                    // numeric argument that the container cannot supply. The single instance is
                    // created lazily on first resolution, for example in OnExit.
                    services.AddSingleton<CogIpcManager>(_ =>
                    {
                        return new CogIpcManager(MemoryShareName, 5000);
                    });

                    // views and viewmodels

                    services.AddTransient<PayTypesWindow>();
                    // Transient registrations: each resolution returns a new object, so no state
                    // carries over between two openings of the same screen. Most windows are
                    // registered next to their view model, so either can be resolved by its own
                    // type.
                    services.AddTransient<PayTypesViewModel>();
                    services.AddTransient<CogMaintSearchWindow>();
                    // LoginWindow becomes the first window CreateShell opens on the normal path,
                    // when no forceDBU argument is given.
                    services.AddTransient<LoginWindow>();
                    services.AddTransient<LoginViewModel>();

                    services.AddTransient<MainMenu>();
                    services.AddTransient<MainViewModel>();
                    services.AddTransient<ConvertTimecardWindow>();
                    services.AddTransient<ConvertTimecardViewModel>();
                    services.AddTransient<FinancialEditWindow>();
                    services.AddTransient<FinancialEditViewModel>();
                    services.AddTransient<FinancialEditMunicipalWindow>();
                    services.AddTransient<FinancialEditMunicipalViewModel>();
                    services.AddTransient<Act51Window>();
                    services.AddTransient<Act51ViewModel>();
                    services.AddTransient<ModifyTransactionsWindow>();
                    services.AddTransient<ModifyTransactionsViewModel>();
                    services.AddTransient<UpdateStateRentalRateWindow>();
                    services.AddTransient<UpdateStateRentalRateViewModel>();
                    services.AddTransient<ChangeFixedAssetCodeWindow>();
                    services.AddTransient<ChangeFixedAssetCodeViewModel>();
                    services.AddTransient<BarcodePrinterWindow>();
                    services.AddTransient<BarcodePrinterViewModel>();
                    services.AddTransient<BankReconciliationWindow>();
                    services.AddTransient<BankReconciliationViewModel>();
                    services.AddTransient<MakeDepositWindow>();
                    services.AddTransient<MakeDepositViewModel>();
                    services.AddTransient<PositivePayWindow>();
                    services.AddTransient<PositivePayViewModel>();
                    services.AddTransient<HealthcareTaxReportingWindow>();
                    services.AddTransient<HealthcareTaxReportingViewModel>();
                    services.AddTransient<PayrollYearStartDatesWindow>();
                    services.AddTransient<PayrollYearStartDatesViewModel>();
                    services.AddTransient<HealthCareReportWindow>();
                    services.AddTransient<HealthCareReportViewModel>();
                    services.AddTransient<PayStubExportWindow>();
                    services.AddTransient<PayStubExportViewModel>();
                    services.AddTransient<TemplateWindow>();
                    services.AddTransient<TemplatesViewModel>();
                    services.AddTransient<TimeClockInfoWindow>();
                    services.AddTransient<TimeClockInfoViewModel>();
                    services.AddTransient<TimeCardPermissionsWindow>();
                    services.AddTransient<TimeCardPermissionsViewModel>();
                    services.AddTransient<ImportBarcodeWindow>();
                    services.AddTransient<ImportBarcodeViewModel>();
                    services.AddTransient<W4TemplateWindow>();
                    services.AddTransient<W4TemplateViewModel>();
                    services.AddTransient<EmptyBudgetJournalWindow>();
                    services.AddTransient<EmptyBudgetJournalViewModel>();
                    services.AddTransient<AuthorizationZonesWindow>();
                    services.AddTransient<AuthorizationZonesViewModel>();
                    services.AddTransient<UnimportTimecardWindow>();
                    services.AddTransient<UnimportTimecardViewModel>();
                    services.AddTransient<SpreadDrainInterestWindow>();
                    services.AddTransient<SpreadDrainInterestViewModel>();
                    services.AddTransient<ViewTimecardsWindow>();
                    services.AddTransient<ViewTimecardsViewModel>();
                    services.AddTransient<ImportMyWorkWindow>();
                    services.AddTransient<ImportMyWorkViewModel>();
                    services.AddTransient<MissionSquareExportWindow>();
                    services.AddTransient<MissionSquareExportViewModel>();
                    services.AddTransient<MersExportWindow>();
                    services.AddTransient<MersExportViewModel>();
                    services.AddTransient<ThirdPartySickPayWindow>();
                    services.AddTransient<ThirdPartySickPayViewModel>();
                    services.AddTransient<GaltezaSecurityWindow>();
                    services.AddTransient<GaltezaSecurityViewModel>();
                    services.AddTransient<UndoDepositsWindow>();
                    services.AddTransient<UndoDepositsViewModel>();
                    services.AddTransient<FmlaReportingWindow>();
                    services.AddTransient<FmlaReportingViewModel>();
                    services.AddTransient<AbsenceProFileWindow>();
                    services.AddTransient<AbsenceProFileViewModel>();
                    services.AddTransient<ClearinghouseFileWindow>();
                    services.AddTransient<ClearinghouseFileViewModel>();
                    services.AddTransient<Eeo4FileWindow>();
                    services.AddTransient<Eeo4FileViewModel>();
                    services.AddTransient<PrintBarcodesForJournalWindow>();
                    services.AddTransient<PrintBarcodesForJournalViewModel>();
                    services.AddTransient<DirectDepositWindow>();
                    services.AddTransient<DirectDepositViewModel>();
                    services.AddTransient<FinancialStatementWindow>();
                    services.AddTransient<FinancialStatementViewModel>();
                    services.AddTransient<LockJournalWindow>();
                    services.AddTransient<LockJournalViewModel>();
                    services.AddTransient<VoidApChecksWindow>();
                    services.AddTransient<VoidApChecksViewModel>();
                    services.AddTransient<SqueezeJournalNumbersWindow>();
                    services.AddTransient<SqueezeJournalNumbersViewModel>();
                    services.AddTransient<TaxReportCenterWindow>();
                    services.AddTransient<TaxReportCenterViewModel>();
                    services.AddTransient<ApplyCreditBalancesWindow>();
                    services.AddTransient<ApplyCreditBalancesViewModel>();
                    services.AddTransient<ViewReleaseNotes>();
                    services.AddTransient<ViewReleaseNotesViewModel>();
                    services.AddTransient<RenumberChecksWindow>();
                    services.AddTransient<RenumberChecksViewModel>();
                    services.AddTransient<UnpayInvoicesWindow>();
                    services.AddTransient<UnpayInvoicesViewModel>();
                    services.AddTransient<ChangeEmployeeNumberWindow>();
                    services.AddTransient<ChangeEmployeeNumberViewModel>();
                    services.AddTransient<ZeroFillEmployeeNumbersWindow>();
                    services.AddTransient<ZeroFillEmployeeNumbersViewModel>();
                    services.AddTransient<ChangeJournalEffectiveDateWindow>();
                    services.AddTransient<ChangeJournalEffectiveDateViewModel>();
                    services.AddTransient<InitializeOvertimeWindow>();
                    services.AddTransient<InitializeOvertimeViewModel>();
                    services.AddTransient<ChangeHoursPerDayWindow>();
                    services.AddTransient<ChangeHoursPerDayViewModel>();
                    services.AddTransient<SetInventoryStartInformationWindow>();
                    services.AddTransient<SetInventoryStartInformationViewModel>();
                    services.AddTransient<ChangeInventoryCodeWindow>();
                    services.AddTransient<ChangeInventoryCodeViewModel>();
                    services.AddTransient<ImagesWindow>();
                    services.AddTransient<GaltezaImagesViewModel>();
                    services.AddTransient<EditGroupWindow>();
                    services.AddTransient<EditGroupViewModel>();
                    services.AddTransient<TheStandardExportWindow>();
                    services.AddTransient<TheStandardExportViewModel>();
                    services.AddTransient<W2FormsWindow>();
                    services.AddTransient<W2FormsViewModel>();
                    services.AddTransient<QuarterlyTaxFormsWindow>();
                    services.AddTransient<QuarterlyTaxFormsViewModel>();
                    services.AddTransient<FinancialLoadWindow>();
                    services.AddTransient<FinancialLoadViewModel>();
                    services.AddTransient<UncalculateBanksWindow>();
                    services.AddTransient<UncalculateBanksViewModel>();
                    services.AddTransient<UncalculateFixedAssetsWindow>();
                    services.AddTransient<UncalculateFixedAssetsViewModel>();
                    services.AddTransient<PullDownItemsWindow>();
                    services.AddTransient<PullDownItemsViewModel>();
                    services.AddTransient<UncalculatePayrollWindow>();
                    services.AddTransient<UncalculatePayrollDeductionsViewModel>();
                    services.AddTransient<FundBreakdownWindow>();
                    services.AddTransient<FundBreakdownViewModel>();
                    services.AddTransient<NewImageWindow>();
                    services.AddTransient<FinancialCreationWindow>();
                    services.AddTransient<FinancialCreationViewModel>();
                    services.AddTransient<FinancialAddLineWindow>();
                    services.AddTransient<FinancialAddLineViewModel>();
                    services.AddTransient<AddLineMunicipalWindow>();
                    services.AddTransient<AddLineMunicipalViewModel>();
                    services.AddTransient<BenefitsWindow>();
                    services.AddTransient<BenefitsViewModel>();
                    services.AddTransient<DevicesWindow>();
                    services.AddTransient<DevicesViewModel>();
                    services.AddTransient<StateTrunklineBudgetItemsWindow>();
                    services.AddTransient<StateTrunklineBudgetItemsViewModel>();
                    services.AddTransient<BankTypesWindow>();
                    services.AddTransient<BankTypesViewModel>();
                    services.AddTransient<AddressWindow>();
                    services.AddTransient<AddressViewModel>();
                    services.AddTransient<DeductionsWindow>();
                    services.AddTransient<DeductionsViewModel>();
                    services.AddTransient<ManageDrainsWindow>();
                    services.AddTransient<ManageDrainsViewModel>();
                    services.AddTransient<FundsWindow>();
                    services.AddTransient<FundsViewModel>();
                    services.AddTransient<FinancialInstitutionsWindow>();
                    services.AddTransient<FinancialInstitutionsViewModel>();
                    services.AddTransient<BillCodesWindow>();
                    services.AddTransient<BillCodesViewModel>();
                    services.AddTransient<CustomersWindow>();
                    services.AddTransient<CustomersViewModel>();
                    services.AddTransient<RoadNamesWindow>();
                    services.AddTransient<RoadNamesViewModel>();
                    services.AddTransient<EquipmentGroupsWindow>();
                    services.AddTransient<EquipmentGroupsViewModel>();
                    services.AddTransient<WorkOrderWindow>();
                    services.AddTransient<WorkOrderViewModel>();
                    services.AddTransient<FixedAssetsWindow>();
                    services.AddTransient<FixedAssetsViewModel>();
                    services.AddTransient<EmployeeW4Window>();
                    services.AddTransient<EmployeeW4ViewModel>();
                    services.AddTransient<W4TemplateWindow>();
                    services.AddTransient<W4TemplateViewModel>();
                    services.AddTransient<PayrollInformationWindow>();
                    services.AddTransient<PayrollInformationViewModel>();
                    services.AddTransient<VerifyPrCalcDeductionsWindow>();
                    services.AddTransient<VerifyPrCalcDeductionsViewModel>();
                    services.AddTransient<JobTypesWindow>();
                    services.AddTransient<JobTypesViewModel>();
                    services.AddTransient<DepartmentsWindow>();
                    services.AddTransient<DepartmentsViewModel>();
                    services.AddTransient<ReportCenterWindow>();
                    services.AddTransient<ReportCenterViewModel>();
                    services.AddTransient<VendorWindow>();
                    services.AddTransient<VendorViewModel>();
                    services.AddTransient<ChangePasswordWindow>();
                    services.AddTransient<ChangePasswordViewModel>();
                    services.AddTransient<SupervisorsWindow>();
                    services.AddTransient<SupervisorsViewModel>();
                    services.AddTransient<CallLogWindow>();
                    services.AddTransient<CallLogViewModel>();
                    services.AddTransient<CallLogContactsWindow>();
                    services.AddTransient<CallLogContactsViewModel>();
                    services.AddTransient<CallLogContactDeleteWindow>();
                    services.AddTransient<EmailProgressWindow>();
                    services.AddTransient<EmailProgressViewModel>();
                    services.AddTransient<ChangeEquipmentCodeWindow>();
                    services.AddTransient<ChangeEquipmentCodeViewModel>();
                    services.AddTransient<GALTEZASettingsWindow>();
                    services.AddTransient<GaltezaSettingsViewModel>();
                    services.AddTransient<EmailTestDialog>();
                    services.AddTransient<PrintBarcodesWindow>();
                    services.AddTransient<PrintBarcodesViewModel>();
                    services.AddTransient<AddGroupWindow>();
                    services.AddTransient<AddGroupViewModel>();
                    services.AddTransient<AddUserWindow>();
                    services.AddTransient<AddUserViewModel>();
                    services.AddTransient<EditUserGroupWindow>();
                    services.AddTransient<EditUserViewModel>();
                    services.AddTransient<Form1099Window>();
                    services.AddTransient<Form1099ViewModel>();
                    services.AddTransient<AccountUtilitiesWindow>();
                    services.AddTransient<AccountUtilitiesViewModel>();
                    services.AddTransient<ExportToExcelWindow>();
                    services.AddTransient<ExportToExcelViewModel>();
                    services.AddTransient<HealthcareValidationWindow>();
                    services.AddTransient<HealthcareValidationViewModel>();
                    services.AddTransient<Healthcare1094CInfoWindow>();
                    services.AddTransient<Healthcare1094CInfoViewModel>();
                    services.AddTransient<HealthcareCorrectionsWindow>();
                    services.AddTransient<HealthcareCorrectionsViewModel>();
                    services.AddTransient<HealthcareCorrectionsLoadWindow>();
                    // UpdateWindow is opened by CreateShell in database-update mode when the
                    // forceDBU argument is present.
                    services.AddTransient<UpdateWindow>();
                    services.AddTransient<UpdaterViewModel>();
                    services.AddTransient<ApplyLicenseWindow>();
                    services.AddTransient<ApplyLicenseViewModel>();
                    services.AddTransient<AccountsWindow>();
                    services.AddTransient<AccountsViewModel>();
                    services.AddTransient<SSNVSWindow>();
                    services.AddTransient<SSNVSViewModel>();
                    services.AddTransient<ITINMatchingWindow>();
                    services.AddTransient<ITINMatchingViewModel>();
                    services.AddTransient<AccountDuplicateWindow>();
                    services.AddTransient<AccountDuplicateViewModel>();
                    services.AddTransient<AccountChangeWindow>();
                    services.AddTransient<AccountChangeViewModel>();
                    services.AddTransient<EmployeeInfoWindow>();
                    services.AddTransient<EmployeeInfoViewModel>();
                    services.AddTransient<EmpCompPackageWindow>();
                    services.AddTransient<EmpCompPackageViewModel>();
                    services.AddTransient<InventoryWindow>();
                    services.AddTransient<InventoryViewModel>();
                    services.AddTransient<ClearControlLocksWindow>();
                    services.AddTransient<ClearControlLocksViewModel>();
                    services.AddTransient<PrintBarcodeLabelsWindow>();
                    services.AddTransient<PrintBarcodeLabelsViewModel>();
                    services.AddTransient<PrintPurchaseOrdersWindow>();
                    services.AddTransient<PrintPurchaseOrdersViewModel>();
                    services.AddTransient<FinancialStatementMunicipalWindow>();
                    services.AddTransient<FinancialStatementMunicipalViewModel>();
                    services.AddTransient<FinancialCreationMunicipalWindow>();
                    services.AddTransient<FinancialCreationMunicipalViewModel>();
                    services.AddTransient<FinancialLoadMunicipalWindow>();
                    services.AddTransient<FinancialLoadMunicipalViewModel>();
                    services.AddTransient<FixedAssetsCalculationWindow>();
                    services.AddTransient<FixedAssetsCalculationViewModel>();
                    services.AddTransient<MetLifeFileWindow>();
                    services.AddTransient<MetLifeFileViewModel>();
                    services.AddTransient<PurchaseOrdersWindow>();
                    services.AddTransient<PurchaseOrdersViewModel>();
                    services.AddTransient<RestockInventoryCalcWindow>();
                    services.AddTransient<RestockInventoryCalcViewModel>();
                    services.AddTransient<PayInvoicesWindow>();
                    services.AddTransient<PayInvoicesViewModel>();

                    services.AddTransient<EmployeeW4Window>();
                    services.AddTransient<EmployeeW4ViewModel>();
                    services.AddTransient<SoeWindow>();
                    services.AddTransient<SoeViewModel>();
                    services.AddTransient<CorsWindow>();
                    services.AddTransient<CorsViewModel>();

                    services.AddTransient<Act51ResetWindow>();
                    services.AddTransient<Act51ResetViewModel>();
                    services.AddTransient<PreviewImageWindow>();
                    services.AddTransient<IrsDepositsWindow>();
                    services.AddTransient<TextInputDialog>();
                    services.AddTransient<ConfirmationDialog>();
                    services.AddTransient<JournalImportWindow>();
                    services.AddTransient<ViewUserWindow>();
                    services.AddTransient<HealthPlansWindow>();
                    services.AddTransient<BankCalculationWindow>();
                    services.AddTransient<BankCalculationViewModel>();

                    services.AddTransient<HealthPlansWindow>();

                    // windows with view models and view model names that don't follow the convention for MVVM

                    services.AddTransient<CashReceiptingViewModel>();
                    // In this group the view model is registered before its window. For different
                    // types the order of registration does not affect resolution; each is still
                    // resolved by its own type and built fresh each time.
                    services.AddTransient<CashReceiptingWindow>();
                    services.AddTransient<CashReceiptingAccountsWindow>();

                    services.AddTransient<CreateVendorAchFileViewModel>();
                    services.AddTransient<CreateVendorAchFileWindow>();
                    services.AddTransient<ExportVendorPaymentsViewModel>();
                    services.AddTransient<ExportVendorPaymentsWindow>();


                    services.AddTransient<EmployeeEventsViewModel>();
                    services.AddTransient<EmployeeEventsWindow>();
                    services.AddTransient<RenumberPrChecksViewModel>();
                    services.AddTransient<RenumberPrChecksWindow>();

                    services.AddTransient<FringeBenefitSpreadViewModel>();
                    services.AddTransient<FringeBenefitSpreadWindow>();
                    services.AddTransient<PostBalancesForwardViewModel>();
                    services.AddTransient<PostBalancesForwardWindow>();

                    services.AddTransient<EquipmentWheelHourCalcViewModel>();
                    services.AddTransient<EquipmentWheelHourCalcWindow>();
                    services.AddTransient<EquipmentQuestionnaireCalcViewModel>();
                    services.AddTransient<EquipmentQuestionnaireCalcWindow>();
                    services.AddTransient<ImportMeterReadingsViewModel>();
                    services.AddTransient<ImportMeterReadingsWindow>();
                    services.AddTransient<QuarterlyTaxAdjustedEmployeesViewModel>();
                    services.AddTransient<QuarterlyTaxAdjustedEmployeesWindow>();
                    services.AddTransient<EquipmentViewModel>();
                    services.AddTransient<EquipmentWindow>();

                    services.AddTransient<PostViewModel>();
                    services.AddTransient<PostWindow>();
                    services.AddTransient<JournalDeleteReasonWindow>();

                    services.AddTransient<FundDuplicateWindow>();

                    services.AddTransient<ImportFuelReadingsViewModel>();
                    services.AddTransient<ImportFuelReadingsWindow>();
                    services.AddTransient<MetersViewModel>();
                    services.AddTransient<MetersWindow>();

                    services.AddTransient<GeneralLedgerPostWindow>();
                    services.AddTransient<GeneralLedgerPostViewModel>();
                    services.AddTransient<MeterChangeViewModel>();
                    services.AddTransient<MeterChangeWindow>();
                    services.AddTransient<WorkOrderMeterReadingsWindow>();
                    services.AddTransient<PreventiveMaintenanceViewModel>();
                    services.AddTransient<PreventiveMaintenanceWindow>();
                    services.AddTransient<PmTaskMergeWindow>();
                    services.AddTransient<PmSchedulerWindow>();
                    services.AddTransient<PmSchedulerViewModel>();
                    services.AddTransient<PrintWorkOrdersWindow>();

                    services.AddTransient<InvoicePostViewModel>();
                    services.AddTransient<InvoicePostWindow>();
                    services.AddTransient<Irs1099EntryViewModel>();
                    services.AddTransient<Irs1099EntryWindow>();

                    services.AddTransient<PayrollAdjustmentsViewModel>();
                    services.AddTransient<PayrollAdjustmentsWindow>();

                    services.AddTransient<PaymentPostWindow>();
                    services.AddTransient<PaymentPostViewModel>();

                    services.AddTransient<AssignVehiclesWindow>();
                    services.AddTransient<AssignVehiclesViewModel>();

                    services.AddTransient<FinancialLoadNewWindow>();
                    services.AddTransient<FinancialLoadNewViewModel>();

                    services.AddTransient<BillcodeSelectDialog>();

                    services.AddTransient<PayablesPostWindow>();
                    services.AddTransient<PayablesPostViewModel>();

                    services.AddTransient<StateTrunklineWindow>();
                    services.AddTransient<StateTrunklineViewModel>();
                    services.AddTransient<StateTrunklineAdjustmentWindow>();
                    services.AddTransient<StateTrunklineAdjustmentViewModel>();
                })
                .ConfigureLogging((context, logging) =>
                {
                    // Removes the providers that CreateDefaultBuilder adds, so NLog becomes the
                    // only logging sink.
                    logging.ClearProviders();
                    // ReplaceLoggerFactory lets NLog take over the logger factory, so the
                    // ILogger<App> resolved in the exception handler writes through NLog.
                    logging.AddNLog(new NLogProviderOptions { ReplaceLoggerFactory = true });

                    // This runs inside Build, before any logger is resolved from the host. The
                    // file name is relative and carries no folder.
                    LogManager.Setup()
                              .LoadConfigurationFromFile("nlog.config");

                })
                .Build();
    }

    /// <summary>
    /// Reacts to changes in Windows display metrics. NonClientMetrics covers the system fonts,
    /// including the message font, so changes to any other property are ignored.
    /// </summary>
    private void SystemParameters_StaticPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if (e.PropertyName == "NonClientMetrics")
        {
            // The order matters here: the default-style flag is cleared, the new size is set, the
            // theme is reapplied, and only then is the flag restored.
            SfSkinManager.ApplyThemeAsDefaultStyle = false;
            CogTheme.SetThemeFontSize(SystemFonts.MessageFontSize);
            CogTheme.ChangeTheme(string.Empty);
            SfSkinManager.ApplyThemeAsDefaultStyle = true;
        }
    }

    /// <summary>
    /// Casts the current Application to App, so it works only inside this application and only
    /// after the constructor has built AppHost. Every caller gets the host's root provider, not a
    /// scope.
    /// </summary>
    public static IServiceProvider GetIoC() => ((App)Current).AppHost.Services;

    #region Startup

    /// <summary>
    /// Startup only queues the work. InvokeAsync returns at once, and the host start and shell
    /// creation run later on the UI thread, so the async StartAsync can be awaited without blocking
    /// the dispatcher.
    /// </summary>
    private void Application_Startup(object sender, StartupEventArgs e)
    {
        Dispatcher.InvokeAsync(async () =>
        {
            await AppHost!.StartAsync();
            // Runs only after the host has started, so any service resolved while the first window
            // opens comes from a running host.
            CreateShell();
        });
    }
    #endregion

    #region Exit 

    /// <summary>
    /// Like startup, the stop is queued on the dispatcher rather than run inline in this handler.
    /// </summary>
    private void Application_Exit(object sender, ExitEventArgs e)
    {
        Dispatcher.InvokeAsync(async () =>
        {
            using (AppHost)
            {
                // StopAsync gives hosted services at most five seconds. The using block then
                // disposes AppHost once the stop has returned or timed out.
                await AppHost.StopAsync(TimeSpan.FromSeconds(5));
            }
        });
    }
    #endregion

    /// <summary>
    /// Last-chance handler for exceptions thrown on the UI thread. The logger is fetched from the
    /// host on each call and can be null, which is why the logging calls use the null-conditional
    /// operator.
    /// </summary>
    private void Current_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
    {
        var ex = e.Exception;

        var logger = GetIoC().GetService<ILogger<App>>();

        // Exceptions whose message contains the text Parameter 'count' are treated as non-fatal.
        // They are marked handled so the application keeps running, and they are logged only as a
        // warning.
        if (ex.Message.Contains("Parameter 'count'"))
        {
            e.Handled = true;
            logger?.LogWarning(ex, "Unhandled exception");
            return;
        }

        // Every other exception is logged as critical and shown to the user. Handled stays false,
        // so WPF's default handling continues after the message box closes, and that ends the
        // application.
        logger?.LogCritical(ex, "Unhandled exception");

        MessageBox.Show(
            "An error has occurred in WelraBex. The error was: " + e.Exception.Message,
            "WelraBex error", MessageBoxButton.OK, MessageBoxImage.Error);
    }

    private void memorytest()
    {
        using (var ctl = new GaltezaAccountControl())
        {
            _ = MessageBox.Show("start");
        }
    }

    /// <summary>
    /// Creates the first window. Returns the window it made MainWindow, or null when another copy
    /// already holds the mutex or startup throws; in both null cases shutdown has already been
    /// requested.
    /// </summary>
    protected Window CreateShell()
    {
        // Because initiallyOwned is true, this thread owns the named mutex when createdNew comes
        // back true and keeps it until OnExit releases it. If another process created the mutex
        // first, createdNew is false and this process gets no ownership.
        _singleappmutex = new Mutex(true, "WelraBex-{68CFFBA1-3EDE-4984-96A9-CAF38ED71DCE}", out var createdNew);

        // The splash screen is shown before the instance check, so it appears in both branches;
        // LoadComplete is called only after the first window has opened.
        var splashScreenWindow = new GaltezaSplashScreen();
        splashScreenWindow.Show();
        splashScreenWindow.AddMessage("Loading");

        if (createdNew == true)
        {
            var cmdlineForceDbu = false;
            string commandLineConnectionString = null;

            // GetCommandLineArgs includes the executable path as its first element, so that
            // element is tested against the prefixes too. Matching is by prefix and ignores case,
            // so PORTALX or Conn1=... also match.
            var args = Environment.GetCommandLineArgs();
            foreach (var arg in args)
            {
                // Each PORTAL argument opens the portal configuration dialog modally, and the
                // argument loop continues only after the dialog closes.
                if (arg.StartsWith("PORTAL", StringComparison.CurrentCultureIgnoreCase))
                {
                    var taxportalconfigwindow = new GaltezaPortalConfigWindow();
                    _ = taxportalconfigwindow.ShowDialog();
                }

                // Sets the flag that later opens UpdateWindow in database-update mode instead of
                // the login window.
                if (arg.StartsWith("forceDBU", StringComparison.CurrentCultureIgnoreCase))
                {
                    cmdlineForceDbu = true;
                }

                // Takes everything after the first equals sign, so a connection string that
                // contains its own equals signs stays intact: conn=Data Source=srv;Initial
                // Catalog=abc yields Data Source=srv;Initial Catalog=abc. An argument without an
                // equals sign is ignored, and if several match, the last one wins.
                if (arg.StartsWith("conn", StringComparison.CurrentCultureIgnoreCase))
                {
                    var indexOfEquals = arg.IndexOf('=');
                    if (indexOfEquals >= 0)
                    {
                        commandLineConnectionString = arg[(indexOfEquals + 1)..];
                    }
                }
                // Uses the same split on the first equals sign for the report database name:
                // db=Reports stores Reports in StaticData.ReportDatabaseName.
                if (arg.StartsWith("db", StringComparison.CurrentCultureIgnoreCase))
                {
                    var indexOfEquals = arg.IndexOf('=');
                    if (indexOfEquals >= 0)
                    {
                        StaticData.ReportDatabaseName = arg[(indexOfEquals + 1)..];
                    }
                }
            }

            // After this call, threads in this app domain report a WindowsPrincipal for the
            // signed-in user through Thread.CurrentPrincipal, set before any window is created.
            AppDomain.CurrentDomain.SetPrincipalPolicy(System.Security.Principal.PrincipalPolicy.WindowsPrincipal);

            // The INI file is read only when no conn argument supplied a value; an empty conn=
            // value also falls through to this branch.
            if (string.IsNullOrEmpty(commandLineConnectionString))
            {
                var iniSettings = new IniFile(GaltezaLocalFilePaths.GlobalSettingsIniFilePath);

                // Starting point for the merged connection string. Encrypt is set to false first,
                // and any of the three INI sources can still override it, because their keys are
                // copied in afterwards.
                var connectionParts = new SqlConnectionStringBuilder
                {
                    Encrypt = false
                };

                // First layer: the SQLServerName value becomes the Data Source. Values that are
                // empty or only whitespace are skipped by the Trim check.
                var sqlServerName = iniSettings.IniReadValue("PROGRAMSETTINGS", "SQLServerName");
                if (!string.IsNullOrEmpty(sqlServerName) && !string.IsNullOrEmpty(sqlServerName.Trim()))
                {
                    // Parsing through a builder instead of assigning DataSource means that extra
                    // key=value pairs after the server name, such as srv;Initial Catalog=x, are
                    // picked up as well.
                    var parameters = new SqlConnectionStringBuilder("Data Source=" + sqlServerName);

                    if (parameters.Keys != null)
                    {
                        foreach (var key in parameters.Keys)
                        {
                            // ShouldSerialize is true only for keywords the parsed string actually
                            // set, so default values of the temporary builder never overwrite
                            // values already collected.
                            if (key is string connectKey && parameters.ShouldSerialize(connectKey))
                            {
                                connectionParts[connectKey] = parameters[connectKey];
                            }
                        }
                    }
                }

                // Second layer: BaseConnectionString keys override the same keys from the server
                // name. For example, SQLServerName=SRV1 with BaseConnectionString=Data
                // Source=SRV2;Initial Catalog=Main gives Data Source=SRV2;Initial Catalog=Main.
                var basicSettings = iniSettings.IniReadValue("PROGRAMSETTINGS", "BaseConnectionString");
                if (!string.IsNullOrEmpty(basicSettings) && !string.IsNullOrEmpty(basicSettings.Trim()))
                {
                    var parameters = new SqlConnectionStringBuilder(basicSettings);

                    if (parameters.Keys != null)
                    {
                        foreach (var key in parameters.Keys)
                        {
                            if (key is string connectKey && parameters.ShouldSerialize(connectKey))
                            {
                                connectionParts[connectKey] = parameters[connectKey];
                            }
                        }
                    }
                }

                // Third and last layer, so OptionalParameters wins over both earlier sources for
                // any key it sets, including Encrypt.
                var optionalparameters = iniSettings.IniReadValue("PROGRAMSETTINGS", "OptionalParameters");
                if (!string.IsNullOrEmpty(optionalparameters) && !string.IsNullOrEmpty(optionalparameters.Trim()))
                {
                    var parameters = new SqlConnectionStringBuilder(optionalparameters);

                    if (parameters.Keys != null)
                    {
                        foreach (var key in parameters.Keys)
                        {
                            if (key is string connectKey && parameters.ShouldSerialize(connectKey))
                            {
                                connectionParts[connectKey] = parameters[connectKey];
                            }
                        }
                    }
                }

                // The merged result is stored in the same variable as the command-line value, so
                // both paths continue identically from here.
                commandLineConnectionString = connectionParts.ConnectionString;
            }

            // The two strings share the same server settings and differ only in the SQL login
            // placed in front of them. These logins are set here and not read from the INI file or
            // the command line.
            StaticData.AdminConnectionString = "User ID=CogAdmin;Password=ADMIN_PASSWORD_PLACEHOLDER;" + commandLineConnectionString;
            StaticData.UserConnectionString = "User ID=GALTEZAUser;Password=USER_PASSWORD_PLACEHOLDER;" + commandLineConnectionString;

            try
            {
                // Form state is stored under the common application-data path. The folder is
                // created if it is missing, before it is handed to the UI framework below.
                var userDocumentsFolder = Path.Combine(GaltezaLocalFilePaths.CommonAppDataPath, "SavedFormStates");
                if (!Directory.Exists(userDocumentsFolder))
                {
                    _ = Directory.CreateDirectory(userDocumentsFolder);
                }

                using (var galtezaScope = GetIoC().CreateScope())
                {
                    var services = galtezaScope.ServiceProvider;

                    // The UI framework receives the state folder, the online-help setting and the
                    // root service provider before the first window is opened.
                    CogUiFramework.Services.CogApplication.WindowStateLocation = userDocumentsFolder;
                    CogUiFramework.Services.CogApplication.UseOnlineHelp = AppSettings.UsrUseOnlineHelpOnly;
                    CogUiFramework.Services.CogApplication.GetIoC = GetIoC();

                    // forceDBU skips the login and opens the updater in database-update mode;
                    // otherwise the login window becomes MainWindow.
                    if (cmdlineForceDbu)
                    {
                        MainWindow = GaltezaWindowService.CogShowWindow<UpdateWindow>(null, new CheckVersionResults { UpdateMode = CheckVersionResults.PossibleUpdateMode.DBUpdate }, null, false);
                    }
                    else
                    {
                        MainWindow = GaltezaWindowService.CogShowWindow<LoginWindow>(null, null, null, false);
                    }

                    // The splash screen is completed only after the first window exists. If
                    // opening that window throws, the catch below runs instead.
                    splashScreenWindow.LoadComplete();

                    return MainWindow;
                }
            }
            catch (Exception ex)
            {
                // Any exception from creating the folder, applying settings or opening the window
                // is shown with a startup message. The application then shuts down, and
                // CreateShell falls through to return null.
                _ = WpfMessageBox.Show(null, ex.Message
                                             + Environment.NewLine
                                             + "An error occurred during the program startup. "
                                             + Environment.NewLine
                                             + "Please check your settings and try again later.",
                                             "WelraBex",
                                             MessageBoxButton.OK,
                                             MessageBoxImage.Error);
                Shutdown();
            }
        }
        else
        {
            // Second copy: this process never owned the mutex, so the handle is only closed and
            // the field set to null, which keeps OnExit from calling ReleaseMutex.
            _singleappmutex.Close();
            _singleappmutex = null;
            _ = WpfMessageBox.Show(null, "WelraBex is already running.", "WelraBex", MessageBoxButton.OK, MessageBoxImage.Information);
            Current.Shutdown();
        }

        return null;
    }

    /// <summary>
    /// Runs at every shutdown, including that of a rejected second copy. base.OnExit is called last
    /// and raises the Exit event, so Application_Exit queues the host stop only after the mutexes
    /// here have been handled.
    /// </summary>
    protected override void OnExit(ExitEventArgs e)
    {
        // Tests whether the document-manager mutex already exists. If another process created it,
        // this copy sends an EXIT message with the ChangeProgram command through CogIpcManager
        // instead of taking ownership.
        var signalrMutex = new Mutex(true, GaltezaConstants.DocManagerMutexName, out var signalrMutexCreatedNew);
        if (!signalrMutexCreatedNew)
        {
            // This is not the master instance
            var message = new DocumentDataForIpc { Soe = "EXIT", Command = DocumentCommands.ChangeProgram };

            // The IPC manager is a singleton, so this scope returns the same instance as any
            // earlier resolution in this process. The message is written only when it serialises
            // to a byte array that is not null.
            using (var galtezaScope = GetIoC().CreateScope())
            {
                var ipcManager = galtezaScope.ServiceProvider.GetService(typeof(CogIpcManager)) as CogIpcManager;
                if (ipcManager != null)
                {
                    var bytes = message.ToByteArray();
                    if (bytes != null)
                    {
                        _ = ipcManager.WriteIpcBytes(bytes, bytes.Length);
                    }
                }
            }
        }
        else
        {
            // When this process created the mutex itself, it only closes the handle, and no
            // message is sent.
            signalrMutex.Close();
        }

        // The field is null when this copy was a second instance or CreateShell never ran, so
        // ReleaseMutex is called only by the process that took ownership in CreateShell.
        if (_singleappmutex != null)
        {
            _singleappmutex.ReleaseMutex();
            _singleappmutex.Close();
            _singleappmutex = null;
        }
        base.OnExit(e);
    }
}
