/*
 * Fills the shared menu dispatch map with the payroll module's entries. Each menu ID gets a window
 * target named through nameof, so renaming a window class keeps its entry in step. Most entries
 * pass only the window name, and the two address entries also pass a factory for the window's
 * argument. Several windows serve IDs whose names differ from theirs, so the mapping, not the
 * name, decides what opens.
 */
using Galteza.Data.Tables;
using WelraBex.Modules.Payroll;

namespace WelraBex.Common;

public static partial class MenuDispatchMap
{
    /// <summary>
    /// The payroll entries of the main menu (MENU MAP, Payroll 29).
    /// </summary>
    static partial void AddPayroll(Dictionary<MenuId, MenuTarget> map)
    {
        // Assigning through the indexer replaces an existing target for the same ID rather than
        // throwing, so the last assignment wins.
        map[MenuId.PayrollInformation] = Window(nameof(PayrollInformationWindow));
        map[MenuId.SetupBankTypes] = Window(nameof(BankTypesWindow));
        map[MenuId.SetupPayrollTypes] = Window(nameof(PayTypesWindow));
        map[MenuId.SetupDeductionTypes] = Window(nameof(DeductionsWindow));
        map[MenuId.SetupPayrollYearDates] = Window(nameof(PayrollYearStartDatesWindow));
        map[MenuId.PayrollFundBreakdown] = Window(nameof(FundBreakdownWindow));
        map[MenuId.RenumberPayrollChecks] = Window(nameof(RenumberPrChecksWindow));
        map[MenuId.UncalculateBanks] = Window(nameof(UncalculateBanksWindow));
        map[MenuId.UncalculatePayrollDeductions] = Window(nameof(UncalculatePayrollWindow));
        map[MenuId.ExportPaystubs] = Window(nameof(PayStubExportWindow));
        map[MenuId.SetupPrDeptTypes] = Window(nameof(DepartmentsWindow));
        map[MenuId.ViewCurrentEmpEvents] = Window(nameof(EmployeeEventsWindow));
        map[MenuId.TimecardTemplates] = Window(nameof(TemplateWindow));
        map[MenuId.ViewTimeClockActivity] = Window(nameof(TimeClockInfoWindow));
        map[MenuId.PayrollBankCalculation] = Window(nameof(BankCalculationWindow));
        map[MenuId.PayrollDirectDeposit] = Window(nameof(DirectDepositWindow));
        map[MenuId.ChangeEmployeeNumber] = Window(nameof(ChangeEmployeeNumberWindow));
        map[MenuId.ZeroFillEmployeeNumbers] = Window(nameof(ZeroFillEmployeeNumbersWindow));
        map[MenuId.ChangeHoursPerDay] = Window(nameof(ChangeHoursPerDayWindow));
        map[MenuId.InitializeOvertime] = Window(nameof(InitializeOvertimeWindow));
        map[MenuId.ThirdPartyPay] = Window(nameof(ThirdPartySickPayWindow));
        map[MenuId.SetupBenefits] = Window(nameof(BenefitsWindow));
        map[MenuId.CreateMersExportFile] = Window(nameof(MersExportWindow));
        map[MenuId.UnimportTimeCards] = Window(nameof(UnimportTimecardWindow));
        map[MenuId.TimeCardPermissionsMyWork] = Window(nameof(TimeCardPermissionsWindow));
        map[MenuId.MissionSquareExport] = Window(nameof(MissionSquareExportWindow));
        map[MenuId.ViewMyWork] = Window(nameof(ViewTimecardsWindow));
        map[MenuId.AuthorizationZones] = Window(nameof(AuthorizationZonesWindow));
        map[MenuId.EquipmentGroups] = Window(nameof(EquipmentGroupsWindow));
        map[MenuId.SSNVS] = Window(nameof(SSNVSWindow));
        map[MenuId.Supervisors] = Window(nameof(SupervisorsWindow));
        map[MenuId.PayrollAdjustments] = Window(nameof(PayrollAdjustmentsWindow));
        map[MenuId.W2TaxCalcWizard] = Window(nameof(W2FormsWindow));
        // Employee pay info opens the compensation package window, whose save writes the
        // employee's banks, benefits and deductions together.
        map[MenuId.EmployeePayInfo] = Window(nameof(EmpCompPackageWindow));
        // Both address entries open the same window and differ only in the tuple their factory
        // returns: first item 0 here and 1 for the inventory entry, second item -1 in both. The
        // lambda ignores its argument.
        map[MenuId.AddressMaintenance] = Window(nameof(AddressWindow), _ => new Tuple<int, int>(0, -1));
        map[MenuId.InventoryAddress] = Window(nameof(AddressWindow), _ => new Tuple<int, int>(1, -1));
        map[MenuId.PayrollTaxReportWizard] = Window(nameof(QuarterlyTaxFormsWindow));
        // A new payroll entry takes one more assignment here, with its window named through
        // nameof.
        map[MenuId.ImportMyWork] = Window(nameof(ImportMyWorkWindow));
    }
}
