/*
 * Holds a plain, non-observable record pairing an employee number with a reference type code and
 * its text.
 */
using WahooORM;

namespace Galteza.Data.Tables;

public class EmployeeReference : WahooRecord
{
	[PrimaryKey]
	[AutoGen]
	public int EmployeeRefID { get; set; }
	public string EmpNbr { get; set; } = string.Empty;
	public short RefTableType { get; set; }
	public string RefData { get; set; } = string.Empty;
}
