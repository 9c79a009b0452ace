/*
 * Numbers report sections with fixed consecutive values from 100, AccountsPayable, to 112, Custom,
 * so each stored number maps back to exactly one section.
 */
using DravelorReportViewer.Interfaces;
using System.Windows;
using WahooORM;

namespace DravelorReportViewer.Model
{
	public enum ReportSectionId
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
