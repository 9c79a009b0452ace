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

		/// <summary>
		/// Names other code uses for the members above; each has the value of the member it means.
		/// </summary>
		Accounts = GeneralLedger,

		/// <summary>
		/// Report-center sections other code names that have no reports here.
		/// </summary>
		CorporateActions = 114,
		FundAccounting = 115,
		UserReports = 116,
		UpgradeToolsUi = 117,
		Filter = 118,
		Integration = 119,
		Security = 120,
		Reconciliation = 121,
		Taxes = 122,
		Utilities = 123,
		UtilityMonthly = 124,
		HelpAbout = 125,
		DailyProcesses = 126,
	}
}
