using Galteza.Data.Tables;

namespace WelraBex.Modules.Payroll;

/// <summary>
/// One deduction taken on a paycheck: the employee, the deduction code, its calc type and the amount.
/// </summary>
public class PayrollCheckDeduction
{
    public string EmpNbr { get; set; } = string.Empty;
    public string DedCode { get; set; } = string.Empty;
    public int CalcType { get; set; }
    public decimal DedAmt { get; set; }
}

/// <summary>
/// The tax data of one paycheck: the deductions taken on it and the debt repayments among them.
/// </summary>
public class PayrollCheckTaxData
{
    public List<PayrollCheckDeduction> Deductions { get; set; } = [];
    public List<PayrollCheckDeduction> DebtRepay { get; set; } = [];
}

public partial class TaxEmpPayrollEarnings
{
    /// <summary>
    /// Gets or sets the deductions of this employee's check in the payroll; filled by
    /// PrTaxData.LoadTaxData from the DedHist rows of the payroll.
    /// </summary>
    public PayrollCheckTaxData? PrTaxData { get; set; }

    /// <summary>
    /// Gets the check date, which is the payroll's pay date.
    /// </summary>
    public DateTime? ChkDate => PayDate;

    /// <summary>
    /// Gets the check's gross pay: the wages, social security tips, allocated tips and dependent
    /// care paid in the payroll.
    /// </summary>
    public decimal TotCurrGrossPay => Wages + SocSecTips + AllocTips + DepCare;
}

public partial class PrTaxData
{
    /// <summary>
    /// Gives each employee's per-payroll earnings the DedHist rows of that employee and payroll.
    /// </summary>
    private void FillPayrollCheckTaxData()
    {
        var byPayroll = DeductionsTable.Rows
            .Where(r => r.PayrollID != null)
            .ToLookup(r => (r.PayrollID!.Value, r.EmpNbr.ToUpperInvariant()));
        foreach (var earnings in EmployeeTaxableEarnings.Concat(EmployeeNonTaxableEarnings)
                     .SelectMany(emp => emp.EarningsByPayroll ?? []))
        {
            earnings.PrTaxData = new PayrollCheckTaxData
            {
                Deductions = byPayroll[(earnings.PayrollId, earnings.EmpNbr.ToUpperInvariant())]
                    .Select(r => new PayrollCheckDeduction { EmpNbr = r.EmpNbr, DedCode = r.DedCode, CalcType = r.CalcType ?? 0, DedAmt = r.PostCalcAdjustment ?? r.Amount ?? 0 })
                    .ToList(),
            };
        }
    }
}

/// <summary>
/// Deduction code comparisons of the quarterly tax forms.
/// </summary>
public static class DeductionCodeExtensions
{
    /// <summary>
    /// True when both codes name the same deduction, ignoring case and surrounding spaces.
    /// </summary>
    public static bool IsEquivalentTo(this string? code, string? other) =>
        !string.IsNullOrWhiteSpace(code) && string.Equals(code.Trim(), other?.Trim(), StringComparison.OrdinalIgnoreCase);
}

public partial class QuarterlyTaxFormsViewModel
{
    /// <summary>
    /// The deduction code of the social security (FICA) withholding deduction type.
    /// </summary>
    private string? FicaDedCode =>
        _deductionTypes.Rows.FirstOrDefault(fd => fd.CalcType == DeductionTypes.Ss)?.DedCode;

    /// <summary>
    /// The deduction code of the Medicare withholding deduction type.
    /// </summary>
    private string? MedicareDedCode =>
        _deductionTypes.Rows.FirstOrDefault(fd => fd.CalcType == DeductionTypes.Med)?.DedCode;
}
