/*
 * Checks IniFile against a real file: a second instance reads what the first wrote, section and
 * key names match without regard to case, and a missing file or key reads as empty text.
 */
using CogUiFramework.Services;
using Xunit;

namespace Program.Tests.Setup;

public class IniFileTests
{
	[Fact]
	public void WriteThenRead_KeepsOtherSectionsAndReplacesTheKey()
	{
		var path = Path.Combine(Path.GetTempPath(), $"GALTEZA-{Guid.NewGuid():N}.ini");
		File.WriteAllLines(path, ["[PROGRAMSETTINGS]", "SQLServerName = db01\\SQL", "", "[USERSETTINGS]", "MI1028Path=C:\\old"]);
		try
		{
			var ini = new IniFile(path);
			// The lower-case section name still lands in USERSETTINGS, replacing the old path.
			ini.IniWriteValue("usersettings", "MI1028Path", "D:\\new");
			ini.IniWriteValue("PROGRAMSETTINGS", "OptionalParameters", "Encrypt=True");
			// GLOBAL is not in the file, so the write has to add the section; the key holds a
			// space.
			ini.IniWriteValue("GLOBAL", "1099 NEC", "600");

			var reread = new IniFile(path);
			// Read with different case, and found though the file has spaces around the equals
			// sign.
			Assert.Equal("db01\\SQL", reread.IniReadValue("ProgramSettings", "sqlservername"));
			Assert.Equal("Encrypt=True", reread.IniReadValue("PROGRAMSETTINGS", "OptionalParameters"));
			Assert.Equal("D:\\new", reread.IniReadValue("USERSETTINGS", "MI1028Path"));
			Assert.Equal("600", reread.IniReadValue("GLOBAL", "1099 NEC"));
			// Callers read a missing key as empty text, never null.
			Assert.Equal(string.Empty, reread.IniReadValue("PROGRAMSETTINGS", "BaseConnectionString"));
			// The original first line stays first, so writes don't prepend anything.
			Assert.Equal("[PROGRAMSETTINGS]", File.ReadLines(path).First());
		}
		finally
		{
			File.Delete(path);
		}
	}

	[Fact]
	public void Read_MissingFile_IsEmpty()
	{
		var ini = new IniFile(Path.Combine(Path.GetTempPath(), $"missing-{Guid.NewGuid():N}.ini"));

		Assert.Equal(string.Empty, ini.IniReadValue("PROGRAMSETTINGS", "SQLServerName"));
	}
}
