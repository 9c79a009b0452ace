/*
 * Builds one quarterly wage record per employee for the quarterly tax forms. Quarter figures come
 * from qtrTaxWage and qtrTaxData, and year-to-date figures from yrTaxData; every lookup matches
 * EmpNbr ignoring case. Additional Medicare wages are derived from _additionalMedWageBase. Wage
 * columns are then zeroed for any tax the employee has no matching deduction type for, and
 * negative wages are clamped to zero. The caller must have loaded _employeeDeds, _deductionTypes,
 * _additionalMedWageBase and SelectedQtrYearToCalculate beforehand.
 */
using System;
using System.Linq;
using CommunityToolkit.Mvvm.Input;
using Galteza.Data;
using Galteza.Data.CustomData;
using Galteza.Data.Tables;
using WelraBex.Common;
using Syncfusion.XlsIO;
using WahooORM;

namespace WelraBex.Modules.Payroll
{
    public partial class QuarterlyTaxFormsViewModel : GaltezaBaseViewModel
    {
        /// <summary>
        /// Fills a row from _calculatedQtrRecordsTable for one employee. A missing lookup gives 0
        /// for summed and exempt amounts, but leaves withholding columns null.
        /// </summary>
        private void CreateEmployeeWageRecord(TaxEmployee qtrTaxWage, PrFile employee, PrTaxData qtrTaxData,
            PrTaxData yrTaxData)
        {
            // Tips and benefits are summed over the quarter's per-payroll earnings, and a null
            // EarningsByPayroll collection counts as 0.
            var sstips = qtrTaxWage.EarningsByPayroll?.Sum(s => s.SocSecTips) ?? 0.00M;
            var alloctips = qtrTaxWage.EarningsByPayroll?.Sum(s => s.AllocTips) ?? 0.00M;
            var benefits = qtrTaxWage.EarningsByPayroll?.Sum(s => s.Benefits) ?? 0.00M;

            var row = _calculatedQtrRecordsTable.NewRow(true);
            row.EmpNbr = employee.EmpNbr;
            row.SSN = employee.SSN.FixSsn();
            row.SickPay = false;
            row.EmpType = employee.Type ?? string.Empty;
            row.FirstName = employee.FirstName;
            row.LastName = employee.LastName;
            row.MI = employee.MI ?? string.Empty;
            row.Addr1 = employee.Address1;
            row.Addr2 = employee.Address2;
            row.City = employee.City;
            row.State = employee.State;
            row.Zip = employee.ZipCode;
            row.IsElectionWorker = false;
            // With no quarter selected, the row is stamped with year 0 and quarter 0.
            row.PRYear = SelectedQtrYearToCalculate?.PrYear ?? 0;
            row.PRQtr = SelectedQtrYearToCalculate?.PrQuarter ?? 0;
            row.QTDGrossWages = qtrTaxWage.TotEarnings;
            // Non-taxable earnings come from a separate list from the taxable ones, so an employee
            // with no non-taxable entry gets 0.
            row.QTDNonTaxWages = qtrTaxData.EmployeeNonTaxableEarnings
                                     .FirstOrDefault(fd => fd.EmpNbr.Equals(employee.EmpNbr,
                                         StringComparison.OrdinalIgnoreCase))
                                     ?.TotEarnings ??
                                 0.00M;
            row.QTDFedWages = qtrTaxWage.TotEarnings;
            // Social security tips are taken out of FICA wages and reported on their own, e.g.
            // 5000 total with 300 tips gives 4700 FICA wages and 300 tip wages.
            row.QTDFicaWages = qtrTaxWage.TotEarnings - sstips;
            row.QTDTipsWages = sstips;
            row.QTDMedWages = qtrTaxWage.TotEarnings;
            row.QTDBenefitWages = benefits;
            var qtotals = qtrTaxData.DeductionTotals.FirstOrDefault(fd => fd.EmpNbr.Equals(employee.EmpNbr, StringComparison.OrdinalIgnoreCase));
            // Exempt amounts are exempt deductions plus dependent care plus allocated tips, and
            // the same sum is used for the Medicare exemption.
            row.QTDExemptTax = (qtotals?.Exempt ?? 0.00M) +
                               (qtotals?.DependentCare ?? 0.00M) +
                               alloctips;
            row.QTDMedExemptTax = (qtotals?.Exempt ?? 0.00M) +
                                  (qtotals?.DependentCare ?? 0.00M) +
                                  alloctips;
            row.QTDDeferredTax = qtotals?.Deferred ?? 0.00M;
            // Unlike deferred tax, these withholding totals stay null when the employee has no
            // deduction totals.
            row.QTDFedTax = qtotals?.FedWithhold;
            row.QTDFicaTax = qtotals?.Fica;
            row.QTDMedTax = qtotals?.Medicare;
            // Only the first state and local slots take wages and tax; slots 2 and 3 are always 0.
            row.QTDState1WagesTips = row.QTDFedWages;
            row.QTDState2WagesTips = 0.00M;
            row.QTDState3WagesTips = 0.00M;
            row.QTDState1IncomeTax = qtotals?.StateWithhold;
            row.QTDState2IncomeTax = 0.00M;
            row.QTDState3IncomeTax = 0.00M;
            row.QTDLocal1WagesTips = row.QTDFedWages;
            row.QTDLocal2WagesTips = 0.00M;
            row.QTDLocal3WagesTips = 0.00M;
            row.QTDLocal1IncomeTax = qtotals?.LocalWithhold;
            row.QTDLocal2IncomeTax = 0.00M;
            row.QTDLocal3IncomeTaX = 0.00M;
            // Year-to-date values repeat the quarter steps against the year data, matching the
            // employee the same way.
            var yrDeds = yrTaxData.DeductionTotals
                .FirstOrDefault(fd => fd.EmpNbr.Equals(employee.EmpNbr, StringComparison.OrdinalIgnoreCase));

            var yrTaxableEmployee = yrTaxData.EmployeeTaxableEarnings
                .FirstOrDefault(fd => fd.EmpNbr.Equals(employee.EmpNbr, StringComparison.OrdinalIgnoreCase));

            var ssTips = yrTaxableEmployee?.EarningsByPayroll?.Sum(s => s.SocSecTips) ?? 0.00M;
            var allocTips = yrTaxableEmployee?.EarningsByPayroll?.Sum(s => s.AllocTips) ?? 0.00M;
            var yrbenefits = yrTaxableEmployee?.EarningsByPayroll?.Sum(s => s.Benefits) ?? 0.00M;

            // With no year taxable earnings, gross, federal and Medicare wages are null, and FICA
            // wages are null too, since null minus a decimal stays null.
            row.YTDGrossWages = yrTaxableEmployee?.TotEarnings;
            row.YTDNonTaxWages = yrTaxData.EmployeeNonTaxableEarnings
                                     .FirstOrDefault(fd => fd.EmpNbr.Equals(employee.EmpNbr,
                                         StringComparison.OrdinalIgnoreCase))?.TotEarnings ??
                                 0.00M;
            row.YTDFedWages = yrTaxableEmployee?.TotEarnings;
            row.YTDFicaWages = yrTaxableEmployee?.TotEarnings - ssTips;
            row.YTDTipsWages = ssTips;
            row.YTDMedWages = yrTaxableEmployee?.TotEarnings;
            row.YTDBenefitWages = yrbenefits;
            row.YTDExemptTax = (yrDeds?.Exempt ?? 0.00M) + (yrDeds?.DependentCare ?? 0.00M) + allocTips;
            row.YTDMedExemptTax = (yrDeds?.Exempt ?? 0.00M) + (yrDeds?.DependentCare ?? 0.00M) + allocTips;
            row.YTDDeferredTax = yrDeds?.Deferred;
            // Medicare wages over the base are the additional Medicare wages. For example, with a
            // base of 200000 and YTD wages of 230000, the YTD excess is 30000; quarter wages of
            // 50000 then give min(50000, 30000) = 30000. A null or non-positive excess goes to the
            // else branch.
            row.YTDAdditionalMedWages = row.YTDMedWages - _additionalMedWageBase;
            if (row.YTDAdditionalMedWages > 0.000M)
            {
                row.QTDAdditionalMedWages = row.QTDMedWages <= row.YTDAdditionalMedWages
                    ? row.QTDMedWages
                    : row.YTDAdditionalMedWages;
            }
            else
            {
                row.QTDAdditionalMedWages = 0.00M;
                row.YTDAdditionalMedWages = 0.00M;
            }
            
            row.YTDFedTax = yrDeds?.FedWithhold;
            row.YTDFicaTax = yrDeds?.Fica;
            row.YTDMedTax = yrDeds?.Medicare;
            row.YTDState1WagesTips = row.YTDFedWages;
            row.YTDState2WagesTips = 0.00M;
            row.YTDState3WagesTips = 0.00M;
            row.YTDState1IncomeTax = yrDeds?.StateWithhold;
            row.YTDState2IncomeTax = 0.00M;
            row.YTDState3IncomeTax = 0.00M;
            row.YTDLocal1WagesTips = row.YTDFedWages;
            row.YTDLocal2WagesTips = 0.00M;
            row.YTDLocal3WagesTips = 0.00M;
            row.YTDLocal1IncomeTax = yrDeds?.LocalWithhold;
            row.YTDLocal2IncomeTax = 0.00M;
            row.YTDLocal3IncomeTaX = 0.00M;

            // The employee's deductions are matched ignoring case, while deduction types are then
            // matched to them by DedCode with case-sensitive Equals.
            var empdeds = _employeeDeds.Rows.Where(lb => lb.EmpNbr.Equals(employee.EmpNbr, StringComparison.OrdinalIgnoreCase)).ToList();

            // With no deduction of calc type Fit, federal wages for both quarter and year are
            // zeroed.
            if (_deductionTypes.Rows.Where(t2 => empdeds.Any(t1 => t2.DedCode.Equals(t1.DedCode)))
                    .Where(wh => wh.CalcType == DeductionTypes.Fit).ToList().Count == 0)
            {
                row.QTDFedWages = 0.00M;
                row.YTDFedWages = 0.00M;
            }

            // With no Ss deduction, FICA wages are zeroed, but tip wages are kept.
            if (_deductionTypes.Rows.Where(t2 => empdeds.Any(t1 => t2.DedCode.Equals(t1.DedCode)))
                    .Where(wh => wh.CalcType == DeductionTypes.Ss).ToList().Count == 0)
            {
                row.QTDFicaWages = 0.00M;
                row.YTDFicaWages = 0.00M;
            }

            // With no Med deduction, regular and additional Medicare wages are both zeroed.
            if (_deductionTypes.Rows.Where(t2 => empdeds.Any(t1 => t2.DedCode.Equals(t1.DedCode)))
                    .Where(wh => wh.CalcType == DeductionTypes.Med).ToList().Count == 0)
            {
                row.QTDMedWages = 0.00M;
                row.QTDAdditionalMedWages = 0.00M;
                row.YTDMedWages = 0.00M;
                row.YTDAdditionalMedWages = 0.00M;
            }

            // This clamps negatives to zero, such as FICA wages when tips exceed total earnings.
            // Null values compare false and stay null.
            if (row.QTDFedWages < 0.00M) row.QTDFedWages = 0.00M;
            if (row.YTDFedWages < 0.00M) row.YTDFedWages = 0.00M;
            if (row.QTDFicaWages < 0.00M) row.QTDFicaWages = 0.00M;
            if (row.YTDFicaWages < 0.00M) row.YTDFicaWages = 0.00M;
            if (row.QTDMedWages < 0.00M) row.QTDMedWages = 0.00M;
            if (row.YTDMedWages < 0.00M) row.YTDMedWages = 0.00M;
            if (row.QTDAdditionalMedWages < 0.00M) row.QTDAdditionalMedWages = 0.00M;
            if (row.YTDAdditionalMedWages < 0.00M) row.YTDAdditionalMedWages = 0.00M;
        }
    }
}
