/*
 * Thirteen section IDs from 100 to 112. They match ReportSectionId except at 102, which is
 * BankAccount here and HumanResources there.
 */
namespace Galteza.Data.Tables
{
	public enum ExportSectionId
	{
		AccountsPayable = 100,
		AccountsReceivable = 101,
		BankAccount = 102,
		CallLog = 103,
		Equipment = 104,
		FixedAssets = 105,
		GeneralLedger = 106,
		Inventory = 107,
		Payroll = 108,
		PayrollTax = 109,
		Permits = 110,
		StateTrunkline = 111,
		Custom = 112,
	}
}
