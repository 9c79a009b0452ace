using Galteza.Data.Extensions;

namespace WelraBex.Common;

/// <summary>
/// Extension-call spellings the general ledger and fixed asset screens use for helpers written
/// elsewhere as statics or under a longer name; each hands on to the one written.
/// </summary>
public static class GeneralLedgerExtensions
{
    /// <summary>The last day of the date's month (see <see cref="Galteza.Data.Extensions"/> LastDayOfMonth).</summary>
    public static DateTime LastDay(this DateTime date) => date.LastDayOfMonth();

    /// <summary>Checks an effective date against the fiscal year and the last reconciliation.</summary>
    public static StaticCode.DateCheckResult ValidateEffDate(this DateTime effDate) => StaticCode.ValidateEffDate(effDate);

    /// <summary>A code may hold no quote characters.</summary>
    public static bool IsValidCode(this string code) => Validators.IsValidCode(code);
}
