using System.Text;
using Galteza.Data.Extensions;

namespace WelraBex.Common;

/// <summary>
/// Contains both the Batch Header Record and Batch Control Record <see cref="https://en.wikipedia.org/wiki/Automated_Clearing_House#Batch_header.2Fcontrol"/>
/// </summary>
public sealed partial class BatchControl
{
    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="BatchControl"/> class
    /// </summary>
    /// <param name="batch"></param>
    public BatchControl(Batch batch)
    {
        // The control keeps a reference to the batch, and every total below is recomputed from its
        // entries each time it is read.
        _batch = batch;
    }

    #endregion Constructors

    #region Public Properties

    public int TotalDebitEntryDollarAmount
    {
        get
        {
            // Every debit entry (checking or savings, transaction codes ending in 7 or 8) counts
            // toward the debit total; Sum returns 0 when there are none and throws on Int32
            // overflow.
            return _batch.Entries
                          .Where(x => x.IsDebit)
                          .Sum(x => x.AmountValue);
        }
    }

    public int TotalCreditEntryDollarAmount
    {
        get
        {
            // Every credit entry (checking or savings, transaction codes ending in 2 or 3) counts
            // toward the credit total, with the same behaviour when there are none or on overflow.
            return _batch.Entries
                          .Where(x => !x.IsDebit)
                          .Sum(x => x.AmountValue);
        }
    }

    #endregion Public Properties

    #region Public Methods

    /// <summary>
    /// Output the batch control record as a string
    /// </summary>
    /// <returns></returns>
    public override string ToString()
    {
        StringBuilder sb     = new StringBuilder(94);
        sb.Append(RecordTypeCode);
        sb.Append((int)ServiceClass); //service class code. 200 = ach contains both debits and credits
        sb.Append(EntryAddendaCount.ToString().TrimAndPadLeft(6, '0')); //6 characters, entry and addenda record count
        sb.Append(EntryHash); //entry hash value 10 characters
        sb.Append(TotalDebitEntryDollarAmount.ToString().TrimAndPadLeft(12, '0')); //12 characters, left padded 0, total debit entry dollar amount (you can determine by summing the amounts of entry detail records containing debit transactions)
        sb.Append(TotalCreditEntryDollarAmount.ToString().TrimAndPadLeft(12, '0')); //12 characters, left padded 0, total credit entry dollar amount (you can determine by summing the amounts of entry detail records containing credit transactions)
        sb.Append(_batch.Header.CompanyId); //10 characters, company identification
        sb.Append(MessageAuthenticationCode); //19 characters, message authentication code, not used
        sb.Append(Space6); //6 characters, reserved for future use
        sb.Append(OdfiIdentification); //8 characters, originating dfi id
        // AchFile.Generate sets BatchNumber before the batch is written, so the batch header and
        // control share it.
        sb.Append(_batch.Header.BatchNumber.ToString().TrimAndPadLeft(7, '0')); //7 characters, batch number 0000001
        sb.AppendLine();
        return sb.ToString();

    }

    #endregion Public Methods

    #region Internal Properties

    internal string MessageAuthenticationCode { get; set; } = TrimAndPad.TrimAndPadRight(string.Empty, 19);

    internal string Space6 { get; set; } = TrimAndPad.TrimAndPadRight(string.Empty, 6);

    #endregion Internal Properties

    #region Private Properties

    /// <summary>
    /// Gets the number of entry and addenda records (this builder writes no addenda)
    /// </summary>
    private int EntryAddendaCount => _batch.Entries.Count;

    /// <summary>
    /// the sum of the 8-digit receiving DFI identifications (the routing numbers without their check digit), allows the odfi can perform another check on data accuracy
    /// </summary>
    private string EntryHash
    {
        get
        {
            var hash = 0L;
            foreach (var entry in _batch.Entries)
            {
                // The first 8 digits of each routing number are added, and a value that cannot
                // convert throws and stops the record.
                hash += Convert.ToInt64(entry.ReceivingDfiIdentification.SafeSubstring(0, 8));
            }

            // Only the 10 low-order digits are kept, zero-filled.
            return (hash % 10_000_000_000L).ToString().TrimAndPadLeft(10, '0');
        }
    }


    #endregion Private Properties

    #region Fields

    // Record Data

    /// <summary>
    /// Gets the record type codes, REQUIRED
    /// </summary>
    readonly int RecordTypeCode = 8;

    // The originating bank's routing number the caller sets on the batch header, cut or
    // space-padded to its 8 characters.
    string OdfiIdentification => TrimAndPad.TrimAndPadRight(_batch.Header.OriginatingDfiIdentification, 8);

    private readonly Batch _batch;

    #endregion Fields
}
