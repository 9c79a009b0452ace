/*
 * Holds one employee's Social Security, Medicare and federal withholding earnings, tax and
 * withholding amounts, with a pay date and a third-party sick pay flag; it only carries values.
 */
using System;

namespace WelraBex.Modules.Payroll;

public class EmpEarningsAndLiabilityOnDate
{
	public string EmpNbr { get; set; }
	/// <summary>
	/// Nullable, so a record can hold amounts without a pay date.
	/// </summary>
	public DateTime? PayDate { get; set; }
	public bool IsThirdPartySickPay { get; set; }
	public decimal SocSecEarnings { get; set; }
	public decimal SocSecTipsEarnings { get; set; }
	public decimal MedicareEarnings { get; set; }
	public decimal AdditionalMedicareEarnings { get; set; }
	public decimal SocSecTax { get; set; }
	public decimal SocSecTipsTax { get; set; }
	public decimal MedicareTax { get; set; }
	public decimal AdditionalMedicareTax { get; set; }
	public decimal SocSecWithhold { get; set; }
	public decimal MedicareWithhold { get; set; }
	public decimal FedWithholding { get; set; }
}
