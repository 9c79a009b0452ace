/*
 * Defines two sets of named codes. HelpNavigator is an enum whose seven values run from
 * int.MinValue + 1 to int.MinValue + 7. GaltezaHelp is a static class of string constants, each
 * giving a name to a numeric code written as text. The constants are not declared in numeric
 * order, and no two share a value, so each code maps back to a single name.
 */
namespace CogUiFramework.CogUiBase.Help;

/// <summary>
/// This is not a flags enum. Its members are consecutive and none is zero, so
/// default(HelpNavigator) matches no named member, and the large negative values stay far from
/// ordinary small integers.
/// </summary>
public enum HelpNavigator
{
    /// <summary>
    /// Topic is int.MinValue + 1, which is -2147483647. Each following member is one higher, ending
    /// with TopicId at -2147483641.
    /// </summary>
    Topic = int.MinValue + 1,
    TableOfContents = int.MinValue + 2,
    Index = int.MinValue + 3,
    Find = int.MinValue + 4,
    AssociateIndex = int.MinValue + 5,
    KeywordIndex = int.MinValue + 6,
    TopicId = int.MinValue + 7
}

/// <summary>
/// These are const strings, so C# copies each value into every caller at compile time, and a
/// changed value takes effect in a caller only after that caller is rebuilt. Being text, the values
/// compare and sort as text, so "1000" sorts before "11" and "52" differs from "052".
/// </summary>
public static class GaltezaHelp
{
    /// <summary>
    /// The values 170 and 171 sit side by side, but the lines that follow jump between hundreds, so
    /// search the whole list before picking a new value.
    /// </summary>
    public const string COMPLETE_STEP_BY_STEP_PAYROLL_PROCESS = "170";
    public const string EXPLORING_THE_MAIN_SCREEN = "171";
    public const string EXPLORING_GRID_FILTERS = "180";
    public const string IMPORT_TIMECARDS = "200";
    public const string VIEW_CURRENT_EMPLOYEE_EVENTS = "190";
    public const string TIMECARD_TEMPLATES = "210";
    public const string TIMECARD_PERMISSIONS = "220";
    public const string VIEW_TIMECLOCK_ACTIVITY = "230";
    public const string EXPORT_PAYSTUBS = "240";
    public const string MYWORK = "250";
    public const string API_SETUP = "260";
    public const string BANK_RECONCILIATION = "270";
    public const string W4_INFORMATION = "280";
    public const string CHART_FOR_DEDUCTION_TYPES = "290";
    /// <summary>
    /// From here the values run downward (150, 140, 130) before moving on to four-digit codes.
    /// </summary>
    public const string POSITIVE_PAY = "150";
    public const string STATE_TRUNKLINE_YEAR_END_ADJUSTMENT = "140";
    public const string IMPORT = "130";
    /// <summary>
    /// The codes from 1090 to 1200 here are grouped by name, not by number; 1090 and 1103 are
    /// declared after 1200.
    /// </summary>
    public const string ACA_CORRECTIONS = "1130";
    public const string ACA_TAX_REPORTING = "1140";
    public const string FMLA_REPORTING = "1120";
    public const string TIN_VERIFY = "1160";
    public const string PRINT_PURCHASE_ORDERS = "1170";
    public const string RESTOCK_INVENTORY_CALC = "1190";
    public const string PURCHASE_ORDER_ADDRESS = "1180";
    public const string PURCHASE_ORDERS = "1200";
    public const string CLEARINGHOUSE_FILE = "1090";
    public const string BILL_CODES = "1103";
    public const string ASSIGN_VEHICLES_TO_FMP = "1350";
    public const string SECURITY = "1210";
    public const string CLEAR_CONTROL_LOCKS = "1220";
    public const string ACT_51 = "1260";
    public const string CHANGE_ACT_51_ASSIGNMENTS = "1250";
    /// <summary>
    /// The CHANGE_ names mix three-digit codes (640 to 680) with codes in the 2000s (2015 and
    /// 2019).
    /// </summary>
    public const string CHANGE_EMPLOYEE_NUMBER = "650";
    public const string CHANGE_INVENTORY_CODE = "680";
    public const string CHANGE_EQUIPMENT_CODE = "670";
    public const string CHANGE_FIXED_ASSET_CODE = "660";
    public const string CHANGE_JOURNAL_EFFECTIVE_DATE = "2015";
    public const string CHANGE_ACCOUNT_LEVEL = "640";
    public const string CHANGE_ACCOUNT_NUMBER = "2019";
    public const string BUILD_EQUIPMENT_PARTS_HISTORY = "710";
    public const string COST_OF_ROADS_SPREAD = "1000";
    public const string CREATE_A512_OR_512 = "700";
    public const string CREATE_ACH_FILE = "740";
    public const string CATEGORY_AND_DATE = "790";
    public const string CUSTOMERS = "1104";
    public const string CUSTOMERS_REPORTS = "540";
    public const string DEVICE_MANAGER = "990";
    /// <summary>
    /// Two-digit values such as "52" and "43" sit among three- and four-digit ones. As text, "52"
    /// sorts after "1000" but before "60".
    /// </summary>
    public const string DIRECT_DEPOSIT = "52";
    public const string DOC_SETUP = "60";
    public const string DOCUMENT_MANAGEMENT = "760";
    public const string DOCUMENTS = "780";
    public const string DOCUMENT_PROPERTIES = "800";
    public const string EEO_4_FILE = "1110";
    public const string EMPLOYEES = "43";
    public const string EQUIPMENT_GROUPS = "890";
    public const string EQUIPMENT_MAINTENANCE = "1001";
    public const string EQUIPMENT_REPORTS = "470";
    public const string EXPORT_VENDOR_PAYMENTS = "1300";
    public const string FIXED_ASSETS = "1006";
    public const string FIXED_ASSETS_CALCULATION = "1008";
    public const string FIXED_ASSETS_REPORTS = "480";
    public const string PRINT_BARCODE_LABELS = "1030";
    public const string PRINT_BARCODE_LABELS_FROM_POSTINGS = "1040";
    public const string BARCODE_PRINTERS = "980";
    public const string IMPORT_BARCODE_SCANNER = "860";
    public const string FINANCIALS = "610";
    public const string FINANCIAL_INSTITUTIONS = "840";
    public const string FINANCIAL_STATEMENTS = "560";
    public const string FUNDS = "850";
    public const string MAKE_DEPOSITS = "970";
    public const string UNDO_DEPOSITS = "950";
    public const string IMAGE_MANAGER = "580";
    public const string IMPORT_FUEL_READINGS = "1010";
    public const string INVENTORY = "1011";
    public const string INVENTORY_POST = "1012";
    public const string GENERAL_LEDGER_REPORTS = "1230";
    public const string INVENTORY_REPORTS = "1240";
    public const string INITIALIZE_OVERTIME = "910";
    public const string JOB_TYPES = "20";
    public const string MERS_EXPORT_FILE = "920";
    public const string MESSAGING = "530";
    public const string METER_READINGS = "1320";
    public const string MODULE_DOCUMENTS = "815";
    public const string SCAN_DOCUMENTS = "811";
    public const string ATTACH_EXISTING_DOCS = "810";
    public const string NEW_FIXED_ASSETS_START_DATE = "720";
    /// <summary>
    /// Codes in the 2000s are scattered: 2001, 2010, 2015, 2017, 2018 and 2019 each sit among
    /// unrelated names.
    /// </summary>
    public const string OPEN_JOURNAL_SCREEN = "2001";
    public const string ORGANIZATION = "490";
    public const string MODIFY_HOURS_PER_DAY = "2018";
    public const string HUMAN_RESOURCES_REPORTS = "1150";
    public const string PERSONALIZATION = "520";
    public const string ROAD_NAMES = "1080";
    public const string SELECT_REFERENCE = "770";
    public const string SETTINGS = "460";
    public const string SET_INVENTORY_START_INFORMATION = "570";
    public const string REPAIR_TABLES = "550";
    public const string QUESTIONNAIRE_CALC = "1002";
    public const string RETRO_ACTIVE_SET_EQUIPMENT_RATES = "690";
    public const string SCHEDULE_MAINTENANCE = "1310";
    public const string SSN_VERIFY = "1050";
    /// <summary>
    /// INVOICE_POST is 1101 and PAYMENT_POST is 1100, declared in descending order. 1102 is not
    /// assigned anywhere in this class.
    /// </summary>
    public const string INVOICE_POST = "1101";
    public const string PAYMENT_POST = "1100";
    public const string QUARTERLY_TAX_REPORTS = "1060";
    public const string STATE_TRUNKLINE_BUDGET = "1018";
    public const string STATE_TRUNKLINE_UPDATE = "1019";
    public const string REPORTS_OVERVIEW = "26";
    /// <summary>
    /// REPAIR_CONTROL_TABLES is "61" and FINANCIALS is "610", so a prefix or StartsWith match would
    /// confuse the two; compare whole strings.
    /// </summary>
    public const string REPAIR_CONTROL_TABLES = "61";
    public const string REPAIR_GLPOST_CONTROL_TABLES = "620";
    public const string ZERO_FILL_EMPLOYEE_NUMBERS = "2017";
    public const string SUPERVISORS = "880";
    public const string FORMS_1099 = "630";
    public const string SQUEEZE_JOURNAL_NUMBERS = "730";
    /// <summary>
    /// From here to YEAR_END_PROCEDURES the names run roughly in alphabetical order, while their
    /// values jump around (69, 89, 100, 29, 35 and so on).
    /// </summary>
    public const string APPLY_CREDIT_BALANCES = "69";
    public const string ACCOUNTS = "89";
    public const string ACCOUNTS_PAYABLE_PROCEDURES_CHECKLIST = "100";
    public const string ACCOUNTS_PAYABLE_PROCEDURE_NOTES = "29";
    public const string ACCOUNTS_RECEIVABLE_PROCEDURE_NOTES = "35";
    public const string AUTHORIZATION_ZONES = "870";
    public const string BANK_TYPES = "38";
    public const string BANK_CALCULATION = "49";
    public const string BENEFITS = "1070";
    public const string BUDGET_CALC = "72";
    public const string CALL_LOG = "960";
    public const string CALL_LOG_CONTACTS = "900";
    public const string CALL_LOG_REPORTS = "590";
    public const string CASH_RECEIPTING = "70";
    public const string CORRECTING_ERRORS = "80";
    public const string DEDUCTION_ADDRESS = "42";
    public const string DEDUCTION_TYPES = "39";
    public const string EMPLOYEE_COMPENSATION_PACKAGE = "1270";
    public const string FRINGE_BENEFITS_SPREAD = "1009";
    public const string GENERAL_LEDGER_PROCEDURES_CHECKLIST = "90";
    public const string GENERAL_LEDGER_POST = "21";
    public const string LEGACY_PAYABLES_POST = "31";
    public const string MISCELLANEOUS_HELP_INFORMATION = "73";
    public const string PAY_INVOICES = "32";
    /// <summary>
    /// "10" is a prefix of "100", "1000" and several other codes here, so the same whole-string
    /// rule applies.
    /// </summary>
    public const string PAYABLES_POST = "10";
    public const string PAYABLES_REPORTS = "1280";
    public const string PAYROLL_CALCULATION = "48";
    public const string PAYROLL_CHECKLIST = "110";
    public const string PAYROLL_CYCLE_PROCEDURE_NOTES = "37";
    public const string PAYROLL_DEPARTMENTS = "40";
    public const string PAYROLL_FUND_BREAKDOWN = "99";
    public const string PAYROLL_INFORMATION = "44";
    public const string PAYROLL_POST = "46";
    public const string PAYROLL_REPORTS = "1290";
    public const string PAYROLL_TAX_REPORT_WIZARD = "55";
    public const string PAYROLL_TYPES = "41";
    public const string PAYROLL_YEAR_DATES = "98";
    public const string PERMIT_POST = "1014";
    public const string POST_BALANCES_FORWARD = "25";
    public const string PREVENTIVE_MAINTENANCE = "1330";
    public const string PULL_DOWN_ITEMS = "1022";
    public const string QUICK_START = "11";
    public const string RENUMBER_CHECKS = "33";
    public const string RENUMBER_PAYROLL_CHECKS = "54";
    public const string SOURCE_OF_ENTRY = "19";
    public const string THIRD_PARTY_PAY = "330";
    public const string TOWNSHIPS_BUDGETS = "160";
    public const string UNCALCULATE_BANKS = "51";
    public const string UNCALCULATE_FIXED_ASSETS = "750";
    public const string UNCALCULATE_PAYROLL_DEDUCTIONS = "50";
    public const string UNIMPORT_TIMECARDS = "930";
    public const string UNPAY_INVOICES = "820";
    public const string UPDATE_SCHEDULE_C_RATES = "1340";
    public const string USER_OPTIONS = "510";
    public const string VENDORS = "30";
    public const string VIEW_TIMECARDS = "940";
    public const string VOID_CHECKS = "34";
    public const string W2_FORMS = "58";
    public const string WELCOME = "119";
    public const string GALTEZA_WORKS = "120";
    public const string WHEEL_HOUR_CALCULATION = "1005";
    public const string WORK_ORDERS = "2010";
    public const string YEAR_END_PROCEDURES = "1021";
    /// <summary>
    /// SYSTEM comes after the alphabetical run above. When adding a constant, choose a value not
    /// already used here, because the compiler accepts two constants with the same string.
    /// </summary>
    public const string SYSTEM = "500";
}
