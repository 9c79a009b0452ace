using System;

namespace Galteza.Data.Calculators.Tax;

/// <summary>
/// Pay periods per year for each PayrollFrequency, and the conversions between a period amount
/// and its yearly amount. Daily uses 260 working days, as the federal allowance tables do.
/// </summary>
public static class PayrollFrequencies
{
    public static int PeriodsPerYear(PayrollFrequency frequency) => frequency switch
    {
        PayrollFrequency.Daily => 260,
        PayrollFrequency.Weekly => 52,
        PayrollFrequency.BiWeekly => 26,
        PayrollFrequency.SemiMonthly => 24,
        PayrollFrequency.Monthly => 12,
        PayrollFrequency.Quarterly => 4,
        PayrollFrequency.Annually => 1,
        _ => throw new ArgumentOutOfRangeException(nameof(frequency), frequency, "Unknown payroll frequency")
    };

    /// <summary>
    /// The frequency for a number of pays a year (prfile AnnualNbrPays). A count that matches no
    /// frequency throws, 0 (no value on file) included.
    /// </summary>
    public static PayrollFrequency AnnualizedPayPeriods(int payPeriodsPerYear) => payPeriodsPerYear switch
    {
        260 => PayrollFrequency.Daily,
        52 => PayrollFrequency.Weekly,
        26 => PayrollFrequency.BiWeekly,
        24 => PayrollFrequency.SemiMonthly,
        12 => PayrollFrequency.Monthly,
        4 => PayrollFrequency.Quarterly,
        1 => PayrollFrequency.Annually,
        _ => throw new ArgumentOutOfRangeException(nameof(payPeriodsPerYear), payPeriodsPerYear, "No payroll frequency has this many pays a year")
    };

    /// <summary>
    /// A period amount as a yearly amount, unrounded: 1,000 weekly gives 52,000.
    /// </summary>
    public static decimal CalculateAnnualized(PayrollFrequency frequency, decimal periodAmount) =>
        periodAmount * PeriodsPerYear(frequency);

    /// <summary>
    /// A yearly amount spread back over one period, unrounded; callers round as their rules say.
    /// </summary>
    public static decimal CalculateDeannualized(PayrollFrequency frequency, decimal annualAmount) =>
        annualAmount / PeriodsPerYear(frequency);
}
