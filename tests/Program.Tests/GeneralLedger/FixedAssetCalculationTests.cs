using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Galteza.Data.Common;
using Galteza.Data.Extensions;
using Galteza.Data.Tables;
using Microsoft.Extensions.Logging.Abstractions;
using Program.Tests.DocumentManager;
using Program.Tests.HrCustomers;
using Program.Tests.SharedCode;
using WahooORM;
using WelraBex.Common;
using WelraBex.Modules.FixedAssets;
using Xunit;

namespace Program.Tests.GeneralLedger;

/// <summary>
/// Fixed asset calculation (menu 69, FixedAssetsCalculationViewModel): the funds picked in the fund grid load their
/// assets, and the assets picked in the asset grid are depreciated and posted as one FA journal (a debit and a credit
/// line per asset) in one committed transaction. The window's load (OnLoadedAsync, which needs the window) can't run
/// here, so the load is what OnRefreshAsync reads; the Calculate command runs as the window runs it, answered Yes.
/// </summary>
public class FixedAssetCalculationTests : IClassFixture<CogPortalFixture>
{
    private readonly CogPortalFixture _portal;

    public FixedAssetCalculationTests(CogPortalFixture portal) => _portal = portal;

    [Fact]
    public async Task Two_picked_assets_post_their_depreciation_as_one_committed_FA_journal()
    {
        using var conn = _portal.Connect();
        foreach (var sql in new[]
        {
            $"CREATE TABLE GLAccts (AutoIncrementID INTEGER PRIMARY KEY AUTOINCREMENT, {InvoicePostTests.Segments()}, AcctName NVARCHAR(40), AcctType NVARCHAR(1), AcctContent NVARCHAR(3))",
            $"CREATE TABLE GLTrans (TransactionId INTEGER PRIMARY KEY AUTOINCREMENT, SOE NVARCHAR(5), SOEType NVARCHAR(5), SOEControlNbr INT, JrnlNbr INT, JrnlLine INT, {InvoicePostTests.Segments()}, " +
            "Amount DECIMAL(18,2), EffDate DATETIME, FACode NVARCHAR(20), Flag5 INT, Description NVARCHAR(50), PostDate DATETIME, PostBy NVARCHAR(20))",
            "CREATE TABLE JrnlDscr (JrnlDscrId INTEGER PRIMARY KEY AUTOINCREMENT, JrnlNbr INT, SOE NVARCHAR(5), JrnlDescription NVARCHAR(50), PayrollID INT)",
            "CREATE TABLE GLSOE (GLSOEId INTEGER PRIMARY KEY AUTOINCREMENT, SOE NVARCHAR(5), LastJrnlNbrUsed INT, SOEControlNbr INT)",
            "CREATE TABLE Funds (FundId INTEGER PRIMARY KEY AUTOINCREMENT, AccountLink INT, Description NVARCHAR(40), IsActive BIT)",
            "CREATE TABLE FixedAss (FixedAssId INTEGER PRIMARY KEY AUTOINCREMENT, Code NVARCHAR(20), Name1 NVARCHAR(40), CapitalAmount DECIMAL(18,2), SalvValue DECIMAL(18,2), " +
            "PurchaseDate DATETIME, ServiceDate DATETIME, DispDate DATETIME, LifeYears INT, DeprCounter INT, DeprType INT, DownTo DECIMAL(18,2), StartDepr DECIMAL(18,2), " +
            "CreditAccountId INT, DebitAccountId INT)",
            // Fund 101 (account 1) with a depreciation expense (2) and an accumulated depreciation account (3).
            "INSERT INTO GLAccts (Acct1, Acct2) VALUES ('101', NULL), ('101', '950'), ('101', '160')",
            "INSERT INTO Funds (AccountLink, Description, IsActive) VALUES (1, 'General', 1)",
            "INSERT INTO GLSOE (SOE, LastJrnlNbrUsed, SOEControlNbr) VALUES ('FA', 7, 0)",
            // Three straight-line assets in service from 1 January; the mower is not picked.
            "INSERT INTO FixedAss (Code, Name1, CapitalAmount, SalvValue, ServiceDate, LifeYears, DeprType, StartDepr, CreditAccountId, DebitAccountId) VALUES " +
            "('TRUCK', 'Truck', 12000, 0, '2026-01-01', 5, 1, 0, 3, 2), ('PLOW', 'Plow', 6000, 0, '2026-01-01', 5, 1, 0, 3, 2), " +
            "('MOWER', 'Mower', 2400, 0, '2026-01-01', 2, 1, 0, 3, 2)",
        })
        {
            await conn.ExecuteNonQueryAsync(sql);
        }

        StaticData.SysFiscalYearStartDate = new DateTime(2026, 1, 1);
        var vm = new FixedAssetsCalculationViewModel(NullLogger<FixedAssetsCalculationViewModel>.Instance, await AccountChangeTests.LoadChartAsync(conn))
        {
            WahooConnection = conn, EffectiveDate = new DateTime(2026, 3, 31),
        };
        // What OnLoadedAsync/OnRefreshAsync read: the tables on the window's connection and the active funds with
        // their fund numbers.
        vm.WahooTableConfiguration(vm.JrnlDscrTable);
        vm.WahooTableConfiguration(vm.GlTransTable);
        vm.WahooTableConfiguration(vm.GlTransLoadTable);
        vm.WahooTableConfiguration(vm.FundsTable);
        vm.WahooTableConfiguration(vm.FixedAssTable);
        await vm.JrnlDscrTable.PrepareWahooQueryOnly("select * from JrnlDscr where JrnlDscrId=-1");
        await vm.GlTransTable.PrepareWahooQueryOnly("select * from GLTrans where TransactionId=-1");
        await vm.FundsTable.PrepareWahooQueryAndReadResults("select * from Funds where IsActive=1");
        vm.FundsTable.Rows[0].FundNumber = "101";

        // The fund grid hands its selected list to SelectedFunds; Load shows the fund's assets.
        vm.SelectedFunds = new ObservableCollection<object>(vm.FundsTable.Rows);
        await vm.LoadDataCommand.ExecuteAsync(null);
        Assert.Equal(["TRUCK", "PLOW", "MOWER"], vm.DisplayFixedAssets.Select(a => a.Code));

        // The asset grid hands its selected list to SelectedFixedAssets: the truck and the plow.
        vm.SelectedFixedAssets = new ObservableCollection<object>(vm.DisplayFixedAssets.Where(a => a.Code != "MOWER"));
        // The window the command closes when it is done.
        typeof(FixedAssetsCalculationViewModel).GetProperty("WpfWindow")!.SetValue(vm, Activator.CreateInstance(Type.GetType("System.Windows.Window, PresentationFramework", true)!));
        ShownMessages.Capture = [];
        ShownMessages.Answer = 6; // Yes
        await vm.CalculateFixedAssCommand.ExecuteAsync(null);

        Assert.Equal("Are you sure you want to calculate the selected fixed asset items?", ShownMessages.Capture[0]);
        Assert.Equal(["Journal Nbr:      8", "FAs Calculated:   2", "Total Depr:       900"],
            ShownMessages.Capture[1].Split(Environment.NewLine).Skip(2).Take(3).Select(line => line.TrimEnd()));
        Assert.Equal(2, ShownMessages.Capture.Count);
        // Read on a fresh statement, outside the save's transaction: only committed rows are seen. January to March at
        // 200 and 100 a month, one line per asset on 31 March.
        using var posted = new WahooTable<GLTrans>(conn);
        await posted.PrepareWahooQueryAndReadResults("SELECT * FROM GLTrans ORDER BY JrnlLine", "GLTrans");
        Assert.Equal(["TRUCK DB 101-950 600.00", "TRUCK CR 101-160 -600.00", "PLOW DB 101-950 300.00", "PLOW CR 101-160 -300.00"],
            posted.Rows.Select(t => $"{t.FACode} {t.SOEType} {t.Acct1}-{t.Acct2} {t.Amount:0.00}"));
        Assert.All(posted.Rows, t => Assert.Equal((8, "FA", new DateTime(2026, 3, 31)), (t.JrnlNbr, t.SOE, t.EffDate)));
        Assert.Equal("F/A Calculation thru 03/31/2026",
            await conn.ExecuteScalerAsync<string>("SELECT JrnlDescription FROM JrnlDscr WHERE SOE='FA' AND JrnlNbr=8"));
    }
}
