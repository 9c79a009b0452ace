/*
 * Setting IDs, one per member. Only the first seven members and SysInitialInvCodeForDst have
 * explicit numbers; every other member takes one more than the member before it. A member's value
 * therefore depends on its position: SysNumberOfAccountLevelsUsed is 7, OrgName is 8, and the last
 * member, SysAutoChargeAccount, is 153. Prefixes are mixed along the list, so values do not group
 * by prefix.
 */
namespace Galteza.Data.Tables
{
    public enum GaltezaSettingsId
    {
        SysAddCurrentDateToNewApInvoice = 0,
        SysAddVendorNameToNewApInvoice = 1,
        SysEnableDuplicateInvoiceCheck = 2,
        SysPrintMemoOnApCheck = 3,
        SysUsePurchaseOrders = 4,
        SysUseWorkOrders = 5,
        SysUseJobCosting = 6,
        /// <summary>
        /// This is the first implicit value: 6 + 1 = 7. Inserting or removing any member from here
        /// on shifts the value of every later member, so new members belong at the end.
        /// </summary>
        SysNumberOfAccountLevelsUsed,
        OrgName,
        OrgAddressLine1,
        OrgCity,
        OrgState,
        OrgZip,
        OrgMainPhone,
        OrgEmployerIdNumber,
        OrgContactName,
        OrgFax,
        OrgEmail,
        SysSubAccountLevel,
        SysEquipmentLevel,
        SysFundAccountLevel,
        SysFiscalYearStartMonthNumber,
        /// <summary>
        /// The SysAcctN members run in four blocks of eight: Name is 21 + N (SysAcct1Name = 22),
        /// Type is 29 + N, Length is 37 + N, and Default is 45 + N.
        /// </summary>
        SysAcct1Name,
        SysAcct2Name,
        SysAcct3Name,
        SysAcct4Name,
        SysAcct5Name,
        SysAcct6Name,
        SysAcct7Name,
        SysAcct8Name,
        SysAcct1Type,
        SysAcct2Type,
        SysAcct3Type,
        SysAcct4Type,
        SysAcct5Type,
        SysAcct6Type,
        SysAcct7Type,
        SysAcct8Type,
        SysAcct1Length,
        SysAcct2Length,
        SysAcct3Length,
        SysAcct4Length,
        SysAcct5Length,
        SysAcct6Length,
        SysAcct7Length,
        SysAcct8Length,
        SysAcct1Default,
        SysAcct2Default,
        SysAcct3Default,
        SysAcct4Default,
        SysAcct5Default,
        SysAcct6Default,
        SysAcct7Default,
        SysAcct8Default,
        SysFiscalYearStartDate,
        SysDefaultOvertimePrType,
        SysAct51BenefitsPercent,
        SysStateRentalRatesYear,
        SysInvStartDateOverride,
        SysDaysToResetPassword,
        SysMinPasswordChars,
        SysNumberOfLoginAttempts,
        SysEnableQtyValueInventoryCheck,
        /// <summary>
        /// The explicit 63 equals the value this member would get anyway, since
        /// SysEnableQtyValueInventoryCheck above is 62. If a member is added above it, the member
        /// just above also becomes 63, so two members share a value, while members below keep their
        /// numbers.
        /// </summary>
        SysInitialInvCodeForDst = 63,
        UsrUseBoxEditAccountMode,
        UsrUseAccountDelimiter,
        UsrAutoSendCallLogItemEmailAlerts,
        UsrAccountDelimiterChar,
        UsrShowReportParamList,
        UsrAccountSearchMode,
        UsrAccountSearchSpecificSegment,
        UsrDefaultMenuCategory,
        UsrFontSize,
        UsrCurrentTheme,
        UsrCurrentAccentColor,
        UsrDispAppConfirmOnClose,
        UsrDispCancelConfirm,
        UsrDispDeleteConfirm,
        UsrShowGroupTreeOnRpts,
        UsrLastViewedReleaseNotesDate,
        UsrHasNewReleaseNotes,
        /// <summary>
        /// This member sits among Org members with value 81. OrgAddressLine2 below is 95, far from
        /// OrgAddressLine1 at 9, because numbers follow declaration order, not grouping.
        /// </summary>
        SysAct51OverheadPercent,
        OrgLegalName,
        OrgCountry,
        TsOrgIdCode,
        TsHrContact,
        TsHrContactEmail,
        TsHrContactPhone,
        TsStdPolicyNumber,
        TsStdPlan,
        TsStdProduct,
        TsLtdPlan,
        TsLtdPolicy,
        TsLtdProduct,
        TsExcludedPrTypes,
        OrgAddressLine2,
        OrgContactTitle,
        SysProductId,
        SysGaltezaWorksEnabled,
        SysBarcodePrinterEnabled,
        TsReportingGroupOne,
        TsReportingGroupTwo,
        TsReportingGroupThree,
        TsReportingGroupFour,
        TsReportingGroupFive,
        TsReportingGroupSix,
        TsReportingGroupSeven,
        TsReportingGroupEight,
        TsReportingGroupNine,
        ApiSmartyStreetsAuthId,
        ApiSmartyStreetsAuthToken,
        UsrShowActiveAccountsOnly,
        TsGlobalDepartmentCode,
        TsGlobalDepartmentName,
        OrgCountyName,
        OrgFunctionCode,
        OrgEeoControlNumber,
        SysEnableActiveDirectorySingleSignOn,
        UsrUseOnlineHelpOnly,
        SysUpdateBankHistOnCommit,
        UsrEmailProfileForCallLog,
        UsrEmailProfileForExportPaystubs,
        SysProductAddon,
        SysArInvoiceMemo,
        SysEnableAuthorizationZones,
        SysNegativeInventoryWarning,
        SysIncludeTimecardInZones,
        SysMyWorkShowW2,
        SysMyWorkMaxW2Year,
        SysMyWorkShowPayStub,
        SysMyWorkShowW4,
        SysMyWorkSubmitW4,
        OrgStateIdNumber,
        SysMyWorkAllowPartialImport,
        SysFactorEquipmentIncentiveRate,
        UsrScannerSettings,
        SysPOApproveLimit,
        SysPOApprove,
        SysPoLayout,
        SysPoGridStyle,
        SysGaltezaDocumentsEnabled,
        SysAllowNegativeInventoryAmounts,
        SysStartWorkWeekDay,
        UsrEmailProfileForExportVendorPayments,
        UsrShowInactiveItems,
        SysLastReconciliationDate,
        SysReconciliationEnabled,
        FleetManagementApiToken,
        UsrShowSearchWindowOnOpen,
        UsrEmployeeEventsSettings,
        SysClosedWorkOrderDays,
        SysAllowNonSequentialJournals,
        SysRetainagePayableAccountId,
        /// <summary>
        /// This is the highest value, 153; a member added after it gets 154.
        /// </summary>
        SysAutoChargeAccount,
    }
}
