using WahooORM;

namespace Galteza.Data.Tables;

// Members the screens read under their own names; none is a stored column.

public partial class VendFile
{
    /// <summary>
    /// The vendor code (VndCode).
    /// </summary>
    [WahooIgnore]
    public string Code
    {
        get => VndCode;
        set => VndCode = value;
    }
}

public partial class Post
{
    /// <summary>
    /// The fund of the posting: its first account segment.
    /// </summary>
    [WahooIgnore]
    public string Fund => Acct1;

    /// <summary>
    /// Debits are stored as positive amounts, credits as negative; these give each side as a
    /// positive amount (0 for the other side or no amount).
    /// </summary>
    [WahooIgnore]
    public decimal DebitAmount => Amount is > 0 ? Amount.Value : 0m;

    [WahooIgnore]
    public decimal CreditAmount => Amount is < 0 ? -Amount.Value : 0m;
}

public partial class Irs1099
{
    /// <summary>
    /// The form the amounts belong to, by FormType: "MISC", "NEC" or "OID"; null when no form type
    /// is set.
    /// </summary>
    [WahooIgnore]
    public string AmountBox => FormType switch
    {
        (int)Enums.Irs1099Type.MISC => "MISC",
        (int)Enums.Irs1099Type.NEC => "NEC",
        (int)Enums.Irs1099Type.OID => "OID",
        _ => null
    };
}
