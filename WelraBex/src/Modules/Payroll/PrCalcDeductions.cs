/*
 * Holds one row of deduction verification results: a code, a description and the count of
 * employees not calculated.
 */
using WahooORM;

namespace WelraBex.Modules.Payroll;

public class PrCalcDeductions : WahooRecord
{
	public string? DedCode { get; set; }

	public string? Description { get; set; }

	public int? NbrEmpNotCalculated { get; set; }

}
