/*
 * Builds one election worker's quarterly tax record with quarter-to-date and year-to-date wages
 * and taxes, and builds one liability row per paycheck for a list of employees.
 * CreateElectionWorkerWageRecord reads the employee's quarter and year PrTaxData and fills a new
 * row from _calculatedQtrRecordsTable. It leaves federal, FICA and Medicare wages at zero unless
 * the year's earnings reach the passed wage bases, zeroes wages for tax kinds the employee has no
 * deduction for, then clamps negatives to zero. CreateLiabilityByDay turns each payroll group of
 * each matched employee into a DatedAmount dated by its check date. Both read the shared
 * _deductionTypes table and take year and quarter from SelectedQtrYearToCalculate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Microsoft.Data.SqlClient;
using Galteza.Data;
using Galteza.Data.CustomData;
using Galteza.Data.Tables;
using WelraBex.Common;
using Syncfusion.XlsIO;
using WahooORM;

namespace WelraBex.Modules.Payroll;

public partial class QuarterlyTaxFormsViewModel : GaltezaBaseViewModel
{
    /// <summary>
    /// Fills every QTD and YTD field of one calculated record in a fixed order: raw amounts first,
    /// then zeroing by deduction assignment, then clamping. If either wage-base parameter is null,
    /// its &gt;= tests below are false, so those wages and taxes end up zero.
    /// </summary>
    void CreateElectionWorkerWageRecord(TaxEmployee qtrTaxWage, PrFile employee, PrTaxData qtrTaxData, PrTaxData yrTaxData, decimal? electionWorkerFedWageBase,
        decimal? electionWorkerFicaWageBase)
    {
        // Matched case-insensitively by EmpNbr. With no yearly row, year earnings count as 0, so
        // they fall below any positive base and the gated wages become zero.
        var yearlyEmployeeEarnings =
            yrTaxData.EmployeeTaxableEarnings.FirstOrDefault(fd =>
                fd.EmpNbr.Equals(employee.EmpNbr, System.StringComparison.OrdinalIgnoreCase));
        // Tips are summed over the employee's payroll groups; a null group list counts as 0.
        var qtrElectWorkerTips = qtrTaxWage.EarningsByPayroll?.Sum(s => s.SocSecTips) ?? 0;
        var yearlyElectWorkerTips = yearlyEmployeeEarnings?.EarningsByPayroll?.Sum(s => s.SocSecTips) ?? 0;
        // Year earnings minus quarter earnings is what was earned before this quarter. If that
        // stays under the base, the whole year's earnings go into this quarter; otherwise only the
        // quarter's. Example with a base of 2000: year 2500 and quarter 1000 give 1500 < 2000, so
        // 2500; year 5000 and quarter 1000 give 4000, so 1000.
        var qtrElectWorkerWages = (yearlyEmployeeEarnings?.TotEarnings ?? 0) - qtrTaxWage.TotEarnings < _electionWorkerFedWageBase ?
            yearlyEmployeeEarnings?.TotEarnings ?? 0 : qtrTaxWage.TotEarnings;
        // Same choice as above, but tested against the FICA wage base field.
        var qtrElectWorkerFicaWages = (yearlyEmployeeEarnings?.TotEarnings ?? 0) - qtrTaxWage.TotEarnings < _electionWorkerFicaWageBase
            ? yearlyEmployeeEarnings?.TotEarnings ?? 0
            : qtrTaxWage.TotEarnings;
        // Tips follow the FICA choice so the tips taken out of FICA wages cover the same span as
        // those wages.
        var qtrElectWorkerTipsWages = (yearlyEmployeeEarnings?.TotEarnings ?? 0) - qtrTaxWage.TotEarnings < _electionWorkerFicaWageBase ?
            yearlyElectWorkerTips : qtrElectWorkerTips;
        // Quarterly deduction totals for the employee. When none match, the tax fields below
        // become null or 0, depending on whether a ?? default is applied.
        var electionEmployeeQtrDeductionTotal = qtrTaxData.DeductionTotals.FirstOrDefault(fd =>
            fd.EmpNbr.Equals(employee.EmpNbr, System.StringComparison.OrdinalIgnoreCase));

        var calculatedTaxRecord = _calculatedQtrRecordsTable.NewRow(true);
        calculatedTaxRecord.EmpNbr = employee.EmpNbr;
        calculatedTaxRecord.SSN = employee.SSN.FixSsn();
        calculatedTaxRecord.SickPay = false;
        calculatedTaxRecord.EmpType = employee.Type ?? string.Empty;
        calculatedTaxRecord.FirstName = employee.FirstName;
        calculatedTaxRecord.LastName = employee.LastName;
        calculatedTaxRecord.MI = employee.MI ?? string.Empty;
        calculatedTaxRecord.Addr1 = employee.Address1;
        calculatedTaxRecord.Addr2 = employee.Address2;
        calculatedTaxRecord.City = employee.City;
        calculatedTaxRecord.State = employee.State;
        calculatedTaxRecord.Zip = employee.ZipCode;
        calculatedTaxRecord.IsElectionWorker = true;

        // With no quarter selected, year and quarter are stored as 0.
        calculatedTaxRecord.PRYear = SelectedQtrYearToCalculate?.PrYear ?? 0;
        calculatedTaxRecord.PRQtr = SelectedQtrYearToCalculate?.PrQuarter ?? 0;
        calculatedTaxRecord.QTDGrossWages = qtrTaxWage.TotEarnings;
        calculatedTaxRecord.QTDBenefitWages = 0;
        calculatedTaxRecord.QTDNonTaxWages = qtrTaxData.EmployeeNonTaxableEarnings.FirstOrDefault(fd =>
            fd.EmpNbr.Equals(employee.EmpNbr, System.StringComparison.OrdinalIgnoreCase))?.TotEarnings ?? 0;
        // Federal wages count only once the year's earnings reach the federal base; below it the
        // quarter reports 0.
        if ((yearlyEmployeeEarnings?.TotEarnings ?? 0) >= electionWorkerFedWageBase)
            calculatedTaxRecord.QTDFedWages = qtrElectWorkerWages;
        else
            calculatedTaxRecord.QTDFedWages = 0;
        if ((yearlyEmployeeEarnings?.TotEarnings ?? 0) >= electionWorkerFicaWageBase)
        {
            // FICA wages leave out tips, which go in their own field, while Medicare wages keep
            // them. Example: FICA-span wages 1000 and tips 200 give FICA 800, tips 200 and
            // Medicare 1000.
            calculatedTaxRecord.QTDFicaWages = qtrElectWorkerFicaWages - qtrElectWorkerTipsWages;
            calculatedTaxRecord.QTDTipsWages = qtrElectWorkerTipsWages;
            calculatedTaxRecord.QTDMedWages = qtrElectWorkerFicaWages;
            calculatedTaxRecord.QTDFicaTax = electionEmployeeQtrDeductionTotal?.Fica;
            calculatedTaxRecord.QTDMedTax = electionEmployeeQtrDeductionTotal?.Medicare;
        }
        else
        {
            calculatedTaxRecord.QTDFicaWages = 0;
            calculatedTaxRecord.QTDTipsWages = 0;
            calculatedTaxRecord.QTDMedWages = 0;
            // In the other branch, QTDAdditionalMedWages is set later, inside the YTD Medicare
            // block.
            calculatedTaxRecord.QTDAdditionalMedWages = 0;
            calculatedTaxRecord.QTDFicaTax = 0;
            calculatedTaxRecord.QTDMedTax = 0;
        }
        // Exempt and dependent-care totals are added together; the Medicare-exempt field gets the
        // same sum.
        calculatedTaxRecord.QTDExemptTax = (electionEmployeeQtrDeductionTotal?.Exempt ?? 0) + (electionEmployeeQtrDeductionTotal?.DependentCare ?? 0);
        calculatedTaxRecord.QTDMedExemptTax = (electionEmployeeQtrDeductionTotal?.Exempt ?? 0) + (electionEmployeeQtrDeductionTotal?.DependentCare ?? 0);
        calculatedTaxRecord.QTDDeferredTax = electionEmployeeQtrDeductionTotal?.Deferred ?? 0;
        calculatedTaxRecord.QTDFedTax = electionEmployeeQtrDeductionTotal?.FedWithhold;
        // Only the first state and local slots carry amounts. They copy federal wages at this
        // point, so the later zeroing of federal wages does not reach them.
        calculatedTaxRecord.QTDState1WagesTips = calculatedTaxRecord.QTDFedWages;
        calculatedTaxRecord.QTDState2WagesTips = 0;
        calculatedTaxRecord.QTDState3WagesTips = 0;
        calculatedTaxRecord.QTDState1IncomeTax = electionEmployeeQtrDeductionTotal?.StateWithhold;
        calculatedTaxRecord.QTDState2IncomeTax = 0;
        calculatedTaxRecord.QTDState3IncomeTax = 0;
        calculatedTaxRecord.QTDLocal1WagesTips = calculatedTaxRecord.QTDFedWages;
        calculatedTaxRecord.QTDLocal2WagesTips = 0;
        calculatedTaxRecord.QTDLocal3WagesTips = 0;
        calculatedTaxRecord.QTDLocal1IncomeTax = electionEmployeeQtrDeductionTotal?.LocalWithhold;
        calculatedTaxRecord.QTDLocal2IncomeTax = 0;
        calculatedTaxRecord.QTDLocal3IncomeTaX = 0;

        // The yearly deduction totals feed the YTD tax fields the same way the quarterly totals
        // fed the QTD ones.
        var electionEmployeeYrDeductionTotal = yrTaxData.DeductionTotals.FirstOrDefault(fd =>
            fd.EmpNbr.Equals(employee.EmpNbr, System.StringComparison.OrdinalIgnoreCase));

        calculatedTaxRecord.YTDGrossWages = yearlyEmployeeEarnings?.TotEarnings;
        calculatedTaxRecord.YTDBenefitWages = 0;
        calculatedTaxRecord.YTDNonTaxWages = yrTaxData.EmployeeNonTaxableEarnings.FirstOrDefault(fd =>
            fd.EmpNbr.Equals(employee.EmpNbr, System.StringComparison.OrdinalIgnoreCase))?.TotEarnings ?? 0;
        if ((yearlyEmployeeEarnings?.TotEarnings ?? 0) >= electionWorkerFedWageBase)
            calculatedTaxRecord.YTDFedWages = yearlyEmployeeEarnings?.TotEarnings;
        else
            calculatedTaxRecord.YTDFedWages = 0;
        if ((yearlyEmployeeEarnings?.TotEarnings ?? 0) >= electionWorkerFicaWageBase)
        {
            // If the yearly earnings row is missing, this subtraction yields null.
            calculatedTaxRecord.YTDFicaWages = (yearlyEmployeeEarnings?.TotEarnings - yearlyElectWorkerTips);
            calculatedTaxRecord.YTDTipsWages = yearlyElectWorkerTips;
            calculatedTaxRecord.YTDMedWages = yearlyEmployeeEarnings?.TotEarnings;
            // Additional Medicare wages are the year's Medicare wages above
            // _additionalMedWageBase. Example with a base of 100: YTD 130 gives 30 over. A quarter
            // with 50 Medicare wages is then capped at 30, and one with 20 keeps 20.
            calculatedTaxRecord.YTDAdditionalMedWages = calculatedTaxRecord.YTDMedWages - _additionalMedWageBase;
            if (calculatedTaxRecord.YTDAdditionalMedWages > 0)
            {
                if (calculatedTaxRecord.QTDMedWages <= calculatedTaxRecord.YTDAdditionalMedWages)
                    calculatedTaxRecord.QTDAdditionalMedWages = calculatedTaxRecord.QTDMedWages;
                else
                    calculatedTaxRecord.QTDAdditionalMedWages = calculatedTaxRecord.YTDAdditionalMedWages;
            }
            else
            {
                // At or below the base, both additional fields are zero.
                calculatedTaxRecord.QTDAdditionalMedWages = 0;
                calculatedTaxRecord.YTDAdditionalMedWages = 0;
            }
            calculatedTaxRecord.YTDFicaTax = electionEmployeeYrDeductionTotal?.Fica;
            calculatedTaxRecord.YTDMedTax = electionEmployeeYrDeductionTotal?.Medicare;
        }
        else
        {
            calculatedTaxRecord.YTDFicaWages = 0;
            calculatedTaxRecord.YTDTipsWages = 0;
            calculatedTaxRecord.YTDMedWages = 0;
            calculatedTaxRecord.YTDAdditionalMedWages = 0;
            calculatedTaxRecord.YTDFicaTax = 0;
            calculatedTaxRecord.YTDMedTax = 0;
        }
        calculatedTaxRecord.YTDExemptTax = (electionEmployeeYrDeductionTotal?.Exempt ?? 0) + (electionEmployeeYrDeductionTotal?.DependentCare ?? 0);
        calculatedTaxRecord.YTDMedExemptTax = (electionEmployeeYrDeductionTotal?.Exempt ?? 0) + (electionEmployeeYrDeductionTotal?.DependentCare ?? 0);
        calculatedTaxRecord.YTDDeferredTax = electionEmployeeYrDeductionTotal?.Deferred;
        calculatedTaxRecord.YTDFedTax = electionEmployeeYrDeductionTotal?.FedWithhold;
        calculatedTaxRecord.YTDState1WagesTips = calculatedTaxRecord.YTDFedWages;
        calculatedTaxRecord.YTDState2WagesTips = 0;
        calculatedTaxRecord.YTDState3WagesTips = 0;
        calculatedTaxRecord.YTDState1IncomeTax = electionEmployeeYrDeductionTotal?.StateWithhold;
        calculatedTaxRecord.YTDState2IncomeTax = 0;
        calculatedTaxRecord.YTDState3IncomeTax = 0;
        calculatedTaxRecord.YTDLocal1WagesTips = calculatedTaxRecord.YTDFedWages;
        calculatedTaxRecord.YTDLocal2WagesTips = 0;
        calculatedTaxRecord.YTDLocal3WagesTips = 0;
        calculatedTaxRecord.YTDLocal1IncomeTax = electionEmployeeYrDeductionTotal?.LocalWithhold;
        calculatedTaxRecord.YTDLocal2IncomeTax = 0;
        calculatedTaxRecord.YTDLocal3IncomeTaX = 0;

        // These are the employee's deduction assignments. Below, a wage kind keeps its amounts
        // only if one of those assignments has a matching deduction type.
        var empdeds = _employeeDeds.Rows.Where(lb =>
            lb.EmpNbr.Equals(employee.EmpNbr, System.StringComparison.OrdinalIgnoreCase)).ToList();

        // Without a federal-withholding type assigned, federal wages are zeroed for both periods.
        var fedWageTypes = _deductionTypes.Rows.Where(t2 => empdeds.Any(t1 => t2.DedCode.Equals(t1.DedCode))).Where(wh => wh.CalcType == DeductionTypes.Fit).ToList();
        if (fedWageTypes.Count == 0)
        {
            calculatedTaxRecord.QTDFedWages = 0;
            calculatedTaxRecord.YTDFedWages = 0;
        }

        var ficaWageTypes = _deductionTypes.Rows.Where(t2 => empdeds.Any(t1 => t2.DedCode.Equals(t1.DedCode))).Where(wh => wh.CalcType == DeductionTypes.Ss).ToList();
        if (ficaWageTypes.Count == 0)
        {
            calculatedTaxRecord.QTDFicaWages = 0;
            calculatedTaxRecord.YTDFicaWages = 0;
        }

        // Without a Medicare type assigned, the additional Medicare wages go to zero as well.
        var medWageTypes = _deductionTypes.Rows.Where(t2 => empdeds.Any(t1 => t2.DedCode.Equals(t1.DedCode))).Where(wh => wh.CalcType == DeductionTypes.Med).ToList();
        if (medWageTypes.Count == 0)
        {
            calculatedTaxRecord.QTDMedWages = 0;
            calculatedTaxRecord.QTDAdditionalMedWages = 0;
            calculatedTaxRecord.YTDMedWages = 0;
            calculatedTaxRecord.YTDAdditionalMedWages = 0;
        }

        // Clamps negative results, such as tips exceeding earnings, to zero. Null values compare
        // false and stay null.
        if (calculatedTaxRecord.QTDFedWages < 0)
            calculatedTaxRecord.QTDFedWages = 0;
        if (calculatedTaxRecord.YTDFedWages < 0)
            calculatedTaxRecord.YTDFedWages = 0;
        if (calculatedTaxRecord.QTDFicaWages < 0)
            calculatedTaxRecord.QTDFicaWages = 0;
        if (calculatedTaxRecord.YTDFicaWages < 0)
            calculatedTaxRecord.YTDFicaWages = 0;
        if (calculatedTaxRecord.QTDMedWages < 0)
            calculatedTaxRecord.QTDMedWages = 0;
        if (calculatedTaxRecord.YTDMedWages < 0)
            calculatedTaxRecord.YTDMedWages = 0;
        if (calculatedTaxRecord.QTDAdditionalMedWages < 0)
            calculatedTaxRecord.QTDAdditionalMedWages = 0;
        if (calculatedTaxRecord.YTDAdditionalMedWages < 0)
            calculatedTaxRecord.YTDAdditionalMedWages = 0;
    }

    /// <summary>
    /// Builds the liability rows for the quarter from the per-payroll data of each employee in
    /// matchEmps. An employee contributes nothing without a calc record and quarterly payroll
    /// groups.
    /// </summary>
    async Task<SynchronizedObservableCollection<DatedAmount>> CreateLiabilityByDay(
        PrTaxData qtrTaxData, List<string> matchEmps, List<PRTAX> calcRecords, DateTime quarterStartDate, DateTime yearStartDate)
    {
        var liabilityRows = new SynchronizedObservableCollection<DatedAmount>();
        // Each occurrence is processed, so an EmpNbr listed twice yields its rows twice.
        foreach (var emp in matchEmps)
        {
            // Only the first calc record with this EmpNbr is used.
            var currentEmpCalcRecord = calcRecords.FirstOrDefault(fd => fd.EmpNbr.Equals(emp, System.StringComparison.OrdinalIgnoreCase));
            if (currentEmpCalcRecord == null)
                continue;
            // Payroll groups come from the quarter's taxable earnings; an employee without them is
            // skipped.
            var earnRec = qtrTaxData.EmployeeTaxableEarnings.FirstOrDefault(fd => fd.EmpNbr.Equals(emp, System.StringComparison.OrdinalIgnoreCase));
            if (earnRec?.EarningsByPayroll == null)
                continue;
            foreach (var earnPrTaxGroup in earnRec.EarningsByPayroll)
            {
                if (earnPrTaxGroup.PrTaxData == null)
                    continue;
                var localWithholdAmt = 0M;
                var emps401KSSAmt = 0M;
                var emps125AmexAmount = 0m;
                var debtsRepayYtd = 0m;
                // Only the first state-tax deduction on the check is taken.
                var stateWHold = earnPrTaxGroup.PrTaxData?.Deductions.FirstOrDefault(f =>
                    f.EmpNbr.Equals(currentEmpCalcRecord.EmpNbr, System.StringComparison.OrdinalIgnoreCase) && f.CalcType == CalcTypes.ctStateTax);
                var localWithhold =
                    earnPrTaxGroup.PrTaxData?.Deductions.FirstOrDefault(f =>
                        f.EmpNbr.Equals(currentEmpCalcRecord.EmpNbr, System.StringComparison.OrdinalIgnoreCase) && f.CalcType == CalcTypes.ctLocalTax);
                // Only the first local-tax deduction is taken, and it counts only when its DedCode
                // exists in _deductionTypes, compared case-insensitively.
                if (localWithhold != null)
                {
                    var localDed = _deductionTypes.Rows.FirstOrDefault(fd =>
                        fd.DedCode.Equals(localWithhold.DedCode, System.StringComparison.OrdinalIgnoreCase));
                    if (localDed!=null)
                        localWithholdAmt += localWithhold.DedAmt;
                }
                
                var liabilityRow = new DatedAmount();
                // The check date is rebuilt from its string form using the current culture. Text
                // that cannot be parsed throws FormatException.
                liabilityRow.ListKey = DateTime.Parse($"{earnPrTaxGroup.ChkDate}");
                liabilityRow.PrYear = SelectedQtrYearToCalculate?.PrYear ?? 0;
                liabilityRow.PrQtr = SelectedQtrYearToCalculate?.PrQuarter ?? 0;
                // Federal withholding takes just the first matching deduction, whereas FicaTax
                // sums every matching one.
                var fedWithhold = earnPrTaxGroup.PrTaxData?.Deductions.FirstOrDefault(f =>
                    f.EmpNbr.Equals(currentEmpCalcRecord.EmpNbr, System.StringComparison.OrdinalIgnoreCase) && f.CalcType == DeductionTypes.Fit);
                liabilityRow.EmpNbr = currentEmpCalcRecord.EmpNbr;
                liabilityRow.LastName = currentEmpCalcRecord.LastName;
                liabilityRow.FirstName = currentEmpCalcRecord.FirstName;
                // Month1Amt starts from the employee's federal withholding (calc type 1) on this
                // payroll. This payroll's FICA tax (calc type 2) is then added to it.
                liabilityRow.Month1Amt = fedWithhold?.DedAmt ?? 0;
                liabilityRow.ElectionWorker = true;
                liabilityRow.FicaTax = earnPrTaxGroup.PrTaxData.Deductions.Where(f =>
                    f.EmpNbr.Equals(currentEmpCalcRecord.EmpNbr, System.StringComparison.OrdinalIgnoreCase) && f.CalcType == DeductionTypes.Ss).Sum(f => f.DedAmt);
                liabilityRow.Month1Amt += liabilityRow.FicaTax;
                // FicaTax ends up as this payroll's FICA tax plus Medicare tax (calc type 18).
                // Month1Amt took only the FICA part before this line.
                liabilityRow.FicaTax += earnPrTaxGroup.PrTaxData.Deductions.Where(f =>
                    f.EmpNbr.Equals(currentEmpCalcRecord.EmpNbr, System.StringComparison.OrdinalIgnoreCase) && f.CalcType == DeductionTypes.Med).Sum(f => f.DedAmt);
                liabilityRow.StateWithhold = stateWHold?.DedAmt ?? 0;
                liabilityRow.LocalWithhold = localWithholdAmt;

                // This employee's deductions on this check feed DaAmount below.
                var deds = earnPrTaxGroup.PrTaxData.Deductions.Where(fd =>
                    fd.EmpNbr.Equals(emp, System.StringComparison.OrdinalIgnoreCase)).ToList();
                var ee401KTypes = _deductionTypes.Rows.Where(fd =>
                        fd.Is401K && !string.IsNullOrWhiteSpace(fd.CompEeExpenseType))
                    .Where(t2 => deds.Any(t1 => t2.DedCode.Equals(t1.DedCode)))
                    .ToList();
                var sec125Types = _deductionTypes.Rows.Where(fd=>
                    fd.IsSec125 && !string.IsNullOrWhiteSpace(fd.CompEeExpenseType))
                    .Where(t2 => deds.Any(t1 => t2.DedCode.Equals(t1.DedCode)))
                    .ToList();
                if (ee401KTypes.Count > 0)
                {
                    emps401KSSAmt += deds.Where(fd =>
                            ee401KTypes.Any(nb => nb.DedCode.Equals(fd.DedCode, System.StringComparison.OrdinalIgnoreCase)))
                        .Sum(ls => ls.DedAmt);
                }
                if (sec125Types.Count > 0)
                {
                    emps125AmexAmount += deds.Where(fd =>
                            sec125Types.Any(wk => wk.DedCode.Equals(fd.DedCode, System.StringComparison.OrdinalIgnoreCase)))
                        .Sum(ls => ls.DedAmt);
                }

                debtsRepayYtd = earnPrTaxGroup.PrTaxData.DebtRepay?.Sum(param => param.DedAmt) ?? 0;

                var ficaLeanTypes = _deductionTypes.Rows.Where(fd =>
                        fd.IsSecFicaLean && !string.IsNullOrWhiteSpace(fd.CompEeExpenseType))
                    .Where(t2 => deds.Any(t1 => t2.DedCode.Equals(t1.DedCode)))
                    .ToList();
                if (ficaLeanTypes.Count > 0)
                {
                    debtsRepayYtd += earnPrTaxGroup.PrTaxData.DebtRepay?.Sum(ls => ls.DedAmt) ??
                                      0;
                    var hasCalcType28Deduction =
                        earnPrTaxGroup.PrTaxData.Deductions.Any(fd => _deductionTypes.Rows.Any(ld =>
                            fd.DedCode.Equals(ld.DedCode) && (ld.CalcType ?? 0) == 28));
                    if (hasCalcType28Deduction)
                        debtsRepayYtd = 0;
                }

                // Amount is the check's current gross pay.
                liabilityRow.Amount = earnPrTaxGroup.TotCurrGrossPay ;
                
                // SSandMed carries this paycheck's social-security wages: its gross pay less its
                // social security tips, as the quarter's FICA wages leave tips out.
                liabilityRow.SSandMed = earnPrTaxGroup.TotCurrGrossPay - earnPrTaxGroup.SocSecTips;
                liabilityRow.EIC = 0;
                // The day's liability is dated by the check date and holds this check's federal
                // income tax withheld (calc type 1) plus its FICA and Medicare tax (2 and 18) with
                // the employer's matching share, which is what CalculateQtrAsync sums by DaAmount.
                liabilityRow.DaDate = liabilityRow.ListKey;
                // Example: Fit 100, Ss 62 and Med 14.5 give 100 + (62 + 14.5) × 2 = 253.
                liabilityRow.DaAmount = deds.Where(d => d.CalcType == DeductionTypes.Fit).Sum(d => d.DedAmt) + deds.Where(d => d.CalcType is DeductionTypes.Ss or DeductionTypes.Med).Sum(d => d.DedAmt) * 2;
                // A check is kept only when gross pay, SS wages or Month1Amt is positive; DaAmount
                // alone does not keep it.
                if (liabilityRow.Amount > 0 || liabilityRow.SSandMed > 0 || liabilityRow.Month1Amt > 0)
                    liabilityRows.Add(liabilityRow);
                
            }
        }

        // One row per kept check, across all matched employees.
        return liabilityRows;
    }
}
