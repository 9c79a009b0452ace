using Galteza.Data.Common;
using Galteza.Data.CustomData;
using Galteza.Data.Enums;
using Galteza.Data.Tables;
using Program.Tests.DocumentManager;
using WahooORM;
using WelraBex.Common;
using WelraBex.Modules;
using Xunit;
using ManageLinksViewModel = CogDocumentManager.Modules.ManageLinksViewModel;

namespace Program.Tests.Shell;

/// <summary>
/// The module Documents entries (181-188) through the menu's command, as the main menu runs them,
/// with the document manager running.
/// </summary>
[Collection("Application and connection statics")]
public class DocumentsMenuTests : IDisposable
{
	readonly DocumentManagerRunning _documentManager = new();
	readonly bool _savedDocumentsEnabled = StaticData.SysGaltezaDocumentsEnabled;
	readonly SynchronizedObservableCollection<MenuItem> _savedMenus = StaticCode.UserMenuList;
	readonly string _savedConnection = StaticData.UserConnectionString;

	public DocumentsMenuTests()
	{
		// The user holds change rights (no delete) on Payables Documents.
		StaticCode.UserMenuList =
		[
			new MenuItem
			{
				MenuIdentifier = (int)MenuId.AccountsPayable,
				MenuItems = [new MenuItem { MenuIdentifier = (int)MenuId.PayablesDocuments, DisplayName = "Payables Documents", CanView = true, CanChange = true }]
			}
		];
	}

	public void Dispose()
	{
		StaticData.SysGaltezaDocumentsEnabled = _savedDocumentsEnabled;
		StaticCode.UserMenuList = _savedMenus;
		StaticData.UserConnectionString = _savedConnection;
		_documentManager.Dispose();
	}

	static MenuItem PayablesDocuments() => new() { MenuIdentifier = (int)MenuId.PayablesDocuments, DisplayName = "Payables Documents" };

	[Fact]
	public async Task DocumentsEntrySendsManageLinksHoverWithItsModuleAndTheDocumentManagerOpensThatModulesLinks()
	{
		StaticData.SysGaltezaDocumentsEnabled = true;
		ShownMessages.Capture = [];

		await new MainViewModel().OpenMenuItemCommand.ExecuteAsync(PayablesDocuments());

		Assert.Empty(ShownMessages.Capture);
		var received = Assert.Single(_documentManager.Received());
		Assert.Equal(DocumentCommands.ManageLinksHover, received.Command);
		Assert.Equal((int)MenuId.Payables, received.RefInt1);
		Assert.Equal("AP", received.Soe);
		Assert.True(received.UserCanEdit);
		Assert.False(received.UserCanDelete);

		// The document manager opens ManageLinksWindow with the message as its Tag; its view model
		// takes the module from RefInt1. (Its link query needs SQL Server, which fails fast here.)
		StaticData.UserConnectionString = "Data Source=127.0.0.1,1;Connect Timeout=1";
		var links = new ManageLinksViewModel();
		await links.OnLoadedAsync(received);

		Assert.Equal("Vend Code", links.RefCodeTitle);
		Assert.Contains(DocumentCategoryTypes.Quote, links.CategoryList);
		Assert.True(links.UserCanEdit);
	}

	[Fact]
	public async Task DocumentsEntryIsRefusedWhenTheDocumentsAddOnIsOff()
	{
		StaticData.SysGaltezaDocumentsEnabled = false;
		ShownMessages.Capture = [];

		await new MainViewModel().OpenMenuItemCommand.ExecuteAsync(PayablesDocuments());

		Assert.Equal(["Payables Documents is not available."], ShownMessages.Capture);
		Assert.Empty(_documentManager.Received());
	}
}
