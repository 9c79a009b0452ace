/*
 * Holds Maryland's 2018 withholding data as a subclass of the Maryland TaxTable base. It fixes the
 * exemption, the percentage deduction with its floor and ceiling, the unemployment wage base and
 * the reciprocal states, and builds two collections with iterators. Maryland_TaxLocations maps
 * each of the 26 MarylandLocation members to a MarylandPercentage tier and a local Rate.
 * TaxableWithholdings holds five wage bands for each of four filing statuses in each of the 15
 * tiers. A consumer resolves a location to its tier first, then filters the bracket rows by that
 * tier and filing status and picks the band that contains the wage. Every property is recomputed
 * on each read, so no state is shared between calls and no call order is required.
 */
namespace Galteza.Data.Calculators.Tax.State.Maryland
{
	using System.Collections.Generic;

	/// <summary>
	/// One year's Maryland table. A location reaches its bracket rows through MarylandPercentage:
	/// the location's tier picks the TaxableWithholdings rows with the same MarylandPercentage and
	/// the caller's FilingStatus. Within each tier, TaxBase is the tax already owed at MinWage and
	/// TaxRate applies to wages above MinWage.
	/// </summary>
	public class TaxTable2018 : TaxTable
	{
		/// <summary>
		/// The internal setter lets code in the same assembly replace MD after construction. The
		/// initializer only sets the starting value.
		/// </summary>
		public override StateOrProvince State { get; internal set; } = StateOrProvince.MD;

		/// <summary>
		/// The expression body creates a new list on each access, so callers may modify what they
		/// receive without affecting the table.
		/// </summary>
		public override IEnumerable<StateOrProvince> ReciprocalStates => new List<StateOrProvince> { StateOrProvince.DE, StateOrProvince.KY, StateOrProvince.VA, StateOrProvince.WI };
		/// <summary>
		/// A flat yearly figure, the same for every location, tier and filing status. No member of
		/// this class reads it, so how it enters a calculation is up to the code that consumes the
		/// table.
		/// </summary>
		public override decimal Exemption => 3200;
		/// <summary>
		/// At DeductionRate 0.15, the 1500 minimum corresponds to 10000 of wages and the 2000
		/// maximum to about 13333.33. Keep the three values consistent when updating the year.
		/// </summary>
		public override decimal Deduction_Minimum => 1500;
		/// <summary>
		/// At wages of 20000 the percentage gives 20000 × 0.15 = 3000, so this ceiling, if applied,
		/// holds the deduction at 2000.
		/// </summary>
		public override decimal Deduction_Maximum => 2000;
		/// <summary>
		/// Between the limits the deduction follows the rate, so wages of 12000 give 1800. Wages of
		/// 8000 give 1200, which is under the 1500 floor, so the floor decides there.
		/// </summary>
		public override decimal DeductionRate => 0.15M;
		/// <summary>
		/// State unemployment insurance applies only to each employee's first 8500 of wages in the
		/// year.
		/// </summary>
		public override decimal SuiWageBase => 8500;

		/// <summary>
		/// This is an iterator, so every enumeration builds new Maryland_TaxLocation objects, and
		/// changes made to a returned object are lost on the next read. Callers that search it
		/// repeatedly redo the work each time unless they materialise it once.
		/// </summary>
		public override IEnumerable<Maryland_TaxLocation> Maryland_TaxLocations
		{
			// Yields 26 entries, one for each MarylandLocation member, in the enum's alphabetical
			// order. A location added to the enum without a row here has no tier, so a search for
			// it finds nothing.
			get
			{
				// Allegany, Carroll and Charles form the 3.05% tier. For each local tier, Rate
				// plus 0.0475 gives the tier's first-band bracket rate: 0.0305 + 0.0475 = 0.0780.
				yield return new Maryland_TaxLocation { MarylandLocation = MarylandLocation.Allegany, MarylandTaxPercentage = MarylandPercentage.ThreePointZeroFive_Local, Rate = 0.0305M };
				// Rate 0.0250 is the tier's local percentage written as a fraction. The tier links
				// the location to its bracket rows, while Rate carries the local figure on its
				// own, so moving a location to another tier needs both values changed.
				yield return new Maryland_TaxLocation { MarylandLocation = MarylandLocation.AnneArundel, MarylandTaxPercentage = MarylandPercentage.TwoPointFifty_Local, Rate = 0.0250M };
				// Baltimore City is one of six locations in the 3.20% tier, with Howard,
				// Montgomery, PrinceGeorge, QueenAnne and Somerset. All six reach the same
				// 0.0795–0.0895 bracket rows.
				yield return new Maryland_TaxLocation { MarylandLocation = MarylandLocation.BaltimoreCity, MarylandTaxPercentage = MarylandPercentage.ThreePointTwenty_Local, Rate = 0.0320M };
				// Baltimore County and Kent share the 2.85% tier, whose first-band rate is 0.0285
				// + 0.0475 = 0.0760.
				yield return new Maryland_TaxLocation { MarylandLocation = MarylandLocation.BaltimoreCounty, MarylandTaxPercentage = MarylandPercentage.TwoPointEightyFive_Local, Rate = 0.0285M };
				// Rate 0.030 has one fewer decimal place than its neighbours but compares equal to
				// 0.0300. Calvert and StMary make up the 3.00% tier.
				yield return new Maryland_TaxLocation { MarylandLocation = MarylandLocation.Calvert, MarylandTaxPercentage = MarylandPercentage.ThreePointZero_Local, Rate = 0.030M };
				// Caroline, Frederick, Wicomico, Worcester and Nonresident all map to one tier, so
				// they share the same bracket rows.
				yield return new Maryland_TaxLocation { MarylandLocation = MarylandLocation.Caroline, MarylandTaxPercentage = MarylandPercentage.OnePointSeventyFive_Local_And_NonResidents, Rate = 0.0175M };
				// Same tier and Rate as Allegany, so both locations resolve to identical bracket
				// rows.
				yield return new Maryland_TaxLocation { MarylandLocation = MarylandLocation.Carroll, MarylandTaxPercentage = MarylandPercentage.ThreePointZeroFive_Local, Rate = 0.0305M };
				// Cecil and Washington form the 2.80% tier, whose rows start at 0.0755.
				yield return new Maryland_TaxLocation { MarylandLocation = MarylandLocation.Cecil, MarylandTaxPercentage = MarylandPercentage.TwoPointEighty_Local, Rate = 0.0280M };
				// Third member of the 3.05% tier. Changing the tier on this row alone would split
				// Charles from Allegany and Carroll.
				yield return new Maryland_TaxLocation { MarylandLocation = MarylandLocation.Charles, MarylandTaxPercentage = MarylandPercentage.ThreePointZeroFive_Local, Rate = 0.0305M };
				// Delaware is both a location and a tier of its own. Its bracket rows are yielded
				// first in TaxableWithholdings and use one rate in every band.
				yield return new Maryland_TaxLocation { MarylandLocation = MarylandLocation.Delaware, MarylandTaxPercentage = MarylandPercentage.Delaware, Rate = 0.05M };
				// Dorchester and Garrett form the 2.65% tier, with a first-band rate of 0.0740.
				yield return new Maryland_TaxLocation { MarylandLocation = MarylandLocation.Dorchester, MarylandTaxPercentage = MarylandPercentage.TwoPointSixtyFive_Local, Rate = 0.0265M };
				// Same tier and Rate as Caroline.
				yield return new Maryland_TaxLocation { MarylandLocation = MarylandLocation.Frederick, MarylandTaxPercentage = MarylandPercentage.OnePointSeventyFive_Local_And_NonResidents, Rate = 0.0175M };
				// Same tier and Rate as Dorchester.
				yield return new Maryland_TaxLocation { MarylandLocation = MarylandLocation.Garrett, MarylandTaxPercentage = MarylandPercentage.TwoPointSixtyFive_Local, Rate = 0.0265M };
				// Harford is the only location that points at the 3.10% tier.
				yield return new Maryland_TaxLocation { MarylandLocation = MarylandLocation.Harford, MarylandTaxPercentage = MarylandPercentage.ThreePointTen_Local, Rate = 0.0310M };
				// Another 3.20% location, with the same rows as BaltimoreCity.
				yield return new Maryland_TaxLocation { MarylandLocation = MarylandLocation.Howard, MarylandTaxPercentage = MarylandPercentage.ThreePointTwenty_Local, Rate = 0.0320M };
				// Pairs with BaltimoreCounty in the 2.85% tier.
				yield return new Maryland_TaxLocation { MarylandLocation = MarylandLocation.Kent, MarylandTaxPercentage = MarylandPercentage.TwoPointEightyFive_Local, Rate = 0.0285M };
				// Montgomery is in the 3.20% tier. A Single wage of 90000 there stays in the first
				// band: 90000 × 0.0795 = 7155.00.
				yield return new Maryland_TaxLocation { MarylandLocation = MarylandLocation.Montgomery, MarylandTaxPercentage = MarylandPercentage.ThreePointTwenty_Local, Rate = 0.0320M };
				// Nonresident is listed like a county and shares the 1.75% tier, which the enum
				// member name also covers.
				yield return new Maryland_TaxLocation { MarylandLocation = MarylandLocation.Nonresident, MarylandTaxPercentage = MarylandPercentage.OnePointSeventyFive_Local_And_NonResidents, Rate = 0.0175M };
				// PrinceGeorge resolves to the 3.20% tier, so a joint wage of 200000 there gives
				// 13975.00 + 25000 × 0.0845 = 16087.50.
				yield return new Maryland_TaxLocation { MarylandLocation = MarylandLocation.PrinceGeorge, MarylandTaxPercentage = MarylandPercentage.ThreePointTwenty_Local, Rate = 0.0320M };
				// QueenAnne also takes the 3.20% tier and the 0.0320 Rate.
				yield return new Maryland_TaxLocation { MarylandLocation = MarylandLocation.QueenAnne, MarylandTaxPercentage = MarylandPercentage.ThreePointTwenty_Local, Rate = 0.0320M };
				// Somerset is the last of the six 3.20% locations.
				yield return new Maryland_TaxLocation { MarylandLocation = MarylandLocation.Somerset, MarylandTaxPercentage = MarylandPercentage.ThreePointTwenty_Local, Rate = 0.0320M };
				// Pairs with Calvert in the 3.00% tier, with Rate written as 0.030 in the same
				// way.
				yield return new Maryland_TaxLocation { MarylandLocation = MarylandLocation.StMary, MarylandTaxPercentage = MarylandPercentage.ThreePointZero_Local, Rate = 0.030M };
				// Talbot is the only location in the 2.40% tier, whose bands run from 0.0715 to
				// 0.0815.
				yield return new Maryland_TaxLocation { MarylandLocation = MarylandLocation.Talbot, MarylandTaxPercentage = MarylandPercentage.TwoPointForty_Local, Rate = 0.0240M };
				// Pairs with Cecil in the 2.80% tier.
				yield return new Maryland_TaxLocation { MarylandLocation = MarylandLocation.Washington, MarylandTaxPercentage = MarylandPercentage.TwoPointEighty_Local, Rate = 0.0280M };
				// Same tier and Rate as Caroline, Frederick and Worcester.
				yield return new Maryland_TaxLocation { MarylandLocation = MarylandLocation.Wicomico, MarylandTaxPercentage = MarylandPercentage.OnePointSeventyFive_Local_And_NonResidents, Rate = 0.0175M };
				// Last entry. The iterator ends after it, so an enumeration stops at 26 locations.
				yield return new Maryland_TaxLocation { MarylandLocation = MarylandLocation.Worcester, MarylandTaxPercentage = MarylandPercentage.OnePointSeventyFive_Local_And_NonResidents, Rate = 0.0175M };
			}
		}

		/// <summary>
		/// Also an iterator, yielding rows grouped by tier, then by filing status (Single,
		/// Separate, Joint, Head Of Household), then by ascending MinWage. A caller that takes the
		/// first row matching on MinWage alone depends on this order.
		/// </summary>
		public override IEnumerable<TaxableWithholding> TaxableWithholdings
		{
			// Yields 300 rows: 15 tiers × 4 filing statuses × 5 bands, one group for every
			// MarylandPercentage member. Within a tier and status the first band starts at 0 and
			// each MaxWage equals the next MinWage. Every non-negative wage therefore finds a
			// band, and a wage on an edge matches two rows.
			get
			{
				#region MarylandPercentage: Delaware.

				#region INDIVIDUAL: Delaware, Single, 0.00, 100000.00, 0.00, 0.0320
				// Delaware rows use the same band edges per filing status as the local tiers, but
				// a single 0.032 rate in every band.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.Delaware, FilingStatus = FilingStatus.Single, MinWage = 0.00M, MaxWage = 100000.00M, TaxBase = 0.00M, TaxRate = 0.032M };
				#endregion

				#region INDIVIDUAL: Delaware, Single, 100000.00, 125000.00, 3200.00, 0.0320
				// Every Delaware band uses 0.032 and each TaxBase is MinWage × 0.032, so the
				// banded result equals wage × 0.032 throughout. At 110000: 3200.00 + 10000 × 0.032
				// = 3520.00, which is 110000 × 0.032.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.Delaware, FilingStatus = FilingStatus.Single, MinWage = 100000.00M, MaxWage = 125000.00M, TaxBase = 3200.00M, TaxRate = 0.032M };
				#endregion

				#region INDIVIDUAL: Delaware, Single, 125000.00, 150000.00, 4000.00, 0.0320
				// At 140000: 4000.00 + 15000 × 0.032 = 4480.00, which is again 140000 × 0.032.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.Delaware, FilingStatus = FilingStatus.Single, MinWage = 125000.00M, MaxWage = 150000.00M, TaxBase = 4000.00M, TaxRate = 0.032M };
				#endregion

				#region INDIVIDUAL: Delaware, Single, 150000.00, 250000.00, 4800.00, 0.0320
				// TaxBase 4800.00 = 4000.00 + 25000 × 0.032. At 200000: 4800.00 + 50000 × 0.032 =
				// 6400.00.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.Delaware, FilingStatus = FilingStatus.Single, MinWage = 150000.00M, MaxWage = 250000.00M, TaxBase = 4800.00M, TaxRate = 0.032M };
				#endregion

				#region INDIVIDUAL: Delaware, Single,  >250000.00, null, 8000.00, 0.0320
				// TaxBase 8000.00 = 4800.00 + 100000 × 0.032. At 300000: 8000.00 + 50000 × 0.032 =
				// 9600.00.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.Delaware, FilingStatus = FilingStatus.Single, MinWage = 250000.00M, MaxWage = decimal.MaxValue, TaxBase = 8000.00M, TaxRate = 0.032M };
				#endregion

				#region INDIVIDUAL: Delaware, Married Filing Separately, 0.00, 100000.00, 0.00, 0.0320
				// Married Filing Separately copies the Single edges (100000, 125000, 150000,
				// 250000) and the Single TaxBase values row for row. A change to a Single row
				// needs the same change here.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.Delaware, FilingStatus = FilingStatus.MarriedFilingSeperate, MinWage = 0.00M, MaxWage = 100000.00M, TaxBase = 0.00M, TaxRate = 0.032M };
				#endregion

				#region INDIVIDUAL: Delaware, Married Filing Separately, 100000.00, 125000.00, 3200.00, 0.0320
				// With a flat rate, separate and Single rows give the same tax at any wage. At
				// 120000 this row gives 3200.00 + 20000 × 0.032 = 3840.00.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.Delaware, FilingStatus = FilingStatus.MarriedFilingSeperate, MinWage = 100000.00M, MaxWage = 125000.00M, TaxBase = 3200.00M, TaxRate = 0.032M };
				#endregion

				#region INDIVIDUAL: Delaware, Married Filing Separately, 125000.00, 150000.00, 4000.00, 0.0320
				// At 150000 this row gives 4000.00 + 25000 × 0.032 = 4800.00, equal to the next
				// row's TaxBase, so the edge is continuous.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.Delaware, FilingStatus = FilingStatus.MarriedFilingSeperate, MinWage = 125000.00M, MaxWage = 150000.00M, TaxBase = 4000.00M, TaxRate = 0.032M };
				#endregion

				#region INDIVIDUAL: Delaware, Married Filing Separately, 150000.00, 250000.00, 4800.00, 0.0320
				// At 250000 this row reaches 4800.00 + 100000 × 0.032 = 8000.00, the next row's
				// TaxBase.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.Delaware, FilingStatus = FilingStatus.MarriedFilingSeperate, MinWage = 150000.00M, MaxWage = 250000.00M, TaxBase = 4800.00M, TaxRate = 0.032M };
				#endregion

				#region INDIVIDUAL: Delaware, Married Filing Separately,  >250000.00, null, 8000.00, 0.0320
				// Open-ended top band for separate filers. At 500000 it gives 8000.00 + 250000 ×
				// 0.032 = 16000.00.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.Delaware, FilingStatus = FilingStatus.MarriedFilingSeperate, MinWage = 250000.00M, MaxWage = decimal.MaxValue, TaxBase = 8000.00M, TaxRate = 0.032M };
				#endregion

				#region INDIVIDUAL: Delaware, Married Filing Jointly, 0.00, 150000.00, 0.00, 0.0320
				// Joint Delaware bands start their second band at 150000, matching the joint edges
				// of the local tiers.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.Delaware, FilingStatus = FilingStatus.MarriedFilingJoint, MinWage = 0.00M, MaxWage = 150000.00M, TaxBase = 0.00M, TaxRate = 0.032M };
				#endregion

				#region INDIVIDUAL: Delaware, Married Filing Jointly, 150000.00, 175000.00, 4800.00, 0.0320
				// TaxBase 4800.00 = 150000 × 0.032. At 160000: 4800.00 + 10000 × 0.032 = 5120.00.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.Delaware, FilingStatus = FilingStatus.MarriedFilingJoint, MinWage = 150000.00M, MaxWage = 175000.00M, TaxBase = 4800.00M, TaxRate = 0.032M };
				#endregion

				#region INDIVIDUAL: Delaware, Married Filing Jointly, 175000.00, 225000.00, 5600.00, 0.0320
				// TaxBase 5600.00 = 4800.00 + 25000 × 0.032. At 200000 the joint result, 6400.00,
				// equals the Single result at the same wage, because the rate never changes.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.Delaware, FilingStatus = FilingStatus.MarriedFilingJoint, MinWage = 175000.00M, MaxWage = 225000.00M, TaxBase = 5600.00M, TaxRate = 0.032M };
				#endregion

				#region INDIVIDUAL: Delaware, Married Filing Jointly, 225000.00, 300000.00, 7200.00, 0.0320
				// TaxBase 7200.00 = 5600.00 + 50000 × 0.032. At 250000: 7200.00 + 25000 × 0.032 =
				// 8000.00.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.Delaware, FilingStatus = FilingStatus.MarriedFilingJoint, MinWage = 225000.00M, MaxWage = 300000.00M, TaxBase = 7200.00M, TaxRate = 0.032M };
				#endregion

				#region INDIVIDUAL: Delaware, Married Filing Jointly,  >300000.00, null, 9600.00, 0.0320
				// TaxBase 9600.00 = 7200.00 + 75000 × 0.032. At 400000: 9600.00 + 100000 × 0.032 =
				// 12800.00.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.Delaware, FilingStatus = FilingStatus.MarriedFilingJoint, MinWage = 300000.00M, MaxWage = decimal.MaxValue, TaxBase = 9600.00M, TaxRate = 0.032M };
				#endregion

				#region INDIVIDUAL: Delaware, Head Of Household, 0.00, 150000.00, 0.00, 0.0320
				// Head Of Household copies the Married Filing Jointly edges (150000, 175000,
				// 225000, 300000) and the joint TaxBase values, not the Single ones.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.Delaware, FilingStatus = FilingStatus.HeadOfHousehold, MinWage = 0.00M, MaxWage = 150000.00M, TaxBase = 0.00M, TaxRate = 0.032M };
				#endregion

				#region INDIVIDUAL: Delaware, Head Of Household, 150000.00, 175000.00, 4800.00, 0.0320
				// A head of household at 170000 gets 4800.00 + 20000 × 0.032 = 5440.00.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.Delaware, FilingStatus = FilingStatus.HeadOfHousehold, MinWage = 150000.00M, MaxWage = 175000.00M, TaxBase = 4800.00M, TaxRate = 0.032M };
				#endregion

				#region INDIVIDUAL: Delaware, Head Of Household, 175000.00, 225000.00, 5600.00, 0.0320
				// At 225000 this row yields 5600.00 + 50000 × 0.032 = 7200.00, the next TaxBase.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.Delaware, FilingStatus = FilingStatus.HeadOfHousehold, MinWage = 175000.00M, MaxWage = 225000.00M, TaxBase = 5600.00M, TaxRate = 0.032M };
				#endregion

				#region INDIVIDUAL: Delaware, Head Of Household, 225000.00, 300000.00, 7200.00, 0.0320
				// At 300000 this row yields 7200.00 + 75000 × 0.032 = 9600.00, matching the top
				// row's TaxBase.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.Delaware, FilingStatus = FilingStatus.HeadOfHousehold, MinWage = 225000.00M, MaxWage = 300000.00M, TaxBase = 7200.00M, TaxRate = 0.032M };
				#endregion

				#region INDIVIDUAL: Delaware, Head Of Household,  >300000.00, null, 9600.00, 0.0320
				// The head of household rows are separate objects with their own literals, so a
				// change to any Delaware joint row has to be repeated here.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.Delaware, FilingStatus = FilingStatus.HeadOfHousehold, MinWage = 300000.00M, MaxWage = decimal.MaxValue, TaxBase = 9600.00M, TaxRate = 0.032M };
				#endregion

				#endregion // MarylandPercentage.Delaware.

				#region MarylandPercentage: OnePointSeventyFive_Local.

				#region INDIVIDUAL: OnePointSeventyFive_Local, Single, 0.00, 100000.00, 0.00, 0.0650
				// For every local tier, the first-band rate is 4.75 points above the tier's local
				// percentage, here 1.75 + 4.75 = 6.50%. Each higher band adds 0.25 points. Editing
				// one rate without the others breaks that ladder and the TaxBase totals built on
				// it.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.OnePointSeventyFive_Local_And_NonResidents, FilingStatus = FilingStatus.Single, MinWage = 0.00M, MaxWage = 100000.00M, TaxBase = 0.00M, TaxRate = 0.0650M };
				#endregion

				#region INDIVIDUAL: OnePointSeventyFive_Local, Single, 100000.00, 125000.00, 6500.00, 0.0675
				// A wage of exactly 100000 fits both this row and the one before. Both give
				// 6500.00 (0 + 100000 × 0.0650, or 6500.00 + 0 × 0.0675), so the row chosen at a
				// shared edge does not change the result. That holds only while each TaxBase stays
				// equal to the running total of the bands below it.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.OnePointSeventyFive_Local_And_NonResidents, FilingStatus = FilingStatus.Single, MinWage = 100000.00M, MaxWage = 125000.00M, TaxBase = 6500.00M, TaxRate = 0.0675M };
				#endregion

				#region INDIVIDUAL: OnePointSeventyFive_Local, Single, 125000.00, 150000.00, 8187.50, 0.0700
				// TaxBase 8187.50 = 6500.00 + 25000 × 0.0675, the full 100000–125000 band.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.OnePointSeventyFive_Local_And_NonResidents, FilingStatus = FilingStatus.Single, MinWage = 125000.00M, MaxWage = 150000.00M, TaxBase = 8187.50M, TaxRate = 0.0700M };
				#endregion

				#region INDIVIDUAL: OnePointSeventyFive_Local, Single, 150000.00, 250000.00, 9937.50, 0.0725
				// TaxBase 9937.50 = 8187.50 + 25000 × 0.0700.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.OnePointSeventyFive_Local_And_NonResidents, FilingStatus = FilingStatus.Single, MinWage = 150000.00M, MaxWage = 250000.00M, TaxBase = 9937.50M, TaxRate = 0.0725M };
				#endregion

				#region INDIVIDUAL: OnePointSeventyFive_Local, Single,  >250000.00, null, 17187.50, 0.0750
				// MaxWage is decimal.MaxValue rather than null. The top band therefore has an
				// upper edge that every wage is at or below, and no comparison against it needs a
				// null check.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.OnePointSeventyFive_Local_And_NonResidents, FilingStatus = FilingStatus.Single, MinWage = 250000.00M, MaxWage = decimal.MaxValue, TaxBase = 17187.50M, TaxRate = 0.0750M };
				#endregion

				#region INDIVIDUAL: OnePointSeventyFive_Local, Married Filing Separately, 0.00, 100000.00, 0.00, 0.0650
				// Separate filers reuse the Single bands above unchanged, including every TaxBase.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.OnePointSeventyFive_Local_And_NonResidents, FilingStatus = FilingStatus.MarriedFilingSeperate, MinWage = 0.00M, MaxWage = 100000.00M, TaxBase = 0.00M, TaxRate = 0.0650M };
				#endregion

				#region INDIVIDUAL: OnePointSeventyFive_Local, Married Filing Separately, 100000.00, 125000.00, 6500.00, 0.0675
				// A separate filer at 110000 pays 6500.00 + 10000 × 0.0675 = 7175.00, the same as
				// Single. A joint or head of household filer at that wage is still in the first
				// band and pays 110000 × 0.0650 = 7150.00.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.OnePointSeventyFive_Local_And_NonResidents, FilingStatus = FilingStatus.MarriedFilingSeperate, MinWage = 100000.00M, MaxWage = 125000.00M, TaxBase = 6500.00M, TaxRate = 0.0675M };
				#endregion

				#region INDIVIDUAL: OnePointSeventyFive_Local, Married Filing Separately, 125000.00, 150000.00, 8187.50, 0.0700
				// At 140000: 8187.50 + 15000 × 0.0700 = 9237.50. Moving a location from this tier
				// to the 2.25% tier adds 140000 × 0.0050 = 700.00, because every band rate there
				// is 0.0050 higher over the same edges.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.OnePointSeventyFive_Local_And_NonResidents, FilingStatus = FilingStatus.MarriedFilingSeperate, MinWage = 125000.00M, MaxWage = 150000.00M, TaxBase = 8187.50M, TaxRate = 0.0700M };
				#endregion

				#region INDIVIDUAL: OnePointSeventyFive_Local, Married Filing Separately, 150000.00, 250000.00, 9937.50, 0.0725
				// At 200000: 9937.50 + 50000 × 0.0725 = 13562.50, which is 375.00 more than a
				// joint filer pays at that wage. The gap is the same in every local tier, because
				// all tiers share the band edges and the 0.25-point steps.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.OnePointSeventyFive_Local_And_NonResidents, FilingStatus = FilingStatus.MarriedFilingSeperate, MinWage = 150000.00M, MaxWage = 250000.00M, TaxBase = 9937.50M, TaxRate = 0.0725M };
				#endregion

				#region INDIVIDUAL: OnePointSeventyFive_Local, Married Filing Separately,  >250000.00, null, 17187.50, 0.0750
				// At 300000: 17187.50 + 50000 × 0.0750 = 20937.50. From 300000 upward separate and
				// joint filers face the same 0.0750 rate, so the gap between them stays fixed at
				// 562.50.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.OnePointSeventyFive_Local_And_NonResidents, FilingStatus = FilingStatus.MarriedFilingSeperate, MinWage = 250000.00M, MaxWage = decimal.MaxValue, TaxBase = 17187.50M, TaxRate = 0.0750M };
				#endregion

				#region INDIVIDUAL: OnePointSeventyFive_Local, Married Filing Jointly, 0.00, 150000.00, 0.00, 0.0650
				// Joint filers get a first band half as wide again as Single: 150000 instead of
				// 100000.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.OnePointSeventyFive_Local_And_NonResidents, FilingStatus = FilingStatus.MarriedFilingJoint, MinWage = 0.00M, MaxWage = 150000.00M, TaxBase = 0.00M, TaxRate = 0.0650M };
				#endregion

				#region INDIVIDUAL: OnePointSeventyFive_Local, Married Filing Jointly, 150000.00, 175000.00, 9750.00, 0.0675
				// TaxBase 9750.00 = 150000 × 0.0650, the whole first joint band.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.OnePointSeventyFive_Local_And_NonResidents, FilingStatus = FilingStatus.MarriedFilingJoint, MinWage = 150000.00M, MaxWage = 175000.00M, TaxBase = 9750.00M, TaxRate = 0.0675M };
				#endregion

				#region INDIVIDUAL: OnePointSeventyFive_Local, Married Filing Jointly, 175000.00, 225000.00, 11437.50, 0.0700
				// TaxBase 11437.50 = 9750.00 + 25000 × 0.0675.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.OnePointSeventyFive_Local_And_NonResidents, FilingStatus = FilingStatus.MarriedFilingJoint, MinWage = 175000.00M, MaxWage = 225000.00M, TaxBase = 11437.50M, TaxRate = 0.0700M };
				#endregion

				#region INDIVIDUAL: OnePointSeventyFive_Local, Married Filing Jointly, 225000.00, 300000.00, 14937.50, 0.0725
				// TaxBase 14937.50 = 11437.50 + 50000 × 0.0700, the 175000–225000 band.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.OnePointSeventyFive_Local_And_NonResidents, FilingStatus = FilingStatus.MarriedFilingJoint, MinWage = 225000.00M, MaxWage = 300000.00M, TaxBase = 14937.50M, TaxRate = 0.0725M };
				#endregion

				#region INDIVIDUAL: OnePointSeventyFive_Local, Married Filing Jointly,  >300000.00, null, 20375.00, 0.0750
				// TaxBase 20375.00 = 14937.50 + 75000 × 0.0725, the 225000–300000 band.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.OnePointSeventyFive_Local_And_NonResidents, FilingStatus = FilingStatus.MarriedFilingJoint, MinWage = 300000.00M, MaxWage = decimal.MaxValue, TaxBase = 20375.00M, TaxRate = 0.0750M };
				#endregion

				#region INDIVIDUAL: OnePointSeventyFive_Local, Head Of Household, 0.00, 150000.00, 0.00, 0.0650
				// Head of household repeats the joint rows above, values included.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.OnePointSeventyFive_Local_And_NonResidents, FilingStatus = FilingStatus.HeadOfHousehold, MinWage = 0.00M, MaxWage = 150000.00M, TaxBase = 0.00M, TaxRate = 0.0650M };
				#endregion

				#region INDIVIDUAL: OnePointSeventyFive_Local, Head Of Household, 150000.00, 175000.00, 9750.00, 0.0675
				// At 160000: 9750.00 + 10000 × 0.0675 = 10425.00, against 10662.50 for a separate
				// filer at the same wage, who is already in the 150000–250000 band.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.OnePointSeventyFive_Local_And_NonResidents, FilingStatus = FilingStatus.HeadOfHousehold, MinWage = 150000.00M, MaxWage = 175000.00M, TaxBase = 9750.00M, TaxRate = 0.0675M };
				#endregion

				#region INDIVIDUAL: OnePointSeventyFive_Local, Head Of Household, 175000.00, 225000.00, 11437.50, 0.0700
				// At 200000: 11437.50 + 25000 × 0.0700 = 13187.50. Moving the location to the
				// 3.20% tier raises every band rate by 0.0145, and the tax at this wage by 200000
				// × 0.0145 = 2900.00.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.OnePointSeventyFive_Local_And_NonResidents, FilingStatus = FilingStatus.HeadOfHousehold, MinWage = 175000.00M, MaxWage = 225000.00M, TaxBase = 11437.50M, TaxRate = 0.0700M };
				#endregion

				#region INDIVIDUAL: OnePointSeventyFive_Local, Head Of Household, 225000.00, 300000.00, 14937.50, 0.0725
				// At 250000: 14937.50 + 25000 × 0.0725 = 16750.00, which is 437.50 below the
				// 17187.50 a Single filer owes at the same wage.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.OnePointSeventyFive_Local_And_NonResidents, FilingStatus = FilingStatus.HeadOfHousehold, MinWage = 225000.00M, MaxWage = 300000.00M, TaxBase = 14937.50M, TaxRate = 0.0725M };
				#endregion

				#region INDIVIDUAL: OnePointSeventyFive_Local, Head Of Household,  >300000.00, null, 20375.00, 0.0750
				// At 400000: 20375.00 + 100000 × 0.0750 = 27875.00. The top rate equals the Single
				// one and only its starting point differs, 300000 against 250000, which is why the
				// gap to separate filers stops growing at 562.50.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.OnePointSeventyFive_Local_And_NonResidents, FilingStatus = FilingStatus.HeadOfHousehold, MinWage = 300000.00M, MaxWage = decimal.MaxValue, TaxBase = 20375.00M, TaxRate = 0.0750M };
				#endregion

				#endregion // MarylandPercentage.OnePointSeventyFive_Local.

				#region MarylandPercentage: TwoPointTwentyFive_Local.

				#region INDIVIDUAL: TwoPointTwentyFive_Local, Single, 0.00, 100000.00, 0.00, 0.0700
				// 0.070 is 2.25 + 4.75 points. The later bands step by 0.25 up to 0.0800.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointTwentyFive_Local, FilingStatus = FilingStatus.Single, MinWage = 0.00M, MaxWage = 100000.00M, TaxBase = 0.00M, TaxRate = 0.070M };
				#endregion

				#region INDIVIDUAL: TwoPointTwentyFive_Local, Single, 100000.00, 125000.00, 7000.00, 0.0725
				// TaxBase 7000.00 = 100000 × 0.070.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointTwentyFive_Local, FilingStatus = FilingStatus.Single, MinWage = 100000.00M, MaxWage = 125000.00M, TaxBase = 7000.00M, TaxRate = 0.0725M };
				#endregion

				#region INDIVIDUAL: TwoPointTwentyFive_Local, Single, 125000.00, 150000.00, 8812.50, 0.0750
				// TaxBase 8812.50 = 7000.00 + 25000 × 0.0725.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointTwentyFive_Local, FilingStatus = FilingStatus.Single, MinWage = 125000.00M, MaxWage = 150000.00M, TaxBase = 8812.50M, TaxRate = 0.0750M };
				#endregion

				#region INDIVIDUAL: TwoPointTwentyFive_Local, Single, 150000.00, 250000.00, 10687.50, 0.0775
				// TaxBase 10687.50 = 8812.50 + 25000 × 0.0750.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointTwentyFive_Local, FilingStatus = FilingStatus.Single, MinWage = 150000.00M, MaxWage = 250000.00M, TaxBase = 10687.50M, TaxRate = 0.0775M };
				#endregion

				#region INDIVIDUAL: TwoPointTwentyFive_Local, Single,  >250000.00, null, 18437.50, 0.0800
				// TaxBase 18437.50 = 10687.50 + 100000 × 0.0775, the 150000–250000 band.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointTwentyFive_Local, FilingStatus = FilingStatus.Single, MinWage = 250000.00M, MaxWage = decimal.MaxValue, TaxBase = 18437.50M, TaxRate = 0.0800M };
				#endregion

				#region INDIVIDUAL: TwoPointTwentyFive_Local, Married Filing Separately, 0.00, 100000.00, 0.00, 0.0700
				// Separate filers mirror the Single rows of this tier.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointTwentyFive_Local, FilingStatus = FilingStatus.MarriedFilingSeperate, MinWage = 0.00M, MaxWage = 100000.00M, TaxBase = 0.00M, TaxRate = 0.070M };
				#endregion

				#region INDIVIDUAL: TwoPointTwentyFive_Local, Married Filing Separately, 100000.00, 125000.00, 7000.00, 0.0725
				// A separate filer at 110000 pays 7000.00 + 10000 × 0.0725 = 7725.00. That is
				// 550.00 above the 1.75% tier's 7175.00, because every band rate here is 0.0050
				// higher and 110000 × 0.0050 = 550.00.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointTwentyFive_Local, FilingStatus = FilingStatus.MarriedFilingSeperate, MinWage = 100000.00M, MaxWage = 125000.00M, TaxBase = 7000.00M, TaxRate = 0.0725M };
				#endregion

				#region INDIVIDUAL: TwoPointTwentyFive_Local, Married Filing Separately, 125000.00, 150000.00, 8812.50, 0.0750
				// At 140000: 8812.50 + 15000 × 0.0750 = 9937.50. A joint filer in this tier pays
				// 140000 × 0.070 = 9800.00 at the same wage, the 137.50 gap shared by all local
				// tiers.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointTwentyFive_Local, FilingStatus = FilingStatus.MarriedFilingSeperate, MinWage = 125000.00M, MaxWage = 150000.00M, TaxBase = 8812.50M, TaxRate = 0.0750M };
				#endregion

				#region INDIVIDUAL: TwoPointTwentyFive_Local, Married Filing Separately, 150000.00, 250000.00, 10687.50, 0.0775
				// At 200000: 10687.50 + 50000 × 0.0775 = 14562.50, about 7.28% of the wage against
				// the 7.75% marginal rate.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointTwentyFive_Local, FilingStatus = FilingStatus.MarriedFilingSeperate, MinWage = 150000.00M, MaxWage = 250000.00M, TaxBase = 10687.50M, TaxRate = 0.0775M };
				#endregion

				#region INDIVIDUAL: TwoPointTwentyFive_Local, Married Filing Separately,  >250000.00, null, 18437.50, 0.0800
				// At 300000: 18437.50 + 50000 × 0.0800 = 22437.50. From here up, each further 1000
				// of wage adds 80.00, with no upper edge to cross.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointTwentyFive_Local, FilingStatus = FilingStatus.MarriedFilingSeperate, MinWage = 250000.00M, MaxWage = decimal.MaxValue, TaxBase = 18437.50M, TaxRate = 0.0800M };
				#endregion

				#region INDIVIDUAL: TwoPointTwentyFive_Local, Married Filing Jointly, 0.00, 150000.00, 0.00, 0.0700
				// A joint wage of 120000 stays in this band: 120000 × 0.070 = 8400.00, while
				// Single pays 7000.00 + 20000 × 0.0725 = 8450.00. The 50.00 gap is 20000 × 0.0025,
				// the step between band rates, and it is the same in every local tier.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointTwentyFive_Local, FilingStatus = FilingStatus.MarriedFilingJoint, MinWage = 0.00M, MaxWage = 150000.00M, TaxBase = 0.00M, TaxRate = 0.070M };
				#endregion

				#region INDIVIDUAL: TwoPointTwentyFive_Local, Married Filing Jointly, 150000.00, 175000.00, 10500.00, 0.0725
				// TaxBase 10500.00 = 150000 × 0.070.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointTwentyFive_Local, FilingStatus = FilingStatus.MarriedFilingJoint, MinWage = 150000.00M, MaxWage = 175000.00M, TaxBase = 10500.00M, TaxRate = 0.0725M };
				#endregion

				#region INDIVIDUAL: TwoPointTwentyFive_Local, Married Filing Jointly, 175000.00, 225000.00, 12312.50, 0.0750
				// TaxBase 12312.50 = 10500.00 + 25000 × 0.0725.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointTwentyFive_Local, FilingStatus = FilingStatus.MarriedFilingJoint, MinWage = 175000.00M, MaxWage = 225000.00M, TaxBase = 12312.50M, TaxRate = 0.0750M };
				#endregion

				#region INDIVIDUAL: TwoPointTwentyFive_Local, Married Filing Jointly, 225000.00, 300000.00, 16062.50, 0.0775
				// TaxBase 16062.50 = 12312.50 + 50000 × 0.0750.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointTwentyFive_Local, FilingStatus = FilingStatus.MarriedFilingJoint, MinWage = 225000.00M, MaxWage = 300000.00M, TaxBase = 16062.50M, TaxRate = 0.0775M };
				#endregion

				#region INDIVIDUAL: TwoPointTwentyFive_Local, Married Filing Jointly,  >300000.00, null, 21875.00, 0.0800
				// TaxBase 21875.00 = 16062.50 + 75000 × 0.0775.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointTwentyFive_Local, FilingStatus = FilingStatus.MarriedFilingJoint, MinWage = 300000.00M, MaxWage = decimal.MaxValue, TaxBase = 21875.00M, TaxRate = 0.0800M };
				#endregion

				#region INDIVIDUAL: TwoPointTwentyFive_Local, Head Of Household, 0.00, 150000.00, 0.00, 0.0700
				// Head of household mirrors the joint rows of this tier.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointTwentyFive_Local, FilingStatus = FilingStatus.HeadOfHousehold, MinWage = 0.00M, MaxWage = 150000.00M, TaxBase = 0.00M, TaxRate = 0.070M };
				#endregion

				#region INDIVIDUAL: TwoPointTwentyFive_Local, Head Of Household, 150000.00, 175000.00, 10500.00, 0.0725
				// A head of household at 160000 pays 10500.00 + 10000 × 0.0725 = 11225.00, which
				// is 237.50 below a separate filer at the same wage in this tier.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointTwentyFive_Local, FilingStatus = FilingStatus.HeadOfHousehold, MinWage = 150000.00M, MaxWage = 175000.00M, TaxBase = 10500.00M, TaxRate = 0.0725M };
				#endregion

				#region INDIVIDUAL: TwoPointTwentyFive_Local, Head Of Household, 175000.00, 225000.00, 12312.50, 0.0750
				// At 200000: 12312.50 + 25000 × 0.0750 = 14187.50, which is 375.00 less than the
				// separate-filer figure of 14562.50.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointTwentyFive_Local, FilingStatus = FilingStatus.HeadOfHousehold, MinWage = 175000.00M, MaxWage = 225000.00M, TaxBase = 12312.50M, TaxRate = 0.0750M };
				#endregion

				#region INDIVIDUAL: TwoPointTwentyFive_Local, Head Of Household, 225000.00, 300000.00, 16062.50, 0.0775
				// At 250000: 16062.50 + 25000 × 0.0775 = 18000.00, an effective 7.20% against the
				// 7.75% charged on the last 25000.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointTwentyFive_Local, FilingStatus = FilingStatus.HeadOfHousehold, MinWage = 225000.00M, MaxWage = 300000.00M, TaxBase = 16062.50M, TaxRate = 0.0775M };
				#endregion

				#region INDIVIDUAL: TwoPointTwentyFive_Local, Head Of Household,  >300000.00, null, 21875.00, 0.0800
				// At 400000: 21875.00 + 100000 × 0.0800 = 29875.00. A separate filer at 400000
				// pays 18437.50 + 150000 × 0.0800 = 30437.50, the fixed 562.50 more.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointTwentyFive_Local, FilingStatus = FilingStatus.HeadOfHousehold, MinWage = 300000.00M, MaxWage = decimal.MaxValue, TaxBase = 21875.00M, TaxRate = 0.0800M };
				#endregion

				#endregion // MarylandPercentage.TwoPointTwentyFive_Local.

				#region MarylandPercentage: TwoPointForty_Local.

				#region INDIVIDUAL: TwoPointForty_Local, Single, 0.00, 100000.00, 0.00, 0.0715
				// 0.0715 is 2.40 + 4.75 points. The later bands rise by 0.25 to 0.0815.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointForty_Local, FilingStatus = FilingStatus.Single, MinWage = 0.00M, MaxWage = 100000.00M, TaxBase = 0.00M, TaxRate = 0.0715M };
				#endregion

				#region INDIVIDUAL: TwoPointForty_Local, Single, 100000.00, 125000.00, 7150.00, 0.0740
				// TaxBase 7150.00 = 100000 × 0.0715.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointForty_Local, FilingStatus = FilingStatus.Single, MinWage = 100000.00M, MaxWage = 125000.00M, TaxBase = 7150.00M, TaxRate = 0.0740M };
				#endregion

				#region INDIVIDUAL: TwoPointForty_Local, Single, 125000.00, 150000.00, 9000.00, 0.0765
				// TaxBase 9000.00 = 7150.00 + 25000 × 0.0740.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointForty_Local, FilingStatus = FilingStatus.Single, MinWage = 125000.00M, MaxWage = 150000.00M, TaxBase = 9000.00M, TaxRate = 0.0765M };
				#endregion

				#region INDIVIDUAL: TwoPointForty_Local, Single, 150000.00, 250000.00, 10912.50, 0.0790
				// TaxBase 10912.50 = 9000.00 + 25000 × 0.0765.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointForty_Local, FilingStatus = FilingStatus.Single, MinWage = 150000.00M, MaxWage = 250000.00M, TaxBase = 10912.50M, TaxRate = 0.0790M };
				#endregion

				#region INDIVIDUAL: TwoPointForty_Local, Single,  >250000.00, null, 18812.50, 0.0815
				// TaxBase 18812.50 = 10912.50 + 100000 × 0.0790.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointForty_Local, FilingStatus = FilingStatus.Single, MinWage = 250000.00M, MaxWage = decimal.MaxValue, TaxBase = 18812.50M, TaxRate = 0.0815M };
				#endregion

				#region INDIVIDUAL: TwoPointForty_Local, Married Filing Separately, 0.00, 100000.00, 0.00, 0.0715
				// Separate filers mirror the Single rows of this tier.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointForty_Local, FilingStatus = FilingStatus.MarriedFilingSeperate, MinWage = 0.00M, MaxWage = 100000.00M, TaxBase = 0.00M, TaxRate = 0.0715M };
				#endregion

				#region INDIVIDUAL: TwoPointForty_Local, Married Filing Separately, 100000.00, 125000.00, 7150.00, 0.0740
				// A separate filer at 110000 pays 7150.00 + 10000 × 0.0740 = 7890.00. That is
				// 165.00 above the 2.25% tier, because each rate here is 0.0015 higher and 110000
				// × 0.0015 = 165.00.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointForty_Local, FilingStatus = FilingStatus.MarriedFilingSeperate, MinWage = 100000.00M, MaxWage = 125000.00M, TaxBase = 7150.00M, TaxRate = 0.0740M };
				#endregion

				#region INDIVIDUAL: TwoPointForty_Local, Married Filing Separately, 125000.00, 150000.00, 9000.00, 0.0765
				// At 140000: 9000.00 + 15000 × 0.0765 = 10147.50. A wage of exactly 125000 matches
				// this row and the one before, and both give 9000.00.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointForty_Local, FilingStatus = FilingStatus.MarriedFilingSeperate, MinWage = 125000.00M, MaxWage = 150000.00M, TaxBase = 9000.00M, TaxRate = 0.0765M };
				#endregion

				#region INDIVIDUAL: TwoPointForty_Local, Married Filing Separately, 150000.00, 250000.00, 10912.50, 0.0790
				// At 200000: 10912.50 + 50000 × 0.0790 = 14862.50. Talbot is the only location in
				// this tier, so this is the row for its separate filers with wages from 150000 up
				// to 250000.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointForty_Local, FilingStatus = FilingStatus.MarriedFilingSeperate, MinWage = 150000.00M, MaxWage = 250000.00M, TaxBase = 10912.50M, TaxRate = 0.0790M };
				#endregion

				#region INDIVIDUAL: TwoPointForty_Local, Married Filing Separately,  >250000.00, null, 18812.50, 0.0815
				// At 300000: 18812.50 + 50000 × 0.0815 = 22887.50. The 0.0815 top rate is the
				// tier's 2.40 local points plus 5.75.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointForty_Local, FilingStatus = FilingStatus.MarriedFilingSeperate, MinWage = 250000.00M, MaxWage = decimal.MaxValue, TaxBase = 18812.50M, TaxRate = 0.0815M };
				#endregion

				#region INDIVIDUAL: TwoPointForty_Local, Married Filing Jointly, 0.00, 150000.00, 0.00, 0.0715
				// A joint wage of 140000 is still in the first band: 140000 × 0.0715 = 10010.00.
				// Single pays 10147.50 at that wage, a 137.50 gap that recurs in every local tier.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointForty_Local, FilingStatus = FilingStatus.MarriedFilingJoint, MinWage = 0.00M, MaxWage = 150000.00M, TaxBase = 0.00M, TaxRate = 0.0715M };
				#endregion

				#region INDIVIDUAL: TwoPointForty_Local, Married Filing Jointly, 150000.00, 175000.00, 10725.00, 0.0740
				// TaxBase 10725.00 = 150000 × 0.0715.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointForty_Local, FilingStatus = FilingStatus.MarriedFilingJoint, MinWage = 150000.00M, MaxWage = 175000.00M, TaxBase = 10725.00M, TaxRate = 0.0740M };
				#endregion

				#region INDIVIDUAL: TwoPointForty_Local, Married Filing Jointly, 175000.00, 225000.00, 12575.00, 0.0765
				// TaxBase 12575.00 = 10725.00 + 25000 × 0.0740.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointForty_Local, FilingStatus = FilingStatus.MarriedFilingJoint, MinWage = 175000.00M, MaxWage = 225000.00M, TaxBase = 12575.00M, TaxRate = 0.0765M };
				#endregion

				#region INDIVIDUAL: TwoPointForty_Local, Married Filing Jointly, 225000.00, 300000.00, 16400.00, 0.0790
				// TaxBase 16400.00 = 12575.00 + 50000 × 0.0765.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointForty_Local, FilingStatus = FilingStatus.MarriedFilingJoint, MinWage = 225000.00M, MaxWage = 300000.00M, TaxBase = 16400.00M, TaxRate = 0.0790M };
				#endregion

				#region INDIVIDUAL: TwoPointForty_Local, Married Filing Jointly,  >300000.00, null, 22325.00, 0.0815
				// TaxBase 22325.00 = 16400.00 + 75000 × 0.0790.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointForty_Local, FilingStatus = FilingStatus.MarriedFilingJoint, MinWage = 300000.00M, MaxWage = decimal.MaxValue, TaxBase = 22325.00M, TaxRate = 0.0815M };
				#endregion

				#region INDIVIDUAL: TwoPointForty_Local, Head Of Household, 0.00, 150000.00, 0.00, 0.0715
				// Head of household mirrors the joint rows of this tier.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointForty_Local, FilingStatus = FilingStatus.HeadOfHousehold, MinWage = 0.00M, MaxWage = 150000.00M, TaxBase = 0.00M, TaxRate = 0.0715M };
				#endregion

				#region INDIVIDUAL: TwoPointForty_Local, Head Of Household, 150000.00, 175000.00, 10725.00, 0.0740
				// A head of household at 160000 pays 10725.00 + 10000 × 0.0740 = 11465.00. At
				// exactly 150000 both this row and the first give 10725.00, so which of them is
				// chosen at the edge has no effect.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointForty_Local, FilingStatus = FilingStatus.HeadOfHousehold, MinWage = 150000.00M, MaxWage = 175000.00M, TaxBase = 10725.00M, TaxRate = 0.0740M };
				#endregion

				#region INDIVIDUAL: TwoPointForty_Local, Head Of Household, 175000.00, 225000.00, 12575.00, 0.0765
				// At 200000: 12575.00 + 25000 × 0.0765 = 14487.50, which is 375.00 under the
				// 14862.50 a separate filer pays at the same wage in this tier.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointForty_Local, FilingStatus = FilingStatus.HeadOfHousehold, MinWage = 175000.00M, MaxWage = 225000.00M, TaxBase = 12575.00M, TaxRate = 0.0765M };
				#endregion

				#region INDIVIDUAL: TwoPointForty_Local, Head Of Household, 225000.00, 300000.00, 16400.00, 0.0790
				// At 250000: 16400.00 + 25000 × 0.0790 = 18375.00, which is 437.50 under the
				// Single figure of 18812.50 at that wage.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointForty_Local, FilingStatus = FilingStatus.HeadOfHousehold, MinWage = 225000.00M, MaxWage = 300000.00M, TaxBase = 16400.00M, TaxRate = 0.0790M };
				#endregion

				#region INDIVIDUAL: TwoPointForty_Local, Head Of Household,  >300000.00, null, 22325.00, 0.0815
				// At 400000: 22325.00 + 100000 × 0.0815 = 30475.00. Every 1000 above 300000 adds
				// 81.50.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointForty_Local, FilingStatus = FilingStatus.HeadOfHousehold, MinWage = 300000.00M, MaxWage = decimal.MaxValue, TaxBase = 22325.00M, TaxRate = 0.0815M };
				#endregion

				#endregion // MarylandPercentage.TwoPointForty_Local.

				#region MarylandPercentage: TwoPointFifty_Local.

				#region INDIVIDUAL: TwoPointFifty_Local, Single, 0.00, 100000.00, 0.00, 0.0725
				// 0.0725 is 2.50 + 4.75 points. The later bands rise by 0.25 to 0.0825.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointFifty_Local, FilingStatus = FilingStatus.Single, MinWage = 0.00M, MaxWage = 100000.00M, TaxBase = 0.00M, TaxRate = 0.0725M };
				#endregion

				#region INDIVIDUAL: TwoPointFifty_Local, Single, 100000.00, 125000.00, 7250.00, 0.0750
				// TaxBase 7250.00 = 100000 × 0.0725.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointFifty_Local, FilingStatus = FilingStatus.Single, MinWage = 100000.00M, MaxWage = 125000.00M, TaxBase = 7250.00M, TaxRate = 0.0750M };
				#endregion

				#region INDIVIDUAL: TwoPointFifty_Local, Single, 125000.00, 150000.00, 9125.00, 0.0775
				// TaxBase 9125.00 = 7250.00 + 25000 × 0.0750.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointFifty_Local, FilingStatus = FilingStatus.Single, MinWage = 125000.00M, MaxWage = 150000.00M, TaxBase = 9125.00M, TaxRate = 0.0775M };
				#endregion

				#region INDIVIDUAL: TwoPointFifty_Local, Single, 150000.00, 250000.00, 11062.50, 0.0800
				// TaxBase 11062.50 = 9125.00 + 25000 × 0.0775.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointFifty_Local, FilingStatus = FilingStatus.Single, MinWage = 150000.00M, MaxWage = 250000.00M, TaxBase = 11062.50M, TaxRate = 0.0800M };
				#endregion

				#region INDIVIDUAL: TwoPointFifty_Local, Single,  >250000.00, null, 19062.50, 0.0825
				// TaxBase 19062.50 = 11062.50 + 100000 × 0.0800.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointFifty_Local, FilingStatus = FilingStatus.Single, MinWage = 250000.00M, MaxWage = decimal.MaxValue, TaxBase = 19062.50M, TaxRate = 0.0825M };
				#endregion

				#region INDIVIDUAL: TwoPointFifty_Local, Married Filing Separately, 0.00, 100000.00, 0.00, 0.0725
				// Separate filers mirror the Single rows of this tier.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointFifty_Local, FilingStatus = FilingStatus.MarriedFilingSeperate, MinWage = 0.00M, MaxWage = 100000.00M, TaxBase = 0.00M, TaxRate = 0.0725M };
				#endregion

				#region INDIVIDUAL: TwoPointFifty_Local, Married Filing Separately, 100000.00, 125000.00, 7250.00, 0.0750
				// A separate filer at 110000 pays 7250.00 + 10000 × 0.0750 = 8000.00, 110.00 above
				// the 2.40% tier (110000 × 0.0010). AnneArundel points at this tier, so its
				// separate filers use these rows.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointFifty_Local, FilingStatus = FilingStatus.MarriedFilingSeperate, MinWage = 100000.00M, MaxWage = 125000.00M, TaxBase = 7250.00M, TaxRate = 0.0750M };
				#endregion

				#region INDIVIDUAL: TwoPointFifty_Local, Married Filing Separately, 125000.00, 150000.00, 9125.00, 0.0775
				// At 140000: 9125.00 + 15000 × 0.0775 = 10287.50, which is 140.00 more than the
				// 2.40% tier at the same wage (140000 × 0.0010).
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointFifty_Local, FilingStatus = FilingStatus.MarriedFilingSeperate, MinWage = 125000.00M, MaxWage = 150000.00M, TaxBase = 9125.00M, TaxRate = 0.0775M };
				#endregion

				#region INDIVIDUAL: TwoPointFifty_Local, Married Filing Separately, 150000.00, 250000.00, 11062.50, 0.0800
				// At 200000: 11062.50 + 50000 × 0.0800 = 15062.50. The 0.0800 marginal rate here
				// is 2.50 local points plus 5.50.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointFifty_Local, FilingStatus = FilingStatus.MarriedFilingSeperate, MinWage = 150000.00M, MaxWage = 250000.00M, TaxBase = 11062.50M, TaxRate = 0.0800M };
				#endregion

				#region INDIVIDUAL: TwoPointFifty_Local, Married Filing Separately,  >250000.00, null, 19062.50, 0.0825
				// At 300000: 19062.50 + 50000 × 0.0825 = 23187.50. At exactly 250000 this row and
				// the previous one both give 19062.50.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointFifty_Local, FilingStatus = FilingStatus.MarriedFilingSeperate, MinWage = 250000.00M, MaxWage = decimal.MaxValue, TaxBase = 19062.50M, TaxRate = 0.0825M };
				#endregion

				#region INDIVIDUAL: TwoPointFifty_Local, Married Filing Jointly, 0.00, 150000.00, 0.00, 0.0725
				// A joint wage of 100000 gives 7250.00 here, the same as Single, because the two
				// statuses share this rate up to 100000 and part ways only above it.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointFifty_Local, FilingStatus = FilingStatus.MarriedFilingJoint, MinWage = 0.00M, MaxWage = 150000.00M, TaxBase = 0.00M, TaxRate = 0.0725M };
				#endregion

				#region INDIVIDUAL: TwoPointFifty_Local, Married Filing Jointly, 150000.00, 175000.00, 10875.00, 0.0750
				// TaxBase 10875.00 = 150000 × 0.0725.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointFifty_Local, FilingStatus = FilingStatus.MarriedFilingJoint, MinWage = 150000.00M, MaxWage = 175000.00M, TaxBase = 10875.00M, TaxRate = 0.0750M };
				#endregion

				#region INDIVIDUAL: TwoPointFifty_Local, Married Filing Jointly, 175000.00, 225000.00, 12750.00, 0.0775
				// TaxBase 12750.00 = 10875.00 + 25000 × 0.0750.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointFifty_Local, FilingStatus = FilingStatus.MarriedFilingJoint, MinWage = 175000.00M, MaxWage = 225000.00M, TaxBase = 12750.00M, TaxRate = 0.0775M };
				#endregion

				#region INDIVIDUAL: TwoPointFifty_Local, Married Filing Jointly, 225000.00, 300000.00, 16625.00, 0.0800
				// TaxBase 16625.00 = 12750.00 + 50000 × 0.0775.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointFifty_Local, FilingStatus = FilingStatus.MarriedFilingJoint, MinWage = 225000.00M, MaxWage = 300000.00M, TaxBase = 16625.00M, TaxRate = 0.0800M };
				#endregion

				#region INDIVIDUAL: TwoPointFifty_Local, Married Filing Jointly,  >300000.00, null, 22625.00, 0.0825
				// TaxBase 22625.00 = 16625.00 + 75000 × 0.0800.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointFifty_Local, FilingStatus = FilingStatus.MarriedFilingJoint, MinWage = 300000.00M, MaxWage = decimal.MaxValue, TaxBase = 22625.00M, TaxRate = 0.0825M };
				#endregion

				#region INDIVIDUAL: TwoPointFifty_Local, Head Of Household, 0.00, 150000.00, 0.00, 0.0725
				// Head of household mirrors the joint rows of this tier.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointFifty_Local, FilingStatus = FilingStatus.HeadOfHousehold, MinWage = 0.00M, MaxWage = 150000.00M, TaxBase = 0.00M, TaxRate = 0.0725M };
				#endregion

				#region INDIVIDUAL: TwoPointFifty_Local, Head Of Household, 150000.00, 175000.00, 10875.00, 0.0750
				// A head of household at 160000 pays 10875.00 + 10000 × 0.0750 = 11625.00, about
				// 7.27% of the wage.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointFifty_Local, FilingStatus = FilingStatus.HeadOfHousehold, MinWage = 150000.00M, MaxWage = 175000.00M, TaxBase = 10875.00M, TaxRate = 0.0750M };
				#endregion

				#region INDIVIDUAL: TwoPointFifty_Local, Head Of Household, 175000.00, 225000.00, 12750.00, 0.0775
				// At 200000: 12750.00 + 25000 × 0.0775 = 14687.50. A separate filer in this tier
				// pays 15062.50, the 375.00 gap seen in every local tier.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointFifty_Local, FilingStatus = FilingStatus.HeadOfHousehold, MinWage = 175000.00M, MaxWage = 225000.00M, TaxBase = 12750.00M, TaxRate = 0.0775M };
				#endregion

				#region INDIVIDUAL: TwoPointFifty_Local, Head Of Household, 225000.00, 300000.00, 16625.00, 0.0800
				// At 250000: 16625.00 + 25000 × 0.0800 = 18625.00. A wage of exactly 225000 gives
				// 16625.00 from either this row or the one before.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointFifty_Local, FilingStatus = FilingStatus.HeadOfHousehold, MinWage = 225000.00M, MaxWage = 300000.00M, TaxBase = 16625.00M, TaxRate = 0.0800M };
				#endregion

				#region INDIVIDUAL: TwoPointFifty_Local, Head Of Household,  >300000.00, null, 22625.00, 0.0825
				// At 400000: 22625.00 + 100000 × 0.0825 = 30875.00, which is 400.00 above the
				// 2.40% tier (400000 × 0.0010).
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointFifty_Local, FilingStatus = FilingStatus.HeadOfHousehold, MinWage = 300000.00M, MaxWage = decimal.MaxValue, TaxBase = 22625.00M, TaxRate = 0.0825M };
				#endregion

				#endregion // MarylandPercentage.TwoPointFifty_Local.

				#region MarylandPercentage: TwoPointSixty_Local.

				#region INDIVIDUAL: TwoPointSixty_Local, Single, 0.00, 100000.00, 0.00, 0.0735
				// 0.0735 is 2.60 + 4.75 points. The later bands rise by 0.25 to 0.0835.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointSixty_Local, FilingStatus = FilingStatus.Single, MinWage = 0.00M, MaxWage = 100000.00M, TaxBase = 0.00M, TaxRate = 0.0735M };
				#endregion

				#region INDIVIDUAL: TwoPointSixty_Local, Single, 100000.00, 125000.00, 7350.00, 0.0760
				// TaxBase 7350.00 = 100000 × 0.0735.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointSixty_Local, FilingStatus = FilingStatus.Single, MinWage = 100000.00M, MaxWage = 125000.00M, TaxBase = 7350.00M, TaxRate = 0.0760M };
				#endregion

				#region INDIVIDUAL: TwoPointSixty_Local, Single, 125000.00, 150000.00, 9250.00, 0.0785
				// TaxBase 9250.00 = 7350.00 + 25000 × 0.0760.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointSixty_Local, FilingStatus = FilingStatus.Single, MinWage = 125000.00M, MaxWage = 150000.00M, TaxBase = 9250.00M, TaxRate = 0.0785M };
				#endregion

				#region INDIVIDUAL: TwoPointSixty_Local, Single, 150000.00, 250000.00, 11212.50, 0.0810
				// TaxBase 11212.50 = 9250.00 + 25000 × 0.0785.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointSixty_Local, FilingStatus = FilingStatus.Single, MinWage = 150000.00M, MaxWage = 250000.00M, TaxBase = 11212.50M, TaxRate = 0.0810M };
				#endregion

				#region INDIVIDUAL: TwoPointSixty_Local, Single,  >250000.00, null, 19312.50, 0.0835
				// TaxBase 19312.50 = 11212.50 + 100000 × 0.0810.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointSixty_Local, FilingStatus = FilingStatus.Single, MinWage = 250000.00M, MaxWage = decimal.MaxValue, TaxBase = 19312.50M, TaxRate = 0.0835M };
				#endregion

				#region INDIVIDUAL: TwoPointSixty_Local, Married Filing Separately, 0.00, 100000.00, 0.00, 0.0735
				// Separate filers mirror the Single rows of this tier.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointSixty_Local, FilingStatus = FilingStatus.MarriedFilingSeperate, MinWage = 0.00M, MaxWage = 100000.00M, TaxBase = 0.00M, TaxRate = 0.0735M };
				#endregion

				#region INDIVIDUAL: TwoPointSixty_Local, Married Filing Separately, 100000.00, 125000.00, 7350.00, 0.0760
				// A separate filer at 110000 pays 7350.00 + 10000 × 0.0760 = 8110.00, which is
				// 110.00 above the 2.50% tier.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointSixty_Local, FilingStatus = FilingStatus.MarriedFilingSeperate, MinWage = 100000.00M, MaxWage = 125000.00M, TaxBase = 7350.00M, TaxRate = 0.0760M };
				#endregion

				#region INDIVIDUAL: TwoPointSixty_Local, Married Filing Separately, 125000.00, 150000.00, 9250.00, 0.0785
				// At 140000: 9250.00 + 15000 × 0.0785 = 10427.50, which is 140.00 above the 2.50%
				// tier at the same wage (140000 × 0.0010).
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointSixty_Local, FilingStatus = FilingStatus.MarriedFilingSeperate, MinWage = 125000.00M, MaxWage = 150000.00M, TaxBase = 9250.00M, TaxRate = 0.0785M };
				#endregion

				#region INDIVIDUAL: TwoPointSixty_Local, Married Filing Separately, 150000.00, 250000.00, 11212.50, 0.0810
				// At 200000: 11212.50 + 50000 × 0.0810 = 15262.50. A joint filer at 200000 in this
				// tier pays 12925.00 + 25000 × 0.0785 = 14887.50.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointSixty_Local, FilingStatus = FilingStatus.MarriedFilingSeperate, MinWage = 150000.00M, MaxWage = 250000.00M, TaxBase = 11212.50M, TaxRate = 0.0810M };
				#endregion

				#region INDIVIDUAL: TwoPointSixty_Local, Married Filing Separately,  >250000.00, null, 19312.50, 0.0835
				// At 300000: 19312.50 + 50000 × 0.0835 = 23487.50. A joint filer at 300000 pays
				// exactly the 22925.00 TaxBase of the joint top row, 562.50 less.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointSixty_Local, FilingStatus = FilingStatus.MarriedFilingSeperate, MinWage = 250000.00M, MaxWage = decimal.MaxValue, TaxBase = 19312.50M, TaxRate = 0.0835M };
				#endregion

				#region INDIVIDUAL: TwoPointSixty_Local, Married Filing Jointly, 0.00, 150000.00, 0.00, 0.0735
				// A joint wage of 120000 gives 120000 × 0.0735 = 8820.00, while Single at 120000
				// pays 7350.00 + 20000 × 0.0760 = 8870.00.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointSixty_Local, FilingStatus = FilingStatus.MarriedFilingJoint, MinWage = 0.00M, MaxWage = 150000.00M, TaxBase = 0.00M, TaxRate = 0.0735M };
				#endregion

				#region INDIVIDUAL: TwoPointSixty_Local, Married Filing Jointly, 150000.00, 175000.00, 11025.00, 0.0760
				// 11025.0M equals 11025.00M in comparisons and arithmetic. Decimal keeps the
				// written scale, so without a format string it prints as 11025.0.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointSixty_Local, FilingStatus = FilingStatus.MarriedFilingJoint, MinWage = 150000.00M, MaxWage = 175000.00M, TaxBase = 11025.0M, TaxRate = 0.0760M };
				#endregion

				#region INDIVIDUAL: TwoPointSixty_Local, Married Filing Jointly, 175000.00, 225000.00, 12925.00, 0.0785
				// TaxBase 12925.00 = 11025.00 + 25000 × 0.0760.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointSixty_Local, FilingStatus = FilingStatus.MarriedFilingJoint, MinWage = 175000.00M, MaxWage = 225000.00M, TaxBase = 12925.00M, TaxRate = 0.0785M };
				#endregion

				#region INDIVIDUAL: TwoPointSixty_Local, Married Filing Jointly, 225000.00, 300000.00, 16850.00, 0.0810
				// TaxBase 16850.00 = 12925.00 + 50000 × 0.0785.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointSixty_Local, FilingStatus = FilingStatus.MarriedFilingJoint, MinWage = 225000.00M, MaxWage = 300000.00M, TaxBase = 16850.00M, TaxRate = 0.0810M };
				#endregion

				#region INDIVIDUAL: TwoPointSixty_Local, Married Filing Jointly,  >300000.00, null, 22925.00, 0.0835
				// TaxBase 22925.00 = 16850.00 + 75000 × 0.0810.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointSixty_Local, FilingStatus = FilingStatus.MarriedFilingJoint, MinWage = 300000.00M, MaxWage = decimal.MaxValue, TaxBase = 22925.00M, TaxRate = 0.0835M };
				#endregion

				#region INDIVIDUAL: TwoPointSixty_Local, Head Of Household, 0.00, 150000.00, 0.00, 0.0735
				// Head of household mirrors the joint rows of this tier.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointSixty_Local, FilingStatus = FilingStatus.HeadOfHousehold, MinWage = 0.00M, MaxWage = 150000.00M, TaxBase = 0.00M, TaxRate = 0.0735M };
				#endregion

				#region INDIVIDUAL: TwoPointSixty_Local, Head Of Household, 150000.00, 175000.00, 11025.00, 0.0760
				// TaxBase 11025.0 = 150000 × 0.0735. The single trailing zero only affects
				// formatting, as with the joint row.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointSixty_Local, FilingStatus = FilingStatus.HeadOfHousehold, MinWage = 150000.00M, MaxWage = 175000.00M, TaxBase = 11025.0M, TaxRate = 0.0760M };
				#endregion

				#region INDIVIDUAL: TwoPointSixty_Local, Head Of Household, 175000.00, 225000.00, 12925.00, 0.0785
				// At 200000: 12925.00 + 25000 × 0.0785 = 14887.50, which is 375.00 below the
				// separate-filer figure of 15262.50.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointSixty_Local, FilingStatus = FilingStatus.HeadOfHousehold, MinWage = 175000.00M, MaxWage = 225000.00M, TaxBase = 12925.00M, TaxRate = 0.0785M };
				#endregion

				#region INDIVIDUAL: TwoPointSixty_Local, Head Of Household, 225000.00, 300000.00, 16850.00, 0.0810
				// At 250000: 16850.00 + 25000 × 0.0810 = 18875.00. At exactly 225000 this row and
				// the one before both give 16850.00.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointSixty_Local, FilingStatus = FilingStatus.HeadOfHousehold, MinWage = 225000.00M, MaxWage = 300000.00M, TaxBase = 16850.00M, TaxRate = 0.0810M };
				#endregion

				#region INDIVIDUAL: TwoPointSixty_Local, Head Of Household,  >300000.00, null, 22925.00, 0.0835
				// At 400000: 22925.00 + 100000 × 0.0835 = 31275.00, with each 1000 above 300000
				// adding 83.50.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointSixty_Local, FilingStatus = FilingStatus.HeadOfHousehold, MinWage = 300000.00M, MaxWage = decimal.MaxValue, TaxBase = 22925.00M, TaxRate = 0.0835M };
				#endregion

				#endregion // MarylandPercentage.TwoPointSixty_Local.

				#region MarylandPercentage: TwoPointSixtyFive_Local.

				#region INDIVIDUAL: TwoPointSixtyFive_Local, Single, 0.00, 100000.00, 0.00, 0.0740
				// 0.0740 is 2.65 + 4.75 points. The later bands rise by 0.25 to 0.0840.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointSixtyFive_Local, FilingStatus = FilingStatus.Single, MinWage = 0.00M, MaxWage = 100000.00M, TaxBase = 0.00M, TaxRate = 0.0740M };
				#endregion

				#region INDIVIDUAL: TwoPointSixtyFive_Local, Single, 100000.00, 125000.00, 7400.00, 0.0765
				// TaxBase 7400.00 = 100000 × 0.0740.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointSixtyFive_Local, FilingStatus = FilingStatus.Single, MinWage = 100000.00M, MaxWage = 125000.00M, TaxBase = 7400.00M, TaxRate = 0.0765M };
				#endregion

				#region INDIVIDUAL: TwoPointSixtyFive_Local, Single, 125000.00, 150000.00, 9312.50, 0.0790
				// TaxBase 9312.50 = 7400.00 + 25000 × 0.0765.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointSixtyFive_Local, FilingStatus = FilingStatus.Single, MinWage = 125000.00M, MaxWage = 150000.00M, TaxBase = 9312.50M, TaxRate = 0.0790M };
				#endregion

				#region INDIVIDUAL: TwoPointSixtyFive_Local, Single, 150000.00, 250000.00, 11287.50, 0.0815
				// TaxBase 11287.50 = 9312.50 + 25000 × 0.0790.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointSixtyFive_Local, FilingStatus = FilingStatus.Single, MinWage = 150000.00M, MaxWage = 250000.00M, TaxBase = 11287.50M, TaxRate = 0.0815M };
				#endregion

				#region INDIVIDUAL: TwoPointSixtyFive_Local, Single,  >250000.00, null, 19437.50, 0.0840
				// TaxBase 19437.50 = 11287.50 + 100000 × 0.0815.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointSixtyFive_Local, FilingStatus = FilingStatus.Single, MinWage = 250000.00M, MaxWage = decimal.MaxValue, TaxBase = 19437.50M, TaxRate = 0.0840M };
				#endregion

				#region INDIVIDUAL: TwoPointSixtyFive_Local, Married Filing Separately, 0.00, 100000.00, 0.00, 0.0740
				// Separate filers mirror the Single rows of this tier.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointSixtyFive_Local, FilingStatus = FilingStatus.MarriedFilingSeperate, MinWage = 0.00M, MaxWage = 100000.00M, TaxBase = 0.00M, TaxRate = 0.0740M };
				#endregion

				#region INDIVIDUAL: TwoPointSixtyFive_Local, Married Filing Separately, 100000.00, 125000.00, 7400.00, 0.0765
				// A separate filer at 110000 pays 7400.00 + 10000 × 0.0765 = 8165.00, only 55.00
				// above the 2.60% tier, because the rates differ by 0.0005.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointSixtyFive_Local, FilingStatus = FilingStatus.MarriedFilingSeperate, MinWage = 100000.00M, MaxWage = 125000.00M, TaxBase = 7400.00M, TaxRate = 0.0765M };
				#endregion

				#region INDIVIDUAL: TwoPointSixtyFive_Local, Married Filing Separately, 125000.00, 150000.00, 9312.50, 0.0790
				// At 140000: 9312.50 + 15000 × 0.0790 = 10497.50. Separate filers in Dorchester
				// and Garrett at that wage land here.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointSixtyFive_Local, FilingStatus = FilingStatus.MarriedFilingSeperate, MinWage = 125000.00M, MaxWage = 150000.00M, TaxBase = 9312.50M, TaxRate = 0.0790M };
				#endregion

				#region INDIVIDUAL: TwoPointSixtyFive_Local, Married Filing Separately, 150000.00, 250000.00, 11287.50, 0.0815
				// At 200000: 11287.50 + 50000 × 0.0815 = 15362.50, against 14987.50 for a joint
				// filer in this tier.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointSixtyFive_Local, FilingStatus = FilingStatus.MarriedFilingSeperate, MinWage = 150000.00M, MaxWage = 250000.00M, TaxBase = 11287.50M, TaxRate = 0.0815M };
				#endregion

				#region INDIVIDUAL: TwoPointSixtyFive_Local, Married Filing Separately,  >250000.00, null, 19437.50, 0.0840
				// At 300000: 19437.50 + 50000 × 0.0840 = 23637.50, which is 150.00 above the 2.60%
				// tier (300000 × 0.0005).
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointSixtyFive_Local, FilingStatus = FilingStatus.MarriedFilingSeperate, MinWage = 250000.00M, MaxWage = decimal.MaxValue, TaxBase = 19437.50M, TaxRate = 0.0840M };
				#endregion

				#region INDIVIDUAL: TwoPointSixtyFive_Local, Married Filing Jointly, 0.00, 150000.00, 0.00, 0.0740
				// At the 150000 edge a joint wage gives 150000 × 0.0740 = 11100.00 from this row
				// and 11100.00 + 0 from the next, so the edge result holds whichever row is
				// picked.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointSixtyFive_Local, FilingStatus = FilingStatus.MarriedFilingJoint, MinWage = 0.00M, MaxWage = 150000.00M, TaxBase = 0.00M, TaxRate = 0.0740M };
				#endregion

				#region INDIVIDUAL: TwoPointSixtyFive_Local, Married Filing Jointly, 150000.00, 175000.00, 11100.00, 0.0765
				// TaxBase 11100.00 = 150000 × 0.0740.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointSixtyFive_Local, FilingStatus = FilingStatus.MarriedFilingJoint, MinWage = 150000.00M, MaxWage = 175000.00M, TaxBase = 11100.00M, TaxRate = 0.0765M };
				#endregion

				#region INDIVIDUAL: TwoPointSixtyFive_Local, Married Filing Jointly, 175000.00, 225000.00, 13012.50, 0.0790
				// TaxBase 13012.50 = 11100.00 + 25000 × 0.0765.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointSixtyFive_Local, FilingStatus = FilingStatus.MarriedFilingJoint, MinWage = 175000.00M, MaxWage = 225000.00M, TaxBase = 13012.50M, TaxRate = 0.0790M };
				#endregion

				#region INDIVIDUAL: TwoPointSixtyFive_Local, Married Filing Jointly, 225000.00, 300000.00, 16962.50, 0.0815
				// TaxBase 16962.50 = 13012.50 + 50000 × 0.0790.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointSixtyFive_Local, FilingStatus = FilingStatus.MarriedFilingJoint, MinWage = 225000.00M, MaxWage = 300000.00M, TaxBase = 16962.50M, TaxRate = 0.0815M };
				#endregion

				#region INDIVIDUAL: TwoPointSixtyFive_Local, Married Filing Jointly,  >300000.00, null, 23075.00, 0.0840
				// TaxBase 23075.00 = 16962.50 + 75000 × 0.0815.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointSixtyFive_Local, FilingStatus = FilingStatus.MarriedFilingJoint, MinWage = 300000.00M, MaxWage = decimal.MaxValue, TaxBase = 23075.00M, TaxRate = 0.0840M };
				#endregion

				#region INDIVIDUAL: TwoPointSixtyFive_Local, Head Of Household, 0.00, 150000.00, 0.00, 0.0740
				// Head of household mirrors the joint rows of this tier.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointSixtyFive_Local, FilingStatus = FilingStatus.HeadOfHousehold, MinWage = 0.00M, MaxWage = 150000.00M, TaxBase = 0.00M, TaxRate = 0.0740M };
				#endregion

				#region INDIVIDUAL: TwoPointSixtyFive_Local, Head Of Household, 150000.00, 175000.00, 11100.00, 0.0765
				// A head of household at 160000 pays 11100.00 + 10000 × 0.0765 = 11865.00. That is
				// 237.50 below a separate filer at that wage, who pays 11287.50 + 10000 × 0.0815 =
				// 12102.50.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointSixtyFive_Local, FilingStatus = FilingStatus.HeadOfHousehold, MinWage = 150000.00M, MaxWage = 175000.00M, TaxBase = 11100.00M, TaxRate = 0.0765M };
				#endregion

				#region INDIVIDUAL: TwoPointSixtyFive_Local, Head Of Household, 175000.00, 225000.00, 13012.50, 0.0790
				// At 200000: 13012.50 + 25000 × 0.0790 = 14987.50, which is 100.00 above the 2.60%
				// tier (200000 × 0.0005).
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointSixtyFive_Local, FilingStatus = FilingStatus.HeadOfHousehold, MinWage = 175000.00M, MaxWage = 225000.00M, TaxBase = 13012.50M, TaxRate = 0.0790M };
				#endregion

				#region INDIVIDUAL: TwoPointSixtyFive_Local, Head Of Household, 225000.00, 300000.00, 16962.50, 0.0815
				// At 250000: 16962.50 + 25000 × 0.0815 = 19000.00, or 7.60% of the wage overall.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointSixtyFive_Local, FilingStatus = FilingStatus.HeadOfHousehold, MinWage = 225000.00M, MaxWage = 300000.00M, TaxBase = 16962.50M, TaxRate = 0.0815M };
				#endregion

				#region INDIVIDUAL: TwoPointSixtyFive_Local, Head Of Household,  >300000.00, null, 23075.00, 0.0840
				// At 400000: 23075.00 + 100000 × 0.0840 = 31475.00. A separate filer at 400000
				// pays 19437.50 + 150000 × 0.0840 = 32037.50.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointSixtyFive_Local, FilingStatus = FilingStatus.HeadOfHousehold, MinWage = 300000.00M, MaxWage = decimal.MaxValue, TaxBase = 23075.00M, TaxRate = 0.0840M };
				#endregion

				#endregion // MarylandPercentage.TwoPointSixtyFive_Local.

				#region MarylandPercentage: TwoPointEighty_Local.

				#region INDIVIDUAL: TwoPointEighty_Local, Single, 0.00, 100000.00, 0.00, 0.0755
				// 0.0755 is 2.80 + 4.75 points. The later bands rise by 0.25 to 0.0855.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointEighty_Local, FilingStatus = FilingStatus.Single, MinWage = 0.00M, MaxWage = 100000.00M, TaxBase = 0.00M, TaxRate = 0.0755M };
				#endregion

				#region INDIVIDUAL: TwoPointEighty_Local, Single, 100000.00, 125000.00, 7550.00, 0.0780
				// TaxBase 7550.00 = 100000 × 0.0755.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointEighty_Local, FilingStatus = FilingStatus.Single, MinWage = 100000.00M, MaxWage = 125000.00M, TaxBase = 7550.00M, TaxRate = 0.0780M };
				#endregion

				#region INDIVIDUAL: TwoPointEighty_Local, Single, 125000.00, 150000.00, 9500.00, 0.0805
				// TaxBase 9500.00 = 7550.00 + 25000 × 0.0780.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointEighty_Local, FilingStatus = FilingStatus.Single, MinWage = 125000.00M, MaxWage = 150000.00M, TaxBase = 9500.00M, TaxRate = 0.0805M };
				#endregion

				#region INDIVIDUAL: TwoPointEighty_Local, Single, 150000.00, 250000.00, 11512.50, 0.0830
				// TaxBase 11512.50 = 9500.00 + 25000 × 0.0805.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointEighty_Local, FilingStatus = FilingStatus.Single, MinWage = 150000.00M, MaxWage = 250000.00M, TaxBase = 11512.50M, TaxRate = 0.0830M };
				#endregion

				#region INDIVIDUAL: TwoPointEighty_Local, Single,  >250000.00, null, 19812.50, 0.0855
				// TaxBase 19812.50 = 11512.50 + 100000 × 0.0830.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointEighty_Local, FilingStatus = FilingStatus.Single, MinWage = 250000.00M, MaxWage = decimal.MaxValue, TaxBase = 19812.50M, TaxRate = 0.0855M };
				#endregion

				#region INDIVIDUAL: TwoPointEighty_Local, Married Filing Separately, 0.00, 100000.00, 0.00, 0.0755
				// Separate filers mirror the Single rows of this tier.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointEighty_Local, FilingStatus = FilingStatus.MarriedFilingSeperate, MinWage = 0.00M, MaxWage = 100000.00M, TaxBase = 0.00M, TaxRate = 0.0755M };
				#endregion

				#region INDIVIDUAL: TwoPointEighty_Local, Married Filing Separately, 100000.00, 125000.00, 7550.00, 0.0780
				// A separate filer at 110000 pays 7550.00 + 10000 × 0.0780 = 8330.00. That is
				// 165.00 above the 2.65% tier, because each rate is 0.0015 higher.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointEighty_Local, FilingStatus = FilingStatus.MarriedFilingSeperate, MinWage = 100000.00M, MaxWage = 125000.00M, TaxBase = 7550.00M, TaxRate = 0.0780M };
				#endregion

				#region INDIVIDUAL: TwoPointEighty_Local, Married Filing Separately, 125000.00, 150000.00, 9500.00, 0.0805
				// At 140000: 9500.00 + 15000 × 0.0805 = 10707.50. At exactly 125000 the previous
				// row also gives 9500.00.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointEighty_Local, FilingStatus = FilingStatus.MarriedFilingSeperate, MinWage = 125000.00M, MaxWage = 150000.00M, TaxBase = 9500.00M, TaxRate = 0.0805M };
				#endregion

				#region INDIVIDUAL: TwoPointEighty_Local, Married Filing Separately, 150000.00, 250000.00, 11512.50, 0.0830
				// At 200000: 11512.50 + 50000 × 0.0830 = 15662.50, a figure that separate filers
				// in Cecil and Washington share.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointEighty_Local, FilingStatus = FilingStatus.MarriedFilingSeperate, MinWage = 150000.00M, MaxWage = 250000.00M, TaxBase = 11512.50M, TaxRate = 0.0830M };
				#endregion

				#region INDIVIDUAL: TwoPointEighty_Local, Married Filing Separately,  >250000.00, null, 19812.50, 0.0855
				// At 300000: 19812.50 + 50000 × 0.0855 = 24087.50. The joint top-row TaxBase,
				// 23525.00, sits 562.50 lower.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointEighty_Local, FilingStatus = FilingStatus.MarriedFilingSeperate, MinWage = 250000.00M, MaxWage = decimal.MaxValue, TaxBase = 19812.50M, TaxRate = 0.0855M };
				#endregion

				#region INDIVIDUAL: TwoPointEighty_Local, Married Filing Jointly, 0.00, 150000.00, 0.00, 0.0755
				// A joint wage of 120000 gives 120000 × 0.0755 = 9060.00, while Single at that
				// wage pays 7550.00 + 20000 × 0.0780 = 9110.00.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointEighty_Local, FilingStatus = FilingStatus.MarriedFilingJoint, MinWage = 0.00M, MaxWage = 150000.00M, TaxBase = 0.00M, TaxRate = 0.0755M };
				#endregion

				#region INDIVIDUAL: TwoPointEighty_Local, Married Filing Jointly, 150000.00, 175000.00, 11325.00, 0.0780
				// TaxBase 11325.00 = 150000 × 0.0755.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointEighty_Local, FilingStatus = FilingStatus.MarriedFilingJoint, MinWage = 150000.00M, MaxWage = 175000.00M, TaxBase = 11325.00M, TaxRate = 0.0780M };
				#endregion

				#region INDIVIDUAL: TwoPointEighty_Local, Married Filing Jointly, 175000.00, 225000.00, 13275.00, 0.0805
				// TaxBase 13275.00 = 11325.00 + 25000 × 0.0780.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointEighty_Local, FilingStatus = FilingStatus.MarriedFilingJoint, MinWage = 175000.00M, MaxWage = 225000.00M, TaxBase = 13275.00M, TaxRate = 0.0805M };
				#endregion

				#region INDIVIDUAL: TwoPointEighty_Local, Married Filing Jointly, 225000.00, 300000.00, 17300.00, 0.0830
				// TaxBase 17300.00 = 13275.00 + 50000 × 0.0805.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointEighty_Local, FilingStatus = FilingStatus.MarriedFilingJoint, MinWage = 225000.00M, MaxWage = 300000.00M, TaxBase = 17300.00M, TaxRate = 0.0830M };
				#endregion

				#region INDIVIDUAL: TwoPointEighty_Local, Married Filing Jointly,  >300000.00, null, 23525.00, 0.0855
				// TaxBase 23525.00 = 17300.00 + 75000 × 0.0830.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointEighty_Local, FilingStatus = FilingStatus.MarriedFilingJoint, MinWage = 300000.00M, MaxWage = decimal.MaxValue, TaxBase = 23525.00M, TaxRate = 0.0855M };
				#endregion

				#region INDIVIDUAL: TwoPointEighty_Local, Head Of Household, 0.00, 150000.00, 0.00, 0.0755
				// Head of household mirrors the joint rows of this tier.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointEighty_Local, FilingStatus = FilingStatus.HeadOfHousehold, MinWage = 0.00M, MaxWage = 150000.00M, TaxBase = 0.00M, TaxRate = 0.0755M };
				#endregion

				#region INDIVIDUAL: TwoPointEighty_Local, Head Of Household, 150000.00, 175000.00, 11325.00, 0.0780
				// A head of household at 160000 pays 11325.00 + 10000 × 0.0780 = 12105.00, about
				// 7.57% of the wage.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointEighty_Local, FilingStatus = FilingStatus.HeadOfHousehold, MinWage = 150000.00M, MaxWage = 175000.00M, TaxBase = 11325.00M, TaxRate = 0.0780M };
				#endregion

				#region INDIVIDUAL: TwoPointEighty_Local, Head Of Household, 175000.00, 225000.00, 13275.00, 0.0805
				// At 200000: 13275.00 + 25000 × 0.0805 = 15287.50, which is 300.00 above the 2.65%
				// tier (200000 × 0.0015).
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointEighty_Local, FilingStatus = FilingStatus.HeadOfHousehold, MinWage = 175000.00M, MaxWage = 225000.00M, TaxBase = 13275.00M, TaxRate = 0.0805M };
				#endregion

				#region INDIVIDUAL: TwoPointEighty_Local, Head Of Household, 225000.00, 300000.00, 17300.00, 0.0830
				// At 250000: 17300.00 + 25000 × 0.0830 = 19375.00. At exactly 225000 the row
				// before gives 17300.00 as well.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointEighty_Local, FilingStatus = FilingStatus.HeadOfHousehold, MinWage = 225000.00M, MaxWage = 300000.00M, TaxBase = 17300.00M, TaxRate = 0.0830M };
				#endregion

				#region INDIVIDUAL: TwoPointEighty_Local, Head Of Household,  >300000.00, null, 23525.00, 0.0855
				// At 400000: 23525.00 + 100000 × 0.0855 = 32075.00, with each 1000 above 300000
				// adding 85.50.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointEighty_Local, FilingStatus = FilingStatus.HeadOfHousehold, MinWage = 300000.00M, MaxWage = decimal.MaxValue, TaxBase = 23525.00M, TaxRate = 0.0855M };
				#endregion

				#endregion // MarylandPercentage.TwoPointEighty_Local.

				#region MarylandPercentage: TwoPointEightyFive_Local.

				#region INDIVIDUAL: TwoPointEightyFive_Local, Single, 0.00, 100000.00, 0.00, 0.0760
				// 0.0760 is 2.85 + 4.75 points. The later bands rise by 0.25 to 0.0860.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointEightyFive_Local, FilingStatus = FilingStatus.Single, MinWage = 0.00M, MaxWage = 100000.00M, TaxBase = 0.00M, TaxRate = 0.0760M };
				#endregion

				#region INDIVIDUAL: TwoPointEightyFive_Local, Single, 100000.00, 125000.00, 7600.00, 0.0785
				// TaxBase 7600.00 = 100000 × 0.0760.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointEightyFive_Local, FilingStatus = FilingStatus.Single, MinWage = 100000.00M, MaxWage = 125000.00M, TaxBase = 7600.00M, TaxRate = 0.0785M };
				#endregion

				#region INDIVIDUAL: TwoPointEightyFive_Local, Single, 125000.00, 150000.00, 9562.50, 0.0810
				// TaxBase 9562.50 = 7600.00 + 25000 × 0.0785.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointEightyFive_Local, FilingStatus = FilingStatus.Single, MinWage = 125000.00M, MaxWage = 150000.00M, TaxBase = 9562.50M, TaxRate = 0.0810M };
				#endregion

				#region INDIVIDUAL: TwoPointEightyFive_Local, Single, 150000.00, 250000.00, 11587.50, 0.0835
				// TaxBase 11587.50 = 9562.50 + 25000 × 0.0810.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointEightyFive_Local, FilingStatus = FilingStatus.Single, MinWage = 150000.00M, MaxWage = 250000.00M, TaxBase = 11587.50M, TaxRate = 0.0835M };
				#endregion

				#region INDIVIDUAL: TwoPointEightyFive_Local, Single,  >250000.00, null, 19937.50, 0.0860
				// TaxBase 19937.50 = 11587.50 + 100000 × 0.0835.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointEightyFive_Local, FilingStatus = FilingStatus.Single, MinWage = 250000.00M, MaxWage = decimal.MaxValue, TaxBase = 19937.50M, TaxRate = 0.0860M };
				#endregion

				#region INDIVIDUAL: TwoPointEightyFive_Local, Married Filing Separately, 0.00, 100000.00, 0.00, 0.0760
				// Separate filers mirror the Single rows of this tier.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointEightyFive_Local, FilingStatus = FilingStatus.MarriedFilingSeperate, MinWage = 0.00M, MaxWage = 100000.00M, TaxBase = 0.00M, TaxRate = 0.0760M };
				#endregion

				#region INDIVIDUAL: TwoPointEightyFive_Local, Married Filing Separately, 100000.00, 125000.00, 7600.00, 0.0785
				// A separate filer at 110000 pays 7600.00 + 10000 × 0.0785 = 8385.00, which is
				// 55.00 above the 2.80% tier.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointEightyFive_Local, FilingStatus = FilingStatus.MarriedFilingSeperate, MinWage = 100000.00M, MaxWage = 125000.00M, TaxBase = 7600.00M, TaxRate = 0.0785M };
				#endregion

				#region INDIVIDUAL: TwoPointEightyFive_Local, Married Filing Separately, 125000.00, 150000.00, 9562.50, 0.0810
				// At 140000: 9562.50 + 15000 × 0.0810 = 10777.50. A joint filer in this tier pays
				// 140000 × 0.0760 = 10640.00 at that wage.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointEightyFive_Local, FilingStatus = FilingStatus.MarriedFilingSeperate, MinWage = 125000.00M, MaxWage = 150000.00M, TaxBase = 9562.50M, TaxRate = 0.0810M };
				#endregion

				#region INDIVIDUAL: TwoPointEightyFive_Local, Married Filing Separately, 150000.00, 250000.00, 11587.50, 0.0835
				// At 200000: 11587.50 + 50000 × 0.0835 = 15762.50, which is 375.00 above the joint
				// and head of household figure of 15387.50.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointEightyFive_Local, FilingStatus = FilingStatus.MarriedFilingSeperate, MinWage = 150000.00M, MaxWage = 250000.00M, TaxBase = 11587.50M, TaxRate = 0.0835M };
				#endregion

				#region INDIVIDUAL: TwoPointEightyFive_Local, Married Filing Separately,  >250000.00, null, 19937.50, 0.0860
				// At 300000: 19937.50 + 50000 × 0.0860 = 24237.50, about 8.08% of the wage.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointEightyFive_Local, FilingStatus = FilingStatus.MarriedFilingSeperate, MinWage = 250000.00M, MaxWage = decimal.MaxValue, TaxBase = 19937.50M, TaxRate = 0.0860M };
				#endregion

				#region INDIVIDUAL: TwoPointEightyFive_Local, Married Filing Jointly, 0.00, 150000.00, 0.00, 0.0760
				// Joint filers in Baltimore County and Kent stay at 0.0760 up to 150000. At 100000
				// that gives 7600.00, equal to Single, because the rates first differ above
				// 100000.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointEightyFive_Local, FilingStatus = FilingStatus.MarriedFilingJoint, MinWage = 0.00M, MaxWage = 150000.00M, TaxBase = 0.00M, TaxRate = 0.0760M };
				#endregion

				#region INDIVIDUAL: TwoPointEightyFive_Local, Married Filing Jointly, 150000.00, 175000.00, 11400.00, 0.0785
				// TaxBase 11400.00 = 150000 × 0.0760.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointEightyFive_Local, FilingStatus = FilingStatus.MarriedFilingJoint, MinWage = 150000.00M, MaxWage = 175000.00M, TaxBase = 11400.00M, TaxRate = 0.0785M };
				#endregion

				#region INDIVIDUAL: TwoPointEightyFive_Local, Married Filing Jointly, 175000.00, 225000.00, 13362.50, 0.0810
				// TaxBase 13362.50 = 11400.00 + 25000 × 0.0785.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointEightyFive_Local, FilingStatus = FilingStatus.MarriedFilingJoint, MinWage = 175000.00M, MaxWage = 225000.00M, TaxBase = 13362.50M, TaxRate = 0.0810M };
				#endregion

				#region INDIVIDUAL: TwoPointEightyFive_Local, Married Filing Jointly, 225000.00, 300000.00, 17412.50, 0.0835
				// TaxBase 17412.50 = 13362.50 + 50000 × 0.0810.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointEightyFive_Local, FilingStatus = FilingStatus.MarriedFilingJoint, MinWage = 225000.00M, MaxWage = 300000.00M, TaxBase = 17412.50M, TaxRate = 0.0835M };
				#endregion

				#region INDIVIDUAL: TwoPointEightyFive_Local, Married Filing Jointly,  >300000.00, null, 23675.00, 0.0860
				// TaxBase 23675.00 = 17412.50 + 75000 × 0.0835.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointEightyFive_Local, FilingStatus = FilingStatus.MarriedFilingJoint, MinWage = 300000.00M, MaxWage = decimal.MaxValue, TaxBase = 23675.00M, TaxRate = 0.0860M };
				#endregion

				#region INDIVIDUAL: TwoPointEightyFive_Local, Head Of Household, 0.00, 150000.00, 0.00, 0.0760
				// Head of household mirrors the joint rows of this tier.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointEightyFive_Local, FilingStatus = FilingStatus.HeadOfHousehold, MinWage = 0.00M, MaxWage = 150000.00M, TaxBase = 0.00M, TaxRate = 0.0760M };
				#endregion

				#region INDIVIDUAL: TwoPointEightyFive_Local, Head Of Household, 150000.00, 175000.00, 11400.00, 0.0785
				// A head of household at 160000 pays 11400.00 + 10000 × 0.0785 = 12185.00, which
				// is 80.00 above the 2.80% tier (160000 × 0.0005).
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointEightyFive_Local, FilingStatus = FilingStatus.HeadOfHousehold, MinWage = 150000.00M, MaxWage = 175000.00M, TaxBase = 11400.00M, TaxRate = 0.0785M };
				#endregion

				#region INDIVIDUAL: TwoPointEightyFive_Local, Head Of Household, 175000.00, 225000.00, 13362.50, 0.0810
				// At 200000: 13362.50 + 25000 × 0.0810 = 15387.50. This band is 50000 wide, twice
				// the 25000 band below it.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointEightyFive_Local, FilingStatus = FilingStatus.HeadOfHousehold, MinWage = 175000.00M, MaxWage = 225000.00M, TaxBase = 13362.50M, TaxRate = 0.0810M };
				#endregion

				#region INDIVIDUAL: TwoPointEightyFive_Local, Head Of Household, 225000.00, 300000.00, 17412.50, 0.0835
				// At 250000: 17412.50 + 25000 × 0.0835 = 19500.00, which is 437.50 under the
				// Single figure of 19937.50.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointEightyFive_Local, FilingStatus = FilingStatus.HeadOfHousehold, MinWage = 225000.00M, MaxWage = 300000.00M, TaxBase = 17412.50M, TaxRate = 0.0835M };
				#endregion

				#region INDIVIDUAL: TwoPointEightyFive_Local, Head Of Household,  >300000.00, null, 23675.00, 0.0860
				// At 400000: 23675.00 + 100000 × 0.0860 = 32275.00. A separate filer there pays
				// 19937.50 + 150000 × 0.0860 = 32837.50.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointEightyFive_Local, FilingStatus = FilingStatus.HeadOfHousehold, MinWage = 300000.00M, MaxWage = decimal.MaxValue, TaxBase = 23675.00M, TaxRate = 0.0860M };
				#endregion

				#endregion // MarylandPercentage.TwoPointEightyFive_Local.

				#region MarylandPercentage: TwoPointNinety_Local.

				#region INDIVIDUAL: TwoPointNinety_Local, Single, 0.00, 100000.00, 0.00, 0.0765
				// 0.0765 is 2.90 + 4.75 points. The later bands rise by 0.25 to 0.0865.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointNinety_Local, FilingStatus = FilingStatus.Single, MinWage = 0.00M, MaxWage = 100000.00M, TaxBase = 0.00M, TaxRate = 0.0765M };
				#endregion

				#region INDIVIDUAL: TwoPointNinety_Local, Single, 100000.00, 125000.00, 7650.00, 0.0790
				// TaxBase 7650.00 = 100000 × 0.0765.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointNinety_Local, FilingStatus = FilingStatus.Single, MinWage = 100000.00M, MaxWage = 125000.00M, TaxBase = 7650.00M, TaxRate = 0.0790M };
				#endregion

				#region INDIVIDUAL: TwoPointNinety_Local, Single, 125000.00, 150000.00, 9625.00, 0.0815
				// TaxBase 9625.00 = 7650.00 + 25000 × 0.0790.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointNinety_Local, FilingStatus = FilingStatus.Single, MinWage = 125000.00M, MaxWage = 150000.00M, TaxBase = 9625.00M, TaxRate = 0.0815M };
				#endregion

				#region INDIVIDUAL: TwoPointNinety_Local, Single, 150000.00, 250000.00, 11662.50, 0.0840
				// TaxBase 11662.50 = 9625.00 + 25000 × 0.0815.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointNinety_Local, FilingStatus = FilingStatus.Single, MinWage = 150000.00M, MaxWage = 250000.00M, TaxBase = 11662.50M, TaxRate = 0.0840M };
				#endregion

				#region INDIVIDUAL: TwoPointNinety_Local, Single,  >250000.00, null, 20062.50, 0.0865
				// TaxBase 20062.50 = 11662.50 + 100000 × 0.0840.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointNinety_Local, FilingStatus = FilingStatus.Single, MinWage = 250000.00M, MaxWage = decimal.MaxValue, TaxBase = 20062.50M, TaxRate = 0.0865M };
				#endregion

				#region INDIVIDUAL: TwoPointNinety_Local, Married Filing Separately, 0.00, 100000.00, 0.00, 0.0765
				// Separate filers mirror the Single rows of this tier.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointNinety_Local, FilingStatus = FilingStatus.MarriedFilingSeperate, MinWage = 0.00M, MaxWage = 100000.00M, TaxBase = 0.00M, TaxRate = 0.0765M };
				#endregion

				#region INDIVIDUAL: TwoPointNinety_Local, Married Filing Separately, 100000.00, 125000.00, 7650.00, 0.0790
				// A separate filer at 110000 pays 7650.00 + 10000 × 0.0790 = 8440.00, which is
				// 55.00 above the 2.85% tier.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointNinety_Local, FilingStatus = FilingStatus.MarriedFilingSeperate, MinWage = 100000.00M, MaxWage = 125000.00M, TaxBase = 7650.00M, TaxRate = 0.0790M };
				#endregion

				#region INDIVIDUAL: TwoPointNinety_Local, Married Filing Separately, 125000.00, 150000.00, 9625.00, 0.0815
				// At 140000: 9625.00 + 15000 × 0.0815 = 10847.50. At exactly 125000 the previous
				// row yields 9625.00 as well.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointNinety_Local, FilingStatus = FilingStatus.MarriedFilingSeperate, MinWage = 125000.00M, MaxWage = 150000.00M, TaxBase = 9625.00M, TaxRate = 0.0815M };
				#endregion

				#region INDIVIDUAL: TwoPointNinety_Local, Married Filing Separately, 150000.00, 250000.00, 11662.50, 0.0840
				// At 200000: 11662.50 + 50000 × 0.0840 = 15862.50, which is 100.00 above the 2.85%
				// tier (200000 × 0.0005).
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointNinety_Local, FilingStatus = FilingStatus.MarriedFilingSeperate, MinWage = 150000.00M, MaxWage = 250000.00M, TaxBase = 11662.50M, TaxRate = 0.0840M };
				#endregion

				#region INDIVIDUAL: TwoPointNinety_Local, Married Filing Separately,  >250000.00, null, 20062.50, 0.0865
				// At 300000: 20062.50 + 50000 × 0.0865 = 24387.50. Each further 1000 adds 86.50.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointNinety_Local, FilingStatus = FilingStatus.MarriedFilingSeperate, MinWage = 250000.00M, MaxWage = decimal.MaxValue, TaxBase = 20062.50M, TaxRate = 0.0865M };
				#endregion

				#region INDIVIDUAL: TwoPointNinety_Local, Married Filing Jointly, 0.00, 150000.00, 0.00, 0.0765
				// A joint wage of 120000 gives 120000 × 0.0765 = 9180.00, while Single pays
				// 7650.00 + 20000 × 0.0790 = 9230.00 at the same wage.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointNinety_Local, FilingStatus = FilingStatus.MarriedFilingJoint, MinWage = 0.00M, MaxWage = 150000.00M, TaxBase = 0.00M, TaxRate = 0.0765M };
				#endregion

				#region INDIVIDUAL: TwoPointNinety_Local, Married Filing Jointly, 150000.00, 175000.00, 11475.00, 0.0790
				// TaxBase 11475.00 = 150000 × 0.0765.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointNinety_Local, FilingStatus = FilingStatus.MarriedFilingJoint, MinWage = 150000.00M, MaxWage = 175000.00M, TaxBase = 11475.00M, TaxRate = 0.0790M };
				#endregion

				#region INDIVIDUAL: TwoPointNinety_Local, Married Filing Jointly, 175000.00, 225000.00, 13450.00, 0.0815
				// TaxBase 13450.00 = 11475.00 + 25000 × 0.0790.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointNinety_Local, FilingStatus = FilingStatus.MarriedFilingJoint, MinWage = 175000.00M, MaxWage = 225000.00M, TaxBase = 13450.00M, TaxRate = 0.0815M };
				#endregion

				#region INDIVIDUAL: TwoPointNinety_Local, Married Filing Jointly, 225000.00, 300000.00, 17525.00, 0.0840
				// TaxBase 17525.00 = 13450.00 + 50000 × 0.0815.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointNinety_Local, FilingStatus = FilingStatus.MarriedFilingJoint, MinWage = 225000.00M, MaxWage = 300000.00M, TaxBase = 17525.00M, TaxRate = 0.0840M };
				#endregion

				#region INDIVIDUAL: TwoPointNinety_Local, Married Filing Jointly,  >300000.00, null, 23825.00, 0.0865
				// TaxBase 23825.00 = 17525.00 + 75000 × 0.0840.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointNinety_Local, FilingStatus = FilingStatus.MarriedFilingJoint, MinWage = 300000.00M, MaxWage = decimal.MaxValue, TaxBase = 23825.00M, TaxRate = 0.0865M };
				#endregion

				#region INDIVIDUAL: TwoPointNinety_Local, Head Of Household, 0.00, 150000.00, 0.00, 0.0765
				// Head of household mirrors the joint rows of this tier.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointNinety_Local, FilingStatus = FilingStatus.HeadOfHousehold, MinWage = 0.00M, MaxWage = 150000.00M, TaxBase = 0.00M, TaxRate = 0.0765M };
				#endregion

				#region INDIVIDUAL: TwoPointNinety_Local, Head Of Household, 150000.00, 175000.00, 11475.00, 0.0790
				// A head of household at 160000 pays 11475.00 + 10000 × 0.0790 = 12265.00, against
				// 11662.50 + 10000 × 0.0840 = 12502.50 for a separate filer.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointNinety_Local, FilingStatus = FilingStatus.HeadOfHousehold, MinWage = 150000.00M, MaxWage = 175000.00M, TaxBase = 11475.00M, TaxRate = 0.0790M };
				#endregion

				#region INDIVIDUAL: TwoPointNinety_Local, Head Of Household, 175000.00, 225000.00, 13450.00, 0.0815
				// At 200000: 13450.00 + 25000 × 0.0815 = 15487.50. At exactly 175000 the previous
				// row gives 13450.00 too.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointNinety_Local, FilingStatus = FilingStatus.HeadOfHousehold, MinWage = 175000.00M, MaxWage = 225000.00M, TaxBase = 13450.00M, TaxRate = 0.0815M };
				#endregion

				#region INDIVIDUAL: TwoPointNinety_Local, Head Of Household, 225000.00, 300000.00, 17525.00, 0.0840
				// At 250000: 17525.00 + 25000 × 0.0840 = 19625.00, which is 125.00 above the 2.85%
				// tier (250000 × 0.0005).
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointNinety_Local, FilingStatus = FilingStatus.HeadOfHousehold, MinWage = 225000.00M, MaxWage = 300000.00M, TaxBase = 17525.00M, TaxRate = 0.0840M };
				#endregion

				#region INDIVIDUAL: TwoPointNinety_Local, Head Of Household,  >300000.00, null, 23825.00, 0.0865
				// At 400000: 23825.00 + 100000 × 0.0865 = 32475.00, about 8.12% of the wage.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.TwoPointNinety_Local, FilingStatus = FilingStatus.HeadOfHousehold, MinWage = 300000.00M, MaxWage = decimal.MaxValue, TaxBase = 23825.00M, TaxRate = 0.0865M };
				#endregion

				#endregion // MarylandPercentage.TwoPointNinety_Local.

				#region MarylandPercentage: ThreePointZero_Local.

				#region INDIVIDUAL: ThreePointZero_Local, Single, 0.00, 100000.00, 0.00, 0.0775
				// 0.0775 is 3.00 + 4.75 points. The later bands rise by 0.25 to 0.0875.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.ThreePointZero_Local, FilingStatus = FilingStatus.Single, MinWage = 0.00M, MaxWage = 100000.00M, TaxBase = 0.00M, TaxRate = 0.0775M };
				#endregion

				#region INDIVIDUAL: ThreePointZero_Local, Single, 100000.00, 125000.00, 7750.00, 0.0800
				// TaxBase 7750.00 = 100000 × 0.0775.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.ThreePointZero_Local, FilingStatus = FilingStatus.Single, MinWage = 100000.00M, MaxWage = 125000.00M, TaxBase = 7750.00M, TaxRate = 0.0800M };
				#endregion

				#region INDIVIDUAL: ThreePointZero_Local, Single, 125000.00, 150000.00, 9750.00, 0.0825
				// TaxBase 9750.00 = 7750.00 + 25000 × 0.0800.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.ThreePointZero_Local, FilingStatus = FilingStatus.Single, MinWage = 125000.00M, MaxWage = 150000.00M, TaxBase = 9750.00M, TaxRate = 0.0825M };
				#endregion

				#region INDIVIDUAL: ThreePointZero_Local, Single, 150000.00, 250000.00, 11812.50, 0.0850
				// TaxBase 11812.50 = 9750.00 + 25000 × 0.0825.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.ThreePointZero_Local, FilingStatus = FilingStatus.Single, MinWage = 150000.00M, MaxWage = 250000.00M, TaxBase = 11812.50M, TaxRate = 0.0850M };
				#endregion

				#region INDIVIDUAL: ThreePointZero_Local, Single,  >250000.00, null, 20312.50, 0.0875
				// TaxBase 20312.50 = 11812.50 + 100000 × 0.0850.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.ThreePointZero_Local, FilingStatus = FilingStatus.Single, MinWage = 250000.00M, MaxWage = decimal.MaxValue, TaxBase = 20312.50M, TaxRate = 0.0875M };
				#endregion

				#region INDIVIDUAL: ThreePointZero_Local, Married Filing Separately, 0.00, 100000.00, 0.00, 0.0775
				// Separate filers mirror the Single rows of this tier.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.ThreePointZero_Local, FilingStatus = FilingStatus.MarriedFilingSeperate, MinWage = 0.00M, MaxWage = 100000.00M, TaxBase = 0.00M, TaxRate = 0.0775M };
				#endregion

				#region INDIVIDUAL: ThreePointZero_Local, Married Filing Separately, 100000.00, 125000.00, 7750.00, 0.0800
				// A separate filer at 110000 pays 7750.00 + 10000 × 0.0800 = 8550.00, which is
				// 110.00 above the 2.90% tier (110000 × 0.0010).
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.ThreePointZero_Local, FilingStatus = FilingStatus.MarriedFilingSeperate, MinWage = 100000.00M, MaxWage = 125000.00M, TaxBase = 7750.00M, TaxRate = 0.0800M };
				#endregion

				#region INDIVIDUAL: ThreePointZero_Local, Married Filing Separately, 125000.00, 150000.00, 9750.00, 0.0825
				// At 140000: 9750.00 + 15000 × 0.0825 = 10987.50, the figure separate filers in
				// Calvert and StMary get at that wage.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.ThreePointZero_Local, FilingStatus = FilingStatus.MarriedFilingSeperate, MinWage = 125000.00M, MaxWage = 150000.00M, TaxBase = 9750.00M, TaxRate = 0.0825M };
				#endregion

				#region INDIVIDUAL: ThreePointZero_Local, Married Filing Separately, 150000.00, 250000.00, 11812.50, 0.0850
				// At 200000: 11812.50 + 50000 × 0.0850 = 16062.50. Joint and head of household
				// filers pay 15687.50 at that wage.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.ThreePointZero_Local, FilingStatus = FilingStatus.MarriedFilingSeperate, MinWage = 150000.00M, MaxWage = 250000.00M, TaxBase = 11812.50M, TaxRate = 0.0850M };
				#endregion

				#region INDIVIDUAL: ThreePointZero_Local, Married Filing Separately,  >250000.00, null, 20312.50, 0.0875
				// At 300000: 20312.50 + 50000 × 0.0875 = 24687.50. The 0.0875 top rate is 3.00
				// local points plus 5.75.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.ThreePointZero_Local, FilingStatus = FilingStatus.MarriedFilingSeperate, MinWage = 250000.00M, MaxWage = decimal.MaxValue, TaxBase = 20312.50M, TaxRate = 0.0875M };
				#endregion

				#region INDIVIDUAL: ThreePointZero_Local, Married Filing Jointly, 0.00, 150000.00, 0.00, 0.0775
				// A joint wage of 130000 gives 130000 × 0.0775 = 10075.00 here. Single at 130000
				// has already crossed two edges and pays 9750.00 + 5000 × 0.0825 = 10162.50.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.ThreePointZero_Local, FilingStatus = FilingStatus.MarriedFilingJoint, MinWage = 0.00M, MaxWage = 150000.00M, TaxBase = 0.00M, TaxRate = 0.0775M };
				#endregion

				#region INDIVIDUAL: ThreePointZero_Local, Married Filing Jointly, 150000.00, 175000.00, 11625.00, 0.0800
				// TaxBase 11625.00 = 150000 × 0.0775.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.ThreePointZero_Local, FilingStatus = FilingStatus.MarriedFilingJoint, MinWage = 150000.00M, MaxWage = 175000.00M, TaxBase = 11625.00M, TaxRate = 0.0800M };
				#endregion

				#region INDIVIDUAL: ThreePointZero_Local, Married Filing Jointly, 175000.00, 225000.00, 13625.00, 0.0825
				// TaxBase 13625.00 = 11625.00 + 25000 × 0.0800.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.ThreePointZero_Local, FilingStatus = FilingStatus.MarriedFilingJoint, MinWage = 175000.00M, MaxWage = 225000.00M, TaxBase = 13625.00M, TaxRate = 0.0825M };
				#endregion

				#region INDIVIDUAL: ThreePointZero_Local, Married Filing Jointly, 225000.00, 300000.00, 17750.00, 0.0850
				// TaxBase 17750.00 = 13625.00 + 50000 × 0.0825.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.ThreePointZero_Local, FilingStatus = FilingStatus.MarriedFilingJoint, MinWage = 225000.00M, MaxWage = 300000.00M, TaxBase = 17750.00M, TaxRate = 0.0850M };
				#endregion

				#region INDIVIDUAL: ThreePointZero_Local, Married Filing Jointly,  >300000.00, null, 24125.00, 0.0875
				// TaxBase 24125.00 = 17750.00 + 75000 × 0.0850.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.ThreePointZero_Local, FilingStatus = FilingStatus.MarriedFilingJoint, MinWage = 300000.00M, MaxWage = decimal.MaxValue, TaxBase = 24125.00M, TaxRate = 0.0875M };
				#endregion

				#region INDIVIDUAL: ThreePointZero_Local, Head Of Household, 0.00, 150000.00, 0.00, 0.0775
				// Head of household mirrors the joint rows of this tier.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.ThreePointZero_Local, FilingStatus = FilingStatus.HeadOfHousehold, MinWage = 0.00M, MaxWage = 150000.00M, TaxBase = 0.00M, TaxRate = 0.0775M };
				#endregion

				#region INDIVIDUAL: ThreePointZero_Local, Head Of Household, 150000.00, 175000.00, 11625.00, 0.0800
				// A head of household at 160000 pays 11625.00 + 10000 × 0.0800 = 12425.00, which
				// is 160.00 above the 2.90% tier.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.ThreePointZero_Local, FilingStatus = FilingStatus.HeadOfHousehold, MinWage = 150000.00M, MaxWage = 175000.00M, TaxBase = 11625.00M, TaxRate = 0.0800M };
				#endregion

				#region INDIVIDUAL: ThreePointZero_Local, Head Of Household, 175000.00, 225000.00, 13625.00, 0.0825
				// At 200000: 13625.00 + 25000 × 0.0825 = 15687.50, about 7.84% of the wage.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.ThreePointZero_Local, FilingStatus = FilingStatus.HeadOfHousehold, MinWage = 175000.00M, MaxWage = 225000.00M, TaxBase = 13625.00M, TaxRate = 0.0825M };
				#endregion

				#region INDIVIDUAL: ThreePointZero_Local, Head Of Household, 225000.00, 300000.00, 17750.00, 0.0850
				// At 250000: 17750.00 + 25000 × 0.0850 = 19875.00. At exactly 225000 the previous
				// row gives 17750.00 as well.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.ThreePointZero_Local, FilingStatus = FilingStatus.HeadOfHousehold, MinWage = 225000.00M, MaxWage = 300000.00M, TaxBase = 17750.00M, TaxRate = 0.0850M };
				#endregion

				#region INDIVIDUAL: ThreePointZero_Local, Head Of Household,  >300000.00, null, 24125.00, 0.0875
				// At 400000: 24125.00 + 100000 × 0.0875 = 32875.00, which is 400.00 above the
				// 2.90% tier (400000 × 0.0010).
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.ThreePointZero_Local, FilingStatus = FilingStatus.HeadOfHousehold, MinWage = 300000.00M, MaxWage = decimal.MaxValue, TaxBase = 24125.00M, TaxRate = 0.0875M };
				#endregion

				#endregion // MarylandPercentage.ThreePointZero_Local.

				#region MarylandPercentage: ThreePointZeroFive_Local.

				#region INDIVIDUAL: ThreePointZeroFive_Local, Single, 0.00, 100000.00, 0.00, 0.0780
				// 0.0780 is 3.05 + 4.75 points. The later bands rise by 0.25 to 0.0880.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.ThreePointZeroFive_Local, FilingStatus = FilingStatus.Single, MinWage = 0.00M, MaxWage = 100000.00M, TaxBase = 0.00M, TaxRate = 0.0780M };
				#endregion

				#region INDIVIDUAL: ThreePointZeroFive_Local, Single, 100000.00, 125000.00, 7800.00, 0.0805
				// TaxBase 7800.00 = 100000 × 0.0780.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.ThreePointZeroFive_Local, FilingStatus = FilingStatus.Single, MinWage = 100000.00M, MaxWage = 125000.00M, TaxBase = 7800.00M, TaxRate = 0.0805M };
				#endregion

				#region INDIVIDUAL: ThreePointZeroFive_Local, Single, 125000.00, 150000.00, 9812.50, 0.0830
				// TaxBase 9812.50 = 7800.00 + 25000 × 0.0805.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.ThreePointZeroFive_Local, FilingStatus = FilingStatus.Single, MinWage = 125000.00M, MaxWage = 150000.00M, TaxBase = 9812.50M, TaxRate = 0.0830M };
				#endregion

				#region INDIVIDUAL: ThreePointZeroFive_Local, Single, 150000.00, 250000.00, 11887.50, 0.0855
				// TaxBase 11887.50 = 9812.50 + 25000 × 0.0830.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.ThreePointZeroFive_Local, FilingStatus = FilingStatus.Single, MinWage = 150000.00M, MaxWage = 250000.00M, TaxBase = 11887.50M, TaxRate = 0.0855M };
				#endregion

				#region INDIVIDUAL: ThreePointZeroFive_Local, Single,  >250000.00, null, 20437.50, 0.0880
				// TaxBase 20437.50 = 11887.50 + 100000 × 0.0855.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.ThreePointZeroFive_Local, FilingStatus = FilingStatus.Single, MinWage = 250000.00M, MaxWage = decimal.MaxValue, TaxBase = 20437.50M, TaxRate = 0.0880M };
				#endregion

				#region INDIVIDUAL: ThreePointZeroFive_Local, Married Filing Separately, 0.00, 100000.00, 0.00, 0.0780
				// Separate filers mirror the Single rows of this tier.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.ThreePointZeroFive_Local, FilingStatus = FilingStatus.MarriedFilingSeperate, MinWage = 0.00M, MaxWage = 100000.00M, TaxBase = 0.00M, TaxRate = 0.0780M };
				#endregion

				#region INDIVIDUAL: ThreePointZeroFive_Local, Married Filing Separately, 100000.00, 125000.00, 7800.00, 0.0805
				// A separate filer at 110000 pays 7800.00 + 10000 × 0.0805 = 8605.00, which is
				// 55.00 above the 3.00% tier.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.ThreePointZeroFive_Local, FilingStatus = FilingStatus.MarriedFilingSeperate, MinWage = 100000.00M, MaxWage = 125000.00M, TaxBase = 7800.00M, TaxRate = 0.0805M };
				#endregion

				#region INDIVIDUAL: ThreePointZeroFive_Local, Married Filing Separately, 125000.00, 150000.00, 9812.50, 0.0830
				// At 140000: 9812.50 + 15000 × 0.0830 = 11057.50. A joint filer in this tier pays
				// 140000 × 0.0780 = 10920.00.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.ThreePointZeroFive_Local, FilingStatus = FilingStatus.MarriedFilingSeperate, MinWage = 125000.00M, MaxWage = 150000.00M, TaxBase = 9812.50M, TaxRate = 0.0830M };
				#endregion

				#region INDIVIDUAL: ThreePointZeroFive_Local, Married Filing Separately, 150000.00, 250000.00, 11887.50, 0.0855
				// At 200000: 11887.50 + 50000 × 0.0855 = 16162.50, shared by separate filers in
				// Allegany, Carroll and Charles.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.ThreePointZeroFive_Local, FilingStatus = FilingStatus.MarriedFilingSeperate, MinWage = 150000.00M, MaxWage = 250000.00M, TaxBase = 11887.50M, TaxRate = 0.0855M };
				#endregion

				#region INDIVIDUAL: ThreePointZeroFive_Local, Married Filing Separately,  >250000.00, null, 20437.50, 0.0880
				// At 300000: 20437.50 + 50000 × 0.0880 = 24837.50, which is 150.00 above the 3.00%
				// tier (300000 × 0.0005).
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.ThreePointZeroFive_Local, FilingStatus = FilingStatus.MarriedFilingSeperate, MinWage = 250000.00M, MaxWage = decimal.MaxValue, TaxBase = 20437.50M, TaxRate = 0.0880M };
				#endregion

				#region INDIVIDUAL: ThreePointZeroFive_Local, Married Filing Jointly, 0.00, 150000.00, 0.00, 0.0780
				// A joint wage of 120000 gives 120000 × 0.0780 = 9360.00, while Single pays
				// 7800.00 + 20000 × 0.0805 = 9410.00.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.ThreePointZeroFive_Local, FilingStatus = FilingStatus.MarriedFilingJoint, MinWage = 0.00M, MaxWage = 150000.00M, TaxBase = 0.00M, TaxRate = 0.0780M };
				#endregion

				#region INDIVIDUAL: ThreePointZeroFive_Local, Married Filing Jointly, 150000.00, 175000.00, 11700.00, 0.0805
				// TaxBase 11700.00 = 150000 × 0.0780.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.ThreePointZeroFive_Local, FilingStatus = FilingStatus.MarriedFilingJoint, MinWage = 150000.00M, MaxWage = 175000.00M, TaxBase = 11700.00M, TaxRate = 0.0805M };
				#endregion

				#region INDIVIDUAL: ThreePointZeroFive_Local, Married Filing Jointly, 175000.00, 225000.00, 13712.50, 0.0830
				// TaxBase 13712.50 = 11700.00 + 25000 × 0.0805.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.ThreePointZeroFive_Local, FilingStatus = FilingStatus.MarriedFilingJoint, MinWage = 175000.00M, MaxWage = 225000.00M, TaxBase = 13712.50M, TaxRate = 0.0830M };
				#endregion

				#region INDIVIDUAL: ThreePointZeroFive_Local, Married Filing Jointly, 225000.00, 300000.00, 17862.50, 0.0855
				// TaxBase 17862.50 = 13712.50 + 50000 × 0.0830.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.ThreePointZeroFive_Local, FilingStatus = FilingStatus.MarriedFilingJoint, MinWage = 225000.00M, MaxWage = 300000.00M, TaxBase = 17862.50M, TaxRate = 0.0855M };
				#endregion

				#region INDIVIDUAL: ThreePointZeroFive_Local, Married Filing Jointly,  >300000.00, null, 24275.00, 0.0880
				// TaxBase 24275.00 = 17862.50 + 75000 × 0.0855.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.ThreePointZeroFive_Local, FilingStatus = FilingStatus.MarriedFilingJoint, MinWage = 300000.00M, MaxWage = decimal.MaxValue, TaxBase = 24275.00M, TaxRate = 0.0880M };
				#endregion

				#region INDIVIDUAL: ThreePointZeroFive_Local, Head Of Household, 0.00, 150000.00, 0.00, 0.0780
				// Head of household mirrors the joint rows of this tier.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.ThreePointZeroFive_Local, FilingStatus = FilingStatus.HeadOfHousehold, MinWage = 0.00M, MaxWage = 150000.00M, TaxBase = 0.00M, TaxRate = 0.0780M };
				#endregion

				#region INDIVIDUAL: ThreePointZeroFive_Local, Head Of Household, 150000.00, 175000.00, 11700.00, 0.0805
				// A head of household at 160000 pays 11700.00 + 10000 × 0.0805 = 12505.00. At
				// exactly 150000 both this row and the first band give 11700.00.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.ThreePointZeroFive_Local, FilingStatus = FilingStatus.HeadOfHousehold, MinWage = 150000.00M, MaxWage = 175000.00M, TaxBase = 11700.00M, TaxRate = 0.0805M };
				#endregion

				#region INDIVIDUAL: ThreePointZeroFive_Local, Head Of Household, 175000.00, 225000.00, 13712.50, 0.0830
				// At 200000: 13712.50 + 25000 × 0.0830 = 15787.50, which is 375.00 under the
				// separate-filer figure of 16162.50.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.ThreePointZeroFive_Local, FilingStatus = FilingStatus.HeadOfHousehold, MinWage = 175000.00M, MaxWage = 225000.00M, TaxBase = 13712.50M, TaxRate = 0.0830M };
				#endregion

				#region INDIVIDUAL: ThreePointZeroFive_Local, Head Of Household, 225000.00, 300000.00, 17862.50, 0.0855
				// At 250000: 17862.50 + 25000 × 0.0855 = 20000.00, an even 8.00% of the wage.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.ThreePointZeroFive_Local, FilingStatus = FilingStatus.HeadOfHousehold, MinWage = 225000.00M, MaxWage = 300000.00M, TaxBase = 17862.50M, TaxRate = 0.0855M };
				#endregion

				#region INDIVIDUAL: ThreePointZeroFive_Local, Head Of Household,  >300000.00, null, 24275.00, 0.0880
				// At 400000: 24275.00 + 100000 × 0.0880 = 33075.00. A separate filer at 400000
				// pays 20437.50 + 150000 × 0.0880 = 33637.50.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.ThreePointZeroFive_Local, FilingStatus = FilingStatus.HeadOfHousehold, MinWage = 300000.00M, MaxWage = decimal.MaxValue, TaxBase = 24275.00M, TaxRate = 0.0880M };
				#endregion

				#endregion // MarylandPercentage.ThreePointZeroFive_Local.

				#region MarylandPercentage: ThreePointTen_Local.

				#region INDIVIDUAL: ThreePointTen_Local, Single, 0.00, 100000.00, 0.00, 0.0785
				// 0.0785 is 3.10 + 4.75 points. The later bands rise by 0.25 to 0.0885.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.ThreePointTen_Local, FilingStatus = FilingStatus.Single, MinWage = 0.00M, MaxWage = 100000.00M, TaxBase = 0.00M, TaxRate = 0.0785M };
				#endregion

				#region INDIVIDUAL: ThreePointTen_Local, Single, 100000.00, 125000.00, 7850.00, 0.0810
				// TaxBase 7850.00 = 100000 × 0.0785.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.ThreePointTen_Local, FilingStatus = FilingStatus.Single, MinWage = 100000.00M, MaxWage = 125000.00M, TaxBase = 7850.00M, TaxRate = 0.0810M };
				#endregion

				#region INDIVIDUAL: ThreePointTen_Local, Single, 125000.00, 150000.00, 9875.00, 0.0835
				// TaxBase 9875.00 = 7850.00 + 25000 × 0.0810.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.ThreePointTen_Local, FilingStatus = FilingStatus.Single, MinWage = 125000.00M, MaxWage = 150000.00M, TaxBase = 9875.00M, TaxRate = 0.0835M };
				#endregion

				#region INDIVIDUAL: ThreePointTen_Local, Single, 150000.00, 250000.00, 11962.50, 0.0860
				// TaxBase 11962.50 = 9875.00 + 25000 × 0.0835.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.ThreePointTen_Local, FilingStatus = FilingStatus.Single, MinWage = 150000.00M, MaxWage = 250000.00M, TaxBase = 11962.50M, TaxRate = 0.0860M };
				#endregion

				#region INDIVIDUAL: ThreePointTen_Local, Single,  >250000.00, null, 20562.50, 0.0885
				// TaxBase 20562.50 = 11962.50 + 100000 × 0.0860.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.ThreePointTen_Local, FilingStatus = FilingStatus.Single, MinWage = 250000.00M, MaxWage = decimal.MaxValue, TaxBase = 20562.50M, TaxRate = 0.0885M };
				#endregion

				#region INDIVIDUAL: ThreePointTen_Local, Married Filing Separately, 0.00, 100000.00, 0.00, 0.0785
				// Separate filers mirror the Single rows of this tier.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.ThreePointTen_Local, FilingStatus = FilingStatus.MarriedFilingSeperate, MinWage = 0.00M, MaxWage = 100000.00M, TaxBase = 0.00M, TaxRate = 0.0785M };
				#endregion

				#region INDIVIDUAL: ThreePointTen_Local, Married Filing Separately, 100000.00, 125000.00, 7850.00, 0.0810
				// A separate filer at 110000 pays 7850.00 + 10000 × 0.0810 = 8660.00, which is
				// 55.00 above the 3.05% tier.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.ThreePointTen_Local, FilingStatus = FilingStatus.MarriedFilingSeperate, MinWage = 100000.00M, MaxWage = 125000.00M, TaxBase = 7850.00M, TaxRate = 0.0810M };
				#endregion

				#region INDIVIDUAL: ThreePointTen_Local, Married Filing Separately, 125000.00, 150000.00, 9875.00, 0.0835
				// At 140000: 9875.00 + 15000 × 0.0835 = 11127.50. At exactly 125000 the previous
				// row also gives 9875.00.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.ThreePointTen_Local, FilingStatus = FilingStatus.MarriedFilingSeperate, MinWage = 125000.00M, MaxWage = 150000.00M, TaxBase = 9875.00M, TaxRate = 0.0835M };
				#endregion

				#region INDIVIDUAL: ThreePointTen_Local, Married Filing Separately, 150000.00, 250000.00, 11962.50, 0.0860
				// At 200000: 11962.50 + 50000 × 0.0860 = 16262.50. Harford is the only location
				// that resolves to this tier.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.ThreePointTen_Local, FilingStatus = FilingStatus.MarriedFilingSeperate, MinWage = 150000.00M, MaxWage = 250000.00M, TaxBase = 11962.50M, TaxRate = 0.0860M };
				#endregion

				#region INDIVIDUAL: ThreePointTen_Local, Married Filing Separately,  >250000.00, null, 20562.50, 0.0885
				// At 300000: 20562.50 + 50000 × 0.0885 = 24987.50, about 8.33% of the wage.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.ThreePointTen_Local, FilingStatus = FilingStatus.MarriedFilingSeperate, MinWage = 250000.00M, MaxWage = decimal.MaxValue, TaxBase = 20562.50M, TaxRate = 0.0885M };
				#endregion

				#region INDIVIDUAL: ThreePointTen_Local, Married Filing Jointly, 0.00, 150000.00, 0.00, 0.0785
				// A joint wage of 140000 gives 140000 × 0.0785 = 10990.00. Single at 140000 pays
				// 11127.50, the 137.50 gap common to all local tiers.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.ThreePointTen_Local, FilingStatus = FilingStatus.MarriedFilingJoint, MinWage = 0.00M, MaxWage = 150000.00M, TaxBase = 0.00M, TaxRate = 0.0785M };
				#endregion

				#region INDIVIDUAL: ThreePointTen_Local, Married Filing Jointly, 150000.00, 175000.00, 11775.00, 0.0810
				// TaxBase 11775.00 = 150000 × 0.0785.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.ThreePointTen_Local, FilingStatus = FilingStatus.MarriedFilingJoint, MinWage = 150000.00M, MaxWage = 175000.00M, TaxBase = 11775.00M, TaxRate = 0.0810M };
				#endregion

				#region INDIVIDUAL: ThreePointTen_Local, Married Filing Jointly, 175000.00, 225000.00, 13800.00, 0.0835
				// TaxBase 13800.00 = 11775.00 + 25000 × 0.0810.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.ThreePointTen_Local, FilingStatus = FilingStatus.MarriedFilingJoint, MinWage = 175000.00M, MaxWage = 225000.00M, TaxBase = 13800.00M, TaxRate = 0.0835M };
				#endregion

				#region INDIVIDUAL: ThreePointTen_Local, Married Filing Jointly, 225000.00, 300000.00, 17975.00, 0.0860
				// TaxBase 17975.00 = 13800.00 + 50000 × 0.0835.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.ThreePointTen_Local, FilingStatus = FilingStatus.MarriedFilingJoint, MinWage = 225000.00M, MaxWage = 300000.00M, TaxBase = 17975.00M, TaxRate = 0.0860M };
				#endregion

				#region INDIVIDUAL: ThreePointTen_Local, Married Filing Jointly,  >300000.00, null, 24425.00, 0.0885
				// TaxBase 24425.00 = 17975.00 + 75000 × 0.0860.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.ThreePointTen_Local, FilingStatus = FilingStatus.MarriedFilingJoint, MinWage = 300000.00M, MaxWage = decimal.MaxValue, TaxBase = 24425.00M, TaxRate = 0.0885M };
				#endregion

				#region INDIVIDUAL: ThreePointTen_Local, Head Of Household, 0.00, 150000.00, 0.00, 0.0785
				// Head of household mirrors the joint rows of this tier.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.ThreePointTen_Local, FilingStatus = FilingStatus.HeadOfHousehold, MinWage = 0.00M, MaxWage = 150000.00M, TaxBase = 0.00M, TaxRate = 0.0785M };
				#endregion

				#region INDIVIDUAL: ThreePointTen_Local, Head Of Household, 150000.00, 175000.00, 11775.00, 0.0810
				// A head of household at 160000 pays 11775.00 + 10000 × 0.0810 = 12585.00, which
				// is 80.00 above the 3.05% tier (160000 × 0.0005).
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.ThreePointTen_Local, FilingStatus = FilingStatus.HeadOfHousehold, MinWage = 150000.00M, MaxWage = 175000.00M, TaxBase = 11775.00M, TaxRate = 0.0810M };
				#endregion

				#region INDIVIDUAL: ThreePointTen_Local, Head Of Household, 175000.00, 225000.00, 13800.00, 0.0835
				// At 200000: 13800.00 + 25000 × 0.0835 = 15887.50. At exactly 175000 the row
				// before gives 13800.00 too.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.ThreePointTen_Local, FilingStatus = FilingStatus.HeadOfHousehold, MinWage = 175000.00M, MaxWage = 225000.00M, TaxBase = 13800.00M, TaxRate = 0.0835M };
				#endregion

				#region INDIVIDUAL: ThreePointTen_Local, Head Of Household, 225000.00, 300000.00, 17975.00, 0.0860
				// At 250000: 17975.00 + 25000 × 0.0860 = 20125.00, which is 437.50 under the
				// Single figure of 20562.50.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.ThreePointTen_Local, FilingStatus = FilingStatus.HeadOfHousehold, MinWage = 225000.00M, MaxWage = 300000.00M, TaxBase = 17975.00M, TaxRate = 0.0860M };
				#endregion

				#region INDIVIDUAL: ThreePointTen_Local, Head Of Household,  >300000.00, null, 24425.00, 0.0885
				// At 400000: 24425.00 + 100000 × 0.0885 = 33275.00, with each 1000 above 300000
				// adding 88.50.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.ThreePointTen_Local, FilingStatus = FilingStatus.HeadOfHousehold, MinWage = 300000.00M, MaxWage = decimal.MaxValue, TaxBase = 24425.00M, TaxRate = 0.0885M };
				#endregion

				#endregion // MarylandPercentage.ThreePointTen_Local.

				#region MarylandPercentage: ThreePointFifteen_Local.

				#region INDIVIDUAL: ThreePointFifteen_Local, Single, 0.00, 100000.00, 0.00, 0.0790
				// 0.0790 is 3.15 + 4.75 points. The later bands rise by 0.25 to 0.0890.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.ThreePointFifteen_Local, FilingStatus = FilingStatus.Single, MinWage = 0.00M, MaxWage = 100000.00M, TaxBase = 0.00M, TaxRate = 0.0790M };
				#endregion

				#region INDIVIDUAL: ThreePointFifteen_Local, Single, 100000.00, 125000.00, 7900.00, 0.0815
				// TaxBase 7900.00 = 100000 × 0.0790.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.ThreePointFifteen_Local, FilingStatus = FilingStatus.Single, MinWage = 100000.00M, MaxWage = 125000.00M, TaxBase = 7900.00M, TaxRate = 0.0815M };
				#endregion

				#region INDIVIDUAL: ThreePointFifteen_Local, Single, 125000.00, 150000.00, 9937.50, 0.0840
				// TaxBase 9937.50 = 7900.00 + 25000 × 0.0815.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.ThreePointFifteen_Local, FilingStatus = FilingStatus.Single, MinWage = 125000.00M, MaxWage = 150000.00M, TaxBase = 9937.50M, TaxRate = 0.0840M };
				#endregion

				#region INDIVIDUAL: ThreePointFifteen_Local, Single, 150000.00, 250000.00, 12037.50, 0.0865
				// TaxBase 12037.50 = 9937.50 + 25000 × 0.0840.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.ThreePointFifteen_Local, FilingStatus = FilingStatus.Single, MinWage = 150000.00M, MaxWage = 250000.00M, TaxBase = 12037.50M, TaxRate = 0.0865M };
				#endregion

				#region INDIVIDUAL: ThreePointFifteen_Local, Single,  >250000.00, null, 20687.50, 0.0890
				// TaxBase 20687.50 = 12037.50 + 100000 × 0.0865.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.ThreePointFifteen_Local, FilingStatus = FilingStatus.Single, MinWage = 250000.00M, MaxWage = decimal.MaxValue, TaxBase = 20687.50M, TaxRate = 0.0890M };
				#endregion

				#region INDIVIDUAL: ThreePointFifteen_Local, Married Filing Separately, 0.00, 100000.00, 0.00, 0.0790
				// Separate filers mirror the Single rows of this tier.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.ThreePointFifteen_Local, FilingStatus = FilingStatus.MarriedFilingSeperate, MinWage = 0.00M, MaxWage = 100000.00M, TaxBase = 0.00M, TaxRate = 0.0790M };
				#endregion

				#region INDIVIDUAL: ThreePointFifteen_Local, Married Filing Separately, 100000.00, 125000.00, 7900.00, 0.0815
				// A separate filer at 110000 pays 7900.00 + 10000 × 0.0815 = 8715.00, which is
				// 55.00 above the 3.10% tier.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.ThreePointFifteen_Local, FilingStatus = FilingStatus.MarriedFilingSeperate, MinWage = 100000.00M, MaxWage = 125000.00M, TaxBase = 7900.00M, TaxRate = 0.0815M };
				#endregion

				#region INDIVIDUAL: ThreePointFifteen_Local, Married Filing Separately, 125000.00, 150000.00, 9937.50, 0.0840
				// At 140000: 9937.50 + 15000 × 0.0840 = 11197.50, which is 70.00 above the 3.10%
				// tier (140000 × 0.0005).
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.ThreePointFifteen_Local, FilingStatus = FilingStatus.MarriedFilingSeperate, MinWage = 125000.00M, MaxWage = 150000.00M, TaxBase = 9937.50M, TaxRate = 0.0840M };
				#endregion

				#region INDIVIDUAL: ThreePointFifteen_Local, Married Filing Separately, 150000.00, 250000.00, 12037.50, 0.0865
				// At 200000: 12037.50 + 50000 × 0.0865 = 16362.50. The joint figure at 200000 in
				// this tier is 15987.50.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.ThreePointFifteen_Local, FilingStatus = FilingStatus.MarriedFilingSeperate, MinWage = 150000.00M, MaxWage = 250000.00M, TaxBase = 12037.50M, TaxRate = 0.0865M };
				#endregion

				#region INDIVIDUAL: ThreePointFifteen_Local, Married Filing Separately,  >250000.00, null, 20687.50, 0.0890
				// At 300000: 20687.50 + 50000 × 0.0890 = 25137.50. The 0.0890 top rate is 3.15
				// local points plus 5.75.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.ThreePointFifteen_Local, FilingStatus = FilingStatus.MarriedFilingSeperate, MinWage = 250000.00M, MaxWage = decimal.MaxValue, TaxBase = 20687.50M, TaxRate = 0.0890M };
				#endregion

				#region INDIVIDUAL: ThreePointFifteen_Local, Married Filing Jointly, 0.00, 150000.00, 0.00, 0.0790
				// A joint wage of 120000 gives 120000 × 0.0790 = 9480.00, while Single at that
				// wage pays 7900.00 + 20000 × 0.0815 = 9530.00.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.ThreePointFifteen_Local, FilingStatus = FilingStatus.MarriedFilingJoint, MinWage = 0.00M, MaxWage = 150000.00M, TaxBase = 0.00M, TaxRate = 0.0790M };
				#endregion

				#region INDIVIDUAL: ThreePointFifteen_Local, Married Filing Jointly, 150000.00, 175000.00, 11850.00, 0.0815
				// TaxBase 11850.00 = 150000 × 0.0790.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.ThreePointFifteen_Local, FilingStatus = FilingStatus.MarriedFilingJoint, MinWage = 150000.00M, MaxWage = 175000.00M, TaxBase = 11850.00M, TaxRate = 0.0815M };
				#endregion

				#region INDIVIDUAL: ThreePointFifteen_Local, Married Filing Jointly, 175000.00, 225000.00, 13887.50, 0.0840
				// TaxBase 13887.50 = 11850.00 + 25000 × 0.0815.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.ThreePointFifteen_Local, FilingStatus = FilingStatus.MarriedFilingJoint, MinWage = 175000.00M, MaxWage = 225000.00M, TaxBase = 13887.50M, TaxRate = 0.0840M };
				#endregion

				#region INDIVIDUAL: ThreePointFifteen_Local, Married Filing Jointly, 225000.00, 300000.00, 18087.50, 0.0865
				// TaxBase 18087.50 = 13887.50 + 50000 × 0.0840.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.ThreePointFifteen_Local, FilingStatus = FilingStatus.MarriedFilingJoint, MinWage = 225000.00M, MaxWage = 300000.00M, TaxBase = 18087.50M, TaxRate = 0.0865M };
				#endregion

				#region INDIVIDUAL: ThreePointFifteen_Local, Married Filing Jointly,  >300000.00, null, 24575.00, 0.0890
				// TaxBase 24575.00 = 18087.50 + 75000 × 0.0865.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.ThreePointFifteen_Local, FilingStatus = FilingStatus.MarriedFilingJoint, MinWage = 300000.00M, MaxWage = decimal.MaxValue, TaxBase = 24575.00M, TaxRate = 0.0890M };
				#endregion

				#region INDIVIDUAL: ThreePointFifteen_Local, Head Of Household, 0.00, 150000.00, 0.00, 0.0790
				// Head of household mirrors the joint rows of this tier.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.ThreePointFifteen_Local, FilingStatus = FilingStatus.HeadOfHousehold, MinWage = 0.00M, MaxWage = 150000.00M, TaxBase = 0.00M, TaxRate = 0.0790M };
				#endregion

				#region INDIVIDUAL: ThreePointFifteen_Local, Head Of Household, 150000.00, 175000.00, 11850.00, 0.0815
				// A head of household at 160000 pays 11850.00 + 10000 × 0.0815 = 12665.00, against
				// 12037.50 + 10000 × 0.0865 = 12902.50 for a separate filer.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.ThreePointFifteen_Local, FilingStatus = FilingStatus.HeadOfHousehold, MinWage = 150000.00M, MaxWage = 175000.00M, TaxBase = 11850.00M, TaxRate = 0.0815M };
				#endregion

				#region INDIVIDUAL: ThreePointFifteen_Local, Head Of Household, 175000.00, 225000.00, 13887.50, 0.0840
				// At 200000: 13887.50 + 25000 × 0.0840 = 15987.50, which is 100.00 above the 3.10%
				// tier.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.ThreePointFifteen_Local, FilingStatus = FilingStatus.HeadOfHousehold, MinWage = 175000.00M, MaxWage = 225000.00M, TaxBase = 13887.50M, TaxRate = 0.0840M };
				#endregion

				#region INDIVIDUAL: ThreePointFifteen_Local, Head Of Household, 225000.00, 300000.00, 18087.50, 0.0865
				// At 250000: 18087.50 + 25000 × 0.0865 = 20250.00, or 8.10% of the wage.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.ThreePointFifteen_Local, FilingStatus = FilingStatus.HeadOfHousehold, MinWage = 225000.00M, MaxWage = 300000.00M, TaxBase = 18087.50M, TaxRate = 0.0865M };
				#endregion

				#region INDIVIDUAL: ThreePointFifteen_Local, Head Of Household,  >300000.00, null, 24575.00, 0.0890
				// At 400000: 24575.00 + 100000 × 0.0890 = 33475.00. At exactly 300000 the row
				// before gives 24575.00 as well.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.ThreePointFifteen_Local, FilingStatus = FilingStatus.HeadOfHousehold, MinWage = 300000.00M, MaxWage = decimal.MaxValue, TaxBase = 24575.00M, TaxRate = 0.0890M };
				#endregion

				#endregion // MarylandPercentage.ThreePointFifteen_Local.

				#region MarylandPercentage: ThreePointTwenty_Local.

				#region INDIVIDUAL: ThreePointTwenty_Local, Single, 0.00, 100000.00, 0.00, 0.0795
				// 0.0795 is 3.20 + 4.75 points, the highest tier here. The later bands rise by
				// 0.25 to 0.0895.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.ThreePointTwenty_Local, FilingStatus = FilingStatus.Single, MinWage = 0.00M, MaxWage = 100000.00M, TaxBase = 0.00M, TaxRate = 0.0795M };
				#endregion

				#region INDIVIDUAL: ThreePointTwenty_Local, Single, 100000.00, 125000.00, 7950.00, 0.0820
				// TaxBase 7950.00 = 100000 × 0.0795.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.ThreePointTwenty_Local, FilingStatus = FilingStatus.Single, MinWage = 100000.00M, MaxWage = 125000.00M, TaxBase = 7950.00M, TaxRate = 0.0820M };
				#endregion

				#region INDIVIDUAL: ThreePointTwenty_Local, Single, 125000.00, 150000.00, 10000.00, 0.0845
				// Worked use of a row: a Single wage of 130000 in this tier gives 10000.00 +
				// (130000 − 125000) × 0.0845 = 10422.50.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.ThreePointTwenty_Local, FilingStatus = FilingStatus.Single, MinWage = 125000.00M, MaxWage = 150000.00M, TaxBase = 10000.00M, TaxRate = 0.0845M };
				#endregion

				#region INDIVIDUAL: ThreePointTwenty_Local, Single, 150000.00, 250000.00, 12112.50, 0.0870
				// TaxBase 12112.50 = 10000.00 + 25000 × 0.0845.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.ThreePointTwenty_Local, FilingStatus = FilingStatus.Single, MinWage = 150000.00M, MaxWage = 250000.00M, TaxBase = 12112.50M, TaxRate = 0.0870M };
				#endregion

				#region INDIVIDUAL: ThreePointTwenty_Local, Single,  >250000.00, null, 20812.50, 0.0895
				// TaxBase 20812.50 = 12112.50 + 100000 × 0.0870.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.ThreePointTwenty_Local, FilingStatus = FilingStatus.Single, MinWage = 250000.00M, MaxWage = decimal.MaxValue, TaxBase = 20812.50M, TaxRate = 0.0895M };
				#endregion

				#region INDIVIDUAL: ThreePointTwenty_Local, Married Filing Separately, 0.00, 100000.00, 0.00, 0.0795
				// Separate filers mirror the Single rows of this tier.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.ThreePointTwenty_Local, FilingStatus = FilingStatus.MarriedFilingSeperate, MinWage = 0.00M, MaxWage = 100000.00M, TaxBase = 0.00M, TaxRate = 0.0795M };
				#endregion

				#region INDIVIDUAL: ThreePointTwenty_Local, Married Filing Separately, 100000.00, 125000.00, 7950.00, 0.0820
				// A separate filer at 110000 pays 7950.00 + 10000 × 0.0820 = 8770.00, the highest
				// figure among the local tiers at that wage. That is 1595.00 above the 1.75% tier
				// (110000 × 0.0145).
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.ThreePointTwenty_Local, FilingStatus = FilingStatus.MarriedFilingSeperate, MinWage = 100000.00M, MaxWage = 125000.00M, TaxBase = 7950.00M, TaxRate = 0.0820M };
				#endregion

				#region INDIVIDUAL: ThreePointTwenty_Local, Married Filing Separately, 125000.00, 150000.00, 10000.00, 0.0845
				// At 140000: 10000.00 + 15000 × 0.0845 = 11267.50. Separate filers in Baltimore
				// City, Howard, Montgomery, PrinceGeorge, QueenAnne and Somerset all use this row
				// at that wage.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.ThreePointTwenty_Local, FilingStatus = FilingStatus.MarriedFilingSeperate, MinWage = 125000.00M, MaxWage = 150000.00M, TaxBase = 10000.00M, TaxRate = 0.0845M };
				#endregion

				#region INDIVIDUAL: ThreePointTwenty_Local, Married Filing Separately, 150000.00, 250000.00, 12112.50, 0.0870
				// At 200000: 12112.50 + 50000 × 0.0870 = 16462.50, which is 100.00 above the 3.15%
				// tier (200000 × 0.0005).
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.ThreePointTwenty_Local, FilingStatus = FilingStatus.MarriedFilingSeperate, MinWage = 150000.00M, MaxWage = 250000.00M, TaxBase = 12112.50M, TaxRate = 0.0870M };
				#endregion

				#region INDIVIDUAL: ThreePointTwenty_Local, Married Filing Separately,  >250000.00, null, 20812.50, 0.0895
				// At 300000: 20812.50 + 50000 × 0.0895 = 25287.50. The 0.0895 rate is the highest
				// any row in the table carries.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.ThreePointTwenty_Local, FilingStatus = FilingStatus.MarriedFilingSeperate, MinWage = 250000.00M, MaxWage = decimal.MaxValue, TaxBase = 20812.50M, TaxRate = 0.0895M };
				#endregion

				#region INDIVIDUAL: ThreePointTwenty_Local, Married Filing Jointly, 0.00, 150000.00, 0.00, 0.0795
				// A joint wage of 150000 gives 150000 × 0.0795 = 11925.00 from this row and the
				// same from the next row's TaxBase. At 120000 it gives 9540.00, against 9590.00
				// for Single.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.ThreePointTwenty_Local, FilingStatus = FilingStatus.MarriedFilingJoint, MinWage = 0.00M, MaxWage = 150000.00M, TaxBase = 0.00M, TaxRate = 0.0795M };
				#endregion

				#region INDIVIDUAL: ThreePointTwenty_Local, Married Filing Jointly, 150000.00, 175000.00, 11925.00, 0.0820
				// TaxBase 11925.00 = 150000 × 0.0795.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.ThreePointTwenty_Local, FilingStatus = FilingStatus.MarriedFilingJoint, MinWage = 150000.00M, MaxWage = 175000.00M, TaxBase = 11925.00M, TaxRate = 0.0820M };
				#endregion

				#region INDIVIDUAL: ThreePointTwenty_Local, Married Filing Jointly, 175000.00, 225000.00, 13975.00, 0.0845
				// TaxBase 13975.00 = 11925.00 + 25000 × 0.0820.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.ThreePointTwenty_Local, FilingStatus = FilingStatus.MarriedFilingJoint, MinWage = 175000.00M, MaxWage = 225000.00M, TaxBase = 13975.00M, TaxRate = 0.0845M };
				#endregion

				#region INDIVIDUAL: ThreePointTwenty_Local, Married Filing Jointly, 225000.00, 300000.00, 18200.00, 0.0870
				// TaxBase 18200.00 = 13975.00 + 50000 × 0.0845.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.ThreePointTwenty_Local, FilingStatus = FilingStatus.MarriedFilingJoint, MinWage = 225000.00M, MaxWage = 300000.00M, TaxBase = 18200.00M, TaxRate = 0.0870M };
				#endregion

				#region INDIVIDUAL: ThreePointTwenty_Local, Married Filing Jointly,  >300000.00, null, 24725.00, 0.0895
				// TaxBase 24725.00 = 18200.00 + 75000 × 0.0870.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.ThreePointTwenty_Local, FilingStatus = FilingStatus.MarriedFilingJoint, MinWage = 300000.00M, MaxWage = decimal.MaxValue, TaxBase = 24725.00M, TaxRate = 0.0895M };
				#endregion

				#region INDIVIDUAL: ThreePointTwenty_Local, Head Of Household, 0.00, 150000.00, 0.00, 0.0795
				// Head of household mirrors the joint rows of this tier.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.ThreePointTwenty_Local, FilingStatus = FilingStatus.HeadOfHousehold, MinWage = 0.00M, MaxWage = 150000.00M, TaxBase = 0.00M, TaxRate = 0.0795M };
				#endregion

				#region INDIVIDUAL: ThreePointTwenty_Local, Head Of Household, 150000.00, 175000.00, 11925.00, 0.0820
				// A head of household at 160000 pays 11925.00 + 10000 × 0.0820 = 12745.00, which
				// is 80.00 above the 3.15% tier.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.ThreePointTwenty_Local, FilingStatus = FilingStatus.HeadOfHousehold, MinWage = 150000.00M, MaxWage = 175000.00M, TaxBase = 11925.00M, TaxRate = 0.0820M };
				#endregion

				#region INDIVIDUAL: ThreePointTwenty_Local, Head Of Household, 175000.00, 225000.00, 13975.00, 0.0845
				// At 210000: 13975.00 + 35000 × 0.0845 = 16932.50. At exactly 175000 the row
				// before also gives 13975.00.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.ThreePointTwenty_Local, FilingStatus = FilingStatus.HeadOfHousehold, MinWage = 175000.00M, MaxWage = 225000.00M, TaxBase = 13975.00M, TaxRate = 0.0845M };
				#endregion

				#region INDIVIDUAL: ThreePointTwenty_Local, Head Of Household, 225000.00, 300000.00, 18200.00, 0.0870
				// At 250000: 18200.00 + 25000 × 0.0870 = 20375.00, which is 437.50 under the
				// Single figure of 20812.50.
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.ThreePointTwenty_Local, FilingStatus = FilingStatus.HeadOfHousehold, MinWage = 225000.00M, MaxWage = 300000.00M, TaxBase = 18200.00M, TaxRate = 0.0870M };
				#endregion

				#region INDIVIDUAL: ThreePointTwenty_Local, Head Of Household,  >300000.00, null, 24725.00, 0.0895
				// Last row yielded, so the iterator ends here. At 400000 it gives 24725.00 +
				// 100000 × 0.0895 = 33675.00, which is 5800.00 above the 1.75% tier (400000 ×
				// 0.0145).
				yield return new TaxableWithholding { MarylandPercentage = MarylandPercentage.ThreePointTwenty_Local, FilingStatus = FilingStatus.HeadOfHousehold, MinWage = 300000.00M, MaxWage = decimal.MaxValue, TaxBase = 24725.00M, TaxRate = 0.0895M };
				#endregion

				#endregion // MarylandPercentage.ThreePointTwenty_Local.
			}
		}
	}
}
