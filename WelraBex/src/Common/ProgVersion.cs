namespace WelraBex.Common;

/// <summary>
/// One Version.xml row; GaltezaVersion names the version's manifest folder.
/// </summary>
public class ProgVersion
{
	public int GaltezaDb { get; set; }
	public int UtilDb { get; set; }
	public string GaltezaVersion { get; set; } = string.Empty;
}
