/*
 * Supplies fixed federal payroll withholding figures for two tax years through ITaxTable: Social
 * Security, Medicare and FUTA rates and wage bases, election-worker thresholds, a supplemental
 * rate, graduated brackets per filing status and per-period allowance amounts. TaxTable2025 and
 * TaxTable2026 hold no state, and every property computes or builds its value on each read.
 * TaxTableEntry is the bracket row type: each row covers Minimum to Maximum for one status and
 * carries the tax already owed at Minimum plus the rate for the slice above it. Apart from
 * EffectiveDate, the two years differ only in the Social Security wage base and the
 * election-worker FICA threshold.
 */
using System;
using System.Collections.Generic;

namespace Galteza.Data.Calculators.Tax.Federal {
	/// <summary>
	/// Every member is a getter over literals, so the class needs no setup or call order and any
	/// two instances answer identically. Rates are on a 0 to 100 scale, with
	/// SupplementalWagePercentage the one exception.
	/// </summary>
	public sealed class TaxTable2025 : ITaxTable {
		/// <summary>
		/// A new DateTime is built on every read, and Year is read back from it, so moving this
		/// date also moves Year.
		/// </summary>
		public DateTime EffectiveDate => new DateTime(2025, 1, 1);
		public Int32 Year => this.EffectiveDate.Year;

		/// <summary>
		/// Earnings cap for the Social Security share: at 6.2% the largest yearly employee amount
		/// is 176,100 × 0.062 = 10,918.20.
		/// </summary>
		public Decimal SocialSecurityWageBase => 176_100.0M;
		public Decimal FicaEmployeePercentage => 6.2M; // 6.2%
		/// <summary>
		/// Tied to the employee rate, so editing FicaEmployeePercentage changes both shares at
		/// once.
		/// </summary>
		public Decimal FicaEmployerPercentage => this.FicaEmployeePercentage;
		/// <summary>
		/// Whole-number percent like the FICA rate: 1.45 means 1.45%, so 1,000 of wages gives
		/// 14.50.
		/// </summary>
		public Decimal MedicarePercentage => 1.450M;  // 1.45%
		/// <summary>
		/// Same scale as MedicarePercentage, paired with the 200,000 threshold in
		/// AdditionalMedicareWageBase; 0.9 on 10,000 gives 90.
		/// </summary>
		public Decimal AdditionalMedicarePercentage => 0.900M; // 0.9%
		public Decimal AdditionalMedicareWageBase => 200_000.0M;

		/// <summary>
		/// FUTA rate in percent; with the 7,000 wage base below, the product of the two is 7,000 ×
		/// 0.006 = 42 per employee.
		/// </summary>
		public Decimal FutaEmployerPercentage => 0.6M; // 0.6%
		public Decimal FutaWageBase => 7000.0M;

		/// <summary>
		/// Two separate election-worker thresholds, one for FICA and one for federal withholding;
		/// only the FICA figure differs between the two years here.
		/// </summary>
		public Decimal ElectionWorkerFicaMinWages => 2_400.0M;
		public Decimal ElectionWorkerFederalMinWages => 600.0M;

		/// <summary>
		/// Unlike the other rates this one is stored as a fraction, 22 / 100 = 0.22, so it is
		/// multiplied in directly and must not be divided by 100 again.
		/// </summary>
		public Decimal SupplementalWagePercentage => 22.00M / 100M;

		/// <summary>
		/// Forty rows: eight per filing status for five statuses, ascending within each status.
		/// Within a status each Minimum equals the previous row's Maximum and the first starts at
		/// 0, so every non-negative amount lands in some row. Widower rows repeat the Married
		/// Filing Jointly rows, and Married Filing Separately and Head of Household repeat the
		/// Single rows.
		/// </summary>
		public IEnumerable<TaxTableEntry> Brackets {
			get {
				// A fresh array of fresh entries is built on every read, so changing a returned
				// TaxTableEntry through its public setters does not affect later reads.
				return new TaxTableEntry[] {
					// Single table:
					new TaxTableEntry {
						// Base is the sum of all lower slices: (13,500 − 3,800) × 10% = 970, then
						// 970 + (43,275 − 13,500) × 12% = 4,543, and on up to 153,798.50. Changing
						// one row's bounds or rate means recomputing every Base above it. Because
						// of this, an amount on a shared boundary such as 13,500 gives 970 from
						// either neighbouring row, and 50,000 gives 4,543 + (50,000 − 43,275) ×
						// 22% = 6,022.50.
						TaxFilingStatus = FilingStatus.Single,
						Minimum = 0.0M,
						Maximum = 3_800.00M,
						Base = 0.00M,
						Percentage = 0.00M
					},
					new TaxTableEntry {
						TaxFilingStatus = FilingStatus.Single,
						Minimum = 3_800.00M,
						Maximum = 13_500.00M,
						Base = 0.00M,
						Percentage = 10.00M
					},
					new TaxTableEntry {
						TaxFilingStatus = FilingStatus.Single,
						Minimum = 13_500.00M,
						Maximum = 43_275.00M,
						Base = 970.00M,
						Percentage = 12.00M
					},
					new TaxTableEntry {
						TaxFilingStatus = FilingStatus.Single,
						Minimum = 43_275.00M,
						Maximum = 88_000.00M,
						Base = 4_543.00M,
						Percentage = 22.00M
					},
					new TaxTableEntry {
						TaxFilingStatus = FilingStatus.Single,
						Minimum = 88_000.00M,
						Maximum = 164_525.00M,
						Base = 14_382.50M,
						Percentage = 24.00M
					},
					new TaxTableEntry {
						TaxFilingStatus = FilingStatus.Single,
						Minimum = 164_525.00M,
						Maximum = 207_900.00M,
						Base = 32_748.50M,
						Percentage = 32.00M
					},
					new TaxTableEntry {
						TaxFilingStatus = FilingStatus.Single,
						Minimum = 207_900.00M,
						Maximum = 514_100.00M,
						Base = 46_628.50M,
						Percentage = 35.00M
					},
					new TaxTableEntry {
						TaxFilingStatus = FilingStatus.Single,
						Minimum = 514_100.00M,
						Maximum = Decimal.MaxValue,
						Base = 153_798.50M,
						Percentage = 37.00M
					},
					// Married Filing Jointly:
					new TaxTableEntry {
						TaxFilingStatus = FilingStatus.MarriedFilingJoint,
						Minimum = 0.00M,
						Maximum = 11_800.0M,
						Base = 0.00M,
						Percentage = 0.00M
					},
					new TaxTableEntry {
						TaxFilingStatus = FilingStatus.MarriedFilingJoint,
						Minimum = 11_800.0M,
						Maximum = 31_200.00M,
						Base = 0.00M,
						Percentage = 10.00M
					},
					new TaxTableEntry {
						TaxFilingStatus = FilingStatus.MarriedFilingJoint,
						Minimum = 31_200.00M,
						Maximum = 90_750.00M,
						Base = 1_940.00M,
						Percentage = 12.00M
					},
					new TaxTableEntry {
						TaxFilingStatus = FilingStatus.MarriedFilingJoint,
						Minimum = 90_750.00M,
						Maximum = 180_200.00M,
						Base = 9_086.00M,
						Percentage = 22.00M
					},
					new TaxTableEntry {
						TaxFilingStatus = FilingStatus.MarriedFilingJoint,
						Minimum = 180_200.00M,
						Maximum = 333_250.00M,
						Base = 28_765.00M,
						Percentage = 24.00M
					},
					new TaxTableEntry {
						TaxFilingStatus = FilingStatus.MarriedFilingJoint,
						Minimum = 333_250.00M,
						Maximum = 420_000.00M,
						Base = 65_497.00M,
						Percentage = 32.00M
					},
					new TaxTableEntry {
						TaxFilingStatus = FilingStatus.MarriedFilingJoint,
						Minimum = 420_000.00M,
						Maximum = 624_150.00M,
						Base = 93_257.00M,
						Percentage = 35.00M
					},
					new TaxTableEntry {
						TaxFilingStatus = FilingStatus.MarriedFilingJoint,
						Minimum = 624_150.00M,
						Maximum = Decimal.MaxValue,
						Base = 164_709.50M,
						Percentage = 37.0M
					},
					// Widower w Dependent:
					new TaxTableEntry {
						TaxFilingStatus = FilingStatus.WidowerWithDependentChild,
						Minimum = 0.00M,
						Maximum = 11_800.0M,
						Base = 0.00M,
						Percentage = 0.00M
					},
					new TaxTableEntry {
						TaxFilingStatus = FilingStatus.WidowerWithDependentChild,
						Minimum = 11_800.0M,
						Maximum = 31_200.00M,
						Base = 0.00M,
						Percentage = 10.00M
					},
					new TaxTableEntry {
						TaxFilingStatus = FilingStatus.WidowerWithDependentChild,
						Minimum = 31_200.00M,
						Maximum = 90_750.00M,
						Base = 1_940.00M,
						Percentage = 12.00M
					},
					new TaxTableEntry {
						TaxFilingStatus = FilingStatus.WidowerWithDependentChild,
						Minimum = 90_750.00M,
						Maximum = 180_200.00M,
						Base = 9_086.00M,
						Percentage = 22.00M
					},
					new TaxTableEntry {
						TaxFilingStatus = FilingStatus.WidowerWithDependentChild,
						Minimum = 180_200.00M,
						Maximum = 333_250.00M,
						Base = 28_765.00M,
						Percentage = 24.00M
					},
					new TaxTableEntry {
						TaxFilingStatus = FilingStatus.WidowerWithDependentChild,
						Minimum = 333_250.00M,
						Maximum = 420_000.00M,
						Base = 65_497.00M,
						Percentage = 32.00M
					},
					new TaxTableEntry {
						TaxFilingStatus = FilingStatus.WidowerWithDependentChild,
						Minimum = 420_000.00M,
						Maximum = 624_150.00M,
						Base = 93_257.00M,
						Percentage = 35.00M
					},
					new TaxTableEntry {
						TaxFilingStatus = FilingStatus.WidowerWithDependentChild,
						Minimum = 624_150.00M,
						Maximum = Decimal.MaxValue,
						Base = 164_709.50M,
						Percentage = 37.0M
					},
					// Married, Filing Seperately:
					new TaxTableEntry {
						TaxFilingStatus = FilingStatus.MarriedFilingSeperate,
						Minimum = 0.0M,
						Maximum = 3_800.00M,
						Base = 0.00M,
						Percentage = 0.00M
					},
					new TaxTableEntry {
						TaxFilingStatus = FilingStatus.MarriedFilingSeperate,
						Minimum = 3_800.00M,
						Maximum = 13_500.00M,
						Base = 0.00M,
						Percentage = 10.00M
					},
					new TaxTableEntry {
						TaxFilingStatus = FilingStatus.MarriedFilingSeperate,
						Minimum = 13_500.00M,
						Maximum = 43_275.00M,
						Base = 970.00M,
						Percentage = 12.00M
					},
					new TaxTableEntry {
						TaxFilingStatus = FilingStatus.MarriedFilingSeperate,
						Minimum = 43_275.00M,
						Maximum = 88_000.00M,
						Base = 4_543.00M,
						Percentage = 22.00M
					},
					new TaxTableEntry {
						TaxFilingStatus = FilingStatus.MarriedFilingSeperate,
						Minimum = 88_000.00M,
						Maximum = 164_525.00M,
						Base = 14_382.50M,
						Percentage = 24.00M
					},
					new TaxTableEntry {
						TaxFilingStatus = FilingStatus.MarriedFilingSeperate,
						Minimum = 164_525.00M,
						Maximum = 207_900.00M,
						Base = 32_748.50M,
						Percentage = 32.00M
					},
					new TaxTableEntry {
						TaxFilingStatus = FilingStatus.MarriedFilingSeperate,
						Minimum = 207_900.00M,
						Maximum = 514_100.00M,
						Base = 46_628.50M,
						Percentage = 35.00M
					},
					new TaxTableEntry {
						TaxFilingStatus = FilingStatus.MarriedFilingSeperate,
						Minimum = 514_100.00M,
						Maximum = Decimal.MaxValue,
						Base = 153_798.50M,
						Percentage = 37.00M
					},
					// Head of Household:
					new TaxTableEntry {
						TaxFilingStatus = FilingStatus.HeadOfHousehold,
						Minimum = 0.0M,
						Maximum = 3_800.00M,
						Base = 0.00M,
						Percentage = 0.00M
					},
					new TaxTableEntry {
						TaxFilingStatus = FilingStatus.HeadOfHousehold,
						Minimum = 3_800.00M,
						Maximum = 13_500.00M,
						Base = 0.00M,
						Percentage = 10.00M
					},
					new TaxTableEntry {
						TaxFilingStatus = FilingStatus.HeadOfHousehold,
						Minimum = 13_500.00M,
						Maximum = 43_275.00M,
						Base = 970.00M,
						Percentage = 12.00M
					},
					new TaxTableEntry {
						TaxFilingStatus = FilingStatus.HeadOfHousehold,
						Minimum = 43_275.00M,
						Maximum = 88_000.00M,
						Base = 4_543.00M,
						Percentage = 22.00M
					},
					new TaxTableEntry {
						TaxFilingStatus = FilingStatus.HeadOfHousehold,
						Minimum = 88_000.00M,
						Maximum = 164_525.00M,
						Base = 14_382.50M,
						Percentage = 24.00M
					},
					new TaxTableEntry {
						TaxFilingStatus = FilingStatus.HeadOfHousehold,
						Minimum = 164_525.00M,
						Maximum = 207_900.00M,
						Base = 32_748.50M,
						Percentage = 32.00M
					},
					new TaxTableEntry {
						TaxFilingStatus = FilingStatus.HeadOfHousehold,
						Minimum = 207_900.00M,
						Maximum = 514_100.00M,
						Base = 46_628.50M,
						Percentage = 35.00M
					},
					new TaxTableEntry {
						TaxFilingStatus = FilingStatus.HeadOfHousehold,
						Minimum = 514_100.00M,
						Maximum = Decimal.MaxValue,
						Base = 153_798.50M,
						Percentage = 37.00M
					}
				};
			}
		}

		/// <summary>
		/// Iterator: each enumeration re-runs the body and yields seven new values, one per
		/// PayrollFrequency. The amounts are one annual figure split per period and rounded to ten
		/// cents: 4,200 / 52 = 80.77 shown as 80.80, 4,200 / 26 = 161.54 shown as 161.50, then 175,
		/// 350 and 1,050 exactly.
		/// </summary>
		public IEnumerable<AllowanceValue> Allowances {
			get {
				yield return new AllowanceValue {
					PayrollFrequency = PayrollFrequency.Weekly,
					Value = 80.80M
				};
				yield return new AllowanceValue {
					PayrollFrequency = PayrollFrequency.BiWeekly,
					Value = 161.50M
				};
				yield return new AllowanceValue {
					PayrollFrequency = PayrollFrequency.SemiMonthly,
					Value = 175.00M
				};
				yield return new AllowanceValue {
					PayrollFrequency = PayrollFrequency.Monthly,
					Value = 350.00M
				};
				yield return new AllowanceValue {
					PayrollFrequency = PayrollFrequency.Quarterly,
					Value = 1_050.00M
				};
				yield return new AllowanceValue {
					PayrollFrequency = PayrollFrequency.Annually,
					Value = 4_200.00M
				};
				// The daily figure matches 260 periods a year: 4,200 / 260 = 16.15, shown as
				// 16.20.
				yield return new AllowanceValue {
					PayrollFrequency = PayrollFrequency.Daily,
					Value = 16.20M
				};
			}
		}

		/// <summary>
		/// Same seven frequencies and ten-cent rounding as Allowances, built from an annual 8,000:
		/// 8,000 / 52 = 153.85 shown as 153.80, / 26 = 307.69 shown as 307.70, / 24 = 333.33 shown
		/// as 333.30, / 12 = 666.67 shown as 666.70, / 4 = 2,000.
		/// </summary>
		public IEnumerable<AllowanceValue> AlienAllowances {
			get {
				yield return new AllowanceValue {
					PayrollFrequency = PayrollFrequency.Weekly,
					Value = 153.80M
				};
				yield return new AllowanceValue {
					PayrollFrequency = PayrollFrequency.BiWeekly,
					Value = 307.70M
				};
				yield return new AllowanceValue {
					PayrollFrequency = PayrollFrequency.SemiMonthly,
					Value = 333.30M
				};
				yield return new AllowanceValue {
					PayrollFrequency = PayrollFrequency.Monthly,
					Value = 666.70M
				};
				yield return new AllowanceValue {
					PayrollFrequency = PayrollFrequency.Quarterly,
					Value = 2_000.00M
				};
				yield return new AllowanceValue {
					PayrollFrequency = PayrollFrequency.Annually,
					Value = 8_000.00M
				};
				// Daily value again uses 260 periods: 8,000 / 260 = 30.77, shown as 30.80.
				yield return new AllowanceValue {
					PayrollFrequency = PayrollFrequency.Daily,
					Value = 30.80M
				};
			}
		}
	}

	/// <summary>
	/// Mirrors TaxTable2025 member for member. Nothing is shared between the two classes, so a
	/// change meant for both years has to be made in each.
	/// </summary>
	public sealed class TaxTable2026 : ITaxTable {
		public DateTime EffectiveDate => new DateTime(2026, 1, 1);
		public Int32 Year => this.EffectiveDate.Year;

		/// <summary>
		/// Raised from 176,100 in the 2025 table; the largest yearly employee share becomes 184,500
		/// × 0.062 = 11,439.00.
		/// </summary>
		public Decimal SocialSecurityWageBase => 184_500.0M;
		public Decimal FicaEmployeePercentage => 6.2M;  // 6.2%
		/// <summary>
		/// Tied to the employee rate here as well.
		/// </summary>
		public Decimal FicaEmployerPercentage => this.FicaEmployeePercentage;
		public Decimal MedicarePercentage => 1.450M;  // 1.45%
		public Decimal AdditionalMedicarePercentage => 0.900M; // 0.9%
		public Decimal AdditionalMedicareWageBase => 200_000.0M;

		public Decimal FutaEmployerPercentage => 0.6M; // 0.6%
		/// <summary>
		/// FUTA figures match 2025, so the per-employee product stays 42.
		/// </summary>
		public Decimal FutaWageBase => 7000.0M;

		/// <summary>
		/// Raised from 2,400 in the 2025 table, while ElectionWorkerFederalMinWages stays at 600.
		/// </summary>
		public Decimal ElectionWorkerFicaMinWages => 2_500.0M;
		public Decimal ElectionWorkerFederalMinWages => 600.0M;

		/// <summary>
		/// Stored as a fraction, as in the 2025 table, not on the 0 to 100 scale of the other
		/// rates.
		/// </summary>
		public Decimal SupplementalWagePercentage => 22.00M / 100M;

		/// <summary>
		/// Same forty rows, statuses and order as the 2025 Brackets, with identical bounds, Base
		/// values and rates.
		/// </summary>
		public IEnumerable<TaxTableEntry> Brackets {
			get {
				// A C# collection expression aimed at IEnumerable<TaxTableEntry>; the compiler
				// chooses the backing collection, and every read still builds new entries.
				return [
					// Single table:
					new TaxTableEntry {
						// Base values are cumulative here too, for example 14,382.50 + (164,525 −
						// 88,000) × 24% = 32,748.50.
						TaxFilingStatus = FilingStatus.Single,
						Minimum = 0.0M,
						Maximum = 3_800.00M,
						Base = 0.00M,
						Percentage = 0.00M
					},
					new TaxTableEntry {
						TaxFilingStatus = FilingStatus.Single,
						Minimum = 3_800.00M,
						Maximum = 13_500.00M,
						Base = 0.00M,
						Percentage = 10.00M
					},
					new TaxTableEntry {
						TaxFilingStatus = FilingStatus.Single,
						Minimum = 13_500.00M,
						Maximum = 43_275.00M,
						Base = 970.00M,
						Percentage = 12.00M
					},
					new TaxTableEntry {
						TaxFilingStatus = FilingStatus.Single,
						Minimum = 43_275.00M,
						Maximum = 88_000.00M,
						Base = 4_543.00M,
						Percentage = 22.00M
					},
					new TaxTableEntry {
						TaxFilingStatus = FilingStatus.Single,
						Minimum = 88_000.00M,
						Maximum = 164_525.00M,
						Base = 14_382.50M,
						Percentage = 24.00M
					},
					new TaxTableEntry {
						TaxFilingStatus = FilingStatus.Single,
						Minimum = 164_525.00M,
						Maximum = 207_900.00M,
						Base = 32_748.50M,
						Percentage = 32.00M
					},
					new TaxTableEntry {
						TaxFilingStatus = FilingStatus.Single,
						Minimum = 207_900.00M,
						Maximum = 514_100.00M,
						Base = 46_628.50M,
						Percentage = 35.00M
					},
					new TaxTableEntry {
						TaxFilingStatus = FilingStatus.Single,
						Minimum = 514_100.00M,
						Maximum = Decimal.MaxValue,
						Base = 153_798.50M,
						Percentage = 37.00M
					},
					// Married Filing Jointly:
					new TaxTableEntry {
						TaxFilingStatus = FilingStatus.MarriedFilingJoint,
						Minimum = 0.00M,
						Maximum = 11_800.0M,
						Base = 0.00M,
						Percentage = 0.00M
					},
					new TaxTableEntry {
						TaxFilingStatus = FilingStatus.MarriedFilingJoint,
						Minimum = 11_800.0M,
						Maximum = 31_200.00M,
						Base = 0.00M,
						Percentage = 10.00M
					},
					new TaxTableEntry {
						TaxFilingStatus = FilingStatus.MarriedFilingJoint,
						Minimum = 31_200.00M,
						Maximum = 90_750.00M,
						Base = 1_940.00M,
						Percentage = 12.00M
					},
					new TaxTableEntry {
						TaxFilingStatus = FilingStatus.MarriedFilingJoint,
						Minimum = 90_750.00M,
						Maximum = 180_200.00M,
						Base = 9_086.00M,
						Percentage = 22.00M
					},
					new TaxTableEntry {
						TaxFilingStatus = FilingStatus.MarriedFilingJoint,
						Minimum = 180_200.00M,
						Maximum = 333_250.00M,
						Base = 28_765.00M,
						Percentage = 24.00M
					},
					new TaxTableEntry {
						TaxFilingStatus = FilingStatus.MarriedFilingJoint,
						Minimum = 333_250.00M,
						Maximum = 420_000.00M,
						Base = 65_497.00M,
						Percentage = 32.00M
					},
					new TaxTableEntry {
						TaxFilingStatus = FilingStatus.MarriedFilingJoint,
						Minimum = 420_000.00M,
						Maximum = 624_150.00M,
						Base = 93_257.00M,
						Percentage = 35.00M
					},
					new TaxTableEntry {
						TaxFilingStatus = FilingStatus.MarriedFilingJoint,
						Minimum = 624_150.00M,
						Maximum = Decimal.MaxValue,
						Base = 164_709.50M,
						Percentage = 37.0M
					},
					// Widower w Dependent:
					new TaxTableEntry {
						TaxFilingStatus = FilingStatus.WidowerWithDependentChild,
						Minimum = 0.00M,
						Maximum = 11_800.0M,
						Base = 0.00M,
						Percentage = 0.00M
					},
					new TaxTableEntry {
						TaxFilingStatus = FilingStatus.WidowerWithDependentChild,
						Minimum = 11_800.0M,
						Maximum = 31_200.00M,
						Base = 0.00M,
						Percentage = 10.00M
					},
					new TaxTableEntry {
						TaxFilingStatus = FilingStatus.WidowerWithDependentChild,
						Minimum = 31_200.00M,
						Maximum = 90_750.00M,
						Base = 1_940.00M,
						Percentage = 12.00M
					},
					new TaxTableEntry {
						TaxFilingStatus = FilingStatus.WidowerWithDependentChild,
						Minimum = 90_750.00M,
						Maximum = 180_200.00M,
						Base = 9_086.00M,
						Percentage = 22.00M
					},
					new TaxTableEntry {
						TaxFilingStatus = FilingStatus.WidowerWithDependentChild,
						Minimum = 180_200.00M,
						Maximum = 333_250.00M,
						Base = 28_765.00M,
						Percentage = 24.00M
					},
					new TaxTableEntry {
						TaxFilingStatus = FilingStatus.WidowerWithDependentChild,
						Minimum = 333_250.00M,
						Maximum = 420_000.00M,
						Base = 65_497.00M,
						Percentage = 32.00M
					},
					new TaxTableEntry {
						TaxFilingStatus = FilingStatus.WidowerWithDependentChild,
						Minimum = 420_000.00M,
						Maximum = 624_150.00M,
						Base = 93_257.00M,
						Percentage = 35.00M
					},
					new TaxTableEntry {
						TaxFilingStatus = FilingStatus.WidowerWithDependentChild,
						Minimum = 624_150.00M,
						Maximum = Decimal.MaxValue,
						Base = 164_709.50M,
						Percentage = 37.0M
					},
					// Married, Filing Seperately:
					new TaxTableEntry {
						TaxFilingStatus = FilingStatus.MarriedFilingSeperate,
						Minimum = 0.0M,
						Maximum = 3_800.00M,
						Base = 0.00M,
						Percentage = 0.00M
					},
					new TaxTableEntry {
						TaxFilingStatus = FilingStatus.MarriedFilingSeperate,
						Minimum = 3_800.00M,
						Maximum = 13_500.00M,
						Base = 0.00M,
						Percentage = 10.00M
					},
					new TaxTableEntry {
						TaxFilingStatus = FilingStatus.MarriedFilingSeperate,
						Minimum = 13_500.00M,
						Maximum = 43_275.00M,
						Base = 970.00M,
						Percentage = 12.00M
					},
					new TaxTableEntry {
						TaxFilingStatus = FilingStatus.MarriedFilingSeperate,
						Minimum = 43_275.00M,
						Maximum = 88_000.00M,
						Base = 4_543.00M,
						Percentage = 22.00M
					},
					new TaxTableEntry {
						TaxFilingStatus = FilingStatus.MarriedFilingSeperate,
						Minimum = 88_000.00M,
						Maximum = 164_525.00M,
						Base = 14_382.50M,
						Percentage = 24.00M
					},
					new TaxTableEntry {
						TaxFilingStatus = FilingStatus.MarriedFilingSeperate,
						Minimum = 164_525.00M,
						Maximum = 207_900.00M,
						Base = 32_748.50M,
						Percentage = 32.00M
					},
					new TaxTableEntry {
						TaxFilingStatus = FilingStatus.MarriedFilingSeperate,
						Minimum = 207_900.00M,
						Maximum = 514_100.00M,
						Base = 46_628.50M,
						Percentage = 35.00M
					},
					new TaxTableEntry {
						TaxFilingStatus = FilingStatus.MarriedFilingSeperate,
						Minimum = 514_100.00M,
						Maximum = Decimal.MaxValue,
						Base = 153_798.50M,
						Percentage = 37.00M
					},
					// Head of Household:
					new TaxTableEntry {
						TaxFilingStatus = FilingStatus.HeadOfHousehold,
						Minimum = 0.0M,
						Maximum = 3_800.00M,
						Base = 0.00M,
						Percentage = 0.00M
					},
					new TaxTableEntry {
						TaxFilingStatus = FilingStatus.HeadOfHousehold,
						Minimum = 3_800.00M,
						Maximum = 13_500.00M,
						Base = 0.00M,
						Percentage = 10.00M
					},
					new TaxTableEntry {
						TaxFilingStatus = FilingStatus.HeadOfHousehold,
						Minimum = 13_500.00M,
						Maximum = 43_275.00M,
						Base = 970.00M,
						Percentage = 12.00M
					},
					new TaxTableEntry {
						TaxFilingStatus = FilingStatus.HeadOfHousehold,
						Minimum = 43_275.00M,
						Maximum = 88_000.00M,
						Base = 4_543.00M,
						Percentage = 22.00M
					},
					new TaxTableEntry {
						TaxFilingStatus = FilingStatus.HeadOfHousehold,
						Minimum = 88_000.00M,
						Maximum = 164_525.00M,
						Base = 14_382.50M,
						Percentage = 24.00M
					},
					new TaxTableEntry {
						TaxFilingStatus = FilingStatus.HeadOfHousehold,
						Minimum = 164_525.00M,
						Maximum = 207_900.00M,
						Base = 32_748.50M,
						Percentage = 32.00M
					},
					new TaxTableEntry {
						TaxFilingStatus = FilingStatus.HeadOfHousehold,
						Minimum = 207_900.00M,
						Maximum = 514_100.00M,
						Base = 46_628.50M,
						Percentage = 35.00M
					},
					new TaxTableEntry {
						TaxFilingStatus = FilingStatus.HeadOfHousehold,
						Minimum = 514_100.00M,
						Maximum = Decimal.MaxValue,
						Base = 153_798.50M,
						Percentage = 37.00M
					}
				];
			}
		}

		/// <summary>
		/// Same per-period amounts as the 2025 Allowances, recomputed on each enumeration.
		/// </summary>
		public IEnumerable<AllowanceValue> Allowances {
			get {
				yield return new AllowanceValue {
					PayrollFrequency = PayrollFrequency.Weekly,
					Value = 80.80M
				};
				yield return new AllowanceValue {
					PayrollFrequency = PayrollFrequency.BiWeekly,
					Value = 161.50M
				};
				yield return new AllowanceValue {
					PayrollFrequency = PayrollFrequency.SemiMonthly,
					Value = 175.00M
				};
				yield return new AllowanceValue {
					PayrollFrequency = PayrollFrequency.Monthly,
					Value = 350.00M
				};
				yield return new AllowanceValue {
					PayrollFrequency = PayrollFrequency.Quarterly,
					Value = 1_050.00M
				};
				yield return new AllowanceValue {
					PayrollFrequency = PayrollFrequency.Annually,
					Value = 4_200.00M
				};
				yield return new AllowanceValue {
					PayrollFrequency = PayrollFrequency.Daily,
					Value = 16.20M
				};
			}
		}

		/// <summary>
		/// Same values as the 2025 AlienAllowances, including the 260-period daily figure.
		/// </summary>
		public IEnumerable<AllowanceValue> AlienAllowances {
			get {
				yield return new AllowanceValue {
					PayrollFrequency = PayrollFrequency.Weekly,
					Value = 153.80M
				};
				yield return new AllowanceValue {
					PayrollFrequency = PayrollFrequency.BiWeekly,
					Value = 307.70M
				};
				yield return new AllowanceValue {
					PayrollFrequency = PayrollFrequency.SemiMonthly,
					Value = 333.30M
				};
				yield return new AllowanceValue {
					PayrollFrequency = PayrollFrequency.Monthly,
					Value = 666.70M
				};
				yield return new AllowanceValue {
					PayrollFrequency = PayrollFrequency.Quarterly,
					Value = 2_000.00M
				};
				yield return new AllowanceValue {
					PayrollFrequency = PayrollFrequency.Annually,
					Value = 8_000.00M
				};
				yield return new AllowanceValue {
					PayrollFrequency = PayrollFrequency.Daily,
					Value = 30.80M
				};
			}
		}
	}

	/// <summary>
	/// Mutable bracket row used by both tables' Brackets. Minimum and Maximum bound the slice, Base
	/// holds the tax accumulated below Minimum, and Percentage applies to the part of an amount
	/// above Minimum.
	/// </summary>
	public class TaxTableEntry {
		/// <summary>
		/// Rows for all statuses sit in one sequence, so this value is what separates them.
		/// </summary>
		public FilingStatus TaxFilingStatus {
			get;
			set;
		}
		/// <summary>
		/// Equals the previous row's Maximum within a status, so each boundary value appears as
		/// both an upper and a lower bound.
		/// </summary>
		public Decimal Minimum {
			get;
			set;
		}
		/// <summary>
		/// Top rows use Decimal.MaxValue to leave the last bracket open-ended.
		/// </summary>
		public Decimal Maximum {
			get;
			set;
		}
		/// <summary>
		/// For Married Filing Jointly: 1,940 = (31,200 − 11,800) × 10%, and 9,086 = 1,940 + (90,750
		/// − 31,200) × 12%.
		/// </summary>
		public Decimal Base {
			get;
			set;
		}
		/// <summary>
		/// A value of 10.00 means ten percent and has to be divided by 100 before use, unlike
		/// SupplementalWagePercentage.
		/// </summary>
		public Decimal Percentage {
			get;
			set;
		}
	}
}
