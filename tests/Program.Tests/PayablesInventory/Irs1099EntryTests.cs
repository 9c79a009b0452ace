using System.Threading.Tasks;
using Galteza.Data.Tables;
using Program.Tests.DocumentManager;
using Program.Tests.SharedCode;
using WahooORM;
using WelraBex.Modules.Payables;
using Xunit;

namespace Program.Tests.PayablesInventory;

/// <summary>
/// Editing a vendor's 1099 (Irs1099EntryViewModel, opened from the 1099 forms window's Edit): the stored entry of
/// the vendor, year and form is loaded, the boxes the window binds are edited and the save writes them to the
/// Irs1099 row. The window's load reads the vendors through SQL Server (StaticData.CreateWahooConnection), which
/// isn't here, so the test sets the vendor, year and form as that load does and loads through its "Select
/// Existing" command.
/// </summary>
public class Irs1099EntryTests : IClassFixture<CogPortalFixture>
{
    private readonly CogPortalFixture _portal;

    public Irs1099EntryTests(CogPortalFixture portal) => _portal = portal;

    [Fact]
    public async Task Editing_a_stored_misc_entry_saves_the_edited_boxes_into_its_row()
    {
        using var conn = _portal.Connect();
        await conn.ExecuteNonQueryAsync("CREATE TABLE Irs1099 (Irs1099Id INTEGER PRIMARY KEY AUTOINCREMENT, VendFileId INT, Year INT, " +
            "FormType INT, UserModified BIT, Corrected BIT, Void BIT, PayerName NVARCHAR(50), PayerStreetAddr NVARCHAR(50), " +
            "PayerSuiteNo NVARCHAR(50), PayerCity NVARCHAR(50), PayerState NVARCHAR(2), PayerZip NVARCHAR(10), PayerCountry NVARCHAR(20), " +
            "PayerPhone NVARCHAR(20), PayerTIN NVARCHAR(20), RecipientName NVARCHAR(50), RecipientStreetAddr NVARCHAR(50), " +
            "RecipientAptNo NVARCHAR(50), RecipientCity NVARCHAR(50), RecipientState NVARCHAR(2), RecipientZip NVARCHAR(10), " +
            "RecipientCountry NVARCHAR(20), RecipientTIN NVARCHAR(20), AccountNumber NVARCHAR(20), SecondTINNo BIT, FATCA BIT, " +
            "FedIncomeTax DECIMAL(18,2), DirectSalesOverLimit BIT, CashTips DECIMAL(18,2), Ttoc INT, Ttoc2 INT, " +
            "StateTaxWithheld DECIMAL(18,2), StateNumber NVARCHAR(20), StateIncome DECIMAL(18,2), StateTaxWithheld2 DECIMAL(18,2), " +
            "StateNumber2 NVARCHAR(20), StateIncome2 DECIMAL(18,2), Rents DECIMAL(18,2), Royalties DECIMAL(18,2), " +
            "OtherIncome DECIMAL(18,2), FishingBoatProceeds DECIMAL(18,2), MedicalAndHealthCarePayments DECIMAL(18,2), " +
            "PaymentsInLieu DECIMAL(18,2), CropInsurance DECIMAL(18,2), AttorneyPayments DECIMAL(18,2), FishResale DECIMAL(18,2), " +
            "Section409Deferrals DECIMAL(18,2), OvertimeComp DECIMAL(18,2), DeferredComp DECIMAL(18,2), NonEmployeeComp DECIMAL(18,2), " +
            "ExcessGoldenParachutePayments DECIMAL(18,2), OriginalIssueDiscount DECIMAL(18,2), PeriodicInterest DECIMAL(18,2), " +
            "EarlyWithdrawalPenalty DECIMAL(18,2), MarketDiscount DECIMAL(18,2), AcquisitionPremium DECIMAL(18,2), " +
            "Description NVARCHAR(50), OriginalIssueDiscountOnTreasury DECIMAL(18,2), InvestmentExpenses DECIMAL(18,2), " +
            "BondPremium DECIMAL(18,2), TaxExemptOID DECIMAL(18,2), State NVARCHAR(2))");
        // The MISC entry the 1099 forms window made from the vendor's rent payments.
        await conn.ExecuteNonQueryAsync("INSERT INTO Irs1099 (VendFileId, Year, FormType, PayerName, PayerStreetAddr, PayerCity, " +
            "PayerState, PayerZip, RecipientName, RecipientStreetAddr, RecipientCity, RecipientState, RecipientZip, RecipientTIN, " +
            "FedIncomeTax, Rents) VALUES (7, 2025, 0, 'City of Example', '1 Main St', 'Example', 'MI', '49000', 'Acme Leasing', " +
            "'2 Elm St', 'Example', 'MI', '49001', '12-3456789', 0, 1200)");

        var vm = new Irs1099EntryViewModel { WahooConnection = conn };
        vm.WahooTableConfiguration(vm.EntriesTable);
        vm.SelectedYear = 2025;
        vm.SelectedVendFile = new VendFile { VendFileId = 7, VndName = "Acme Leasing" };
        vm.SelectedForm = 0;
        await vm.LoadExistingEntryCommand.ExecuteAsync(null);
        Assert.Equal(1200m, vm.CurrentEntry.Rents);

        // The boxes the window binds: fishing boat proceeds, medical payments, the direct sales and 2nd TIN notice
        // checks and the payer's state number.
        vm.CurrentEntry.FishingBoatProceeds = 812.40m;
        vm.CurrentEntry.MedicalAndHealthCarePayments = 95m;
        vm.CurrentEntry.DirectSalesOverLimit = true;
        vm.CurrentEntry.SecondTINNo = true;
        vm.CurrentEntry.StateNumber = "38-1234567";
        ShownMessages.Capture = [];
        await vm.SaveCurrentEntryCommand.ExecuteAsync(null);
        Assert.Equal(["1099 Entry saved."], ShownMessages.Capture);

        using var stored = new WahooTable<Irs1099>(conn);
        await stored.PrepareWahooQueryAndReadResults("SELECT * FROM Irs1099 WHERE VendFileId = 7");
        var row = Assert.Single(stored.Rows);
        Assert.Equal(1200m, row.Rents);
        Assert.Equal(812.40m, row.FishingBoatProceeds);
        Assert.Equal(95m, row.MedicalAndHealthCarePayments);
        Assert.True(row.DirectSalesOverLimit);
        Assert.True(row.SecondTINNo);
        Assert.Equal("38-1234567", row.StateNumber);
        Assert.Equal(0, row.FormType);
    }
}
