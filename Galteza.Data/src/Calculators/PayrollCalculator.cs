/*
 * Computes a trial payroll for employees whose payroll ledger rows carry a fixed environment
 * marker. It loads deduction types and flags a fixed set of codes for calculation, sums each
 * employee's taxable ledger amounts into a gross, and loads each employee's deductions linked to
 * their types. For every employee with federal, state, FICA and Medicare deductions, it computes
 * flat and percentage deductions, federal, state and FICA taxes, net pay and an employer tax
 * share. The flags set on DeductionTypesTable must be in place before CalculateDeductions runs,
 * because that method reads them through each deduction's linked type.
 */
using Galteza.Data.Calculators.Tax;
using Galteza.Data.Calculators.Tax.Federal;
using Galteza.Data.Calculators.Tax.State;
using Galteza.Data.Common;
using Galteza.Data.Tables;
using WahooORM;

namespace Galteza.Data.Calculators;

public class PayrollCalculator
{
    /// <summary>
    /// Holds every row of dedtypes; the selection flags and the per-deduction DeductionInfo links
    /// both point into these rows.
    /// </summary>
    public WahooTable<DedTypes> DeductionTypesTable { get; set; }

    public async Task CalculatePayroll()
    {
        var codesToCalculate = new List<String>
        {
            "F",  //Federal income tax
            "S",   //State income tax
            "W",  //FICA withholding
            "M",  //Medicare withholding
            "B",  //Hourly benefits
            "CEL", //CEL Leave Comp Rate
            "D",  //Domestic
            "DD", //Direct Deposit
            "DMP", //457 Pre-Tax
            "DMR", //Morgan Stanley
            "HMR", //MedicalBenefitsReduction
            "HPC", //Health Savings
            "HRA", //Health 2
            "P",  //Prior Year vacation
            "Q", //Prior Year Sick Leave
            "V"   //vacation last year
        };

        var conn = await StaticData.CreateWahooConnection();
        
        int environment = 332;

        DeductionTypesTable = new WahooTable<DedTypes>(conn);

        await DeductionTypesTable.PrepareWahooQueryAndReadResults("select * from dedtypes");

        foreach (var dedCode in codesToCalculate)
        {
            // Only the first row with a matching code is flagged, and a code with no row is
            // skipped.
            var dedType = DeductionTypesTable.Rows.FirstOrDefault(ded => ded.DedCode.Equals(dedCode));

            if (dedType != null)
            {
                dedType.IsSelectedForCalc = true;
            }
        }

        var gltransList = new WahooTable<GLTrans>(conn);

        await gltransList.PrepareWahooQueryAndReadResults(
            $"select * from gltrans where soe='PR' and soetype='PR' and flag4={environment}");

        // Each group holds all ledger rows for one employee number, so each employee yields
        // exactly one PayrollData.
        var gltransGroups = gltransList.Rows.GroupBy(trans => trans.EmpNbr);


        // This query is deferred, so records are built while the loop below walks it, and the
        // mutated records are the ones collected.
        var payrollList = gltransGroups.Select(employeeTrans => new PayrollData
        {
            GrossAmount = employeeTrans.Where(trans => trans.Taxable.GetValueOrDefault()).Sum(trans => trans.Amount.GetValueOrDefault()),
            EmployeeNumber = employeeTrans.First().EmpNbr
        });


        var empList = new WahooTable<PrFile>(conn);

        await empList.PrepareWahooQueryAndReadResults("select * from prfile order by empnbr");

        foreach (var emp in empList.Rows)
        {
            // Each employee gets its own table over the shared connection.
            emp.PrDedsList = new WahooTable<PrDeds>()
            {
                PortalInterfaceCalls = conn
            };

            await emp.PrDedsList.PrepareWahooQueryAndReadResults(
                $"select * from prdeds where empnbr='{emp.EmpNbr?.Replace("'", "''")}'");

            foreach (var prded in emp.PrDedsList.Rows)
            {
                // DeductionInfo stays null for a code with no dedtypes row.
                prded.DeductionInfo = DeductionTypesTable.Rows.FirstOrDefault(ded => ded.DedCode.Equals(prded.DedCode));
            }
        }

        var testResults = new List<PayrollData>();

        foreach (var record in payrollList)
        {
            var employee = empList.Rows.FirstOrDefault(ep => ep.EmpNbr.Equals(record.EmployeeNumber));

            // An unmatched employee leaves this null, so all four lookups below are null and the
            // record is skipped.
            var empDeductions = employee?.PrDedsList.Rows;

            var empFedDeduction = empDeductions?.FirstOrDefault(ded => ded.DeductionInfo.CalcType.Equals(CalcTypes.ctFederalTax));
            var empStateDeduction = empDeductions?.FirstOrDefault(ded => ded.DeductionInfo.CalcType.Equals(CalcTypes.ctStateTax));
            var empFicaDeduction = empDeductions?.FirstOrDefault(ded => ded.DeductionInfo.CalcType.Equals(2));
            var empMedicareDeduction = empDeductions?.FirstOrDefault(ded => ded.DeductionInfo.CalcType.Equals(18));

            // Employees lacking any one of the four tax deductions get no results at all.
            if (empFedDeduction == null ||
                empStateDeduction == null ||
                empFicaDeduction == null ||
                empMedicareDeduction == null)
            {
                continue;
            }

            // A missing AnnualNbrPays becomes 0.
            var payPeriod = PayrollFrequencies.AnnualizedPayPeriods(employee.AnnualNbrPays.GetValueOrDefault());

            var annualizedIncomeCalculator = new AnnualizedIncomeCalculator();

            var grossamount = record.GrossAmount;

            // Results come back in CalcOrder order, and every amount is based on the full gross,
            // not on gross reduced by earlier deductions.
            record.CalculatedDeductions = CalculateDeductions(grossamount,
                empDeductions.OrderBy(ded => ded.DeductionInfo.CalcOrder));

            // With gross 1000, exempt 50 and deferred 100, federal taxable wages are 850 and FICA
            // taxable wages 950.
            var exemptAmount = record.CalculatedDeductions.Where(dedr => dedr.Exempt).Sum(dedr => dedr.Amount);
            var deferredAmount = record.CalculatedDeductions.Where(dedr => dedr.Deferred).Sum(dedr => dedr.Amount);

            var federalTaxableWages = grossamount - exemptAmount - deferredAmount;
            var ficaTaxableWages = grossamount - exemptAmount;

            int taxYear = 2018;
            // The cast truncates toward zero, so a Param1 of 2.7 gives 2 allowances.
            int fedAllowances = (int)empFedDeduction.Param1.GetValueOrDefault();
            int stateAllowances = (int)empStateDeduction.Param1.GetValueOrDefault();

            var filingStatus = GetEmployeeTaxStatus(employee.MaritalStatus);
            // Enum.Parse is case-sensitive and throws for a null state or a name that is not a
            // StateOrProvince member.
            var state = (StateOrProvince)Enum.Parse(typeof(StateOrProvince), employee.State);

            var annualizedIncome = annualizedIncomeCalculator.Calculate(taxYear, federalTaxableWages, payPeriod,
                fedAllowances, false, filingStatus);
            var annualFedTax = new FederalWithholdingCalculator().Calculate(taxYear, annualizedIncome, filingStatus);
            // A negative annual figure is clamped to zero before being spread back over the pay
            // periods.
            var fedTax = PayrollFrequencies.CalculateDeannualized(payPeriod, Math.Max(0m, annualFedTax));

            var ficaResult = new FicaCalculator().Calculate(taxYear, ficaTaxableWages);
            var medicareTax = ficaResult.Medicare;
            var socialSecurityTax = ficaResult.SocialSecurity;

            var stateTax = CalculateStateTax(state, taxYear, new StateTaxCalcParams
            {
                FilingStatus = filingStatus,
                GrossWages = federalTaxableWages,
                PersonalAllowances = stateAllowances,
                DependentAllowances = 0,
                PayPeriodFrequency = payPeriod
            });

            // Param2 on the tax deductions is added as a flat extra amount per period.
            stateTax += empStateDeduction.Param2.GetValueOrDefault();
            fedTax += empFedDeduction.Param2.GetValueOrDefault();

            // The tax lands only in an entry CalculateDeductions already made; if the deduction
            // was inactive or its type unselected, the computed tax is dropped and not counted in
            // net pay.
            var stateResult = record.CalculatedDeductions.FirstOrDefault(st => st.DeductionCode.Equals(empStateDeduction.DedCode));
            if (stateResult != null)
            {
                stateResult.Amount = stateTax;
            }

            var fedResult = record.CalculatedDeductions.FirstOrDefault(st => st.DeductionCode.Equals(empFedDeduction.DedCode));
            if (fedResult != null)
            {
                fedResult.Amount = fedTax;
            }

            var ficaDeductionResult = record.CalculatedDeductions.FirstOrDefault(st => st.DeductionCode.Equals(empFicaDeduction.DedCode));
            if (ficaDeductionResult != null)
            {
                ficaDeductionResult.Amount = socialSecurityTax;
            }

            var medicareResult = record.CalculatedDeductions.FirstOrDefault(st => st.DeductionCode.Equals(empMedicareDeduction.DedCode));
            if (medicareResult != null)
            {
                medicareResult.Amount = medicareTax;
            }

            // Gross 1000 with deductions totalling 230 gives net pay 770.
            record.NetPay = record.GrossAmount - record.CalculatedDeductions.Sum(amt => amt.Amount);

            // Added after net pay is set, so the employer's Medicare and Social Security share is
            // not subtracted from the employee.
            var employerShare = new DeductionCalcResult()
            {
                DeductionCode = "EFM",
                Amount = ficaResult.MedicareEmployer + ficaResult.SocialSecurityEmployer
            };

            record.CalculatedDeductions.Add(employerShare);

            testResults.Add(record);
        }

        testResults.Sum(aa => aa.CalculatedDeductions.Where(dd => dd.DeductionCode.Equals("S"))
            .Sum(dd => dd.Amount));
        testResults.Sum(aa => aa.CalculatedDeductions.Where(dd => dd.DeductionCode.Equals("W"))
            .Sum(dd => dd.Amount));
        testResults.Sum(aa => aa.CalculatedDeductions.Where(dd => dd.DeductionCode.Equals("F"))
            .Sum(dd => dd.Amount));
        testResults.Sum(aa => aa.CalculatedDeductions.Where(dd => dd.DeductionCode.Equals("M"))
            .Sum(dd => dd.Amount));
        testResults.Sum(aa => aa.CalculatedDeductions.Where(dd => dd.DeductionCode.Equals("DMP"))
            .Sum(dd => dd.Amount));
        testResults.Sum(aa => aa.CalculatedDeductions.Sum(dd => dd.Amount));
        testResults.Sum(aa => aa.NetPay);
        testResults.Sum(aa => aa.GrossAmount);
    }

    /// <summary>
    /// Builds one result per active, selected deduction; types 6 and 9 get an amount here, and
    /// every other type stays at zero as a placeholder for the tax step to fill.
    /// </summary>
    private List<DeductionCalcResult> CalculateDeductions(decimal grossPayAmount,
        IEnumerable<PrDeds> empDeductionList)
    {
        var results = new List<DeductionCalcResult>();

        foreach (var deduction in empDeductionList)
        {
            // Deductions with status "I" produce no entry.
            if (deduction.Status.Equals("I"))
            {
                continue;
            }

            if (deduction.DeductionInfo.IsSelectedForCalc == false)
            {
                continue;
            }

            var curDed = new DeductionCalcResult()
            {
                DeductionCode = deduction.DedCode,
                Deferred = deduction.DeductionInfo.DeferredCompFlag.GetValueOrDefault(),
                Exempt = deduction.DeductionInfo.ExemptFlag.GetValueOrDefault()
            };

            switch (deduction.DeductionInfo.CalcType)
            {
                case 6:
                case 9:
                    // Gross 1000 with Param2 5, Param1 10 and Param4 2.5 gives 50 + 10 + 2.5 =
                    // 62.50; a midpoint such as 12.345 rounds to 12.35.
                    curDed.Amount = decimal.Round(
                        (grossPayAmount * (deduction.Param2.GetValueOrDefault() / 100m)) +
                        deduction.Param1.GetValueOrDefault() +
                        deduction.Param4.GetValueOrDefault()
                        , 2, MidpointRounding.AwayFromZero);
                    break;
            }

            results.Add(curDed);
        }

        return results;
    }

    /// <summary>
    /// Returns zero when the tax table for the state and year is missing or does not implement
    /// IStateTaxCalculator.
    /// </summary>
    private decimal CalculateStateTax(StateOrProvince state, int year, StateTaxCalcParams calcParams)
    {
        var stateCalculator = TaxTables.GetForState(state, year) as IStateTaxCalculator;

        return stateCalculator?.Calculate(calcParams) ?? 0;
    }

    /// <summary>
    /// One employee's totals for the run; CalculatedDeductions is null until the main loop assigns
    /// it.
    /// </summary>
    public class PayrollData
    {
        public decimal GrossAmount { get; set; }
        public String EmployeeNumber { get; set; }
        public List<DeductionCalcResult> CalculatedDeductions { get; set; }
        public decimal NetPay { get; set; }
    }

    /// <summary>
    /// One computed line; Exempt reduces both federal and FICA wages, while Deferred reduces
    /// federal (and state) wages only.
    /// </summary>
    public class DeductionCalcResult
    {
        public decimal Amount { get; set; }
        public bool Exempt { get; set; }
        public bool Deferred { get; set; }
        public String DeductionCode { get; set; }
    }

    /// <summary>
    /// Any code other than "S", "M" or "H", including null, falls back to Single.
    /// </summary>
    internal static FilingStatus GetEmployeeTaxStatus(String taxStatus)
    {
        switch (taxStatus)
        {
            case "S":
                return FilingStatus.Single;
            case "M":
                return FilingStatus.MarriedFilingJoint;
            case "H":
                return FilingStatus.HeadOfHousehold;
            default:
                return FilingStatus.Single;
        }
    }
    
}
