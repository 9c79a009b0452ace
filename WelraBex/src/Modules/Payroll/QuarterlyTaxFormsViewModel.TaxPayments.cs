/*
 * Computes dated tax payment amounts from payroll history. It loads tax data through the day
 * before the quarter starts and builds one earnings-and-liability row for each employee payroll
 * and each non-exempt third-party sick pay entry. Each employee's rows are walked in date order to
 * apply the Social Security and additional Medicare wage bases. Each row is then priced with the
 * class's rate fields, and rows sharing a pay date are summed into one DatedAmount. Sick pay rows
 * add only tax that their recorded withholding doesn't already cover. Class fields such as
 * _employeeDeds, _deductionTypes, _ficaMax and the rates are read but never changed here.
 */
using CommunityToolkit.Mvvm.Input;
using WelraBex.Common;
using Galteza.Data;
using Galteza.Data.Tables;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using WahooORM;

namespace WelraBex.Modules.Payroll
{
    public partial class QuarterlyTaxFormsViewModel : GaltezaBaseViewModel
    {
        private async Task<SynchronizedObservableCollection<DatedAmount>> LoadTaxPaymentsAsync(DateTime yearStartDate, IEnumerable<PRTAX> calcRecords, DateTime quarterStartDate, List<TaxEmployee> matchEmps)
        {

            var filteredCalcRecords = calcRecords.Where(wh => { return wh.PayrollId == null && wh.EarnCode == null; });

            // Result collection: it ends up with one entry for each distinct pay date among the
            // built rows.
            var CalculatedTaxPayments = new SynchronizedObservableCollection<DatedAmount>();

            var qtrTaxData = new PrTaxData();
            // The load range ends one day before quarterStartDate, so any row dated on or after
            // the quarter start is excluded.
            await qtrTaxData.LoadTaxData(base.WahooConnection, yearStartDate, quarterStartDate.AddDays(-1));

            // Deduction history is grouped by payroll so each payroll's rows can be found by key
            // further down, then filtered to the current employee.
            var deductionGroups = qtrTaxData.DeductionsTable.Rows.GroupBy(gb => { return gb.PayrollID; }).ToList();
            // Third-party pay rows are grouped by employee number. Keys are matched with ==, while
            // the employee lookups below ignore case.
            var tpPayGroups = qtrTaxData.ThirdPartyPayTable.Rows.GroupBy(gb => { return gb.EmpNbr; }).ToList();

            var allEmpEarningsAndLiabilities = new List<EmpEarningsAndLiabilityOnDate>();

            foreach (var emp in qtrTaxData.EmployeeTaxableEarnings)
            {
                var empEarningsAndLiabilities = new List<EmpEarningsAndLiabilityOnDate>();

                //get ded hist (deductions) and calcedits for each emp, for each payroll
                var empTaxableEarnings = qtrTaxData.EmployeeTaxableEarnings.FirstOrDefault(fd => { return fd.EmpNbr.Equals(emp.EmpNbr, StringComparison.OrdinalIgnoreCase); });
                // Both lookups compare employee numbers with OrdinalIgnoreCase; when nothing
                // matches they return null, and the ?? 0 fallbacks treat the missing totals as
                // zero.
                var empDeductionTotals = qtrTaxData.DeductionTotals.FirstOrDefault(fd => { return fd.EmpNbr.Equals(emp.EmpNbr, StringComparison.OrdinalIgnoreCase); });
                var calculatedEarnings = empTaxableEarnings?.EarningsByPayroll?.Sum(s => { return s.AllocTips; }) ?? 0;
                var ficaDeductions = (empDeductionTotals?.Exempt ?? 0) + (empDeductionTotals?.DependentCare ?? 0) + calculatedEarnings;
                var medDeductions = (empDeductionTotals?.Exempt ?? 0) + (empDeductionTotals?.DependentCare ?? 0) + calculatedEarnings;
                var fica_Wages_OnDues_Max = empTaxableEarnings?.TotEarnings - ficaDeductions;
                var tot_Earnings = empTaxableEarnings?.TotEarnings - medDeductions;

                if (emp.EarningsByPayroll != null)
                {
                    // Earnings lines are grouped by PayrollId, so each payroll adds exactly one
                    // row for this employee, dated by the first line's PayDate.
                    foreach (var payroll in emp.EarningsByPayroll.GroupBy(gb => { return gb.PayrollId; }))
                    {

                        var empdeds = _employeeDeds.Rows.Where(lb => { return lb.EmpNbr.Equals(emp.EmpNbr, StringComparison.OrdinalIgnoreCase); }).ToList();

                        bool fica = true, med = true;

                        // The lookup joins the employee's deduction codes to _deductionTypes. If
                        // none of the matched types has CalcType Ss, Social Security earnings are
                        // never added, so the row keeps whatever SocSecEarnings a new object
                        // starts with.
                        if (_deductionTypes.Rows.Where(t2 => { return empdeds.Any(t1 => { return t2.DedCode.Equals(t1.DedCode); }); }).Where(wh => { return wh.CalcType == DeductionTypes.Ss; }).ToList().Count == 0)
                        {
                            //CalcType 2 is SS Emp Taxable. If there are no SSEmp records, FICA will be 0
                            fica = false;
                        }

                        // Same test as above for the Medicare CalcType; it decides whether
                        // MedicareEarnings is filled in.
                        if (_deductionTypes.Rows.Where(t2 => { return empdeds.Any(t1 => { return t2.DedCode.Equals(t1.DedCode); }); }).Where(wh => { return wh.CalcType == DeductionTypes.Med; }).ToList().Count == 0)
                        {
                            //CalcType 18 is SSMed Emp Taxable. If there are no SSMed records, Med will be 0
                            med = false;
                        }


                        //return a list of the deduction amounts for a payroll that are on the employee as well
                        var empDedHist = deductionGroups.FirstOrDefault(fd => { return fd.Key == payroll.Key; })?.Where(wh => { return string.Equals(wh.EmpNbr, emp.EmpNbr, StringComparison.OrdinalIgnoreCase); }).ToList();
                        // Exempt deductions count PostCalcAdjustment when it has a value and
                        // Amount otherwise; with no history for this payroll the sum falls back to
                        // 0.
                        var exemptedDeductions = empDedHist?.Where(wh => { return wh.ExemptFlag == true; }).Sum(s => { return s.PostCalcAdjustment ?? s.Amount; }) ?? 0;
                        // For this CalcType the excluded amount is read from Param2, not Amount.
                        var dependentCareDed = empDedHist?.Where(wh => { return wh.CalcType == 39; }).Sum(s => { return s.Param2; }) ?? 0;//39 = dep care auto calc

                        var rowwages = payroll.Sum(s => { return s.Wages; });
                        var rowssTips = payroll.Sum(s => { return s.SocSecTips; });
                        var rowalloctips = payroll.Sum(s => { return s.AllocTips; });
                        var rowdepCare = payroll.Sum(s => { return s.DepCare; });


                        // Example: exempt deductions 100, dependent care deduction 50 and
                        // allocated tips 0 give 150 excluded. With wages 1000 and DepCare 50,
                        // Social Security earnings are 1000 + 50 − 150 = 900.
                        var excludedAmount = exemptedDeductions + dependentCareDed + rowalloctips;

                        var empPayrollEarnings = new EmpEarningsAndLiabilityOnDate()
                        {
                            EmpNbr = emp.EmpNbr,
                            PayDate = payroll.First().PayDate
                        };

                        if (fica)
                        {
                            empPayrollEarnings.SocSecEarnings += (rowwages + rowdepCare) - excludedAmount;
                        }

                        // Tips are kept in their own field even when fica is false, so they are
                        // taxed separately at the Social Security rates further down.
                        empPayrollEarnings.SocSecTipsEarnings += rowssTips;

                        if (med)
                        {
                            // Medicare earnings include Social Security tips; with the numbers
                            // above and tips of 20, Medicare earnings are 920.
                            empPayrollEarnings.MedicareEarnings += ((rowwages + rowdepCare) + rowssTips - excludedAmount);
                        }

                        // Federal withholding comes from Fit deduction rows, preferring
                        // PostCalcAdjustment over Amount just as the exempt sum does.
                        var federalWhDeds = empDedHist?.Where(wh => { return wh.CalcType == DeductionTypes.Fit; }).Sum(s => { return s.PostCalcAdjustment ?? s.Amount; }) ?? 0;
                        empPayrollEarnings.FedWithholding += federalWhDeds;

                        empEarningsAndLiabilities.Add(empPayrollEarnings);
                    }
                }

                var matchEmp = tpPayGroups.FirstOrDefault(fd => { return fd.Key == emp.EmpNbr; });

                if (matchEmp != null)
                {
                    foreach (var thirdPartyPay in matchEmp)
                    {

                        // A null FicaExempt counts as not exempt, so only rows set explicitly to
                        // true are skipped.
                        if (thirdPartyPay.FicaExempt != true)
                        {
                            var payrollLiability = new EmpEarningsAndLiabilityOnDate()
                            {
                                EmpNbr = emp.EmpNbr,
                                PayDate = thirdPartyPay.EffDate,
                                IsThirdPartySickPay = true

                            };

                            // The full pay amount counts as both Social Security and Medicare
                            // earnings. The recorded withholdings are stored so that only
                            // uncovered tax is added when the pay-date totals are built.
                            payrollLiability.SocSecEarnings += thirdPartyPay.PayAmount ?? 0;
                            payrollLiability.MedicareEarnings += thirdPartyPay.PayAmount ?? 0;
                            payrollLiability.SocSecWithhold += thirdPartyPay.FICAWH ?? 0;
                            payrollLiability.MedicareWithhold += thirdPartyPay.MedWH ?? 0;
                            payrollLiability.FedWithholding += thirdPartyPay.FedWH ?? 0;
                            empEarningsAndLiabilities.Add(payrollLiability);
                        }
                    }
                }

                // Both accumulators start at 0, since the rows below already cover the
                // year-to-date tax data loaded through the day before the quarter starts.
                var ssEarningsAccumulate = 0m;
                var medEarningsAccumulate = 0m;

                // Rows are ordered by date, and on equal dates regular payroll (false) comes
                // before sick pay (true). The wage bases are therefore reached by payroll wages
                // first.
                var empEarningsAndLiabilitiesOrderedByDate = empEarningsAndLiabilities.OrderBy(ob => { return ob.PayDate; }).ThenBy(tb => { return tb.IsThirdPartySickPay; });

                foreach (var empPayrollEarnings in empEarningsAndLiabilitiesOrderedByDate)
                {

                    var quarterMedEarnings = empPayrollEarnings.MedicareEarnings;
                    // The running total is updated with this row's full Medicare earnings before
                    // anything else is done to the row.
                    var quarterMedEarningsAccumulate = medEarningsAccumulate + quarterMedEarnings;
                    medEarningsAccumulate = quarterMedEarningsAccumulate;
                    // Example: base 200, 190 already accumulated and a row of 30 give a total of
                    // 220, so 20 is above the base. Because 30 > 20, AdditionalMedicareEarnings
                    // becomes 20; a later row of 30 would have all 30 counted.
                    var quarterMedAboveMedicareWageBase = quarterMedEarningsAccumulate - _additionalMedWageBase;

                    if (quarterMedAboveMedicareWageBase > 0)
                    {
                        if (empPayrollEarnings.MedicareEarnings <= quarterMedAboveMedicareWageBase)
                        {
                            empPayrollEarnings.AdditionalMedicareEarnings = empPayrollEarnings.MedicareEarnings;
                        }
                        else
                        {
                            empPayrollEarnings.AdditionalMedicareEarnings = quarterMedAboveMedicareWageBase;
                        }

                    }

                    var quarterSocSecEarnings = empPayrollEarnings.SocSecEarnings;
                    var quarterSocSecEarningsAccumulate = ssEarningsAccumulate + quarterSocSecEarnings;
                    // The running total adds this row's earnings before the cap is applied, so
                    // rows past the base keep pushing the total above it.
                    ssEarningsAccumulate = quarterSocSecEarningsAccumulate;
                    // Example: cap 100, 90 already accumulated and a row of 20 give 10 over the
                    // cap, so the row is cut to 10. With 120 already accumulated, 40 is over and
                    // the row drops to 0. A null _ficaMax acts as a cap of 0.
                    var quarterSocSecAboveFicaWageBase = quarterSocSecEarningsAccumulate - (_ficaMax ?? 0);

                    if (quarterSocSecAboveFicaWageBase > 0)
                    {
                        if (empPayrollEarnings.SocSecEarnings <= quarterSocSecAboveFicaWageBase)
                        {
                            empPayrollEarnings.SocSecEarnings = 0;

                        }
                        else
                        {
                            empPayrollEarnings.SocSecEarnings -= quarterSocSecAboveFicaWageBase;
                        }

                    }

                    // Each rate is applied on its own and rounded twice, first to 4 places and
                    // then to 2, both away from zero. For example, 1234.56 × 0.062 = 76.54272
                    // becomes 76.5427 and then 76.54; the two rounded parts are then added.
                    empPayrollEarnings.SocSecTax += Math.Round(Math.Round(empPayrollEarnings.SocSecEarnings * _qtrFicaEmployeeRate, 4, MidpointRounding.AwayFromZero), 2, MidpointRounding.AwayFromZero);
                    empPayrollEarnings.SocSecTax += Math.Round(Math.Round(empPayrollEarnings.SocSecEarnings * _qtrFicaEmployerRate, 4, MidpointRounding.AwayFromZero), 2, MidpointRounding.AwayFromZero);

                    empPayrollEarnings.SocSecTipsTax += Math.Round(Math.Round(empPayrollEarnings.SocSecTipsEarnings * _qtrFicaEmployeeRate, 4, MidpointRounding.AwayFromZero), 2, MidpointRounding.AwayFromZero);
                    empPayrollEarnings.SocSecTipsTax += Math.Round(Math.Round(empPayrollEarnings.SocSecTipsEarnings * _qtrFicaEmployerRate, 4, MidpointRounding.AwayFromZero), 2, MidpointRounding.AwayFromZero);

                    // The Medicare amount is computed with _qtrMedRate and added twice. The
                    // additional Medicare line uses only the earnings above the base set earlier
                    // in this loop.
                    empPayrollEarnings.MedicareTax += Math.Round(Math.Round(empPayrollEarnings.MedicareEarnings * _qtrMedRate, 4, MidpointRounding.AwayFromZero), 2, MidpointRounding.AwayFromZero);
                    empPayrollEarnings.MedicareTax += Math.Round(Math.Round(empPayrollEarnings.MedicareEarnings * _qtrMedRate, 4, MidpointRounding.AwayFromZero), 2, MidpointRounding.AwayFromZero);
                    empPayrollEarnings.AdditionalMedicareTax += Math.Round(Math.Round(empPayrollEarnings.AdditionalMedicareEarnings * _additionalMedRate, 4, MidpointRounding.AwayFromZero), 2, MidpointRounding.AwayFromZero);
                }

                // Rows are added only after their taxes are set, so the per-date totals below see
                // final values.
                allEmpEarningsAndLiabilities.AddRange(empEarningsAndLiabilities);
            }

            var allEmpEarningsAndLiabilitiesGroupedByEmp = allEmpEarningsAndLiabilities.GroupBy(gb => { return gb.EmpNbr; });
            //add entry for sick pay
            var thirdPartyPays = tpPayGroups.Where(wh => { return wh.Any(a1 => { return a1.FicaExempt != true; }) && !qtrTaxData.EmployeeTaxableEarnings.Any(e => { return e.EmpNbr == wh.Key; }); }).ToList();

            if (thirdPartyPays.Any())
            {
                foreach (var thirdPartyPayList in thirdPartyPays)
                {
                    foreach (var thirdPartyPay in thirdPartyPayList)
                    {
                        if (thirdPartyPay.FicaExempt != true)
                        {
                            // These rows are priced right away, and no wage-base check is applied
                            // to them.
                            var payrollLiability = new EmpEarningsAndLiabilityOnDate()
                            {
                                EmpNbr = thirdPartyPayList.Key,
                                PayDate = thirdPartyPay.EffDate,
                                IsThirdPartySickPay = true

                            };

                            payrollLiability.SocSecEarnings += thirdPartyPay.PayAmount ?? 0;
                            payrollLiability.MedicareEarnings += thirdPartyPay.PayAmount ?? 0;
                            // Withholdings are kept for the sick pay offset applied when the
                            // pay-date totals are built.
                            payrollLiability.SocSecWithhold += thirdPartyPay.FICAWH ?? 0;
                            payrollLiability.MedicareWithhold += thirdPartyPay.MedWH ?? 0;
                            payrollLiability.FedWithholding += thirdPartyPay.FedWH ?? 0;

                            payrollLiability.SocSecTax += Math.Round(Math.Round(payrollLiability.SocSecEarnings * _qtrFicaEmployeeRate, 4, MidpointRounding.AwayFromZero), 2, MidpointRounding.AwayFromZero);
                            payrollLiability.SocSecTax += Math.Round(Math.Round(payrollLiability.SocSecEarnings * _qtrFicaEmployerRate, 4, MidpointRounding.AwayFromZero), 2, MidpointRounding.AwayFromZero);

                            payrollLiability.SocSecTipsTax += Math.Round(Math.Round(payrollLiability.SocSecTipsEarnings * _qtrFicaEmployeeRate, 4, MidpointRounding.AwayFromZero), 2, MidpointRounding.AwayFromZero);
                            payrollLiability.SocSecTipsTax += Math.Round(Math.Round(payrollLiability.SocSecTipsEarnings * _qtrFicaEmployerRate, 4, MidpointRounding.AwayFromZero), 2, MidpointRounding.AwayFromZero);

                            payrollLiability.MedicareTax += Math.Round(Math.Round(payrollLiability.MedicareEarnings * _qtrMedRate, 4, MidpointRounding.AwayFromZero), 2, MidpointRounding.AwayFromZero);
                            payrollLiability.MedicareTax += Math.Round(Math.Round(payrollLiability.MedicareEarnings * _qtrMedRate, 4, MidpointRounding.AwayFromZero), 2, MidpointRounding.AwayFromZero);
                            payrollLiability.AdditionalMedicareTax += Math.Round(Math.Round(payrollLiability.AdditionalMedicareEarnings * _additionalMedRate, 4, MidpointRounding.AwayFromZero), 2, MidpointRounding.AwayFromZero);

                            allEmpEarningsAndLiabilities.Add(payrollLiability);
                        }
                    }

                }


            }


            // Rows without an employee number or pay date are dropped. GroupBy keeps the order in
            // which dates first appear, so the results aren't necessarily sorted by date.
            var grpedEmpTaxedLiabilities = allEmpEarningsAndLiabilities.Where(wh => { return wh.EmpNbr is not null; }).Where(wh => { return wh.PayDate is not null; }).GroupBy(gb => { return gb.PayDate; });


            foreach (var grp in grpedEmpTaxedLiabilities)
            {
                var calcedAmounts = new DatedAmount();
                calcedAmounts.DaDate = grp.Key;
                calcedAmounts.DaAmount = 0;
                calcedAmounts.Description = "Calculated from pr";
                // Within a date, rows are grouped again by employee so that each employee's
                // regular and sick pay rows are split apart.
                foreach (var employeeRows in grp.GroupBy(gbb => { return gbb.EmpNbr; }))
                {

                    var notSickPay = employeeRows.Where(wh => { return wh.IsThirdPartySickPay == false; });
                    var sick = employeeRows.Where(wh => { return wh.IsThirdPartySickPay == true; }).ToList();

                    // Regular rows add the Social Security, tips, Medicare and additional Medicare
                    // tax plus federal withholding.
                    calcedAmounts.DaAmount += notSickPay.Sum(s => { return s.SocSecTax + s.SocSecTipsTax + s.MedicareTax + s.AdditionalMedicareTax + s.FedWithholding; });

                    if (sick.Any())
                    {
                        calcedAmounts.Description += " and sick pay";
                        //subtract emp portions of fica/med (they are already the employer liability portions) because what was already taken out should match
                        foreach (var sickpayItem in sick)
                        {
                            // Sick pay adds only tax that isn't covered by its withholding. For
                            // example, tax 80 with 62 withheld adds 18, while any negative
                            // difference is raised to 0.
                            var ficaDif = sickpayItem?.SocSecTax  - sickpayItem?.SocSecWithhold;
                            var medDif = sickpayItem?.MedicareTax - sickpayItem?.MedicareWithhold;
                            ficaDif = ficaDif <= 0 ? 0 : ficaDif;
                            medDif = medDif <= 0 ? 0 : medDif;
                            calcedAmounts.DaAmount += ficaDif + medDif;

                        }
                    }
                }

                // One DatedAmount is added for each pay date, and its amount is the total over
                // every employee paid on that date.
                CalculatedTaxPayments.Add(calcedAmounts);
            }

            return CalculatedTaxPayments;

        }
    }
}
