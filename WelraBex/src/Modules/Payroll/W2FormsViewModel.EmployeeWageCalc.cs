/*
 * Builds one employee's W-2 record from a year's earnings and deduction totals. Tips and dependent
 * care are summed from per-payroll earnings. Exempt, dependent care, allocated tip and deferred
 * amounts are then taken off the three wage boxes, which are zeroed when no matching withholding
 * type exists and never left negative. State and local entries are grouped from the employee's
 * flagged deductions, with zero entries per configured tax type when there are none. Box 12 and 14
 * codes come from deductions, plus an awaited qualified overtime lookup and, for 2026 to 2028 year
 * ends, a tip entry placed first in Box 12.
 */
#nullable disable
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Serialization;
using WelraBex.Common;
using Galteza.Data;
using Galteza.Data.CustomData;
using Galteza.Data.Enums;
using Galteza.Data.Tables;
using WahooORM;
using Syncfusion.Data.Extensions;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CogUiFramework.CogUiBase;
using Syncfusion.UI.Xaml.Grid;
using Syncfusion.XlsIO;
using BlackBoxEmail;
using Syncfusion.Licensing;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Syncfusion.UI.Xaml.Grid.Converter;

namespace WelraBex.Modules.Payroll;

/// <summary>
/// This class is the view model for the W2 Forms Window
/// </summary>
public partial class W2FormsViewModel : GaltezaBaseViewModel {
    /// <summary>
    /// Returns no value; its work is filling the row taken from W2Records at the start.
    /// </summary>
    private async Task EmployeeWageCalc(TaxEmployee w2Wage, List<W2EmployeeDeductionTotals> listedDeductions, PrFile employee, System.DateTime w2EndDate) {
        // Narrows the list to this employee, ignoring case, so every later box and tax grouping
        // sees only that employee's deduction totals; the lookup below matches the employee number
        // exactly.
        listedDeductions = listedDeductions.Where(d => string.Equals(d.EmpNbr, w2Wage.EmpNbr, StringComparison.OrdinalIgnoreCase)).ToList();
        TaxPrDeductions deductions = _taxData?.DeductionTotals.FirstOrDefault(t => string.Equals(t.EmpNbr, w2Wage.EmpNbr, StringComparison.Ordinal));
        // Each sum is 0 when the employee has no per-payroll earnings list.
        var socSecTips = w2Wage.EarningsByPayroll?.Sum(s => s.SocSecTips) ?? 0;
        var allocTips = w2Wage.EarningsByPayroll?.Sum(s => s.AllocTips) ?? 0;
        var dependentCare = w2Wage.EarningsByPayroll?.Sum(s => s.DepCare) ?? 0;
        // These allocated tips from non-taxable earnings go into the allocated tips box but,
        // unlike allocTips, are not taken off any wage box.
        var nonTaxableAllocTips = _taxData?.EmployeeNonTaxableEarnings.FirstOrDefault(w => string.Equals(w.EmpNbr, w2Wage.EmpNbr, StringComparison.Ordinal))?.EarningsByPayroll?.Sum(adtp => adtp.AllocTips) ?? 0;

        var w2Rec = W2Records.NewRow(true);
        w2Rec.EmpNbr = w2Wage.EmpNbr;
        w2Rec.PRYear = 1;
        w2Rec.WagesTipsOther = w2Wage.TotEarnings;
        // Worked example: earnings 50000, Social Security tips 2000, allocated tips 500, exempt
        // 1000, dependent care 300 and deferred 4000 give Social Security wages 50000 - 2000 -
        // 1000 - 300 - 500 = 46200, Medicare wages 48200 and wages, tips and other 44200.
        w2Rec.SocSecWages = w2Rec.WagesTipsOther - socSecTips;
        w2Rec.MedicareWages = w2Rec.WagesTipsOther;
        w2Rec.SocSecTips = socSecTips;
        w2Rec.AllocatedTips = allocTips + nonTaxableAllocTips;
        w2Rec.DependentCareBene = dependentCare;
        // Deductions mapped to the dependent care box add to the earnings-based amount.
        var empPlans = listedDeductions.Where(deduct => deduct.W2Box == (int)W2BoxLocation.DependentCare).ToList();
        w2Rec.DependentCareBene += empPlans.Sum(s => s.TotAmount ?? 0);
        // Missing deduction totals count as zero in each subtraction.
        w2Rec.SocSecWages = w2Rec.SocSecWages - (deductions?.Exempt ?? 0) - (deductions?.DependentCare ?? 0) - allocTips;
        w2Rec.MedicareWages = w2Rec.MedicareWages - (deductions?.Exempt ?? 0) - (deductions?.DependentCare ?? 0) - allocTips;
        w2Rec.WagesTipsOther = w2Rec.WagesTipsOther - (deductions?.Exempt ?? 0) - (deductions?.DependentCare ?? 0) - allocTips;
        // Deferred amounts reduce only wages, tips and other, not Social Security or Medicare
        // wages.
        w2Rec.WagesTipsOther = w2Rec.WagesTipsOther - (deductions?.Deferred ?? 0);
        w2Rec.FIT = deductions?.FedWithhold ?? 0;
        w2Rec.SocSecWithheld = deductions?.Fica ?? 0;
        w2Rec.MedicareWithheld = deductions?.Medicare ?? 0;
        w2Rec.Employee = employee;
        var empDeds = EmployeeDeds.Rows.Where(d => string.Equals(d.EmpNbr, w2Wage.EmpNbr, StringComparison.Ordinal)).ToList();

        // A wage box is zeroed when no deduction type has the matching calc type (1 federal, 2 FICA
        // or 18 Medicare withholding), as for an employer not covered by that tax. The W-2 tax ID
        // plays no part: these types are not grouped by it.
        if (DeductionTypes.Rows.Where(wh => wh.CalcType == 1).ToList().Count == 0) {
            w2Rec.WagesTipsOther = 0;
        }

        if (DeductionTypes.Rows.Where(wh => wh.CalcType == 2).ToList().Count == 0) {
            w2Rec.SocSecWages = 0;
        }

        if (DeductionTypes.Rows.Where(wh => wh.CalcType == 18).ToList().Count == 0) {
            w2Rec.MedicareWages = 0;
        }

        // These floors run after the zeroing above, so a box ends at zero or more either way.
        if (w2Rec.WagesTipsOther < 0) {
            w2Rec.WagesTipsOther = 0;
        }

        if (w2Rec.SocSecWages < 0) {
            w2Rec.SocSecWages = 0;
        }

        if (w2Rec.MedicareWages < 0) {
            w2Rec.MedicareWages = 0;
        }

        var states = listedDeductions.Where(deduct => deduct.StateTaxFlag);

        // One state entry per W2TaxId with its summed amount; the ID text comes from the first
        // deduction in each group.
        w2Rec.States = states.GroupBy(gr => gr.W2TaxId)
            .Select(sl => new CodeAmount(sl.First().W2TaxId, sl.Sum(sm => sm.TotAmount ?? 0), 0m, sl.First().TaxId ?? string.Empty))
            .ToList();
        // With no state deductions, each state tax type that has a W-2 tax ID gets a zero-amount
        // entry instead.
        if (w2Rec.States.Count == 0) {
            foreach (var deduct in DeductionTypes.Rows.Where(w => w.W2TaxID != null && !w.W2TaxID.Equals(string.Empty)).Where(wh => wh.CalcType == CalcTypes.ctStateTax).ToList()) {
                w2Rec.States.Add(new CodeAmount(deduct.W2TaxID, 0m, 0m, deduct.ShortName2 ?? string.Empty));
            }
        }

        var local = listedDeductions.Where(deduct => deduct.LocalTaxFlag);
        // Local entries group by TaxId rather than W2TaxId; the fallback below names each zero
        // entry by the type's ShortName2.
        w2Rec.Local = local.GroupBy(gr => gr.TaxId).Select(sl => new CodeAmount(sl.First().TaxId, sl.Sum(sm => sm.TotAmount ?? 0))).ToList();
        if (w2Rec.Local.Count == 0) {
            foreach (var deduct in DeductionTypes.Rows.Where(w => w.W2TaxID != null && !w.W2TaxID.Equals(string.Empty)).Where(wh => wh.CalcType == CalcTypes.ctLocalTax).ToList()) {
                w2Rec.Local.Add(new CodeAmount(deduct.ShortName2!, 0m));
            }
        }

        var box12Listed = listedDeductions.Where(deduct => deduct.W2Box == (int)W2BoxLocation.Box12).ToList();
        // For these three codes Param5Total is added into TotAmount before grouping, so the code's
        // total below includes it.
        foreach (var deduct in box12Listed.Where(deduct => string.Equals(deduct.W2TaxId, "ff", StringComparison.OrdinalIgnoreCase) ||
            string.Equals(deduct.W2TaxId, "dd", StringComparison.OrdinalIgnoreCase) ||
            string.Equals(deduct.W2TaxId, "w", StringComparison.OrdinalIgnoreCase))) {
            deduct.TotAmount = (deduct.TotAmount ?? 0) + (deduct.Param5Total ?? 0); //sum any matching plan types
        }

        w2Rec.Box12 = box12Listed.GroupBy(gr => gr.W2TaxId).Select(sl => new CodeAmount(sl.First().W2TaxId, sl.Sum(sm => sm.TotAmount ?? 0))).ToList();

        var box14Listed = listedDeductions.Where(deduct => deduct.W2Box == (int)W2BoxLocation.Box14).ToList();

        // Box 14 adds Param5Total for every entry and groups by TaxId, not W2TaxId as Box 12 does.
        w2Rec.Box14 = box14Listed.GroupBy(gr => gr.TaxId).Select(sl => new CodeAmount(sl.First().TaxId, sl.Sum(sm => (sm.TotAmount ?? 0) + (sm.Param5Total ?? 0)))).ToList();

        // QOTCMP Box 12 or 14 entry (SSA/Pub. 1220 Appendix B Record Code TT / Box 12; Record Code QOP / Box 14)
        // Only add if qualified overtime pay is greater than zero
        if (!string.IsNullOrEmpty(_qotcmpW2Line)) {
            // The only awaited step; a setting naming neither BOX12 nor BOX14 adds nothing.
            decimal qopAmt = await GetQualifiedOvertimeCompensationValue(employee, w2EndDate);
            if (qopAmt > 0) {
                if (string.Equals(_qotcmpW2Line, "BOX12", StringComparison.OrdinalIgnoreCase)) {
                    w2Rec.Box12.Add(new CodeAmount("TT", qopAmt));
                } else if (string.Equals(_qotcmpW2Line, "BOX14", StringComparison.OrdinalIgnoreCase)) {
                    w2Rec.Box14.Add(new CodeAmount("QOP", qopAmt));
                }
            }
        }

        // IRS 2026 tax on tips line item TTOC (SSA/Pub. 1220 Appendix B Record Code TP / Box 12) must always be first Box 12 entry
        if(w2EndDate.Year >= 2026 && w2EndDate.Year <= 2028) {
            if (employee.Ttoc is not null || employee.Ttoc2 is not null) {
                if (w2Rec.SocSecTips > 0) {
                    w2Rec.Ttoc = employee.Ttoc;
                    w2Rec.Ttoc2 = employee.Ttoc2;
                    // Inserting at index 0 after any TT entry was appended keeps TP ahead of it;
                    // the amount is the Social Security tips total.
                    w2Rec.Box12.Insert(0, new CodeAmount("TP", w2Rec.SocSecTips));
                }
            }
        }
    }
};

/// <summary>
/// Weekly hours with the FLSA rate, tied to a payroll file record by PrFileId.
/// </summary>
public class PayrollByWeek : WahooRecord {
    public DateTime? WeekStart { get; set; }
    public decimal? Hours { get; set; }
    public decimal FlsaRate { get; set; }
    public int PrFileId { get; set; }
};

public class AmountForEmployee : WahooRecord {
    public string EmpNbr { get; set; }
    public decimal? Amount { get; set; }
};

/// <summary>
/// One week of an employee's hour figures, keyed by SSN; each Qual field is the qualifying part of
/// its matching total.
/// </summary>
public class WeeklyEmployeeQop : WahooRecord {
    public DateTime WeekStart { get; set; }
    public decimal RegHours { get; set; }
    public decimal Overtime { get; set; }
    public decimal QualOvertime { get; set; }  // Subset of Overtime paid at 1.5x+ FLSA multiplier
    public decimal CompHours { get; set; }
    public decimal QualComphours { get; set; } // Subset of CompHours paid at 1.5x+ FLSA multiplier
    public decimal UsedComp { get; set; }
    public decimal QualUsedComp { get; set; }  // Subset of UsedComp paid at 1.5x+ FLSA multiplier
    public decimal RunningCompTotal { get; set; }
    public decimal Qoc { get; set; }
    public string SSN { get; set; } = string.Empty;
};
