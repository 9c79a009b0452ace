using System.Reflection;
using System.ComponentModel;
using Galteza.Data.Tables;
using WahooORM;
using System.Linq.Expressions;

namespace Galteza.Data;


/// <summary>
/// Every public static property is one setting. The property name is the SettingsName in the table.
/// The GaltezaSettingsEnumId attribute gives the numeric id, and the GaltezaUserSetting attribute
/// marks per-user values. Values are stored as text and converted on load.
/// </summary>
public static class AppSettings
{
    /// <summary>
    /// The property list is read once by reflection and reused for every load, save and
    /// single-setting lookup.
    /// </summary>
    private static readonly PropertyInfo[] AppSettingsPropertyInfo;

    static AppSettings()
    {
        AppSettingsPropertyInfo = typeof(AppSettings).GetProperties();
    }

    /// <summary>
    /// SmartyStreets userid for address normalizer.
    /// </summary>
    [DefaultValue("")]
    [GaltezaSettingsEnumId(GaltezaSettingsId.ApiSmartyStreetsAuthId)]
    public static string ApiSmartyStreetsAuthId { get; set; } = string.Empty;

    /// <summary>
    /// SmartyStreets auth token for address normalizer.
    /// </summary>
    [DefaultValue("")]
    [GaltezaSettingsEnumId(GaltezaSettingsId.ApiSmartyStreetsAuthToken)]
    public static string ApiSmartyStreetsAuthToken { get; set; } = string.Empty;

    [DefaultValue("")]
    [GaltezaSettingsEnumId(GaltezaSettingsId.FleetManagementApiToken)]
    public static string FleetManagementApiToken { get; set; } = string.Empty;

    [DefaultValue(false)]
    [GaltezaSettingsEnumId(GaltezaSettingsId.SysEnableActiveDirectorySingleSignOn)]
    public static bool SysEnableActiveDirectorySingleSignOn { get; set; } = false;

    /// <summary>
    /// If this is set, Security tokens and Department access by data will be enabled in the application.
    /// </summary>
    [DefaultValue(false)]
    [GaltezaSettingsEnumId(GaltezaSettingsId.SysEnableAuthorizationZones)]
    public static bool SysEnableAuthorizationZones { get; set; } = false;

    /// <summary>
    /// If this is set, the user will be warned when a something they do might cause negative inventory.  Examples: Editing an apinvoice with inventory items (might require a change to the inventory qty).  Canceling a work order that included inventory (would require a change in inventory).
    /// </summary>
    [DefaultValue(false)]
    [GaltezaSettingsEnumId(GaltezaSettingsId.SysNegativeInventoryWarning)]
    public static bool SysNegativeInventoryWarning { get; set; } = false;

    /// <summary>
    /// Department will be included with Employee No on timecards and pichdrs overview
    /// grids.  It will also be included on report filters so you can slice and dice
    /// your reports by Department,Timecards,Equipment,etc.
    /// </summary>
    [DefaultValue(false)]
    [GaltezaSettingsEnumId(GaltezaSettingsId.SysIncludeTimecardInZones)]
    public static bool SysIncludeTimecardInZones { get; set; } = false;

    /// <summary>
    /// Set this to allow users to access the module from Reports.exe
    /// </summary>
    [DefaultValue(false)]
    [GaltezaSettingsEnumId(GaltezaSettingsId.SysMyWorkShowW2)]
    public static bool SysMyWorkShowW2 { get; set; } = false;

    /// <summary>
    /// The max year to show, 0 includes current year
    /// </summary>
    [DefaultValue(0)]
    [GaltezaSettingsEnumId(GaltezaSettingsId.SysMyWorkMaxW2Year)]
    public static int SysMyWorkMaxW2Year { get; set; } = 0;

    /// <summary>
    /// Set this to allow users to access the module from Reports.exe
    /// </summary>
    [DefaultValue(false)]
    [GaltezaSettingsEnumId(GaltezaSettingsId.SysMyWorkShowPayStub)]
    public static bool SysMyWorkShowPayStub { get; set; } = false;

    /// <summary>
    /// Set this to allow users to access the module from Reports.exe
    /// </summary>
    [DefaultValue(false)]
    [GaltezaSettingsEnumId(GaltezaSettingsId.SysMyWorkShowW4)]
    public static bool SysMyWorkShowW4 { get; set; } = false;

    /// <summary>
    /// Set this to allow users to submit W-4 changes
    /// </summary>
    [DefaultValue(false)]
    [GaltezaSettingsEnumId(GaltezaSettingsId.SysMyWorkSubmitW4)]
    public static bool SysMyWorkSubmitW4 { get; set; } = false;

    /// <summary>
    /// Set this to allow users to do partial imports into timecards from My Work
    /// </summary>
    [DefaultValue(false)]
    [GaltezaSettingsEnumId(GaltezaSettingsId.SysMyWorkAllowPartialImport)]
    public static bool SysMyWorkAllowPartialImport { get; set; } = false;

    /// <summary>
    /// The number of days after which closed work orders need to be archived, 0 for no filter effect
    /// </summary>
    [DefaultValue(0)]
    [GaltezaSettingsEnumId(GaltezaSettingsId.SysClosedWorkOrderDays)]
    public static int SysClosedWorkOrderDays { get; set; } = 0;


    /// <summary>
    /// Defaults to on. A new row is created only when SaveSettings finds none, so an existing row
    /// always overrides this value.
    /// </summary>
    [DefaultValue(true)]
    [GaltezaSettingsEnumId(GaltezaSettingsId.SysAddCurrentDateToNewApInvoice)]
    public static bool SysAddCurrentDateToNewApInvoice { get; set; } = true;

    [DefaultValue(true)]
    [GaltezaSettingsEnumId(GaltezaSettingsId.SysAddVendorNameToNewApInvoice)]
    public static bool SysAddVendorNameToNewApInvoice { get; set; } = true;


    [DefaultValue(true)]
    [GaltezaSettingsEnumId(GaltezaSettingsId.SysEnableDuplicateInvoiceCheck)]
    public static bool SysEnableDuplicateInvoiceCheck { get; set; } = true;

    [DefaultValue(true)]
    [GaltezaSettingsEnumId(GaltezaSettingsId.SysPrintMemoOnApCheck)]
    public static bool SysPrintMemoOnApCheck { get; set; } = true;



    [DefaultValue(false)]
    [GaltezaSettingsEnumId(GaltezaSettingsId.SysUsePurchaseOrders)]
    public static bool SysUsePurchaseOrders { get; set; } = false;

    [DefaultValue(false)]
    [GaltezaSettingsEnumId(GaltezaSettingsId.SysUseWorkOrders)]
    public static bool SysUseWorkOrders { get; set; } = false;

    [DefaultValue(false)]
    [GaltezaSettingsEnumId(GaltezaSettingsId.SysUseJobCosting)]
    public static bool SysUseJobCosting { get; set; } = false;

    /// <summary>
    /// this is the max number of account levels used.
    /// </summary>
    [DefaultValue(7)]
    [GaltezaSettingsEnumId(GaltezaSettingsId.SysNumberOfAccountLevelsUsed)]
    public static int SysNumberOfAccountLevelsUsed { get; set; } = 7;

    /// <summary>
    /// The DefaultValue of null is not used for this nullable property. The initializer of 4 holds
    /// until a row is loaded, and an empty row sets it to null.
    /// </summary>
    [DefaultValue(null)]
    [GaltezaSettingsEnumId(GaltezaSettingsId.SysSubAccountLevel)]
    public static int? SysSubAccountLevel { get; set; } = 4;

    [DefaultValue(6)]
    [GaltezaSettingsEnumId(GaltezaSettingsId.SysEquipmentLevel)]
    public static int SysEquipmentLevel { get; set; } = 6;

    [DefaultValue(1)]
    [GaltezaSettingsEnumId(GaltezaSettingsId.SysFundAccountLevel)]
    public static int SysFundAccountLevel { get; set; } = 1;


    [DefaultValue("Fund")]
    [GaltezaSettingsEnumId(GaltezaSettingsId.SysAcct1Name)]
    public static string SysAcct1Name { get; set; } = "Fund";

    [DefaultValue("Department")]
    [GaltezaSettingsEnumId(GaltezaSettingsId.SysAcct2Name)]
    public static string SysAcct2Name { get; set; } = "Department";

    [DefaultValue("Account")]
    [GaltezaSettingsEnumId(GaltezaSettingsId.SysAcct3Name)]
    public static string SysAcct3Name { get; set; } = "Account";

    [DefaultValue("Subaccount")]
    [GaltezaSettingsEnumId(GaltezaSettingsId.SysAcct4Name)]
    public static string SysAcct4Name { get; set; } = "Subaccount";

    [DefaultValue("Subaccount")]
    [GaltezaSettingsEnumId(GaltezaSettingsId.SysAcct5Name)]
    public static string SysAcct5Name { get; set; } = "Subaccount";

    [DefaultValue("Subaccount")]
    [GaltezaSettingsEnumId(GaltezaSettingsId.SysAcct6Name)]
    public static string SysAcct6Name { get; set; } = "Subaccount";

    [DefaultValue("Subaccount")]
    [GaltezaSettingsEnumId(GaltezaSettingsId.SysAcct7Name)]
    public static string SysAcct7Name { get; set; } = "Subaccount";

    [DefaultValue("Subaccount")]
    [GaltezaSettingsEnumId(GaltezaSettingsId.SysAcct8Name)]
    public static string SysAcct8Name { get; set; } = "Subaccount";



    [DefaultValue(null)]
    [GaltezaSettingsEnumId(GaltezaSettingsId.SysAcct1Default)]
    public static string? SysAcct1Default { get; set; }

    [DefaultValue(null)]
    [GaltezaSettingsEnumId(GaltezaSettingsId.SysAcct2Default)]
    public static string? SysAcct2Default { get; set; }

    [DefaultValue(null)]
    [GaltezaSettingsEnumId(GaltezaSettingsId.SysAcct3Default)]
    public static string? SysAcct3Default { get; set; }

    [DefaultValue(null)]
    [GaltezaSettingsEnumId(GaltezaSettingsId.SysAcct4Default)]
    public static string? SysAcct4Default { get; set; }

    [DefaultValue(null)]
    [GaltezaSettingsEnumId(GaltezaSettingsId.SysAcct5Default)]
    public static string? SysAcct5Default { get; set; }

    [DefaultValue(null)]
    [GaltezaSettingsEnumId(GaltezaSettingsId.SysAcct6Default)]
    public static string? SysAcct6Default { get; set; }

    [DefaultValue(null)]
    [GaltezaSettingsEnumId(GaltezaSettingsId.SysAcct7Default)]
    public static string? SysAcct7Default { get; set; }

    [DefaultValue(null)]
    [GaltezaSettingsEnumId(GaltezaSettingsId.SysAcct8Default)]
    public static string? SysAcct8Default { get; set; }



    [DefaultValue(3)]
    [GaltezaSettingsEnumId(GaltezaSettingsId.SysAcct1Length)]
    public static int SysAcct1Length { get; set; } = 3;

    [DefaultValue(3)]
    [GaltezaSettingsEnumId(GaltezaSettingsId.SysAcct2Length)]
    public static int SysAcct2Length { get; set; } = 3;

    [DefaultValue(3)]
    [GaltezaSettingsEnumId(GaltezaSettingsId.SysAcct3Length)]
    public static int SysAcct3Length { get; set; } = 3;

    [DefaultValue(3)]
    [GaltezaSettingsEnumId(GaltezaSettingsId.SysAcct4Length)]
    public static int SysAcct4Length { get; set; } = 3;

    [DefaultValue(3)]
    [GaltezaSettingsEnumId(GaltezaSettingsId.SysAcct5Length)]
    public static int SysAcct5Length { get; set; } = 3;

    [DefaultValue(3)]
    [GaltezaSettingsEnumId(GaltezaSettingsId.SysAcct6Length)]
    public static int SysAcct6Length { get; set; } = 3;

    [DefaultValue(3)]
    [GaltezaSettingsEnumId(GaltezaSettingsId.SysAcct7Length)]
    public static int SysAcct7Length { get; set; } = 3;

    [DefaultValue(3)]
    [GaltezaSettingsEnumId(GaltezaSettingsId.SysAcct8Length)]
    public static int SysAcct8Length { get; set; } = 3;

    /// <summary>
    /// Month number from 1 to 12. It is overwritten whenever SysFiscalYearStartDate is set to a
    /// date.
    /// </summary>
    [DefaultValue(1)]
    [GaltezaSettingsEnumId(GaltezaSettingsId.SysFiscalYearStartMonthNumber)]
    public static int SysFiscalYearStartMonthNumber { get; set; } = 1;

    /// <summary>
    /// The backing field exists so the setter can update SysFiscalYearStartMonthNumber.
    /// </summary>
    private static DateTime? sysFiscalYearStartDate;

    [DefaultValue(null)]
    [GaltezaSettingsEnumId(GaltezaSettingsId.SysFiscalYearStartDate)]
    public static DateTime? SysFiscalYearStartDate
    {
        get
        {
            return sysFiscalYearStartDate;
        }
        set
        {
            sysFiscalYearStartDate = value;
            // Setting a date also moves SysFiscalYearStartMonthNumber to that date's month, for
            // example 1 July gives 7. This keeps the two values in step. Setting the date to null
            // leaves the month number as it was.
            if (SysFiscalYearStartDate != null) SysFiscalYearStartMonthNumber = ((DateTime)SysFiscalYearStartDate).Month;
        }
    }

    [DefaultValue(90)]
    [GaltezaSettingsEnumId(GaltezaSettingsId.SysDaysToResetPassword)]
    public static int SysDaysToResetPassword { get; set; } = 90;

    [DefaultValue(5)]
    [GaltezaSettingsEnumId(GaltezaSettingsId.SysMinPasswordChars)]
    public static int SysMinPasswordChars { get; set; } = 5;

    [DefaultValue(5)]
    [GaltezaSettingsEnumId(GaltezaSettingsId.SysNumberOfLoginAttempts)]
    public static int SysNumberOfLoginAttempts { get; set; } = 5;

    [DefaultValue(true)]
    [GaltezaSettingsEnumId(GaltezaSettingsId.SysEnableQtyValueInventoryCheck)]
    public static bool SysEnableQtyValueInventoryCheck { get; set; } = true;

    [DefaultValue(false)]
    [GaltezaSettingsEnumId(GaltezaSettingsId.SysUpdateBankHistOnCommit)]
    public static bool SysUpdateBankHistOnCommit { get; set; } = false;

    [DefaultValue(0)]
    [GaltezaSettingsEnumId(GaltezaSettingsId.SysProductAddon)]
    public static int SysProductAddon { get; set; } = 0;

    [DefaultValue("")]
    [GaltezaSettingsEnumId(GaltezaSettingsId.SysArInvoiceMemo)]
    public static string SysArInvoiceMemo { get; set; } = string.Empty;

    [DefaultValue(null)]
    [GaltezaSettingsEnumId(GaltezaSettingsId.SysDefaultOvertimePrType)]
    public static string? SysDefaultOvertimePrType { get; set; }

    [DefaultValue(false)]
    [GaltezaSettingsEnumId(GaltezaSettingsId.SysFactorEquipmentIncentiveRate)]
    public static bool SysFactorEquipmentIncentiveRate { get; set; } = false;

    [DefaultValue(1)]
    [GaltezaSettingsEnumId(GaltezaSettingsId.SysPOApprove)]
    public static int SysPOApprove { get; set; } = 1;

    [DefaultValue(null)]
    [GaltezaSettingsEnumId(GaltezaSettingsId.SysPOApproveLimit)]
    public static decimal? SysPOApproveLimit { get; set; }


    /// <summary>
    /// Default Purchase Order Report
    /// </summary>
    [DefaultValue(0)]
    [GaltezaSettingsEnumId(GaltezaSettingsId.SysPoLayout)]
    public static int SysPoLayout { get; set; } = 0;

    [DefaultValue(0)]
    [GaltezaSettingsEnumId(GaltezaSettingsId.SysPoGridStyle)]
    public static int SysPoGridStyle { get; set; } = 0;

    [DefaultValue(null)]
    [GaltezaSettingsEnumId(GaltezaSettingsId.SysStateRentalRatesYear)]
    public static int? SysStateRentalRatesYear { get; set; }

    [DefaultValue(null)]
    [GaltezaSettingsEnumId(GaltezaSettingsId.SysInvStartDateOverride)]
    public static DateTime? SysInvStartDateOverride { get; set; }

    [DefaultValue(null)]
    [GaltezaSettingsEnumId(GaltezaSettingsId.SysInitialInvCodeForDst)]
    public static string? SysInitialInvCodeForDst { get; set; }

    [DefaultValue(false)]
    [GaltezaSettingsEnumId(GaltezaSettingsId.SysAllowNegativeInventoryAmounts)]
    public static bool SysAllowNegativeInventoryAmounts { get; set; } = false;

    [DefaultValue(0)]
    [GaltezaSettingsEnumId(GaltezaSettingsId.SysStartWorkWeekDay)]
    public static int SysStartWorkWeekDay { get; set; } = 0;

    [DefaultValue(true)]
    [GaltezaSettingsEnumId(GaltezaSettingsId.SysAllowNonSequentialJournals)]
    public static bool SysAllowNonSequentialJournals { get; set; } = true;

    [DefaultValue(null)]
    [GaltezaSettingsEnumId(GaltezaSettingsId.OrgName)]
    public static string? OrgName { get; set; }

    [DefaultValue(null)]
    [GaltezaSettingsEnumId(GaltezaSettingsId.OrgAddressLine1)]
    public static string? OrgAddressLine1 { get; set; }

    [DefaultValue(null)]
    [GaltezaSettingsEnumId(GaltezaSettingsId.OrgAddressLine2)]
    public static string? OrgAddressLine2 { get; set; }

    [DefaultValue(null)]
    [GaltezaSettingsEnumId(GaltezaSettingsId.OrgCity)]
    public static string? OrgCity { get; set; }

    [DefaultValue(null)]
    [GaltezaSettingsEnumId(GaltezaSettingsId.OrgState)]
    public static string? OrgState { get; set; }

    [DefaultValue(null)]
    [GaltezaSettingsEnumId(GaltezaSettingsId.OrgZip)]
    public static string? OrgZip { get; set; }

    [DefaultValue(null)]
    [GaltezaSettingsEnumId(GaltezaSettingsId.OrgMainPhone)]
    public static string? OrgMainPhone { get; set; }

    [DefaultValue("")]
    [GaltezaSettingsEnumId(GaltezaSettingsId.OrgCountyName)]
    public static string OrgCountyName { get; set; } = string.Empty;

    [DefaultValue("")]
    [GaltezaSettingsEnumId(GaltezaSettingsId.OrgFunctionCode)]
    public static string OrgFunctionCode { get; set; } = string.Empty;

    [DefaultValue(null)]
    [GaltezaSettingsEnumId(GaltezaSettingsId.OrgEmployerIdNumber)]
    public static string? OrgEmployerIdNumber { get; set; }

    [DefaultValue(null)]
    [GaltezaSettingsEnumId(GaltezaSettingsId.OrgContactName)]
    public static string? OrgContactName { get; set; }

    [DefaultValue(null)]
    [GaltezaSettingsEnumId(GaltezaSettingsId.OrgFax)]
    public static string? OrgFax { get; set; }

    [DefaultValue(null)]
    [GaltezaSettingsEnumId(GaltezaSettingsId.OrgEmail)]
    public static string? OrgEmail { get; set; }

    [DefaultValue(null)]
    [GaltezaSettingsEnumId(GaltezaSettingsId.OrgLegalName)]
    public static string? OrgLegalName { get; set; }

    [DefaultValue(null)]
    [GaltezaSettingsEnumId(GaltezaSettingsId.OrgCountry)]
    public static string? OrgCountry { get; set; }

    [DefaultValue(null)]
    [GaltezaSettingsEnumId(GaltezaSettingsId.OrgContactTitle)]
    public static string? OrgContactTitle { get; set; }

    [DefaultValue("")]
    [GaltezaSettingsEnumId(GaltezaSettingsId.OrgEeoControlNumber)]
    public static string OrgEeoControlNumber { get; set; } = string.Empty;

    [DefaultValue("")]
    [GaltezaSettingsEnumId(GaltezaSettingsId.OrgStateIdNumber)]
    public static string OrgStateIdNumber { get; set; } = string.Empty;

    /// <summary>
    /// Forces the app to use box edit mode when working with account values. Set to False to use normal data entry line style.
    /// </summary>
    [GaltezaUserSetting]
    [DefaultValue(false)]
    [GaltezaSettingsEnumId(GaltezaSettingsId.UsrUseBoxEditAccountMode)]
    public static bool UsrUseBoxEditAccountMode { get; set; } = false;

    /// <summary>
    /// Forces the app to automatically append a delimiter character between account levels. 
    /// </summary>
    [GaltezaUserSetting]
    [DefaultValue(true)]
    [GaltezaSettingsEnumId(GaltezaSettingsId.UsrUseAccountDelimiter)]
    public static bool UsrUseAccountDelimiter { get; set; } = true;

    /// <summary>
    /// When checked, call log item alerts will be send to the email profile assigned to the item. Only applies to chief and chited users.
    /// </summary>
    [GaltezaUserSetting]
    [DefaultValue(false)]
    [GaltezaSettingsEnumId(GaltezaSettingsId.UsrAutoSendCallLogItemEmailAlerts)]
    public static bool UsrAutoSendCallLogItemEmailAlerts { get; set; } = false;

    /// <summary>
    /// User specific character that is automatically added between account levels when enabled.
    /// </summary>
    [GaltezaUserSetting]
    [DefaultValue('+')]
    [GaltezaSettingsEnumId(GaltezaSettingsId.UsrAccountDelimiterChar)]
    public static char UsrAccountDelimiterChar { get; set; } = '+';

    /// <summary>
    /// Sets whether the report selection filters are included above the report when it is displayed in the report manager.
    /// </summary>
    [GaltezaUserSetting]
    [DefaultValue(true)]
    [GaltezaSettingsEnumId(GaltezaSettingsId.UsrShowReportParamList)]
    public static bool UsrShowReportParamList { get; set; } = true;

    /// <summary>
    /// Stored in the table as an integer, not as the member name.
    /// </summary>
    [GaltezaUserSetting]
    [DefaultValue(AccountSearchMode.DoNotSearch)]
    [GaltezaSettingsEnumId(GaltezaSettingsId.UsrAccountSearchMode)]
    public static AccountSearchMode UsrAccountSearchMode { get; set; } = AccountSearchMode.DoNotSearch;

    [GaltezaUserSetting]
    [DefaultValue(null)]
    [GaltezaSettingsEnumId(GaltezaSettingsId.UsrAccountSearchSpecificSegment)]
    public static int? UsrAccountSearchSpecificSegment { get; set; }

    /// <summary>
    /// Sets the prefered method of color coding the menu items (No category, category, account type)
    /// </summary>
    [GaltezaUserSetting]
    [DefaultValue(1)]
    [GaltezaSettingsEnumId(GaltezaSettingsId.UsrDefaultMenuCategory)]
    public static int UsrDefaultMenuCategory { get; set; } = 1;

    /// <summary>
    /// Sets the default font size for all forms in the application.
    /// </summary>
    [GaltezaUserSetting]
    [DefaultValue(14.667)]
    [GaltezaSettingsEnumId(GaltezaSettingsId.UsrFontSize)]
    public static double UsrFontSize { get; set; } = 14.667;

    [GaltezaUserSetting]
    [DefaultValue("Office2019Colorful")]
    [GaltezaSettingsEnumId(GaltezaSettingsId.UsrCurrentTheme)]
    public static string UsrCurrentTheme { get; set; } = "Office2019Colorful";

    /// <summary>
    /// Stored and loaded as plain text. No colour parsing happens here.
    /// </summary>
    [GaltezaUserSetting]
    [DefaultValue("#FF8FB2DE")]
    [GaltezaSettingsEnumId(GaltezaSettingsId.UsrCurrentAccentColor)]
    public static string UsrCurrentAccentColor { get; set; } = "#FF8FB2DE";

    [GaltezaUserSetting]
    [DefaultValue(true)]
    [GaltezaSettingsEnumId(GaltezaSettingsId.UsrDispAppConfirmOnClose)]
    public static bool UsrDispAppConfirmOnClose { get; set; } = true;

    [GaltezaUserSetting]
    [DefaultValue(true)]
    [GaltezaSettingsEnumId(GaltezaSettingsId.UsrDispCancelConfirm)]
    public static bool UsrDispCancelConfirm { get; set; } = true;

    [GaltezaUserSetting]
    [DefaultValue(true)]
    [GaltezaSettingsEnumId(GaltezaSettingsId.UsrDispDeleteConfirm)]
    public static bool UsrDispDeleteConfirm { get; set; } = true;

    [GaltezaUserSetting]
    [DefaultValue(true)]
    [GaltezaSettingsEnumId(GaltezaSettingsId.UsrShowGroupTreeOnRpts)]
    public static bool UsrShowGroupTreeOnRpts { get; set; } = true;

    [GaltezaUserSetting]
    [DefaultValue(null)]
    [GaltezaSettingsEnumId(GaltezaSettingsId.UsrScannerSettings)]
    public static string? UsrScannerSettings { get; set; }

    /// <summary>
    /// This property has no DefaultValue attribute. Being nullable, it never needs one when
    /// loading.
    /// </summary>
    [GaltezaUserSetting]
    [GaltezaSettingsEnumId(GaltezaSettingsId.UsrLastViewedReleaseNotesDate)]
    public static DateTime? UsrLastViewedReleaseNotesDate { get; set; } = new(2017, 12, 1);

    [GaltezaUserSetting]
    [DefaultValue(false)]
    [GaltezaSettingsEnumId(GaltezaSettingsId.UsrHasNewReleaseNotes)]
    public static bool UsrHasNewReleaseNotes { get; set; } = false;

    [GaltezaUserSetting]
    [DefaultValue(false)]
    [GaltezaSettingsEnumId(GaltezaSettingsId.UsrShowActiveAccountsOnly)]
    public static bool UsrShowActiveAccountsOnly { get; set; } = false;

    [GaltezaUserSetting]
    [DefaultValue(false)]
    [GaltezaSettingsEnumId(GaltezaSettingsId.UsrUseOnlineHelpOnly)]
    public static bool UsrUseOnlineHelpOnly { get; set; } = false;

    [GaltezaUserSetting]
    [DefaultValue(false)]
    [GaltezaSettingsEnumId(GaltezaSettingsId.UsrShowInactiveItems)]
    public static bool UsrShowInactiveItems { get; set; } = false;

    [GaltezaUserSetting]
    [DefaultValue(0)]
    [GaltezaSettingsEnumId(GaltezaSettingsId.UsrEmailProfileForCallLog)]
    public static int UsrEmailProfileForCallLog { get; set; } = 0;

    [GaltezaUserSetting]
    [DefaultValue(0)]
    [GaltezaSettingsEnumId(GaltezaSettingsId.UsrEmailProfileForExportPaystubs)]
    public static int UsrEmailProfileForExportPaystubs { get; set; } = 0;

    [GaltezaUserSetting]
    [DefaultValue(0)]
    [GaltezaSettingsEnumId(GaltezaSettingsId.UsrEmailProfileForExportVendorPayments)]
    public static int UsrEmailProfileForExportVendorPayments { get; set; } = 0;

    [GaltezaUserSetting]
    [DefaultValue(true)]
    [GaltezaSettingsEnumId(GaltezaSettingsId.UsrShowSearchWindowOnOpen)]
    public static bool UsrShowSearchWindowOnOpen { get; set; } = true;

    [GaltezaUserSetting]
    [DefaultValue(0)]
    [GaltezaSettingsEnumId(GaltezaSettingsId.UsrEmployeeEventsSettings)]
    public static int UsrEmployeeEventsSettings { get; set; } = 0;


    [DefaultValue(null)]
    [GaltezaSettingsEnumId(GaltezaSettingsId.TsOrgIdCode)]
    public static string? TsOrgIdCode { get; set; }

    [DefaultValue(null)]
    [GaltezaSettingsEnumId(GaltezaSettingsId.TsHrContact)]
    public static string? TsHrContact { get; set; }

    [DefaultValue(null)]
    [GaltezaSettingsEnumId(GaltezaSettingsId.TsHrContactEmail)]
    public static string? TsHrContactEmail { get; set; }

    [DefaultValue(null)]
    [GaltezaSettingsEnumId(GaltezaSettingsId.TsHrContactPhone)]
    public static string? TsHrContactPhone { get; set; }

    [DefaultValue(null)]
    [GaltezaSettingsEnumId(GaltezaSettingsId.TsStdPolicyNumber)]
    public static int? TsStdPolicyNumber { get; set; }

    [DefaultValue(null)]
    [GaltezaSettingsEnumId(GaltezaSettingsId.TsStdPlan)]
    public static string? TsStdPlan { get; set; }

    [DefaultValue(null)]
    [GaltezaSettingsEnumId(GaltezaSettingsId.TsStdProduct)]
    public static string? TsStdProduct { get; set; }

    /// <summary>
    /// As with SysSubAccountLevel, the initializer of 0 applies only until a row is loaded. An
    /// empty stored value loads as null.
    /// </summary>
    [DefaultValue(null)]
    [GaltezaSettingsEnumId(GaltezaSettingsId.TsLtdPolicy)]
    public static int? TsLtdPolicy { get; set; } = 0;

    [DefaultValue(null)]
    [GaltezaSettingsEnumId(GaltezaSettingsId.TsLtdPlan)]
    public static string? TsLtdPlan { get; set; }

    [DefaultValue(null)]
    [GaltezaSettingsEnumId(GaltezaSettingsId.TsLtdProduct)]
    public static string? TsLtdProduct { get; set; }

    [DefaultValue("")]
    [GaltezaSettingsEnumId(GaltezaSettingsId.TsReportingGroupOne)]
    public static string TsReportingGroupOne { get; set; } = "";

    [DefaultValue("")]
    [GaltezaSettingsEnumId(GaltezaSettingsId.TsReportingGroupTwo)]
    public static string TsReportingGroupTwo { get; set; } = "";

    [DefaultValue("")]
    [GaltezaSettingsEnumId(GaltezaSettingsId.TsReportingGroupThree)]
    public static string TsReportingGroupThree { get; set; } = "";

    [DefaultValue("")]
    [GaltezaSettingsEnumId(GaltezaSettingsId.TsReportingGroupFour)]
    public static string TsReportingGroupFour { get; set; } = "";

    [DefaultValue("")]
    [GaltezaSettingsEnumId(GaltezaSettingsId.TsReportingGroupFive)]
    public static string TsReportingGroupFive { get; set; } = "";

    [DefaultValue("")]
    [GaltezaSettingsEnumId(GaltezaSettingsId.TsReportingGroupSix)]
    public static string TsReportingGroupSix { get; set; } = "";

    [DefaultValue("")]
    [GaltezaSettingsEnumId(GaltezaSettingsId.TsReportingGroupSeven)]
    public static string TsReportingGroupSeven { get; set; } = "";

    [DefaultValue("")]
    [GaltezaSettingsEnumId(GaltezaSettingsId.TsReportingGroupEight)]
    public static string TsReportingGroupEight { get; set; } = "";

    [DefaultValue("")]
    [GaltezaSettingsEnumId(GaltezaSettingsId.TsReportingGroupNine)]
    public static string TsReportingGroupNine { get; set; } = "";

    [DefaultValue("")]
    [GaltezaSettingsEnumId(GaltezaSettingsId.TsGlobalDepartmentCode)]
    public static string TsGlobalDepartmentCode { get; set; } = "";

    [DefaultValue("")]
    [GaltezaSettingsEnumId(GaltezaSettingsId.TsGlobalDepartmentName)]
    public static string TsGlobalDepartmentName { get; set; } = "";

    [DefaultValue(null)]
    [GaltezaSettingsEnumId(GaltezaSettingsId.TsExcludedPrTypes)]
    public static string? TsExcludedPrTypes { get; set; }

    /// <summary>
    /// The retainage payable account (GLAccts id): a payables distribution to it is not itself
    /// held back as retainage. Null when retainage is not used.
    /// </summary>
    [DefaultValue(null)]
    [GaltezaSettingsEnumId(GaltezaSettingsId.SysRetainagePayableAccountId)]
    public static int? SysRetainagePayableAccountId { get; set; }

    /// <summary>
    /// The account (GLAccts id) payables posting charges automatically. Null when none is set.
    /// </summary>
    [DefaultValue(null)]
    [GaltezaSettingsEnumId(GaltezaSettingsId.SysAutoChargeAccount)]
    public static int? SysAutoChargeAccount { get; set; }

    /// <summary>
    /// Set a single setting to an enum value (This is NOT case sensitive)
    /// </summary>
    /// <param name="enumId">Value of GaltezaSettingsId</param>
    /// <param name="value">new value</param>
    public static void SetSingleSetting(int enumId, string value)
    {
        // Enum.GetName returns null for an id that is not a GaltezaSettingsId member. No property
        // name then matches, so the set does nothing and the get returns an empty string.
        string enumName = Enum.GetName(typeof(GaltezaSettingsId), enumId)!;
        // The property name must equal the enum member's name, ignoring case. A property renamed
        // without its enum member is unreachable through this method.
        PropertyInfo? prop = AppSettingsPropertyInfo.FirstOrDefault(pr => string.Equals(enumName, pr.Name, StringComparison.OrdinalIgnoreCase));
        if (prop != null)
        {
            SetPropertyFromString(prop, value);
        }
    }

    /// <summary>
    /// Return a single setting as a string. Needed for some interop calls.
    /// </summary>
    /// <param name="enumId">Value of GaltezaSettingsId</param>
    /// <returns>Empty string on not found</returns>
    public static string GetSingleSetting(int enumId)
    {
        string enumName = Enum.GetName(typeof(GaltezaSettingsId), enumId)!;
        // The same name lookup as SetSingleSetting. A property whose value is null is returned as
        // an empty string as well.
        PropertyInfo? prop = AppSettingsPropertyInfo.FirstOrDefault(pr => string.Equals(enumName, pr.Name, StringComparison.OrdinalIgnoreCase));
        if (prop != null)
        {
            // Uses the stored-text format, so dates come back as short date strings and
            // AccountSearchMode comes back as its integer.
            return PropertyToString(prop) ?? string.Empty;
        }
        return string.Empty;
    }



    /// <summary>
    /// Loads settings from database for both user and system settings. 
    /// Must be called before anything else.
    /// </summary>
    /// <param name="userId">The userid being logged in</param>
    /// <param name="wahooConnection"></param>
    public static async Task LoadSettings(int userId, ISqlInterfaceCalls wahooConnection)
    {
        // The table object is disposed when the method returns.
        using var settingsTable = new WahooTable<GaltezaSettings>
        {
            PortalInterfaceCalls = wahooConnection,
        };

        // A userId of 0 reads only the shared rows. Any other id reads the shared rows plus that
        // user's own rows.
        string query = "SELECT * FROM GaltezaSettings WHERE " +
            (userId == 0 ? "UserId = 0" : $"UserId IN (0, {userId})");
        // The whole result set is read into memory, and each property is then matched against
        // those rows.
        await settingsTable.PrepareWahooQueryAndReadResults(query);

        foreach (PropertyInfo prop in AppSettingsPropertyInfo)
        {
            // Matching is by name, ignoring case. The row of the property's own scope (this user
            // for a GaltezaUserSetting, else 0) wins; failing that, the first row with the name. A
            // property with no row keeps its current value, which is either its initializer or
            // whatever was loaded before.
            int rowUserId = prop.IsDefined(typeof(GaltezaUserSetting), true) ? userId : 0;
            GaltezaSettings? galtezaSetting = settingsTable.Rows.FirstOrDefault(rw => rw.UserId == rowUserId && string.Equals(rw.SettingsName, prop.Name, StringComparison.OrdinalIgnoreCase))
                ?? settingsTable.Rows.FirstOrDefault(rw => string.Equals(rw.SettingsName, prop.Name, StringComparison.OrdinalIgnoreCase));
            if (galtezaSetting != null)
            {
                SetPropertyFromString(prop, galtezaSetting.SettingsValue);
            }
        }
    }

    /// <summary>
    /// Writes every property back to the settings table, creating rows where needed, and then
    /// reloads from that table.
    /// </summary>
    public static async Task SaveSettings(int userId, ISqlInterfaceCalls wahooConnection)
    {
        using var settingsTable = new WahooTable<GaltezaSettings>
        {
            PortalInterfaceCalls = wahooConnection,
        };

        // Both shared rows and the user's rows are read, so an existing row in a property's own
        // scope is updated in place instead of duplicated.
        await settingsTable.PrepareWahooQueryAndReadResults($"SELECT * FROM {nameof(GaltezaSettings)} WHERE UserId IN (0, {userId})");
        foreach (PropertyInfo prop in AppSettingsPropertyInfo)
        {
            // Properties of type PropertyInfo[] are never written. Only public static properties
            // are returned by GetProperties, so the private lookup array is not among them.
            if (prop.PropertyType == typeof(PropertyInfo[]))
            {
                continue;
            }
            // Get setting in GaltezaSettings table, or create a new one
            int rowUserId = prop.IsDefined(typeof(GaltezaUserSetting), true) ? userId : 0;
            GaltezaSettings? settingRow = settingsTable.Rows.FirstOrDefault(rw => rw.UserId == rowUserId && string.Equals(rw.SettingsName, prop.Name, StringComparison.OrdinalIgnoreCase));
            // No row carries this property's name for the property's own scope.
            if (settingRow == null)
            {
                // A property with no GaltezaSettingsEnumId cannot be given a new row and is
                // skipped. Such a property is still saved if a row with its name already exists.
                int? enumId = prop.GetCustomAttribute<GaltezaSettingsEnumId>(true)?.EnumId;
                if (enumId == null)
                {
                    continue;
                }
                // When no row in the scope matches by name, one with the same EnumId is reused before a new
                // one is made. Its key is reset to 0 and its name, EnumId and UserId are
                // overwritten, so the row follows the property's current name.
                settingRow = settingsTable.Rows.FirstOrDefault(rw => rw.UserId == rowUserId && rw.EnumId == enumId) ?? settingsTable.NewRow(true);
                // A key of 0 marks the row for insert when the table is updated.
                settingRow.GaltezaSettingsPk = 0;
                settingRow.SettingsName = prop.Name;
                settingRow.EnumId = (int)enumId;
                // Properties marked GaltezaUserSetting are saved under the caller's userId. All
                // other properties are saved under 0 and shared by every user.
                settingRow.UserId = prop.IsDefined(typeof(GaltezaUserSetting), true) ? userId : 0;
            }
            string? currentValue = PropertyToString(prop);
            // A row that is still null stays null while the property is null or empty, so unset
            // values do not fill the table with empty strings. A row that already holds a value is
            // always overwritten, even with null.
            if (settingRow.SettingsValue != null || !string.IsNullOrEmpty(currentValue))
            {
                settingRow.SettingsValue = currentValue;
            }
        }

        // All changed and new rows are written in one update before the reload.
        await settingsTable.UpdateAsync();
        // Reloads after saving so the in-memory values match what was written and read back. For
        // example, a DateTime comes back without its time of day.
        await LoadSettings(userId, wahooConnection);
    }

    public static string? PropertyToString(PropertyInfo pInfo)
    {
        // All properties are static, so the getter is called with a null instance.
        object? pValue = pInfo.GetValue(null);
        if (pInfo.PropertyType == typeof(AccountSearchMode))
        {
            // AccountSearchMode is stored as its integer value rather than its name.
            // SetPropertyFromString reads it back only as an integer.
            pValue = (int)(pValue ?? 0);
        }
        if (pInfo.PropertyType == typeof(DateTime?) || pInfo.PropertyType == typeof(DateTime))
        {
            if (pValue != null)
            {
                // Dates are stored as a short date string, so the time of day is lost. Both this
                // format and the parse in SetPropertyFromString follow the current culture.
                return ((DateTime)pValue).ToShortDateString();
            }
        }
        // A null value returns null rather than an empty string. SaveSettings relies on this to
        // leave unset rows null.
        return pValue?.ToString();
    }

    public static void SetPropertyFromString(PropertyInfo pInfo, string? settingValue)
    {
        // Non-null when the property is declared as a nullable value type, such as int? or
        // DateTime?. It is always null for string properties, including string?.
        Type? nullableType = Nullable.GetUnderlyingType(pInfo.PropertyType);
        if (nullableType != null)
        {
            // We have a nullable type
            if (string.IsNullOrEmpty(settingValue))
            {
                // The setter runs here as well, so SysFiscalYearStartDate set to null keeps the
                // existing month number.
                pInfo.SetValue(null, null);
                return;
            }
            // Convert.ChangeType parses the text using the current culture. Text that does not
            // parse throws and ends the load or set call that triggered it.
            pInfo.SetValue(null, Convert.ChangeType(settingValue, nullableType));
            return;
        }
        else if (settingValue is null)
        {
            // Settings value is not null, but null was passed in
            DefaultValueAttribute defAttr = pInfo.GetCustomAttribute<DefaultValueAttribute>() ??
                throw new ArgumentNullException(pInfo.Name);
            // A non-nullable property given null falls back to its DefaultValue attribute. It
            // throws ArgumentNullException if the property has no such attribute.
            pInfo.SetValue(null, defAttr.Value);
        }
        else if (settingValue == string.Empty)
        {
            // An empty string is applied only to string properties. Every other non-nullable type
            // keeps its current value, so a blank row does not reset a number or a flag.
            if (pInfo.PropertyType == typeof(string)) pInfo.SetValue(null, settingValue);
            return;
        }
        else if (pInfo.PropertyType.Name == nameof(AccountSearchMode))
        {
            // Text that is not an integer is ignored and the current value is kept. An integer
            // that is not a defined AccountSearchMode member throws ArgumentOutOfRangeException.
            if (int.TryParse(settingValue, out int srchValue))
            {
                if (!Enum.IsDefined(typeof(AccountSearchMode), srchValue))
                {
                    throw new ArgumentOutOfRangeException(pInfo.Name);
                }
                pInfo.SetValue(null, (AccountSearchMode)srchValue);
            }
        }
        else
        {
            // The text must parse as the property type. A bool needs "True" or "False" in any
            // case, and a char needs exactly one character. A double such as 14.667 follows the
            // current culture's decimal separator.
            pInfo.SetValue(null, Convert.ChangeType(settingValue, pInfo.PropertyType));
        }
    }
}
