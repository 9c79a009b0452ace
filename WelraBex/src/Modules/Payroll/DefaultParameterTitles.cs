namespace WelraBex.Modules.Payroll;

/// <summary>
/// Supplies default captions for the five deduction parameters, chosen by calculation type and,
/// where a type has several rows, by subtype.
/// </summary>
public static class DefaultParameterTitles
{
    /// <summary>
    /// When exactly one row matches calcType it is returned whatever subType is passed; subType
    /// only matters when several rows share the type.
    /// </summary>
    public static DeductionDefaultTitles? GetDefaultDeductionTitles(int calcType, string subType)
    {
        // Step 1: Filtriraj DefaultDeductionParamTitles po CalcType
        var filteredByCalcType = DefaultDeductionParamTitles
            .Where(wh => wh.CalcType == calcType)
            .ToList();

        // Step 3: Ako postoje više elemenata, filtriraj po SubType
        if(filteredByCalcType.Count != 1)
            return filteredByCalcType.FirstOrDefault(fd => string.Equals(fd.SubType, subType, StringComparison.OrdinalIgnoreCase));

        // Step 2: Ako postoji samo jedan element, vrati ga
        return filteredByCalcType.First();
    }

    /// <summary>
    /// The calculation types that have default captions, as the deduction window's calculation type list offers them.
    /// </summary>
    public static IEnumerable<int> CalcTypes => DefaultDeductionParamTitles.Select(t => t.CalcType).Distinct();

    /// <summary>
    /// Row order matters only within a calcType, since FirstOrDefault takes the first subtype
    /// match. Adding a second row to a calcType that has one makes subType required for it.
    /// </summary>
    private static readonly DeductionDefaultTitles[] DefaultDeductionParamTitles =
    [
        new DeductionDefaultTitles(1, "Pre2020", "Num Exemptions", "Additional Amount", "Percentage", "Adder", null),//1  //FEDERAL
        new DeductionDefaultTitles(1, "Post2020", "Dependent Amount", "Extra Withholding", "Deductions Amount", "Adder", "Other Income"),//2  //FEDERAL
        new DeductionDefaultTitles(2, null, null, "FICA Rate Override", "Add Amount (Match)", "Add Amount (Nonmatch)", null),//3
        new DeductionDefaultTitles(3, "IL", "Num Basic Allowances 1", "Num Basic Allowances 2", "Additional Amount (Also Used If Result < 0)", "Adder", null),//4  //STATE
        new DeductionDefaultTitles(3, "MI", "Num Exemptions (Box 6)", "Additional Amount (Box 7) (Also AGMD if AGMD < 0)", null,  "Adder", null),//5  //STATE
        new DeductionDefaultTitles(3, "NY", "Num Exemptions (Line 1)", "Additional Amount (Line 3)", null, "Adder", null),//6  //STATE
        new DeductionDefaultTitles(3, "OH", "Num Exemptions (Line 4)", "Additional Amount(Line 5)", null, "Adder", null),//7  //STATE
        new DeductionDefaultTitles(3, "WI", "Num Exemptions (Line 1(d))", "Additional Amount (Line 2)", null, "Adder", null),//8  //STATE
        new DeductionDefaultTitles(4, null, null, null, null, "Adder", null),//9 //50 // Close
        new DeductionDefaultTitles(5, null, "Pay Amount", null, null, null, null),//10 //53 // Pay Adjust
        new DeductionDefaultTitles(6, null, "Amount", "Percent", null, "Adder", null),//11 //51 // Fixed Amt
        new DeductionDefaultTitles(7, null, null, "Amount", null, "Adder", null),//12 //55 //Tip Cred
        new DeductionDefaultTitles(8, null, null, null, null,  "Adder", null),//13 //56 // OT
        new DeductionDefaultTitles(9, null, "Amount", "Percent", null, "Adder", null),//14 //61 // Six week
        new DeductionDefaultTitles(10, null, null, null, null, "Adder (If CurrHrs<>0)", null),//15  // Good Fri
        new DeductionDefaultTitles(11, null, "Amount (If No Last Pay)", null, null, "Adder", null),//16 62  Severance
        new DeductionDefaultTitles(12, null, "Percent", null, null, "Adder", null),//17 // 64 Accrual
        new DeductionDefaultTitles(13, null, null, null, null, "Adder", null),//18  // HSA FIXED
        new DeductionDefaultTitles(14, null, null, null, null, "Adder", null),//19 // Pension
        new DeductionDefaultTitles(15, null, null, null, null, "Adder", null),//20 // Tax Pension
        new DeductionDefaultTitles(16, null, "Amount", null, null, "Adder", null),//21 // 69 Commission // var
        new DeductionDefaultTitles(17, null, "Amount", "Percent", null, "Adder", null),//22 // 70 Tip Pay // var
        new DeductionDefaultTitles(18, null, null, "Med Rate Override", "Add Amount (Match)", "Add Amount (Nonmatch)", null),//23  //MEDICARE
        new DeductionDefaultTitles(19, null, null, null, null, "Adder", null),//24// 71 Union
        new DeductionDefaultTitles(20, null, null, null, null, null, null),//25 // 72 Retirement Health Savings
        new DeductionDefaultTitles(21, null, "Pct of Net (100 or Blank for All)", null, "Max Amount (After P4)", "Adder", null),//26 //HSA DIGIT
        new DeductionDefaultTitles(22, null, null, null, null, "Adder", null),//27 //Net pay
        new DeductionDefaultTitles(23, null, null, null, null, "Adder", null),//28 //SHO
        new DeductionDefaultTitles(24, null, null, null, null, "Adder", null),//29//Stock Opt
        new DeductionDefaultTitles(25, null, null, null, null, null, null),//30//Exclude Hrs
        new DeductionDefaultTitles(26, null, "Hours Factor", null, null, "Adder", null),//31//Soc Sec Hrs
        new DeductionDefaultTitles(27, null, null, null, null, "Adder", null),//32//coronavirus sick leave
        new DeductionDefaultTitles(28, null, "Amount (Inversed)", null, null, "Adder", null),//33//earning per capita tax
        new DeductionDefaultTitles(29, null, null, null, null, "Adder", null),//34//stock in comp programs
        new DeductionDefaultTitles(30, null, null, null, null, "Adder", null),//35//employer shared responsibility
        new DeductionDefaultTitles(31, null, null, null, null, "Adder", null),//36//nso stock options
        new DeductionDefaultTitles(32, null, null, null, null, "Adder", null),//37//gross adjust
        new DeductionDefaultTitles(33, null, "Hours Factor", null, null, null, null),//38//ny minumum wage
        new DeductionDefaultTitles(34, null, null, null, null, "Adder", null),//39//expense reimbursement kansas
        new DeductionDefaultTitles(35, null, null, null, null, "Adder", null),//40//group term life insurance parts a and b
        new DeductionDefaultTitles(36, null, "Exemption Factor", "Additional Amount", null, "Adder", null),//41//illinois state component tax
        new DeductionDefaultTitles(37, null, "Amount (If No Last Pay)", null, null, "Adder", null),//42//minnesota state taxable supplemental wages
        new DeductionDefaultTitles(38, null, "Num Exemptions", "Additional Amount", null, "Adder", null),//43//NC
        new DeductionDefaultTitles(39, null, "Threshhold Amount Override", null, null, null, null),//44//wash state long term care
        new DeductionDefaultTitles(40, null, null, null, null, null, null)//45//30K and Cap
    ];
}

/// <summary>
/// One row of default captions; a null title means that parameter has no default caption.
/// </summary>
public class DeductionDefaultTitles
{
    public DeductionDefaultTitles(int pCalcType, string? pSubType, string? pParam1, string? pParam2, string? pParam3, string? pParam4, string? pParam5)
    {
        CalcType = pCalcType;
        SubType = pSubType;
        Param1Title = pParam1;
        Param2Title = pParam2;
        Param3Title = pParam3;
        Param4Title = pParam4;
        Param5Title = pParam5;
    }

    public int CalcType { get; set; }
    public string? SubType { get; set; }
    public string? Param1Title { get; set; }
    public string? Param2Title { get; set; }
    public string? Param3Title { get; set; }
    public string? Param4Title { get; set; }
    public string? Param5Title { get; set; }
}
