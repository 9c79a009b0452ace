/*
 * Supplies one year's federal payroll figures through the ITaxTable contract: payroll tax rates
 * with their wage bases, a graduated annual bracket table for each filing status, and a
 * per-pay-period allowance amount. Every member is a read-only computed property and the class has
 * no fields, so any instance returns the same numbers. Brackets and Allowances build new objects
 * on each read, so editing a returned entry changes nothing that a later read sees. A consumer
 * picks the rows that match a filing status and the allowance that matches a pay frequency.
 */
#region Using Directives

using System;
using System.Collections.Generic;

#endregion

namespace Galteza.Data.Calculators.Tax.Federal;

public sealed class TaxTable2013 : ITaxTable
{
	#region Properties

	/// <summary>
	/// Year is derived from this value, so changing the date here also changes Year; there is no
	/// separate year constant to keep in step.
	/// </summary>
	public DateTime EffectiveDate => new DateTime(2013, 1, 1);

	public int Year => this.EffectiveDate.Year;

	/// <summary>
	/// An amount in currency units. If the FICA rate is applied only up to this base, the most it
	/// yields per employee is 113,700 × 6.2% = 7,049.40.
	/// </summary>
	public decimal SocialSecurityWageBase => 113700.00M;

	/// <summary>
	/// Rates in this class are in percent units, so 6.2 means 6.2 percent: a 1,000 wage times 6.2 /
	/// 100 gives 62.
	/// </summary>
	public decimal FicaEmployeePercentage => 6.2M;

	/// <summary>
	/// Returns the employee rate rather than its own literal, so editing FicaEmployeePercentage
	/// moves both rates together.
	/// </summary>
	public decimal FicaEmployerPercentage => this.FicaEmployeePercentage;

	public decimal MedicarePercentage => 1.450M;

	/// <summary>
	/// In percent units like the other rates: 0.9 applied to 50,000 of wages gives 450.
	/// </summary>
	public decimal AdditionalMedicarePercentage => 0.900M;

	public decimal AdditionalMedicareWageBase => 200000.00M;

	/// <summary>
	/// 0.6 percent of the 7,000 FutaWageBase is 42, the largest amount this rate gives when applied
	/// only up to that base.
	/// </summary>
	public decimal FutaEmployerPercentage => 0.6M;

	public decimal FutaWageBase => 7000.00M;

	public decimal ElectionWorkerFicaMinWages => 1600.00M;

	public decimal ElectionWorkerFederalMinWages => 600.00M;

	/// <summary>
	/// Forty annual rows, eight per filing status, grouped by status in ascending Minimum; each
	/// Maximum equals the next row's Minimum and the top row ends at decimal.MaxValue, so every
	/// non-negative amount falls in some row of its status. Each Base is the previous Base plus
	/// that row's Percentage of its width: 446.30 = 10% × (5,563 − 1,100), then 2,495.60 = 446.30 +
	/// 15% × (19,225 − 5,563). The expression body builds a fresh array of new entries on every
	/// read.
	/// </summary>
	public IEnumerable<TaxTableEntry> Brackets => new[]
	{
		new TaxTableEntry
		{
			// Lookup example for Single at 30,000 annual: the 19,225 to 45,025 row gives 2,495.60
			// + 25% × (30,000 − 19,225) = 2,495.60 + 2,693.75 = 5,189.35. The first row of each
			// status has Percentage 0, so amounts up to its Maximum (1,100 here, 8,300 for the
			// joint and widower rows) add nothing, and the WidowerWithDependentChild rows repeat
			// the MarriedFilingJoint figures row for row.
			TaxFilingStatus = FilingStatus.Single,
			Minimum = 0.00M,
			Maximum = 1100.00M,
			Base = 0.00M,
			Percentage = 0.00M,
		},
		new TaxTableEntry
		{
			TaxFilingStatus = FilingStatus.Single,
			Minimum = 1100.00M,
			Maximum = 5563.00M,
			Base = 0.00M,
			Percentage = 10.00M,
		},
		new TaxTableEntry
		{
			TaxFilingStatus = FilingStatus.Single,
			Minimum = 5563.00M,
			Maximum = 19225.00M,
			Base = 446.30M,
			Percentage = 15.00M,
		},
		new TaxTableEntry
		{
			TaxFilingStatus = FilingStatus.Single,
			Minimum = 19225.00M,
			Maximum = 45025.00M,
			Base = 2495.60M,
			Percentage = 25.00M,
		},
		new TaxTableEntry
		{
			TaxFilingStatus = FilingStatus.Single,
			Minimum = 45025.00M,
			Maximum = 92725.00M,
			Base = 8945.60M,
			Percentage = 28.00M,
		},
		new TaxTableEntry
		{
			TaxFilingStatus = FilingStatus.Single,
			Minimum = 92725.00M,
			Maximum = 200275.00M,
			Base = 22301.60M,
			Percentage = 33.00M,
		},
		new TaxTableEntry
		{
			TaxFilingStatus = FilingStatus.Single,
			Minimum = 200275.00M,
			Maximum = 201100.00M,
			Base = 57793.10M,
			Percentage = 35.00M,
		},
		new TaxTableEntry
		{
			TaxFilingStatus = FilingStatus.Single,
			Minimum = 201100.00M,
			Maximum = decimal.MaxValue,
			Base = 58081.85M,
			Percentage = 39.60M,
		},
		new TaxTableEntry()
		{
			TaxFilingStatus = FilingStatus.MarriedFilingJoint,
			Minimum = 0.00M,
			Maximum = 8300.00M,
			Base = 0.00M,
			Percentage = 0.00M,
		},
		new TaxTableEntry()
		{
			TaxFilingStatus = FilingStatus.MarriedFilingJoint,
			Minimum = 8300.00M,
			Maximum = 26150.00M,
			Base = 0.00M,
			Percentage = 10.00M,
		},
		new TaxTableEntry()
		{
			TaxFilingStatus = FilingStatus.MarriedFilingJoint,
			Minimum = 26150.00M,
			Maximum = 80800.00M,
			Base = 1785.00M,
			Percentage = 15.00M,
		},
		new TaxTableEntry()
		{
			TaxFilingStatus = FilingStatus.MarriedFilingJoint,
			Minimum = 80800.00M,
			Maximum = 154700.00M,
			Base = 9982.50M,
			Percentage = 25.00M,
		},
		new TaxTableEntry()
		{
			TaxFilingStatus = FilingStatus.MarriedFilingJoint,
			Minimum = 154700.00M,
			Maximum = 231350.00M,
			Base = 28457.50M,
			Percentage = 28.00M,
		},
		new TaxTableEntry()
		{
			TaxFilingStatus = FilingStatus.MarriedFilingJoint,
			Minimum = 231350.00M,
			Maximum = 406650.00M,
			Base = 49919.50M,
			Percentage = 33.00M,
		},
		new TaxTableEntry()
		{
			TaxFilingStatus = FilingStatus.MarriedFilingJoint,
			Minimum = 406650.00M,
			Maximum = 458300.00M,
			Base = 107768.50M,
			Percentage = 35.00M,
		},
		new TaxTableEntry()
		{
			TaxFilingStatus = FilingStatus.MarriedFilingJoint,
			Minimum = 458300.00M,
			Maximum = decimal.MaxValue,
			Base = 125846.00M,
			Percentage = 39.60M,
		},
		new TaxTableEntry
		{
			TaxFilingStatus = FilingStatus.WidowerWithDependentChild,
			Minimum = 0.00M,
			Maximum = 8300.00M,
			Base = 0.00M,
			Percentage = 0.00M,
		},
		new TaxTableEntry
		{
			TaxFilingStatus = FilingStatus.WidowerWithDependentChild,
			Minimum = 8300.00M,
			Maximum = 26150.00M,
			Base = 0.00M,
			Percentage = 10.00M,
		},
		new TaxTableEntry
		{
			TaxFilingStatus = FilingStatus.WidowerWithDependentChild,
			Minimum = 26150.00M,
			Maximum = 80800.00M,
			Base = 1785.00M,
			Percentage = 15.00M,
		},
		new TaxTableEntry
		{
			TaxFilingStatus = FilingStatus.WidowerWithDependentChild,
			Minimum = 80800.00M,
			Maximum = 154700.00M,
			Base = 9982.50M,
			Percentage = 25.00M,
		},
		new TaxTableEntry
		{
			TaxFilingStatus = FilingStatus.WidowerWithDependentChild,
			Minimum = 154700.00M,
			Maximum = 231350.00M,
			Base = 28457.50M,
			Percentage = 28.00M,
		},
		new TaxTableEntry
		{
			TaxFilingStatus = FilingStatus.WidowerWithDependentChild,
			Minimum = 231350.00M,
			Maximum = 406650.00M,
			Base = 49919.50M,
			Percentage = 33.00M,
		},
		new TaxTableEntry
		{
			TaxFilingStatus = FilingStatus.WidowerWithDependentChild,
			Minimum = 406650.00M,
			Maximum = 458300.00M,
			Base = 107768.50M,
			Percentage = 35.00M,
		},
		new TaxTableEntry
		{
			TaxFilingStatus = FilingStatus.WidowerWithDependentChild,
			Minimum = 458300.00M,
			Maximum = decimal.MaxValue,
			Base = 125846.00M,
			Percentage = 39.60M,
		},
		new TaxTableEntry()
		{
			TaxFilingStatus = FilingStatus.MarriedFilingSeperate,
			Minimum = 0.00M,
			Maximum = 1100.00M,
			Base = 0.00M,
			Percentage = 0.00M,
		},
		new TaxTableEntry()
		{
			TaxFilingStatus = FilingStatus.MarriedFilingSeperate,
			Minimum = 1100.00M,
			Maximum = 5563.00M,
			Base = 0.00M,
			Percentage = 10.00M,
		},
		new TaxTableEntry()
		{
			TaxFilingStatus = FilingStatus.MarriedFilingSeperate,
			Minimum = 5563.00M,
			Maximum = 19225.00M,
			Base = 446.30M,
			Percentage = 15.00M,
		},
		new TaxTableEntry()
		{
			TaxFilingStatus = FilingStatus.MarriedFilingSeperate,
			Minimum = 19225.00M,
			Maximum = 45025.00M,
			Base = 2495.60M,
			Percentage = 25.00M,
		},
		new TaxTableEntry()
		{
			TaxFilingStatus = FilingStatus.MarriedFilingSeperate,
			Minimum = 45025.00M,
			Maximum = 92725.00M,
			Base = 8945.60M,
			Percentage = 28.00M,
		},
		new TaxTableEntry()
		{
			TaxFilingStatus = FilingStatus.MarriedFilingSeperate,
			Minimum = 92725.00M,
			Maximum = 200275.00M,
			Base = 22301.60M,
			Percentage = 33.00M,
		},
		new TaxTableEntry()
		{
			TaxFilingStatus = FilingStatus.MarriedFilingSeperate,
			Minimum = 200275.00M,
			Maximum = 201100.00M,
			Base = 57793.10M,
			Percentage = 35.00M,
		},
		new TaxTableEntry()
		{
			TaxFilingStatus = FilingStatus.MarriedFilingSeperate,
			Minimum = 201100.00M,
			Maximum = decimal.MaxValue,
			Base = 58081.85M,
			Percentage = 39.60M,
		},
		new TaxTableEntry()
		{
			TaxFilingStatus = FilingStatus.HeadOfHousehold,
			Minimum = 0.00M,
			Maximum = 1100.00M,
			Base = 0.00M,
			Percentage = 0.00M,
		},
		new TaxTableEntry()
		{
			TaxFilingStatus = FilingStatus.HeadOfHousehold,
			Minimum = 1100.00M,
			Maximum = 5563.00M,
			Base = 0.00M,
			Percentage = 10.00M,
		},
		new TaxTableEntry()
		{
			TaxFilingStatus = FilingStatus.HeadOfHousehold,
			Minimum = 5563.00M,
			Maximum = 19225.00M,
			Base = 446.30M,
			Percentage = 15.00M,
		},
		new TaxTableEntry()
		{
			TaxFilingStatus = FilingStatus.HeadOfHousehold,
			Minimum = 19225.00M,
			Maximum = 45025.00M,
			Base = 2495.60M,
			Percentage = 25.00M,
		},
		new TaxTableEntry()
		{
			TaxFilingStatus = FilingStatus.HeadOfHousehold,
			Minimum = 45025.00M,
			Maximum = 92725.00M,
			Base = 8945.60M,
			Percentage = 28.00M,
		},
		new TaxTableEntry()
		{
			TaxFilingStatus = FilingStatus.HeadOfHousehold,
			Minimum = 92725.00M,
			Maximum = 200275.00M,
			Base = 22301.60M,
			Percentage = 33.00M,
		},
		new TaxTableEntry()
		{
			TaxFilingStatus = FilingStatus.HeadOfHousehold,
			Minimum = 200275.00M,
			Maximum = 201100.00M,
			Base = 57793.10M,
			Percentage = 35.00M,
		},
		new TaxTableEntry()
		{
			TaxFilingStatus = FilingStatus.HeadOfHousehold,
			Minimum = 201100.00M,
			Maximum = decimal.MaxValue,
			Base = 58081.85M,
			Percentage = 39.60M,
		},
	};

	/// <summary>
	/// An iterator: nothing is built until enumeration, and each enumeration yields seven new
	/// entries in the order written, Weekly first and Daily last. Every value is 3,900 a year
	/// spread over the periods: 75 × 52, 150 × 26, 162.50 × 24, 325 × 12 and 975 × 4 each give
	/// 3,900, and the daily 15 matches 260 days.
	/// </summary>
	public IEnumerable<AllowanceValue> Allowances
	{
		get
		{
			yield return new AllowanceValue
			{
				PayrollFrequency = PayrollFrequency.Weekly,
				Value = 75.00M,
			};

			yield return new AllowanceValue
			{
				PayrollFrequency = PayrollFrequency.BiWeekly,
				Value = 150.00M,
			};

			yield return new AllowanceValue
			{
				PayrollFrequency = PayrollFrequency.SemiMonthly,
				Value = 162.50M,
			};

			yield return new AllowanceValue
			{
				PayrollFrequency = PayrollFrequency.Monthly,
				Value = 325.00M,
			};

			yield return new AllowanceValue
			{
				PayrollFrequency = PayrollFrequency.Quarterly,
				Value = 975.00M,
			};

			// This is the full yearly amount that the other rows divide up.
			yield return new AllowanceValue
			{
				PayrollFrequency = PayrollFrequency.Annually,
				Value = 3900.00M,
			};

			// Each frequency appears once, so a lookup by frequency finds a single match
			// regardless of order.
			yield return new AllowanceValue
			{
				PayrollFrequency = PayrollFrequency.Daily,
				Value = 15.00M,
			};
		}
	}

	/// <summary>
	/// Returns null rather than an empty sequence, so a caller that enumerates it without a null
	/// check throws NullReferenceException.
	/// </summary>
	public IEnumerable<AllowanceValue> AlienAllowances => null;

	#endregion
}
