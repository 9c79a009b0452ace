namespace WelraBex.Modules.Payroll;

/// <summary>
/// The names the W-2 employee calculations read on a deduction total: the calculation method is
/// its deduction type's CalcType (3 state, 4 local), and state and local amounts are grouped under
/// the W-2 tax ID.
/// </summary>
public partial class W2EmployeeDeductionTotals
{
    public int CalcMethod
    {
        get => CalcType;
        set => CalcType = value;
    }

    public string? StateCode => W2TaxId;

    /// <summary>The box 12 code (the W-2 tax ID), as EmployeeWageCalc groups box 12.</summary>
    public string? W2BoxCode => W2TaxId;

    /// <summary>The box 14 label (the tax ID), as EmployeeWageCalc groups box 14.</summary>
    public string? W2Box14Code => TaxId;

    /// <summary>Local withholding (CalcType 4); StateTaxFlag covers both 3 and 4.</summary>
    public bool LocalTaxFlag => CalcType == 4;
}

public partial class W2FormsViewModel
{
    /// <summary>
    /// Earnings from which a regular employee's box 1 wages also count as social security and
    /// Medicare wages: all of them (election workers use the FICA minimum from the tax INI).
    /// </summary>
    private decimal WagesLimit => 0m;
}
