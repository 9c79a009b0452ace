/*
 * Row classes that extend table types with extra view columns, such as a payroll pay date, check
 * number, payroll ID and effective date.
 */
namespace Galteza.Data.SqlViews;

public class GLTransPaidPRs : Tables.GLTrans { // vTransPaidPRs GL
	public DateTime PRPayDate { get; set; }
	public GLTransPaidPRs()
	{
	}
}

public class PRFileCheckDateAndNbr : Tables.PrFile { // vPRFileCheckDateAndNbr - PR File
	public string? CheckNbr { get; set; }
	public int? PayrollID { get; set; }
	public DateTime EffDate { get; set; }
	public PRFileCheckDateAndNbr()
	{
	}
}
