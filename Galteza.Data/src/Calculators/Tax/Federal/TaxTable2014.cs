/*
 * Answers ITaxTable queries for one tax year from literals alone: payroll tax rates in percent
 * units with their wage bases, forty annual bracket rows keyed by filing status, and seven
 * per-period allowance amounts. Nothing is cached; each property read recomputes its value, and
 * the two sequences are rebuilt as new objects on every access. Members can be read in any order,
 * since the only dependencies are Year on EffectiveDate and FicaEmployerPercentage on
 * FicaEmployeePercentage.
 */
#region Using Directives

using System;
using System.Collections.Generic;

#endregion

namespace Galteza.Data.Calculators.Tax.Federal;

public sealed class TaxTable2014 : ITaxTable
{
	#region Properties

	/// <summary>
	/// Year is read from this date, so the two cannot disagree.
	/// </summary>
	public DateTime EffectiveDate => new DateTime(2014, 1, 1);

	public int Year => this.EffectiveDate.Year;

	/// <summary>
	/// 6.2 percent of this 117,000 base is 7,254.00, the most the FICA rate yields when it is
	/// applied only up to the base.
	/// </summary>
	public decimal SocialSecurityWageBase => 117000.00M;

	/// <summary>
	/// Percent units, like every rate here: a 1,000 wage at 6.2 gives 1,000 × 6.2 / 100 = 62.
	/// </summary>
	public decimal FicaEmployeePercentage => 6.2M;

	/// <summary>
	/// Returns the employee rate, so the employer side cannot drift from it.
	/// </summary>
	public decimal FicaEmployerPercentage => this.FicaEmployeePercentage;

	/// <summary>
	/// Example: 1,000 of wages at 1.45 percent is 14.50.
	/// </summary>
	public decimal MedicarePercentage => 1.450M;

	/// <summary>
	/// At 0.9 percent, each 10,000 of wages this rate is applied to adds 90.
	/// </summary>
	public decimal AdditionalMedicarePercentage => 0.900M;

	public decimal AdditionalMedicareWageBase => 200000.00M;

	public decimal FutaEmployerPercentage => 0.6M;

	/// <summary>
	/// At FutaEmployerPercentage 0.6, this 7,000 base gives at most 42 when wages are capped at it.
	/// </summary>
	public decimal FutaWageBase => 7000.00M;

	public decimal ElectionWorkerFicaMinWages => 1650.00M;

	public decimal ElectionWorkerFederalMinWages => 600.00M;

	/// <summary>
	/// Five groups of eight rows, each group sorted by Minimum and ending at decimal.MaxValue.
	/// Lookup for Single at 50,000 annual: the 39,150 to 91,600 row gives 5,081.25 + 25% × (50,000
	/// − 39,150) = 5,081.25 + 2,712.50 = 7,793.75. Base checks: MarriedFilingJoint 10,162.50 =
	/// 1,815 + 15% × (82,250 − 26,600), and the top Single Base 118,118.75 = 117,541.25 + 35% ×
	/// (409,000 − 407,350).
	/// </summary>
	public IEnumerable<TaxTableEntry> Brackets => new[]
	{
		new TaxTableEntry
		{
			// Annual brackets with contiguous edges; Base is the tax accumulated below Minimum.
			// Example: 10% of (11,325 − 2,250) = 907.50, which is the third Single row's Base. A
			// value exactly on a boundary matches two rows. The WidowerWithDependentChild rows
			// match the MarriedFilingJoint rows. The Single, MarriedFilingSeperate and
			// HeadOfHousehold rows are identical to one another.
			TaxFilingStatus = FilingStatus.Single,
			Minimum = 0.00M,
			Maximum = 2250.00M,
			Base = 0.00M,
			Percentage = 0.00M,
		},
		new TaxTableEntry
		{
			TaxFilingStatus = FilingStatus.Single,
			Minimum = 2250.00M,
			Maximum = 11325.00M,
			Base = 0.00M,
			Percentage = 10.00M,
		},
		new TaxTableEntry
		{
			TaxFilingStatus = FilingStatus.Single,
			Minimum = 11325.00M,
			Maximum = 39150.00M,
			Base = 907.50M,
			Percentage = 15.00M,
		},
		new TaxTableEntry
		{
			TaxFilingStatus = FilingStatus.Single,
			Minimum = 39150.00M,
			Maximum = 91600.00M,
			Base = 5081.25M,
			Percentage = 25.00M,
		},
		new TaxTableEntry
		{
			TaxFilingStatus = FilingStatus.Single,
			Minimum = 91600.00M,
			Maximum = 188600.00M,
			Base = 18193.75M,
			Percentage = 28.00M,
		},
		new TaxTableEntry
		{
			TaxFilingStatus = FilingStatus.Single,
			Minimum = 188600.00M,
			Maximum = 407350.00M,
			Base = 45353.75M,
			Percentage = 33.00M,
		},
		new TaxTableEntry
		{
			TaxFilingStatus = FilingStatus.Single,
			Minimum = 407350.00M,
			Maximum = 409000.00M,
			Base = 117541.25M,
			Percentage = 35.00M,
		},
		new TaxTableEntry
		{
			TaxFilingStatus = FilingStatus.Single,
			Minimum = 409000.00M,
			Maximum = decimal.MaxValue,
			Base = 118118.75M,
			Percentage = 39.60M,
		},
		new TaxTableEntry()
		{
			TaxFilingStatus = FilingStatus.MarriedFilingJoint,
			Minimum = 0.00M,
			Maximum = 8450.00M,
			Base = 0.00M,
			Percentage = 0.00M,
		},
		new TaxTableEntry()
		{
			TaxFilingStatus = FilingStatus.MarriedFilingJoint,
			Minimum = 8450.00M,
			Maximum = 26600.00M,
			Base = 0.00M,
			Percentage = 10.00M,
		},
		new TaxTableEntry()
		{
			TaxFilingStatus = FilingStatus.MarriedFilingJoint,
			Minimum = 26600.00M,
			Maximum = 82250.00M,
			Base = 1815.00M,
			Percentage = 15.00M,
		},
		new TaxTableEntry()
		{
			TaxFilingStatus = FilingStatus.MarriedFilingJoint,
			Minimum = 82250.00M,
			Maximum = 157300.00M,
			Base = 10162.50M,
			Percentage = 25.00M,
		},
		new TaxTableEntry()
		{
			TaxFilingStatus = FilingStatus.MarriedFilingJoint,
			Minimum = 157300.00M,
			Maximum = 235300.00M,
			Base = 28925.00M,
			Percentage = 28.00M,
		},
		new TaxTableEntry()
		{
			TaxFilingStatus = FilingStatus.MarriedFilingJoint,
			Minimum = 235300.00M,
			Maximum = 413550.00M,
			Base = 50765.00M,
			Percentage = 33.00M,
		},
		new TaxTableEntry()
		{
			TaxFilingStatus = FilingStatus.MarriedFilingJoint,
			Minimum = 413550.00M,
			Maximum = 466050.00M,
			Base = 109587.50M,
			Percentage = 35.00M,
		},
		new TaxTableEntry()
		{
			TaxFilingStatus = FilingStatus.MarriedFilingJoint,
			Minimum = 466050.00M,
			Maximum = decimal.MaxValue,
			Base = 127962.50M,
			Percentage = 39.60M,
		},
		new TaxTableEntry
		{
			TaxFilingStatus = FilingStatus.WidowerWithDependentChild,
			Minimum = 0.00M,
			Maximum = 8450.00M,
			Base = 0.00M,
			Percentage = 0.00M,
		},
		new TaxTableEntry
		{
			TaxFilingStatus = FilingStatus.WidowerWithDependentChild,
			Minimum = 8450.00M,
			Maximum = 26600.00M,
			Base = 0.00M,
			Percentage = 10.00M,
		},
		new TaxTableEntry
		{
			TaxFilingStatus = FilingStatus.WidowerWithDependentChild,
			Minimum = 26600.00M,
			Maximum = 82250.00M,
			Base = 1815.00M,
			Percentage = 15.00M,
		},
		new TaxTableEntry
		{
			TaxFilingStatus = FilingStatus.WidowerWithDependentChild,
			Minimum = 82250.00M,
			Maximum = 157300.00M,
			Base = 10162.50M,
			Percentage = 25.00M,
		},
		new TaxTableEntry
		{
			TaxFilingStatus = FilingStatus.WidowerWithDependentChild,
			Minimum = 157300.00M,
			Maximum = 235300.00M,
			Base = 28925.00M,
			Percentage = 28.00M,
		},
		new TaxTableEntry
		{
			TaxFilingStatus = FilingStatus.WidowerWithDependentChild,
			Minimum = 235300.00M,
			Maximum = 413550.00M,
			Base = 50765.00M,
			Percentage = 33.00M,
		},
		new TaxTableEntry
		{
			TaxFilingStatus = FilingStatus.WidowerWithDependentChild,
			Minimum = 413550.00M,
			Maximum = 466050.00M,
			Base = 109587.50M,
			Percentage = 35.00M,
		},
		new TaxTableEntry
		{
			TaxFilingStatus = FilingStatus.WidowerWithDependentChild,
			Minimum = 466050.00M,
			Maximum = decimal.MaxValue,
			Base = 127962.50M,
			Percentage = 39.60M,
		},
		new TaxTableEntry()
		{
			TaxFilingStatus = FilingStatus.MarriedFilingSeperate,
			Minimum = 0.00M,
			Maximum = 2250.00M,
			Base = 0.00M,
			Percentage = 0.00M,
		},
		new TaxTableEntry()
		{
			TaxFilingStatus = FilingStatus.MarriedFilingSeperate,
			Minimum = 2250.00M,
			Maximum = 11325.00M,
			Base = 0.00M,
			Percentage = 10.00M,
		},
		new TaxTableEntry()
		{
			TaxFilingStatus = FilingStatus.MarriedFilingSeperate,
			Minimum = 11325.00M,
			Maximum = 39150.00M,
			Base = 907.50M,
			Percentage = 15.00M,
		},
		new TaxTableEntry()
		{
			TaxFilingStatus = FilingStatus.MarriedFilingSeperate,
			Minimum = 39150.00M,
			Maximum = 91600.00M,
			Base = 5081.25M,
			Percentage = 25.00M,
		},
		new TaxTableEntry()
		{
			TaxFilingStatus = FilingStatus.MarriedFilingSeperate,
			Minimum = 91600.00M,
			Maximum = 188600.00M,
			Base = 18193.75M,
			Percentage = 28.00M,
		},
		new TaxTableEntry()
		{
			TaxFilingStatus = FilingStatus.MarriedFilingSeperate,
			Minimum = 188600.00M,
			Maximum = 407350.00M,
			Base = 45353.75M,
			Percentage = 33.00M,
		},
		new TaxTableEntry()
		{
			TaxFilingStatus = FilingStatus.MarriedFilingSeperate,
			Minimum = 407350.00M,
			Maximum = 409000.00M,
			Base = 117541.25M,
			Percentage = 35.00M,
		},
		new TaxTableEntry()
		{
			TaxFilingStatus = FilingStatus.MarriedFilingSeperate,
			Minimum = 409000.00M,
			Maximum = decimal.MaxValue,
			Base = 118118.75M,
			Percentage = 39.60M,
		},
		new TaxTableEntry()
		{
			TaxFilingStatus = FilingStatus.HeadOfHousehold,
			Minimum = 0.00M,
			Maximum = 2250.00M,
			Base = 0.00M,
			Percentage = 0.00M,
		},
		new TaxTableEntry()
		{
			TaxFilingStatus = FilingStatus.HeadOfHousehold,
			Minimum = 2250.00M,
			Maximum = 11325.00M,
			Base = 0.00M,
			Percentage = 10.00M,
		},
		new TaxTableEntry()
		{
			TaxFilingStatus = FilingStatus.HeadOfHousehold,
			Minimum = 11325.00M,
			Maximum = 39150.00M,
			Base = 907.50M,
			Percentage = 15.00M,
		},
		new TaxTableEntry()
		{
			TaxFilingStatus = FilingStatus.HeadOfHousehold,
			Minimum = 39150.00M,
			Maximum = 91600.00M,
			Base = 5081.25M,
			Percentage = 25.00M,
		},
		new TaxTableEntry()
		{
			TaxFilingStatus = FilingStatus.HeadOfHousehold,
			Minimum = 91600.00M,
			Maximum = 188600.00M,
			Base = 18193.75M,
			Percentage = 28.00M,
		},
		new TaxTableEntry()
		{
			TaxFilingStatus = FilingStatus.HeadOfHousehold,
			Minimum = 188600.00M,
			Maximum = 407350.00M,
			Base = 45353.75M,
			Percentage = 33.00M,
		},
		new TaxTableEntry()
		{
			TaxFilingStatus = FilingStatus.HeadOfHousehold,
			Minimum = 407350.00M,
			Maximum = 409000.00M,
			Base = 117541.25M,
			Percentage = 35.00M,
		},
		new TaxTableEntry()
		{
			TaxFilingStatus = FilingStatus.HeadOfHousehold,
			Minimum = 409000.00M,
			Maximum = decimal.MaxValue,
			Base = 118118.75M,
			Percentage = 39.60M,
		},
	};

	/// <summary>
	/// An iterator that yields seven new entries per enumeration, in the order written. Each value
	/// is 3,950 divided by the periods and rounded to the nearest 0.10: 3,950 / 52 = 75.96 → 76.00,
	/// / 26 = 151.92 → 151.90, / 24 = 164.58 → 164.60, / 12 = 329.17 → 329.20, and / 4 = 987.50
	/// exactly. Because of that rounding, a year of weekly values (76 × 52 = 3,952) need not equal
	/// the annual 3,950.
	/// </summary>
	public IEnumerable<AllowanceValue> Allowances
	{
		get
		{
			yield return new AllowanceValue
			{
				PayrollFrequency = PayrollFrequency.Weekly,
				Value = 76.00M,
			};

			yield return new AllowanceValue
			{
				PayrollFrequency = PayrollFrequency.BiWeekly,
				Value = 151.90M,
			};

			yield return new AllowanceValue
			{
				PayrollFrequency = PayrollFrequency.SemiMonthly,
				Value = 164.60M,
			};

			yield return new AllowanceValue
			{
				PayrollFrequency = PayrollFrequency.Monthly,
				Value = 329.20M,
			};

			yield return new AllowanceValue
			{
				PayrollFrequency = PayrollFrequency.Quarterly,
				Value = 987.50M,
			};

			// This is the yearly amount that the other rows are divided from.
			yield return new AllowanceValue
			{
				PayrollFrequency = PayrollFrequency.Annually,
				Value = 3950.00M,
			};

			// 3,950 / 260 = 15.19, rounded to 15.20; this is the last item yielded.
			yield return new AllowanceValue
			{
				PayrollFrequency = PayrollFrequency.Daily,
				Value = 15.20M,
			};
		}
	}

	/// <summary>
	/// Returns null rather than an empty sequence, so callers need a null check before enumerating
	/// it.
	/// </summary>
	public IEnumerable<AllowanceValue> AlienAllowances => null;

	#endregion
}
