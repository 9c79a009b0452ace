using Galteza.Data.Enums;
using Galteza.Data.Extensions;

namespace WelraBex.Common;

/// <summary>
/// Service class codes of the batch header and batch control records: 200 for a batch with
/// both debits and credits, 220 for credits only, 225 for debits only.
/// </summary>
public enum ServiceClassCode
{
    MixedCreditsDebits = 200,
    CreditsOnly = 220,
    DebitsOnly = 225
}

/// <summary>
/// The three-letter standard entry class code of a batch (WEB, CCD, PPD, ...). Callers set it
/// from its code text ("CCD"); written into the batch header as that code.
/// </summary>
public sealed class StandardEntryClassCode
{
    public static readonly StandardEntryClassCode Internet = new("WEB");
    public static readonly StandardEntryClassCode CorporateCreditDebit = new("CCD");
    public static readonly StandardEntryClassCode PrearrangedPaymentDeposit = new("PPD");

    private readonly string _code;

    private StandardEntryClassCode(string code) => _code = code;

    public static implicit operator StandardEntryClassCode(string code) =>
        new(TrimAndPad.TrimAndPadRight(code?.Trim().ToUpperInvariant(), 3));

    public override string ToString() => _code;
}

/// <summary>
/// Fixed field values of the ACH records.
/// </summary>
internal static class Constants
{
    /// <summary>Eight zeros: the originating DFI field of the batch header.</summary>
    public const string ZeroString = "00000000";

    /// <summary>Three spaces: the settlement date, filled in by the ODFI.</summary>
    public const string SpaceString = "   ";

    /// <summary>Originator status code 1 (any ODFI other than a federal government agency).</summary>
    public const string PrimaryString = "1";
}

/// <summary>
/// The extension form of <see cref="TrimAndPad.TrimAndPadRight"/> the record builders call.
/// </summary>
public static class TrimAndPadExtensions
{
    public static string TrimAndPadRight(this string? original, int length) => TrimAndPad.TrimAndPadRight(original, length);
}

/// <summary>
/// The names the callers give the batch header's fields.
/// </summary>
public partial class BatchHeader
{
    public ServiceClassCode ServiceClass
    {
        get => ServiceClassCode;
        set => ServiceClassCode = value;
    }

    public string CompanyDiscreationaryData
    {
        get => CompanyDiscretionaryData;
        set => CompanyDiscretionaryData = value ?? string.Empty;
    }

    public string EntryDescription
    {
        get => CompanyEntryDescription;
        set => CompanyEntryDescription = value ?? string.Empty;
    }

    public StandardEntryClassCode StandardEntryClassCode
    {
        get => StandardEntryClass;
        set => StandardEntryClass = value;
    }

    /// <summary>
    /// The routing number (8 digits) of the originating bank, written in the batch control.
    /// </summary>
    public string OriginatingDfiIdentification { get; set; } = string.Empty;
}

public sealed partial class BatchControl
{
    /// <summary>
    /// 220 when every entry is a credit, 225 when every entry is a debit, otherwise 200.
    /// </summary>
    public ServiceClassCode ServiceClass
    {
        get
        {
            if (_batch.Entries.Count > 0 && _batch.Entries.All(e => !e.IsDebit))
                return ServiceClassCode.CreditsOnly;
            if (_batch.Entries.Count > 0 && _batch.Entries.All(e => e.IsDebit))
                return ServiceClassCode.DebitsOnly;
            return ServiceClassCode.MixedCreditsDebits;
        }
    }

    /// <summary>
    /// The batch's entry hash as a number, for the file control's total.
    /// </summary>
    internal long EntryHashValue => _batch.Entries.Sum(e => Convert.ToInt64(e.ReceivingDfiIdentification.SafeSubstring(0, 8)));

    internal int EntryAddendaCountValue => EntryAddendaCount;

}

public partial class EntryDetail
{
    /// <summary>
    /// The amount in whole cents, as written in the record.
    /// </summary>
    public int AmountValue => (int)decimal.Round(Amount * 100, 0);

    /// <summary>
    /// Debit transaction codes end in 7 (debit) or 8 (debit prenote); credits in 2 or 3.
    /// </summary>
    public bool IsDebit => (int)TransactionCode % 10 is 7 or 8;
}
