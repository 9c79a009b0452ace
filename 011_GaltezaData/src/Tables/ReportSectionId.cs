namespace Galteza.Data.Tables
{
	/// <summary>
	/// Shares values 100 to 112 with ExportSectionId, but 102 is HumanResources here and MyWork =
	/// 113 exists only here.
	/// </summary>
	public enum ReportSectionId
	{
		AccountsPayable = 100,
		AccountsReceivable = 101,
		HumanResources = 102,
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
		MyWork = 113,
	}
}
