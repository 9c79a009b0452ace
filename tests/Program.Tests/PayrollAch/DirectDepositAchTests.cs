/*
 * Builds NACHA ACH files from a direct deposit view model and checks the fixed-width records by
 * type and column: 5 is the batch header, 6 an entry detail, 8 the batch control and 9 the file
 * control. NewViewModel sets up the state the builder needs and Build calls the private builder.
 * The tests cover the offset debit, negative amounts, the control totals and hash, a missing
 * effective date and prenotes.
 */
using System.Reflection;
using Galteza.Data.Enums;
using Galteza.Data.Tables;
using WelraBex.Common;
using WelraBex.Modules.Payroll;
using Program.Tests.DocumentManager;
using Xunit;
using DepositInfo = WelraBex.Modules.Payroll.DirectDepositViewModel.DirectDepositInfo;

namespace Program.Tests.PayrollAch;

/// <summary>
/// The direct deposit window's ACH builder (DirectDepositViewModel.BuildAchFileForDirectDeposit) for a payroll
/// whose deposit rows are loaded as GetPayrollDirectDepositData makes them. Those rows and the bank settings are
/// read through StaticData.CreateWahooConnection (SQL Server only), so the test hands them over as loaded.
/// </summary>
public class DirectDepositAchTests
{
	/// <summary>
	/// offsetEntry becomes IncludeCreditEntry, which decides whether a balancing debit against the
	/// bank's own RoutingNumber, AccountNumber and AccountType is added.
	/// </summary>
	private static DirectDepositViewModel NewViewModel(bool offsetEntry, params DepositInfo[] deposits)
	{
		var vm = new DirectDepositViewModel { DirectDepositEffDate = new DateTime(2030, 1, 15) };
		var bank = new BankAccountInfo
		{
			ImmediateDestination = "0123456789", ImmediateOrigin = "1234567890", ImmediateDestinationName = "FIRST BANK",
			ImmediateOriginName = "CITY", ReferenceCode = "REF", CompanyName = "city of example", CompanyIdentification = "1234567890",
			OriginatingDfiIdentification = "12345678", RoutingNumberOfAchOperator = "07200001", IncludeCreditEntry = offsetEntry,
			AccountType = 2, RoutingNumber = "072000915", AccountNumber = "9999",
		};
		// Set by reflection because the builder reads the chosen bank from this private field.
		typeof(DirectDepositViewModel).GetField("_selectedBankAccountInfo", BindingFlags.Instance | BindingFlags.NonPublic)!.SetValue(vm, bank);
		foreach (var deposit in deposits)
		{
			// Each deposit goes into both the grid list and the selection.
			vm.DirectDepositInfoList!.Add(deposit);
			vm.SelectedEmpsForDirectDeposit.Add(deposit);
		}
		return vm;
	}

	/// <summary>
	/// When the builder refuses it returns null, and the cast of null gives null rather than
	/// throwing, which DirectDepositWithNoEffectiveDateIsRefused relies on.
	/// </summary>
	private static Tuple<AchFile, decimal, int> Build(DirectDepositViewModel vm, bool prenote) =>
		(Tuple<AchFile, decimal, int>)typeof(DirectDepositViewModel)
			.GetMethod("BuildAchFileForDirectDeposit", BindingFlags.Instance | BindingFlags.NonPublic)!.Invoke(vm, [prenote])!;

	private static DepositInfo Deposit(string emp, string first, string last, decimal amount, string routing, string account, TransactionCode code) =>
		new() { EmployeeNumber = emp, EmployeeFirstName = first, EmployeeLastName = last, DeductionAmount = amount, RoutingNumber = routing, AccountNumber = account, TransactionCodeEnum = code, IsSelected = true };

	[Fact]
	public void TwoEmployeeDepositsAreCreditedAndOffsetByOneSavingsDebitFromTheCityAccount()
	{
		var vm = NewViewModel(true,
			Deposit("101", "Ann", "Lee", 812.34m, "021000021", "55501", TransactionCode.CheckingCredit),
			Deposit("102", "Bob", "Ray", 400m, "011000015", "66602", TransactionCode.SavingsCredit));

		// Total is 812.34 + 400 = 1212.34, and the count of 3 includes the offset entry.
		var (file, total, count) = Build(vm, false);
		var lines = file.Generate().Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries);

		Assert.Equal(1212.34m, total);
		Assert.Equal(3, count);
		var entries = lines.Where(l => l[0] == '6').ToList();
		Assert.Equal(3, entries.Count);
		// Entry detail fields: 6, code 22 (checking credit), the routing number, the account
		// padded to 17, 81234 cents in 10 digits, the employee number as id in 15, the last name
		// in 22, discretionary A, addenda 0, then a trace of the RoutingNumberOfAchOperator value
		// and sequence 1.
		Assert.Equal("622021000021" + "55501".PadRight(17) + "0000081234" + "101".PadRight(15) + "Lee".PadRight(22) + "A " + "0" + "072000010000001", entries[0]);
		// Code 32 is a savings credit, and only the fields up to the amount are compared.
		Assert.Equal("632011000015" + "66602".PadRight(17) + "0000040000", entries[1][..39]);
		// The offset debits the city's savings account (account type 2) for the credits' total, under its title-cased name.
		Assert.Equal("637072000915" + "9999".PadRight(17) + "0000121234" + "000".PadRight(15) + "City Of Example".PadRight(22) + "  ", entries[2][..78]);
		var batchControl = lines.Single(l => l[0] == '8');
		// Columns 21-32 hold the total debits and 33-44 the total credits, both 121234 cents, so
		// the offset balances the batch.
		Assert.Equal("000000121234", batchControl.Substring(20, 12));
		Assert.Equal("000000121234", batchControl.Substring(32, 12));
		// Columns 70-75 of the batch header hold the effective entry date as yyMMdd.
		Assert.Equal(new DateTime(2030, 1, 15).ToString("yyMMdd"), lines.Single(l => l[0] == '5').Substring(69, 6));
		// The offset entry is taken back out of the grid and the selection once it is written.
		Assert.Equal(["101", "102"], vm.DirectDepositInfoList!.Select(d => d.EmployeeNumber));
		Assert.Equal(2, vm.SelectedEmpsForDirectDeposit.Count);
	}

	[Fact]
	public void ANegativeDepositIsCreditedAsPositiveAndTheOffsetDebitsEveryCreditWritten()
	{
		var vm = NewViewModel(true,
			Deposit("101", "Ann", "Lee", 500m, "021000021", "55501", TransactionCode.CheckingCredit),
			Deposit("102", "Bob", "Ray", -100m, "011000015", "66602", TransactionCode.CheckingCredit));

		var lines = Build(vm, false).Item1.Generate().Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries);

		// The credits are written as 500 and 100, so the batch balances only with a debit of 600.
		var batchControl = lines.Single(l => l[0] == '8');
		Assert.Equal("000000060000", batchControl.Substring(20, 12));
		Assert.Equal("000000060000", batchControl.Substring(32, 12));
	}

	[Fact]
	public void ThreeDepositsGiveControlCountsOfTheEntriesTheHashOfTheirDfiIdsAndOneBlock()
	{
		var vm = NewViewModel(false,
			Deposit("101", "Ann", "Lee", 100m, "072403004", "1", TransactionCode.CheckingCredit),
			Deposit("102", "Bob", "Ray", 200m, "272471548", "2", TransactionCode.CheckingCredit),
			Deposit("103", "Cy", "Orr", 300m, "071000013", "3", TransactionCode.CheckingCredit));

		var lines = Build(vm, false).Item1.Generate().Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries);

		var batchHeader = lines.Single(l => l[0] == '5');
		// The SEC code at columns 51-53 is PPD, and the company entry description at 54-63 is
		// PAYROLL padded to 10.
		Assert.Equal("PPD", batchHeader.Substring(50, 3));
		Assert.Equal("PAYROLL   ", batchHeader.Substring(53, 10));
		// 07240300 + 27247154 + 07100001, the receiving DFI identifications without their check digits.
		var batchControl = lines.Single(l => l[0] == '8');
		// The entry count at columns 5-10 is 3, with no offset because offsetEntry is false;
		// columns 11-20 hold the entry hash.
		Assert.Equal("000003", batchControl.Substring(4, 6));
		Assert.Equal("0041587455", batchControl.Substring(10, 10));
		// File header, batch header, 3 entries, batch control and file control: 7 records, one block of 10.
		var fileControl = lines.Single(l => l[0] == '9' && !l.All(c => c == '9'));
		// Lines made only of 9s are excluded because they are block filler. The file control holds
		// the block count at 8-13, the entry count at 14-21 and the hash at 22-31.
		Assert.Equal("000001", fileControl.Substring(7, 6));
		Assert.Equal("00000003", fileControl.Substring(13, 8));
		Assert.Equal("0041587455", fileControl.Substring(21, 10));
	}

	[Fact]
	public void DirectDepositWithNoEffectiveDateIsRefused()
	{
		var vm = NewViewModel(false, Deposit("101", "Ann", "Lee", 100m, "072403004", "1", TransactionCode.CheckingCredit));
		// With no effective date the builder shows this message and returns null instead of a
		// file.
		vm.DirectDepositEffDate = null;

		ShownMessages.Capture = [];
		Assert.Null(Build(vm, false));
		Assert.Equal(["Please choose an effective date that is later than today."], ShownMessages.Capture);
	}

	[Fact]
	public void PrenoteSendsEveryAccountWithAZeroAmount()
	{
		// There are no grid deposits because a prenote run builds from SelectedEmpsForPrenote.
		var vm = NewViewModel(false);
		vm.SelectedEmpsForPrenote.Add(Deposit("101", "Ann", "Lee", 0m, "021000021", "55501", TransactionCode.CheckingPrenoteCredit));
		vm.SelectedEmpsForPrenote.Add(Deposit("102", "Bob", "Ray", 0m, "011000015", "66602", TransactionCode.SavingsPrenoteCredit));

		var (file, total, count) = Build(vm, true);
		var entries = file.Generate().Split(Environment.NewLine).Where(l => l.StartsWith('6')).ToList();

		// Total is 0 and there are two entries, with no offset because offsetEntry is false.
		Assert.Equal((0m, 2), (total, count));
		// Codes 23 and 33 are the checking and savings prenote credits, and the amount at columns
		// 30-39 is all zeros.
		Assert.Equal(["623021000021", "633011000015"], entries.Select(e => e[..12]));
		Assert.All(entries, e => Assert.Equal("0000000000", e.Substring(29, 10)));
	}
}
