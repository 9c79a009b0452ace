namespace WelraBex.Common;

/// <summary>
/// One IP address on the settings window's whitelist.
/// </summary>
public class WhitelistEntry
{
    public string IpAddress { get; init; } = string.Empty;

    public override string ToString() => IpAddress;
}
