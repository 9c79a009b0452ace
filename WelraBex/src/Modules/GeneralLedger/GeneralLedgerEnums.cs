namespace WelraBex.Modules.GeneralLedger;

/// <summary>
/// Account-level numbers the spreads work on.
/// </summary>
public static class Fms
{
    /// <summary>
    /// The account segment a cost is spread over: region is segment 5, district 6, project 7.
    /// </summary>
    public enum AcctLevelEnum
    {
        region = 5,
        district = 6,
        project = 7
    }
}

/// <summary>
/// The main tabs of the municipal financials editor, in their order on the window.
/// </summary>
public enum FdDataTabIndex
{
    Budget = 0,
    Adjustments = 1,
    BalanceSheet = 2
}

/// <summary>
/// Source-of-entry codes the deposit screen compares by name (nameof gives the stored SOE text).
/// </summary>
public enum SoeSoe
{
    /// <summary>Cash receipts journal.</summary>
    CRJ,
    /// <summary>Receivable payments.</summary>
    ARP
}

/// <summary>
/// Window states a maintenance screen sets by name (its State text).
/// </summary>
public static class DatabaseAction
{
    public const string Search = "Search";
}
