using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Galteza.Data.Tables;
using Microsoft.Extensions.Logging.Abstractions;
using Program.Tests.DocumentManager;
using Program.Tests.SharedCode;
using WahooORM;
using WelraBex.Modules.GeneralLedger;
using Xunit;

namespace Program.Tests.GeneralLedger;

/// <summary>
/// Squeeze journal numbers (SqueezeJournalNumbersViewModel.SqueezeJournalNumbers): after the Yes/No prompt, the picked
/// source of entry's journals from the starting number on are moved down to consecutive numbers, GLSOE's last journal
/// number follows, all in one transaction that must be committed, and the program asks to close.
/// </summary>
public class SqueezeJournalNumbersTests : IClassFixture<CogPortalFixture>
{
	private readonly CogPortalFixture _portal;

	public SqueezeJournalNumbersTests(CogPortalFixture portal) => _portal = portal;

	[Fact]
	public async Task Squeezing_from_a_starting_number_commits_the_renumbered_journals_and_last_number_used()
	{
		using var conn = _portal.Connect();
		foreach (var sql in new[]
		{
			"CREATE TABLE GLTrans (TransactionId INTEGER PRIMARY KEY AUTOINCREMENT, SOE NVARCHAR(5), JrnlNbr INT, Amount DECIMAL(18,2))",
			"CREATE TABLE JrnlDscr (JrnlDscrId INTEGER PRIMARY KEY AUTOINCREMENT, JrnlNbr INT, SOE NVARCHAR(5), JrnlDescription NVARCHAR(50))",
			"CREATE TABLE GLSOE (GLSOEId INTEGER PRIMARY KEY AUTOINCREMENT, SOE NVARCHAR(5), LastJrnlNbrUsed INT, SOEControlNbr INT)",
			// GJ journals 2, 3, 5 (two lines) and 8; AP's journal 4 is another source's.
			"INSERT INTO GLTrans (SOE, JrnlNbr, Amount) VALUES ('GJ', 2, 1), ('GJ', 3, 2), ('GJ', 5, 3), ('GJ', 5, -3), ('GJ', 8, 4), ('AP', 4, 5)",
			"INSERT INTO JrnlDscr (JrnlNbr, SOE, JrnlDescription) VALUES (5, 'GJ', 'Five'), (8, 'GJ', 'Eight'), (4, 'AP', 'Four')",
			"INSERT INTO GLSOE (SOE, LastJrnlNbrUsed) VALUES ('GJ', 8), ('AP', 4)",
		})
		{
			await conn.ExecuteNonQueryAsync(sql);
		}

		// What OnLoadedAsync (whose connection is SQL Server's) sets up: both tables on the window's connection.
		var vm = new SqueezeJournalNumbersViewModel(NullLogger<SqueezeJournalNumbersViewModel>.Instance) { WahooConnection = conn };
		vm.WahooTableConfiguration(vm.SoeList);
		vm.WahooTableConfiguration((WahooTable<JrnlList>)typeof(SqueezeJournalNumbersViewModel)
			.GetField("_journalList", BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(vm)!);
		await vm.SoeList.PrepareWahooQueryAndReadResults("select * from GLSOE");
		vm.SelectedSoe = vm.SoeList.Rows.Single(s => s.SOE == "GJ");
		vm.Startingjrnlnbr = 3;

		ShownMessages.Capture = [];
		await vm.SqueezeJournalNumbersCommand.ExecuteAsync(null);

		// Read on fresh statements, outside the job's transaction: only what it committed is seen.
		using var trans = new WahooTable<GLTrans>(conn);
		await trans.PrepareWahooQueryAndReadResults("SELECT * FROM GLTrans ORDER BY TransactionId", "GLTrans");
		Assert.Equal(["GJ 2", "GJ 3", "GJ 4", "GJ 4", "GJ 5", "AP 4"], trans.Rows.Select(t => $"{t.SOE} {t.JrnlNbr}"));
		using var descriptions = new WahooTable<JrnlDscr>(conn);
		await descriptions.PrepareWahooQueryAndReadResults("SELECT * FROM JrnlDscr ORDER BY JrnlDscrId", "JrnlDscr");
		Assert.Equal(["GJ 4 Five", "GJ 5 Eight", "AP 4 Four"], descriptions.Rows.Select(d => $"{d.SOE} {d.JrnlNbr} {d.JrnlDescription}"));
		Assert.Equal(5, await conn.ExecuteScalerAsync<int>("SELECT LastJrnlNbrUsed FROM GLSOE WHERE SOE = 'GJ'"));
		Assert.Equal(["The journal numbers for SOE:GJ will be squeezed together starting with journal number 3. Do you wish to continue?",
			"WelraBex needs to close in order to finish squeezing the journals."], ShownMessages.Capture);
	}
}
