using Galteza.Data.CustomData;
using Galteza.Data.Enums;
using Program.Tests.SharedCode;
using WelraBex.Modules.Payables;
using Xunit;

namespace Program.Tests.DocumentManager;

/// <summary>
/// Export Vendor Payments' "Document Management" action against the CogPortal stand-in, with the
/// document manager running: what it sends for each vendor's payment PDF.
/// </summary>
[Collection("Application and connection statics")]
public class VendorPaymentDocumentTests : IClassFixture<CogPortalFixture>, IDisposable
{
	readonly CogPortalFixture _portal;
	readonly DocumentManagerRunning _documentManager = new();
	readonly string _folder = Directory.CreateTempSubdirectory("vendor-payments-").FullName;

	public VendorPaymentDocumentTests(CogPortalFixture portal) => _portal = portal;

	public void Dispose()
	{
		_documentManager.Dispose();
		Directory.Delete(_folder, true);
	}

	[Fact]
	public async Task PaymentPdfOfAVendorWithNoLinkIsSentAsANewLink()
	{
		using var conn = _portal.Connect();
		await conn.ExecuteNonQueryAsync(
			"CREATE TABLE IF NOT EXISTS DocumentLinks (DocumentLinksId INTEGER PRIMARY KEY AUTOINCREMENT, Soe NVARCHAR(10), " +
			"RefType1 TINYINT, RefInt1 INT, RefType2 TINYINT, RefInt2 INT, CategoryId INT, EffDate DATETIME, " +
			"LinkDescription NVARCHAR(255), LinkedBy INT, LinkDate DATETIME, DocumentFileId INT)");
		await conn.ExecuteNonQueryAsync("DELETE FROM DocumentLinks");
		// Another vendor's payment PDF of the same day (vendor 2 = DocumentRefTypes.Vendor, category 19 = payment).
		await conn.ExecuteNonQueryAsync(
			"INSERT INTO DocumentLinks (Soe, RefType1, RefInt1, CategoryId, EffDate, LinkDescription, DocumentFileId) " +
			"VALUES ('AP', 2, 99, 19, '2026-03-13 00:00:00', 'OTHER', 500)");

		// What the window's load gives: one check to vendor 12, picked in the grid.
		var payDate = new DateTime(2026, 3, 13);
		var vm = new ExportVendorPaymentsViewModel { WahooConnection = conn, PdfFolder = _folder };
		vm.PaymentsTable.Rows.Add(new PaymentTrans
		{
			VndCode = "ACME", VndName = "Acme Supply", VendFileId = 12, EffDate = payDate, JrnlNbr = 5,
			CheckNbr = "1001", PaymentType = "Check", Amount = 250m, InvAmount = 250m, InvoiceNbr = "A-1"
		});
		vm.SelectedPaymentGroups.Add(new PaymentGroup { VndCode = "ACME", EffDate = payDate, JrnlNbr = 5, CheckNbr = "1001", PaymentType = "Check" });
		ShownMessages.Capture = [];

		await vm.ExportSelectedPaymentsCommand.ExecuteAsync(ExportVendorPaymentsAction.DocManagement);

		// One request: store the file and link it to the vendor as a new link row (UserCanDelete
		// false; true asks the document manager to move existing links onto the file).
		var sent = Assert.Single(_documentManager.Received());
		Assert.Equal(DocumentCommands.LinkNewFile, sent.Command);
		Assert.False(sent.UserCanDelete);
		Assert.Equal((byte)DocumentRefTypes.Vendor, sent.RefType1);
		Assert.Equal(12, sent.RefInt1);
		Assert.Equal((int)DocumentCategoryTypes.VendorPayment, sent.CategoryId);
		Assert.Equal(payDate, sent.EffDate);
		Assert.StartsWith("ACME,", sent.LinkDescription);
		Assert.Contains("Saved payments to Document Management.", ShownMessages.Capture);
	}
}
