using System;
using System.Linq;

namespace Galteza.Data.Calculators.Tax.Federal;

/// <summary>
/// Turns one period's gross pay into the yearly taxable income the federal brackets are read
/// with: the period pay less one allowance value per withholding allowance (plus the nonresident
/// alien amount when it applies), times the periods in a year.
/// </summary>
public class AnnualizedIncomeCalculator : IAnnualizedIncomeCalculator
{
    public decimal Calculate(int year, decimal grossIncomeForPeriod, PayrollFrequency frequency, int withholdingAllowances = 0, bool isAlienResident = false, FilingStatus filingStatus = FilingStatus.Single)
    {
        // Single throws InvalidOperationException when no table, or more than one table,
        // reports this Year, as FUTACalculator does.
        var table = TaxTables.Values.Single(t => t.Year == year);

        var periodIncome = grossIncomeForPeriod;

        if (withholdingAllowances > 0)
        {
            periodIncome -= withholdingAllowances * GetAllowance(table.Allowances, frequency, filingStatus);
        }

        // Nonresident aliens have an extra amount added to wages before the brackets apply. A
        // table without alien allowances (null) adds nothing.
        if (isAlienResident && table.AlienAllowances != null)
        {
            periodIncome += GetAllowance(table.AlienAllowances, frequency, filingStatus);
        }

        return PayrollFrequencies.CalculateAnnualized(frequency, periodIncome);
    }

    /// <summary>The filing status of a stored marital status, as the payroll calculation reads it.</summary>
    public FilingStatus GetEmployeeTaxStatus(string taxStatus) => PayrollCalculator.GetEmployeeTaxStatus(taxStatus);

    /// <summary>
    /// The row for the frequency and filing status; tables whose rows carry no status (or lack
    /// the status) give the first row for the frequency; no row at all gives 0.
    /// </summary>
    private static decimal GetAllowance(System.Collections.Generic.IEnumerable<AllowanceValue> allowances, PayrollFrequency frequency, FilingStatus filingStatus)
    {
        var rows = allowances.Where(a => a.PayrollFrequency == frequency).ToList();

        var row = rows.FirstOrDefault(a => a.FilingStatus == filingStatus) ?? rows.FirstOrDefault();

        return row?.Value ?? 0m;
    }
}
