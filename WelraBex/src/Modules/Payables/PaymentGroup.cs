/*
 * Settable property bag describing a vendor payment by amount, check number, effective date,
 * journal number, payment type and vendor.
 */
using System;

namespace WelraBex.Modules.Payables
{
	public class PaymentGroup
	{
		public decimal? Amount { get; set; }

		public string? CheckNbr { get; set; }

		public DateTime EffDate { get; set; }

		public int JrnlNbr { get; set; }

		public string? PaymentType { get; set; }

		public string? VndCode { get; set; }

		public string? VndEmail { get; set; }

		public string? VndName { get; set; }
	}
}
