/*
 * Models one fixed-width payment entry record, and ToString writes its fields in a fixed order and
 * width. Numeric fields are filled on the left with '0', text fields go through TrimAndPadRight,
 * and the amount is written in hundredths.
 */
using Galteza.Data.Enums;
using Galteza.Data.Extensions;
using System.Text;

namespace WelraBex.Common;

public partial class EntryDetail
{
    public readonly int RecordTypeCode = 6;
    public TransactionCode TransactionCode = TransactionCode.CentralSingleCheckingRegular;
    public string ReceivingDfiIdentification = string.Empty;
    public char CheckDigit;
    public string DfiAccountNumber = string.Empty;
    public string IndividualIdentificationNumber = string.Empty;
    public string IndividualName = string.Empty;
    public string DiscretionaryData = string.Empty;
    public readonly int AddendaRecordIndicator;
    public string TraceNumber = string.Empty;

    public decimal Amount;

    /// <summary>
    /// Builds one fixed-width entry line: 1+2+9+17+10+15+22+2+1+8+7 = 94 characters when the
    /// transaction code prints as two digits.
    /// </summary>
    public override string ToString()
    {
        StringBuilder b = new(94);
        b.Append(RecordTypeCode);
        b.Append((int)TransactionCode);
        b.Append(TrimAndPad.TrimAndPadRight(ReceivingDfiIdentification, 9));
        b.Append(TrimAndPad.TrimAndPadRight(DfiAccountNumber, 17));
        // 12.34 becomes 1234 and then 0000001234.
        b.Append((Amount * 100).ToString("0").TrimAndPadLeft(10, '0'));
        b.Append(TrimAndPad.TrimAndPadRight(IndividualIdentificationNumber, 15));
        b.Append(TrimAndPad.TrimAndPadRight(IndividualName, 22));
        b.Append(TrimAndPad.TrimAndPadRight(DiscretionaryData, 2));
        b.Append(AddendaRecordIndicator.ToString().TrimAndPadLeft(1, '0'));
        // TraceNumber needs at least 8 characters, because the range on the next line throws on
        // anything shorter.
        b.Append(TraceNumber.SafeSubstring(0, 8));
        b.Append(TraceNumber[8..].PadLeft(7, '0'));
        // The line ends with a newline, so the returned string is longer than the 94 record
        // characters.
        b.AppendLine();
        return b.ToString();
    }
}
