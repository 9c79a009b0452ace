using System.Reflection;
using CogUiFramework.Services;
using DravelorReportViewer.Helpers;
using DravelorReportViewer.ViewModel;
using Galteza.Data.Common;
using Microsoft.Data.SqlClient;
using Xunit;

namespace Program.Tests.ReportViewer;

/// <summary>
/// The Crystal report viewer's database connection, from the arguments the report centre starts it
/// with (ReportLoader: DB=, UI=, PW=, SN=) and GALTEZA.ini's server, as its window hands them on.
/// </summary>
[Collection("Application and connection statics")]
public class ReportViewerConnectionTests : IDisposable
{
	readonly string _ini = Path.Combine(Path.GetTempPath(), $"GALTEZA-{Guid.NewGuid():N}.ini");
	readonly string _savedConnection = StaticData.UserConnectionString;
	readonly string _savedDatabase = StaticData.ReportDatabaseName;

	public void Dispose()
	{
		StaticData.UserConnectionString = _savedConnection;
		StaticData.ReportDatabaseName = _savedDatabase;
		File.Delete(_ini);
	}

	[Fact]
	public void ViewerConnectsToTheIniServersDatabaseWithTheReportLogin()
	{
		// A server no test can reach, should anything connect while the test runs.
		File.WriteAllText(_ini, "[PROGRAMSETTINGS]\r\nSQLServerName=127.0.0.1,1\r\nOptionalParameters=TrustServerCertificate=True\r\n");

		// As ReportViewerWindow hands on "RUN DB=Town RPTID=22 UI=GALTEZAUser PW=secret SN=pfasql".
		GlobalStorage.SetConnection("GALTEZAUser", "secret", "pfasql", new IniFile(_ini));
		var vm = new ReportViewerViewModel(null, null, 22, string.Empty, false, false, false, false, null, "Town", false);

		var connection = (SqlConnectionStringBuilder)typeof(ReportViewerViewModel)
			.GetField("_gConnectionString", BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(vm)!;
		Assert.Equal("127.0.0.1,1", connection.DataSource);
		Assert.Equal("Town", connection.InitialCatalog);
		Assert.Equal("GALTEZAUser", connection.UserID);
		Assert.Equal("secret", connection.Password);
		Assert.True(connection.TrustServerCertificate);
	}
}
