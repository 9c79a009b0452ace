using System.Text;
using Galteza.Data.Extensions;

namespace WelraBex.Common;

/// <summary>
/// File Control Record <see cref="https://en.wikipedia.org/wiki/Automated_Clearing_House#Container_.2F_envelope_structure_.28file_control.29"/>
/// </summary>
public sealed class FileControl {
    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="FileControl"/> class.
    /// </summary>
    /// <param name="file"></param>
    public FileControl(AchFile file) {
        // Counts are read from the file when ToString runs, not at construction.
        _file = file;
    }

    #endregion Constructors

    #region Public Methods

    /// <summary>
    /// Build the file control record.
    /// </summary>
    /// <returns></returns>
    public override string ToString() {
        // The batch count is the collection's size, matching the numbers Generate assigns from 1.
        var batchCount = _file.Batches.Count.ToString().TrimAndPadLeft(6, '0');                // The number of batches
        // The block count: the file's records (file header, batch headers, entries, batch controls
        // and this record) in blocks of 10, so one batch of 3 entries (7 records) gives 1.
        var numberOfRecords = ((AchFile.GetNumberOfLines(_file) + 9) / 10).ToString().TrimAndPadLeft(6, '0'); 
        var sb              = new StringBuilder(AchFile.CharactersPerLine); 
        // The three totals are built here from the batches, since a FileControl is made anew each
        // time AchFile.Control is read and nothing could set them beforehand.
        SumEntryAddendaCounter       = _file.Batches.Sum(b => b.Control.EntryAddendaCountValue).ToString().TrimAndPadLeft(8, '0');
        TotalDebitEntryDollarAmount  = _file.Batches.Sum(b => b.Control.TotalDebitEntryDollarAmount).ToString().TrimAndPadLeft(12, '0');
        TotalCreditEntryDollarAmount = _file.Batches.Sum(b => b.Control.TotalCreditEntryDollarAmount).ToString().TrimAndPadLeft(12, '0');
        // The entry hash keeps its 10 low-order digits.
        var entryHash = (_file.Batches.Sum(b => b.Control.EntryHashValue) % 10_000_000_000L).ToString().TrimAndPadLeft(10, '0');
        sb.Append(RecordTypeCode);                     // 1 character, code identifier, REQUIRED
        sb.Append(batchCount);                         // 6 characters, batch count
        sb.Append(numberOfRecords); // 6 characters, block count
        sb.Append(SumEntryAddendaCounter);             // 8 characters, zero-filled, entry and addenda count for all batches
        sb.Append(entryHash);                          // 10 characters, zero-filled, sum of the batches' entry hashes
        sb.Append(TotalDebitEntryDollarAmount);        // 12 characters, zero-filled, total dollar debits, (sum of entries with transaction code of 27, 28, 37 or 38)
        sb.Append(TotalCreditEntryDollarAmount);       // 12 characters, zero-filled, total dollar credits, (sum of entries with transaction code of 22, 23, 32 or 33)
        // 39 trailing spaces (reserved) close the 94-character record.
        sb.Append(Reserved);
        sb.AppendLine();
        return sb.ToString();
    }

    #region Internal Properties

    /// <summary>
    /// The sum of all Entry Addenda Counters in all Batch Control Records comprising the file <see cref="https://en.wikipedia.org/wiki/Automated_Clearing_House#Container_.2F_envelope_structure_.28file_control.29"/>
    /// </summary>
    internal string SumEntryAddendaCounter { get; set; } =
        TrimAndPad.TrimAndPadRight(string.Empty, 8);

    /// <summary>
    /// Gets or sets the 12 characters built at the time that ToString() is called
    /// </summary>
    internal string TotalCreditEntryDollarAmount { get; set; } =
        TrimAndPad.TrimAndPadRight(string.Empty, 12);

    /// <summary>
    /// Gets or sets the 12 characters built at the time that ToString() is called
    /// </summary>
    internal string TotalDebitEntryDollarAmount { get; set; } =
        TrimAndPad.TrimAndPadRight(string.Empty, 12);

    /// <summary>
    /// 6 characters of space used to align the segments of the data
    /// </summary>
    internal string Space6 { get; set; } =
        TrimAndPad.TrimAndPadRight(string.Empty, 6);

    /// <summary>
    /// The 39 reserved characters at the end of the record
    /// </summary>
    internal string Reserved { get; } =
        TrimAndPad.TrimAndPadRight(string.Empty, 39);

    readonly int RecordTypeCode = 9;
    #endregion Internal Properties

    #endregion Public Methods

    private readonly AchFile _file;
}
