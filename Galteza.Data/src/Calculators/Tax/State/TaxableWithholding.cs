/*
 * Holds one row of a state withholding table, with columns for brackets, allowances, rates,
 * regions, ceilings and flat amounts gathered into one type. Equality and hashing look only at
 * Amount and Percentage. As a result, rows with different brackets but the same pair count as
 * equal in sets, in dictionaries and with ==.
 */
using Galteza.Data.Calculators.Tax.State.Maryland;

namespace Galteza.Data.Calculators.Tax.State
{
    public class TaxableWithholding // another crazy table
    {
		public MarylandPercentage MarylandPercentage { get;set;}
        public WithholdingCode EmployeeCode { get; set; }
		public FilingStatus FilingStatus { get; set; }
		public decimal TaxBase { get; set; }
		public decimal StartingAmount { get; set; }
		public decimal MaximumWage { get; set; }
		public decimal TaxRate { get; set; }
		public bool UpperBracket { get; set; }
		public decimal ExcessLimit { get; set; }

		public decimal MaxWage { get; set; }
		public decimal MinWage { get; set; }
		public int MinAllowance { get; set; }
        public int MaxAllowance { get; set; }
        public decimal Increment { get; set; } = 0.00m;
        public decimal IncrementDivisor { get; set; } = 0.00m;
		public Region Region { get; set; }
		public Rate Rate { get; set; }
		public decimal CeilingAmount { get; set; }
		public decimal FloorAmount { get; set; }
		public decimal TaxAmount { get; set; }
		public decimal AdditionalAmount { get; set; }
		public decimal Percentage { get; set; }
		public decimal Amount { get; set; }
		public decimal FlatAmount { get; set; }
		public decimal LowerCeiling { get; set; }
		public decimal HigherCeiling { get; set; }

		public decimal HighRate { get; set; }
		public decimal MiddleRate { get; set; }
		public decimal LowRate { get; set; }
		public decimal Exemptions { get; set; }

		public decimal ExemptionCap { get; set; }
        public decimal CalcValue { get; set; } = 0.00m;
		/// <summary>
		/// Uses as so that null and objects of other types return false. Every column except Amount
		/// and Percentage is ignored.
		/// </summary>
		public override bool Equals(object obj)
		{
			TaxableWithholding other = obj as TaxableWithholding;
			if (other == null) return false;
			return Amount == other.Amount &&
				Percentage == other.Percentage;
		}

		protected bool Equals(TaxableWithholding other)
		{
		    return Amount == other.Amount && Percentage == other.Percentage;
		}

		/// <summary>
		/// Hashes the same two fields that Equals compares, so equal rows always share a hash.
		/// Multiplying by 397 inside unchecked lets overflow wrap instead of throwing, and keeps
		/// swapped Amount and Percentage values from always colliding.
		/// </summary>
		public override int GetHashCode()
		{
			unchecked
			{
				return (Amount.GetHashCode()*397) ^ Percentage.GetHashCode();
			}
		}
		/// <summary>
		/// Checks reference identity first, so two nulls compare equal. It then returns false when
		/// only one side is null, before comparing the same pair that Equals uses.
		/// </summary>
		public static bool operator ==(TaxableWithholding a, TaxableWithholding b)
		{
			if (ReferenceEquals(a, b)) return true;
			if (((object)a == null) || ((object)b == null))
			{
				return false;
			}
		    return a.Percentage == b.Percentage &&
                a.Amount == b.Amount;
		}

		public static bool operator !=(TaxableWithholding a, TaxableWithholding b)
		{
			return !(a == b);
		}
	}
}
