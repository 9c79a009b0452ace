/*
 * Round-trips the two setup programs' XmlApplicationSettings classes through config files in the
 * current directory, and checks loading a file that isn't XML. Each test uses a new file name and
 * deletes the file in finally, at the path that class builds.
 */
using Xunit;

namespace Program.Tests.Setup;

public class XmlApplicationSettingsTests
{
	/// <summary>
	/// Runs once before the class's first test, so MessageBoxShim is installed before any settings
	/// error path needs MessageBox; repeated calls do nothing.
	/// </summary>
	static XmlApplicationSettingsTests() => MessageBoxShim.Install();

	// WpfClientPrep joins the folder and the file name with a backslash, WpfDatabasePrep with Path.Combine.
	static string ClientPrepPath(string fileName) => Environment.CurrentDirectory + "\\" + fileName;

	[Fact]
	public void ClientPrep_SaveThenLoad_RoundTripsEverySetting()
	{
		var fileName = $"Application-{Guid.NewGuid():N}.Config";
		var saved = new WpfClientPrep.XmlApplicationSettings(fileName)
		{
			DataBaseName = "COGMSDB", DataBaseUser = "CogUser", ProductName = "WelraBex", AliasName = "GALTEZASQL"
		};
		try
		{
			// Returns true: setting the properties counts as a change to write.
			Assert.True(saved.SaveAppSettings());

			var loaded = new WpfClientPrep.XmlApplicationSettings(fileName);
			// A fresh instance on the same name, so every value has to come from the file.
			Assert.True(loaded.LoadAppSettings());
			Assert.Equal(("COGMSDB", "CogUser", "WelraBex", "GALTEZASQL"),
				(loaded.DataBaseName, loaded.DataBaseUser, loaded.ProductName, loaded.AliasName));
			// Loading is not a change, so nothing is written back.
			Assert.False(loaded.SaveAppSettings());
		}
		finally
		{
			File.Delete(ClientPrepPath(fileName));
		}
	}

	[Fact]
	public void DatabasePrep_SaveThenLoad_RoundTripsEverySetting()
	{
		var fileName = $"Application-{Guid.NewGuid():N}.Config";
		var saved = new WpfDatabasePrep.XmlApplicationSettings(fileName)
		{
			DataBaseName = "COGMSDB", DataBaseUser = "CogUser", ProductName = "WelraBex"
		};
		try
		{
			Assert.True(saved.SaveAppSettings());

			var loaded = new WpfDatabasePrep.XmlApplicationSettings(fileName);
			Assert.True(loaded.LoadAppSettings());
			Assert.Equal(("COGMSDB", "CogUser", "WelraBex"), (loaded.DataBaseName, loaded.DataBaseUser, loaded.ProductName));
		}
		finally
		{
			File.Delete(Path.Combine(Environment.CurrentDirectory, fileName));
		}
	}

	[Fact]
	public void Load_UnreadableFile_ReturnsFalseAndKeepsValues()
	{
		var fileName = $"Application-{Guid.NewGuid():N}.Config";
		// Written at the path ClientPrep builds, so its load finds this file.
		File.WriteAllText(ClientPrepPath(fileName), "not xml");
		try
		{
			var settings = new WpfClientPrep.XmlApplicationSettings(fileName) { AliasName = "KEEP" };

			// App.OnStartup shuts the program down on false.
			Assert.False(settings.LoadAppSettings());
			// The failed load leaves the value set before it.
			Assert.Equal("KEEP", settings.AliasName);
		}
		finally
		{
			File.Delete(ClientPrepPath(fileName));
		}
	}
}
