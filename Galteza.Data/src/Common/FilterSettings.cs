namespace Galteza.Data.Common;

/// <summary>
/// Which accounts an account picker accepts: by type letter (ValidAccountTypes "RELAXF" = any of
/// R, E, L, A, X, F), by fund (ValidFund, null = every fund) and whether retired accounts are left
/// out. Empty or null type letters accept every type.
/// </summary>
public class FilterSettings
{
    public bool ExcludeRetired { get; set; }

    public string ValidAccountTypes { get; set; }

    public List<string> ValidFund { get; set; }
}
