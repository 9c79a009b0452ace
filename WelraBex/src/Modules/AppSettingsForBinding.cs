/*
 * Holds application settings as bindable state. For each private field marked ObservableProperty,
 * the CommunityToolkit MVVM source generator creates a public property whose name has the first
 * letter capitalized. That property's setter raises PropertyChanging and PropertyChanged only when
 * the new value differs from the stored one. The class is partial so the generated half can be
 * merged in. The fields form prefixed groups (api, org, sys, ts, usr) and keep their declared
 * defaults until set; uninitialized ones start as null, false, zero or the enum's zero value.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Galteza.Data.Tables;
using System;

namespace WelraBex.Modules;

public partial class AppSettingsForBinding : ObservableObject
{
    /// <summary>
    /// Each generated property is named from its field, so this field surfaces as
    /// ApiSmartyStreetsAuthId; renaming a field renames the bound property too.
    /// </summary>
    [ObservableProperty] private string apiSmartyStreetsAuthId = string.Empty;
    [ObservableProperty] private string apiSmartyStreetsAuthToken = string.Empty;
    [ObservableProperty] private string fleetManagementApiToken = string.Empty;
    /// <summary>
    /// The org strings from here up to the county field have no initializer, so they start as null
    /// rather than empty, and anything reading them must allow for null.
    /// </summary>
    [ObservableProperty] private string orgName;
    [ObservableProperty] private string orgAddressLine1;
    [ObservableProperty] private string orgAddressLine2;
    [ObservableProperty] private string orgCity;
    [ObservableProperty] private string orgState;
    [ObservableProperty] private string orgZip;
    [ObservableProperty] private string orgMainPhone;
    [ObservableProperty] private string orgEmployerIdNumber;
    [ObservableProperty] private string orgContactName;
    [ObservableProperty] private string orgFax;
    [ObservableProperty] private string orgEmail;
    [ObservableProperty] private string orgCountry;
    [ObservableProperty] private string orgLegalName;
    [ObservableProperty] private string orgContactTitle;
    [ObservableProperty] private string orgCountyName = string.Empty;
    [ObservableProperty] private string orgFunctionCode = string.Empty;
    [ObservableProperty] private string orgEeoControlNumber = string.Empty;
    [ObservableProperty] private string orgStateIdNumber = string.Empty;
    /// <summary>
    /// These four switches start on, while the three bool fields after them default to false.
    /// </summary>
    [ObservableProperty] private bool sysAddCurrentDateToNewApInvoice = true;
    [ObservableProperty] private bool sysAddVendorNameToNewApInvoice = true;
    [ObservableProperty] private bool sysEnableDuplicateInvoiceCheck = true;
    [ObservableProperty] private bool sysPrintMemoOnApCheck = true;
    [ObservableProperty] private bool sysUsePurchaseOrders;
    [ObservableProperty] private bool sysUseWorkOrders;
    [ObservableProperty] private bool sysUseJobCosting;
    /// <summary>
    /// The default of 7 levels matches the seven name, length and default field sets below.
    /// </summary>
    [ObservableProperty] private int sysNumberOfAccountLevelsUsed = 7;
    /// <summary>
    /// Nullable, so null (no level chosen) stays distinct from an explicit 0.
    /// </summary>
    [ObservableProperty] private int? sysSubAccountLevel;
    [ObservableProperty] private int sysEquipmentLevel = 6;
    [ObservableProperty] private int sysFundAccountLevel = 1;
    [ObservableProperty] private int sysFiscalYearStartMonthNumber = 1;
    /// <summary>
    /// Slots 4 through 7 share one default name.
    /// </summary>
    [ObservableProperty] private string sysAcct1Name = "Fund";
    [ObservableProperty] private string sysAcct2Name = "Department";
    [ObservableProperty] private string sysAcct3Name = "Account";
    [ObservableProperty] private string sysAcct4Name = "Subaccount";
    [ObservableProperty] private string sysAcct5Name = "Subaccount";
    [ObservableProperty] private string sysAcct6Name = "Subaccount";
    [ObservableProperty] private string sysAcct7Name = "Subaccount";
    /// <summary>
    /// With the defaults, the seven lengths add up to 3 × 7 = 21.
    /// </summary>
    [ObservableProperty] private int sysAcct1Length = 3;
    [ObservableProperty] private int sysAcct2Length = 3;
    [ObservableProperty] private int sysAcct3Length = 3;
    [ObservableProperty] private int sysAcct4Length = 3;
    [ObservableProperty] private int sysAcct5Length = 3;
    [ObservableProperty] private int sysAcct6Length = 3;
    [ObservableProperty] private int sysAcct7Length = 3;
    /// <summary>
    /// These per-slot defaults have no initializer and start as null.
    /// </summary>
    [ObservableProperty] private string sysAcct1Default;
    [ObservableProperty] private string sysAcct2Default;
    [ObservableProperty] private string sysAcct3Default;
    [ObservableProperty] private string sysAcct4Default;
    [ObservableProperty] private string sysAcct5Default;
    [ObservableProperty] private string sysAcct6Default;
    [ObservableProperty] private string sysAcct7Default;
    /// <summary>
    /// DateTime.Now is read when each instance is built, so the default is local time including the
    /// time of day, and it differs between instances.
    /// </summary>
    [ObservableProperty] private DateTime sysFiscalYearStartDate = DateTime.Now;
    [ObservableProperty] private string sysDefaultOvertimePrType;
    [ObservableProperty] private int? sysStateRentalRatesYear;
    /// <summary>
    /// These two ints have non-zero defaults of 90 and 5; no range check is applied here, so any
    /// int can be set.
    /// </summary>
    [ObservableProperty] private int sysDaysToResetPassword = 90;
    [ObservableProperty] private int sysMinPasswordChars = 5;
    [ObservableProperty] private bool sysEnableQtyValueInventoryCheck = true;
    [ObservableProperty] private string sysInitialInvCodeForDst;
    [ObservableProperty] private bool sysUpdateBankHistOnCommit;
    [ObservableProperty] private string sysArInvoiceMemo = string.Empty;
    [ObservableProperty] private bool sysFactorEquipmentIncentiveRate;
    /// <summary>
    /// Starts at 1, unlike the int fields around it, which start at 0.
    /// </summary>
    [ObservableProperty] private int sysPOApprove = 1;
    [ObservableProperty] private bool sysAllowNonSequentialJournals = true;
    /// <summary>
    /// Nullable decimal, so "no limit set" (null) stays distinct from a limit of zero.
    /// </summary>
    [ObservableProperty] private decimal? sysPOApproveLimit;
    [ObservableProperty] private int sysPoLayout;
    [ObservableProperty] private int sysPoGridStyle;
    [ObservableProperty] private bool sysAllowNegativeInventoryAmounts;
    [ObservableProperty] private int sysStartWorkWeekDay;
    [ObservableProperty] private int sysProductId;
    [ObservableProperty] private bool sysEnableActiveDirectorySingleSignOn;
    [ObservableProperty] private bool sysEnableAuthorizationZones;
    [ObservableProperty] private bool sysNegativeInventoryWarning;
    [ObservableProperty] private bool sysIncludeTimecardInZones;
    [ObservableProperty] private bool sysMyWorkShowW2;
    [ObservableProperty] private int sysMyWorkMaxW2Year;
    [ObservableProperty] private bool sysMyWorkShowPayStub;
    [ObservableProperty] private bool sysMyWorkShowW4;
    [ObservableProperty] private bool sysMyWorkSubmitW4;
    [ObservableProperty] private bool sysMyWorkAllowPartialImport;
    [ObservableProperty] private int sysClosedWorkOrderDays;
    /// <summary>
    /// Uninitialized ts strings start as null, while the reporting group and department fields
    /// below start as empty strings.
    /// </summary>
    [ObservableProperty] private string tsOrgIdCode;
    [ObservableProperty] private string tsHrContact;
    [ObservableProperty] private string tsHrContactEmail;
    [ObservableProperty] private string tsHrContactPhone;
    /// <summary>
    /// This policy number starts as null, but the similar field tsLtdPolicy is explicitly set to 0,
    /// so the two read differently until assigned.
    /// </summary>
    [ObservableProperty] private int? tsStdPolicyNumber;
    [ObservableProperty] private string tsStdPlan;
    [ObservableProperty] private string tsStdProduct;
    [ObservableProperty] private string tsLtdPlan;
    /// <summary>
    /// The explicit 0 makes this nullable field non-null from the start.
    /// </summary>
    [ObservableProperty] private int? tsLtdPolicy = 0;
    [ObservableProperty] private string tsLtdProduct;
    [ObservableProperty] private string tsExcludedPrTypes;
    /// <summary>
    /// The nine reporting group fields are separate properties, so binding targets each one by name
    /// (for example TsReportingGroupOne).
    /// </summary>
    [ObservableProperty] private string tsReportingGroupOne = string.Empty;
    [ObservableProperty] private string tsReportingGroupTwo = string.Empty;
    [ObservableProperty] private string tsReportingGroupThree = string.Empty;
    [ObservableProperty] private string tsReportingGroupFour = string.Empty;
    [ObservableProperty] private string tsReportingGroupFive = string.Empty;
    [ObservableProperty] private string tsReportingGroupSix = string.Empty;
    [ObservableProperty] private string tsReportingGroupSeven = string.Empty;
    [ObservableProperty] private string tsReportingGroupEight = string.Empty;
    [ObservableProperty] private string tsReportingGroupNine = string.Empty;
    [ObservableProperty] private string tsGlobalDepartmentCode = string.Empty;
    [ObservableProperty] private string tsGlobalDepartmentName = string.Empty;
    [ObservableProperty] private int usrDefaultMenuCategory = 1;
    [ObservableProperty] private double usrFontSize = 14.667;
    /// <summary>
    /// The default is a fixed name string, and assigning an equal string raises no change event.
    /// </summary>
    [ObservableProperty] private string usrCurrentTheme = "Office2019Colorful";
    [ObservableProperty] private bool usrDispAppConfirmOnClose = true;
    [ObservableProperty] private bool usrDispCancelConfirm = true;
    [ObservableProperty] private bool usrDispDeleteConfirm = true;
    [ObservableProperty] private bool usrShowGroupTreeOnRpts = true;
    [ObservableProperty] private bool usrShowActiveAccountsOnly;
    [ObservableProperty] private bool usrUseOnlineHelpOnly;
    [ObservableProperty] private bool usrShowInactiveItems;
    [ObservableProperty] private int usrEmailProfileForCallLog;
    [ObservableProperty] private int usrEmailProfileForExportPaystubs;
    [ObservableProperty] private int usrEmailProfileForExportVendorPayments;
    [ObservableProperty] private bool usrShowReportParamList = true;
    [ObservableProperty] private bool usrUseBoxEditAccountMode;
    /// <summary>
    /// This defaults to on, and the default separator character is set two fields below.
    /// </summary>
    [ObservableProperty] private bool usrUseAccountDelimiter = true;
    [ObservableProperty] private bool usrAutoSendCallLogItemEmailAlerts;
    /// <summary>
    /// A one-character string rather than a char, so a binding can set it to a longer or empty
    /// value.
    /// </summary>
    [ObservableProperty] private string usrAccountDelimiterChar = "+";
    /// <summary>
    /// The attribute sits on its own line but works the same way; the field starts at the
    /// AccountSearchMode value numbered zero.
    /// </summary>
    [ObservableProperty]
    private AccountSearchMode usrAccountSearchMode;
    /// <summary>
    /// Nullable, so null (no specific segment) stays distinct from segment 0.
    /// </summary>
    [ObservableProperty] private int? usrAccountSearchSpecificSegment;
    [ObservableProperty] private bool usrShowSearchWindowOnOpen = true;
}
