using Galteza.Data.Tables;
using Program.Tests.DocumentManager;
using Program.Tests.SharedCode;
using WahooORM;
using WelraBex.Modules.Payroll;
using Xunit;

namespace Program.Tests.Payroll;

/// <summary>
/// Renumbering payroll checks (RenumberPrChecksViewModel.RenumberChecks): the payroll's checks and deduction checks
/// in the chosen range move by the same shift once ExistingCheckNbrs finds the new numbers free on the bank account;
/// a range that runs into a used number is refused.
/// </summary>
public class RenumberPrChecksTests : IClassFixture<CogPortalFixture>
{
	private readonly CogPortalFixture _portal;

	public RenumberPrChecksTests(CogPortalFixture portal) => _portal = portal;

	[Fact]
	public async Task Checks_in_the_range_take_the_new_numbers_unless_one_is_already_used_on_the_account()
	{
		using var conn = _portal.Connect();
		await conn.ExecuteNonQueryAsync("CREATE TABLE PayrollInfo (PayrollID INTEGER PRIMARY KEY, BankAccountId INT)");
		await conn.ExecuteNonQueryAsync("CREATE TABLE DedHist (DedHistID INTEGER PRIMARY KEY AUTOINCREMENT, PayrollID INT, CheckNbr NVARCHAR(16), DedCheckNbr NVARCHAR(16))");
		await conn.ExecuteNonQueryAsync("INSERT INTO PayrollInfo VALUES (7, 1), (8, 1)");
		await conn.ExecuteNonQueryAsync("INSERT INTO DedHist (PayrollID, CheckNbr, DedCheckNbr) VALUES " +
			"(7, '100', NULL), (7, '101', NULL), (7, NULL, '102'), (7, '103', NULL), (8, '300', NULL)");

		var vm = new RenumberPrChecksViewModel(Microsoft.Extensions.Logging.Abstractions.NullLogger<RenumberPrChecksViewModel>.Instance)
		{
			WahooConnection = conn, StartingCheckNbr = 100, EndingCheckNbr = 102, NewStartingCheckNbr = 200,
			SelectedPayroll = new PrInfoLookup { PayrollID = 7, BankAccountId = 1, MinChkNbr = "100", MaxChkNbr = "103" },
		};
		ShownMessages.Capture = [];
		await vm.RenumberChecksCommand.ExecuteAsync(null);
		Assert.Equal("Payroll checks renumbered successfully.", ShownMessages.Capture[0]);
		Assert.Equal(["200|", "201|", "|202", "103|", "300|"], await ChecksAsync(conn));

		// 103 would become 300, which payroll 8 on the same account already uses: nothing changes.
		(vm.StartingCheckNbr, vm.EndingCheckNbr, vm.NewStartingCheckNbr) = (103, 103, 300);
		ShownMessages.Capture = [];
		await vm.RenumberChecksCommand.ExecuteAsync(null);
		Assert.StartsWith("Some of the new check numbers already exist.", Assert.Single(ShownMessages.Capture));
		Assert.Equal(["200|", "201|", "|202", "103|", "300|"], await ChecksAsync(conn));
	}

	private static async Task<List<string>> ChecksAsync(ISqlInterfaceCalls conn)
	{
		using var rows = new WahooTable<PrRenumberCheck>(conn);
		await rows.PrepareWahooQueryAndReadResults("SELECT DedHistID, CheckNbr, DedCheckNbr FROM DedHist ORDER BY DedHistID", "DedHist");
		return rows.Rows.Select(r => $"{r.CheckNbr}|{r.DedCheckNbr}").ToList();
	}
}
