namespace Galteza.Data.Common;

/// <summary>
/// Access levels of a signed-in user, lowest first, so levels compare with &gt;=.
/// </summary>
public enum GaltezaUserAccessLevel
{
    User = 0,
    Administrator = 1,
}

/// <summary>
/// The product names shown in generated mail and documents.
/// </summary>
public sealed class ProductBranding
{
    public string ApplicationNameShort { get; init; } = GaltezaConstants.GaltezaProductFamily;
}
