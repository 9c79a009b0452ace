/*
 * Checks federal withholding, FICA, pay-frequency conversion and state tax tables against
 * hand-worked figures, and each test's comment traces the arithmetic its expected value rests on.
 * Most tests build a calculator directly. Others reach state tables through TaxTables.GetForState.
 * Its result can be a calculator, a bare header that carries only a wage base, or one that throws
 * for a year it has no figures for.
 */
using Galteza.Data.Calculators.Tax;
using Galteza.Data.Calculators.Tax.Federal;
using Galteza.Data.Calculators.Tax.State;
using Xunit;

namespace Program.Tests.Data;

public class TaxCalculatorTests
{
    [Fact]
    public void FederalWithholding_2018_WeeklySingleOneAllowance()
    {
        // 1000 - 79.80 (2018 weekly allowance) = 920.20, x 52 = 47,850.40 a year.
        var annual = new AnnualizedIncomeCalculator().Calculate(2018, 1000m, PayrollFrequency.Weekly, 1, false, FilingStatus.Single);
        // The first argument is the tax year; the wages are per period and come back as a yearly
        // figure.
        Assert.Equal(47850.40m, annual);

        // Single 42,400-86,200 row: 4,453.50 + 22% of 5,450.40 = 5,652.588.
        var tax = new FederalWithholdingCalculator().Calculate(2018, annual, FilingStatus.Single);
        // The exact figure 5,652.588 is asserted as 5,652.59, so federal withholding comes back
        // rounded to cents.
        Assert.Equal(5652.59m, tax);
    }

    [Fact]
    public void FederalWithholding_2018_MarriedUsesItsOwnBrackets()
    {
        // MFJ 30,600-88,950 row: 1,905 + 12% of 19,400 = 4,233.
        Assert.Equal(4233.00m, new FederalWithholdingCalculator().Calculate(2018, 50000m, FilingStatus.MarriedFilingJoint));
    }

    [Fact]
    public void FederalWithholding_2018_MonthlySingleUses2018Allowance()
    {
        // 5,000 - 345.83 (2018 monthly allowance, 4,150 / 12) = 4,654.17, x 12 = 55,850.04 a year.
        Assert.Equal(55850.04m, new AnnualizedIncomeCalculator().Calculate(2018, 5000m, PayrollFrequency.Monthly, 1, false, FilingStatus.Single));
    }

    [Fact]
    public void FederalWithholding_MarriedAndWidowerBasesAreTheLowerBandsTax()
    {
        var calculator = new FederalWithholdingCalculator();

        // 2014 MFJ 26,600-82,250 row: 10% of (26,600 - 8,450) = 1,815, + 15% of 23,400 = 5,325.
        Assert.Equal(5325.00m, calculator.Calculate(2014, 50000m, FilingStatus.MarriedFilingJoint));

        // 2013 widower rows mirror 2013 MFJ: 26,150-80,800 row, 1,785 + 15% of 23,850 = 5,362.50.
        Assert.Equal(5362.50m, calculator.Calculate(2013, 50000m, FilingStatus.WidowerWithDependentChild));
    }

    [Fact]
    public void Fica_2018_CapsSocialSecurityAtWageBase()
    {
        // 130,000 is above the wage base, so the Social Security part is capped while Medicare is
        // not.
        var result = new FicaCalculator().Calculate(2018, 130000m);

        // 128,400 x 6.2% = 7,960.80; Medicare has no cap: 130,000 x 1.45% = 1,885.
        Assert.Equal(7960.80m, result.SocialSecurity);
        // The employer's Social Security share equals the employee's at the same capped base.
        Assert.Equal(7960.80m, result.SocialSecurityEmployer);
        Assert.Equal(1885.00m, result.Medicare);
    }

    [Fact]
    public void Fica_2018_AdditionalMedicareOnlyForEmployee()
    {
        var result = new FicaCalculator().Calculate(2018, 250000m);

        // 250,000 x 1.45% = 3,625, plus 0.9% of the 50,000 over 200,000 = 450.
        Assert.Equal(4075.00m, result.Medicare);
        // The employer Medicare figure is the plain 1.45% only; the extra 450 falls on the
        // employee alone.
        Assert.Equal(3625.00m, result.MedicareEmployer);
    }

    [Fact]
    public void AnnualizeAndDeannualize()
    {
        // BiWeekly is 26 periods, so 1,500 x 26 = 39,000; SemiMonthly is 24, so 24,000 / 24 =
        // 1,000; a count of 0 matches no frequency and throws.
        Assert.Equal(39000m, PayrollFrequencies.CalculateAnnualized(PayrollFrequency.BiWeekly, 1500m));
        Assert.Equal(1000m, PayrollFrequencies.CalculateDeannualized(PayrollFrequency.SemiMonthly, 24000m));
        Assert.Equal(PayrollFrequency.BiWeekly, PayrollFrequencies.AnnualizedPayPeriods(26));
        Assert.Throws<ArgumentOutOfRangeException>(() => PayrollFrequencies.AnnualizedPayPeriods(0));
    }

    [Fact]
    public void Michigan_2018_ThroughGetForState()
    {
        // The as-cast followed by NotNull checks that the Michigan table implements the calculator
        // interface.
        var calculator = TaxTables.GetForState(StateOrProvince.MI, 2018) as IStateTaxCalculator;
        Assert.NotNull(calculator);

        // Quarterly 15,000 = 60,000 a year, less 2 x 4,000 = 52,000 x 4.25% = 2,210 / 4 = 552.50.
        var tax = calculator.Calculate(new StateTaxCalcParams
        {
            GrossWages = 15000m,
            PersonalAllowances = 2,
            PayPeriodFrequency = PayrollFrequency.Quarterly,
            FilingStatus = FilingStatus.Single
        });
        Assert.Equal(552.50m, tax);
    }

    [Fact]
    public void Delaware_SingleOneAllowance()
    {
        // 33,250 - 3,250 = 30,000: 1,001 + 5,000 x 5.55% = 1,278.50, less 110 = 1,168.50.
        var tax = new Galteza.Data.Calculators.Tax.State.Delaware.TaxTable()
            .Calculate(33250m, PayrollFrequency.Annually, FilingStatus.Single, 1);
        Assert.Equal(1168.50m, tax);
    }

    [Fact]
    public void GetForState_YearlessTableKeepsItsNotConfiguredPath()
    {
        Assert.Equal(7000m, TaxTables.GetForState(StateOrProvince.AZ, 2017).SuiWageBase);
        // For a year without figures the same state throws NotImplementedException; the lambda
        // covers both the lookup and the property read, so either one may raise it.
        Assert.Throws<NotImplementedException>(() => TaxTables.GetForState(StateOrProvince.AZ, 2019).SuiWageBase);
    }

    [Fact]
    public void GetForState_FallsBackToSuiList()
    {
        var header = TaxTables.GetForState(StateOrProvince.AL, 2014);

        Assert.Equal(8000m, header.SuiWageBase);
        // With exactMatch false, any type implementing the interface fails the check, so this
        // state's entry offers a wage base and no withholding.
        Assert.IsNotType<IStateTaxCalculator>(header, exactMatch: false);
    }

    [Fact]
    public void Minnesota_2018_SingleOneAllowance_AndUnlistedStatusThrows()
    {
        var calculator = (IStateTaxCalculator)TaxTables.GetForState(StateOrProvince.MN, 2018);
        var wages = new StateTaxCalcParams
        {
            GrossWages = 30000m,
            PersonalAllowances = 1,
            PayPeriodFrequency = PayrollFrequency.Annually,
            FilingStatus = FilingStatus.Single
        };

        // 30,000 - 4,150 = 25,850 in the 2,350-28,240 band: (25,850 - 2,350) x 5.35% = 1,257.25.
        Assert.Equal(1257.25m, calculator.Calculate(wages));

        wages.FilingStatus = FilingStatus.HeadOfHousehold;
        // Head of household has no row in this table, so the same parameters with only the status
        // changed throw.
        Assert.Throws<InvalidOperationException>(() => calculator.Calculate(wages));
    }

    [Fact]
    public void Kentucky_2018_FlatRateThenExemptionCredit()
    {
        var calculator = (IStateTaxCalculator)TaxTables.GetForState(StateOrProvince.KY, 2018);

        // 40,000 - 2,530 = 37,470, all at the flat 2018 rate: 37,470 x 5% = 1,873.50; less the 10
        // credit = 1,863.50.
        Assert.Equal(1863.50m, calculator.Calculate(new StateTaxCalcParams
        {
            GrossWages = 40000m,
            PersonalAllowances = 1,
            PayPeriodFrequency = PayrollFrequency.Annually,
            FilingStatus = FilingStatus.Single
        }));
    }

    [Fact]
    public void NewJersey_2018_EachRateHasOneTopBandAbove5Million()
    {
        // This table is built directly, and its Calculate takes a Rate letter where other tables
        // take a filing status.
        var table = new Galteza.Data.Calculators.Tax.State.NewJersey.TaxTable2018();

        // 6,000,000 - 1,000 = 5,999,000: the 5,000,000 row's base + 999,000 x 15.6% = 155,844.
        Assert.Equal(634024.00m, table.Calculate(6000000m, PayrollFrequency.Annually, Rate.A, 1));
        // Rates A and E give totals 2,310 apart for the same wages, so each rate reaches its own
        // top band.
        Assert.Equal(631714.00m, table.Calculate(6000000m, PayrollFrequency.Annually, Rate.E, 1));
    }

    [Fact]
    public void Hawaii_2018_SingleOneAllowance()
    {
        // Unlike the federal figure, this result is not rounded: 1,723.056 / 12 stays 143.588.
        var calculator = (IStateTaxCalculator)TaxTables.GetForState(StateOrProvince.HI, 2018);

        // Monthly 2,500 = 30,000 a year, less 1,144 = 28,856 in the 24,000-36,000 row:
        // 1,354 + 4,856 x 7.6% = 1,723.056 a year, 143.588 a month.
        Assert.Equal(143.588m, calculator.Calculate(new StateTaxCalcParams
        {
            GrossWages = 2500m,
            PersonalAllowances = 1,
            PayPeriodFrequency = PayrollFrequency.Monthly,
            FilingStatus = FilingStatus.Single
        }));
    }

    [Fact]
    public void YearsWithoutOneConfiguredTable_Throw()
    {
        // 2011 is listed but carries no figures; 2012 has two tables (January and October), which
        // the Single lookup refuses.
        Assert.Throws<NotImplementedException>(() => new FicaCalculator().Calculate(2011, 1000m));
        // The two exception types separate a year with no figures from a year with more than one
        // table.
        Assert.Throws<InvalidOperationException>(() => new FicaCalculator().Calculate(2012, 1000m));
        // GetFicaMax, given a date, hits the same empty year.
        Assert.Throws<NotImplementedException>(() => TaxTables.GetFicaMax(new DateTime(2011, 6, 1)));
    }
}
