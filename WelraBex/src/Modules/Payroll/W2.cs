/*
 * Plain data shapes for W-2 preparation, with no logic beyond constructors and defaults.
 * W2TaxableWages and W2EmployeeDeductionTotals carry per-employee totals keyed by EmpNbr.
 * W2CalcRecord extends PRW2 with lists of CodeAmount entries for boxes 12 and 14 and for state and
 * local lines, plus the employee's PrFile. W3Record holds the employer's identity and the summed
 * amounts for a W-3 summary.
 */
using Galteza.Data.CustomData;
using Galteza.Data.Tables;
using WahooORM;

namespace WelraBex.Modules.Payroll;

/// <summary>
/// One employee's total amount, keyed by EmpNbr.
/// </summary>
public class W2TaxableWages : WahooRecord
{
    public decimal? TotAmount { get; set; }
    public string? EmpNbr { get; set; }
}

/// <summary>
/// A code paired with up to two amounts and an optional text value, as used for the W-2 box and
/// state/local lists.
/// </summary>
public class CodeAmount
{
    /// <summary>
    /// The shorter constructors chain to the full one, which sets Amount2 to 0 and CodeValue to an
    /// empty string rather than null when they are omitted.
    /// </summary>
    public CodeAmount(string code, decimal amt1) : this(code, amt1, 0, string.Empty)
    {
    }

    public CodeAmount(string code, decimal amt1, decimal amt2) : this(code, amt1, amt2, string.Empty)
    {
    }

    public CodeAmount(string code, decimal amt1, decimal amt2, string codeValue)
    {
        Code = code;
        Amount1 = amt1;
        Amount2 = amt2;
        CodeValue = codeValue;
    }

    /// <summary>
    /// Declared nullable, but every constructor assigns Code and CodeValue, and CodeValue is never
    /// null unless null is passed in.
    /// </summary>
    public string? Code { get; set; }
    public string? CodeValue { get; set; }
    public decimal Amount1 { get; set; }
    public decimal Amount2 { get; set; }
}

public class W3Record
{
    /// <summary>
    /// Every string property other than ControlNumber, which has its own initializer, is set to
    /// empty here. No string on a new W3Record starts out null.
    /// </summary>
    public W3Record()
    {
        EstablishmentNumber = string.Empty;
        EmployerIdentificationNumber = string.Empty;
        EmployersName = string.Empty;
        EmployerAddr1 = string.Empty;
        EmployerAddr2 = string.Empty;
        EmployerState = string.Empty;
        EmployerCity = string.Empty;
        EmployerZip = string.Empty;
        OtherEinUsed = string.Empty;
        StateCode = string.Empty;
        EmployersStateId = string.Empty;
        EmployersContactPerson = string.Empty;
        TitleOfContactPerson = string.Empty;
        EmployersFaxNumber = string.Empty;
        EmployersTelephoneNumber = string.Empty;
        EmployersEmailAddress = string.Empty;
    }

    public string ControlNumber { get; set; } = string.Empty;

    /// <summary>
    /// Kind of Payer
    /// </summary>
    public EmploymentCodeEnum KindOfPayer { get; set; }

    /// <summary>
    /// Kind of Employer
    /// </summary>
    public KindOfEmployerEnum KindOfEmployer { get; set; }

    /// <summary>
    /// 3rd Party Sick
    /// </summary>
    public bool ThirdPartySick { get; set; }

    /// <summary>
    /// Nothing here counts the W-2s; this stays 0 until a caller sets it.
    /// </summary>
    public int NumberOfW2 { get; set; }

    /// <summary>
    /// Establishment #. (EIN Last 5)
    /// </summary>
    public string EstablishmentNumber { get; set; }

    /// <summary>
    /// Employer Identification Number.  (EIN First 2)
    /// </summary>
    public string EmployerIdentificationNumber { get; set; }

    /// <summary>
    /// Employers Name
    /// </summary>
    public string EmployersName { get; set; }

    /// <summary>
    /// Employers Address 1
    /// </summary>
    public string EmployerAddr1 { get; set; }

    /// <summary>
    /// Employers Address 2
    /// </summary>
    public string EmployerAddr2 { get; set; }

    /// <summary>
    /// Employers State
    /// </summary>
    public string EmployerState { get; set; }

    /// <summary>
    /// Employers City
    /// </summary>
    public string EmployerCity { get; set; }

    /// <summary>
    /// Employers Zip
    /// </summary>
    public string EmployerZip { get; set; }

    /// <summary>
    /// Starts empty like the other identity strings.
    /// </summary>
    public string OtherEinUsed { get; set; }

    /// <summary>
    /// State Code.
    /// </summary>
    public string StateCode { get; set; }

    /// <summary>
    /// State ID number from above state records.
    /// </summary>
    public string EmployersStateId { get; set; }

    /// <summary>
    /// Contact Person
    /// </summary>
    public string EmployersContactPerson { get; set; }

    /// <summary>
    /// Title of Contact Person
    /// </summary>
    public string TitleOfContactPerson { get; set; }

    /// <summary>
    /// Fax Number
    /// </summary>
    public string EmployersFaxNumber { get; set; }

    /// <summary>
    /// Telephone Number
    /// </summary>
    public string EmployersTelephoneNumber { get; set; }

    /// <summary>
    /// Email Address
    /// </summary>
    public string EmployersEmailAddress { get; set; }

    /// <summary>
    /// All monetary totals default to 0 and are not derived here. A caller must sum them from the
    /// employee records before the W3Record is used.
    /// </summary>
    public decimal WagesTipsOther { get; set; }
    public decimal FederalIncomeTax { get; set; }
    public decimal SocialSecurityWages { get; set; }
    public decimal SocialSecurityTax { get; set; }
    public decimal MedicareWages { get; set; }
    public decimal MedicareTax { get; set; }
    public decimal SocialSecurityTips { get; set; }
    public decimal AllocatedTips { get; set; }
    public decimal DependentCareBenefits { get; set; }
    public decimal NonQualifiedPlans { get; set; }
    public decimal DeferredCompensation { get; set; }
    public decimal ForThirdPartySickPay { get; set; }
    public decimal IncomeTaxWithheldByThirdPartySickPay { get; set; }
    public decimal StateWagesTips { get; set; }
    public decimal StateIncomeTax { get; set; }
    public decimal LocalWagesTips { get; set; }
    public decimal LocalIncomeTax { get; set; }
}

public class W2CalcRecord : PRW2
{
    /// <summary>
    /// Each list starts empty, so callers can add entries without a null check.
    /// </summary>
    public List<CodeAmount> Box12 { get; set; } = [];
    public List<CodeAmount> Box14 { get; set; } = [];
    public List<CodeAmount> States { get; set; } = [];
    public List<CodeAmount> Local { get; set; } = [];
    /// <summary>
    /// Nullable, so code reading the employee must handle a record with no PrFile attached.
    /// </summary>
    public PrFile? Employee { get; set; }
}

public partial class W2EmployeeDeductionTotals
{
    /// <summary>
    /// One employee's total for one deduction code, together with that code's calc type, flags and
    /// W-2 box. The nullable members may hold no value.
    /// </summary>
    public decimal? TotAmount { get; set; }

    public string? EmpNbr { get; set; }
    public string? DedCode { get; set; }
    public int CalcType { get; set; }
    public bool? DeferredCompFlag { get; set; }
    public bool? ExemptFlag { get; set; }
    public int? W2Box { get; set; }
    public decimal? Param5Total { get; set; }
    public bool StateTaxFlag { get; set; }
    public string? W2TaxId { get; set; }
    public string? TaxId { get; set; }
}
