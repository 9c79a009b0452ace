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
        // This counts the file header, batch headers, entries, batch controls and this record, but
        // not filler rows, so one batch of 3 entries gives 7.
        var numberOfRecords = AchFile.GetNumberOfLines(_file).ToString().TrimAndPadLeft(6, '0'); 
        var sb              = new StringBuilder(AchFile.CharactersPerLine); 
        sb.Append(RecordTypeCode);                     // 1 character, code identifier, REQUIRED
        sb.Append(batchCount);                         // 6 characters, batch count
        sb.Append(numberOfRecords); // 6 characters, number of records
        // These three fields are written as set, and left at their defaults they are blanks of 8,
        // 12 and 12 spaces.
        sb.Append(SumEntryAddendaCounter);             // 8 characters, zero-filled, entry and addenda count for all batches
        sb.Append(TotalCreditEntryDollarAmount);       // 12 characters, zero-filled, total dollar credits, (sum of entries with transaction code of 24)
        sb.Append(TotalDebitEntryDollarAmount);        // 12 characters, zero-filled, total dollar debits, (sum of entries with transaction code of 22 or 27)
        // Six trailing spaces close the record.
        sb.Append(Space6);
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
    /// Gets or sets the 12 spaces byte built at the time that ToString() is called
    /// </summary>
    internal string TotalCreditEntryDollarAmount { get; set; } =
        TrimAndPad.TrimAndPadRight(string.Empty, 12);

    /// <summary>
    /// Gets or sets the 12 spaces byte built at the time that ToString() is called
    /// </summary>
    internal string TotalDebitEntryDollarAmount { get; set; } =
        TrimAndPad.TrimAndPadRight(string.Empty, 12);

    /// <summary>
    /// 6 characters of space used to align the segments of the data
    /// </summary>
    internal string Space6 { get; set; } =
        TrimAndPad.TrimAndPadRight(string.Empty, 6);

    readonly int RecordTypeCode = 9;
    #endregion Internal Properties

    #endregion Public Methods

    private readonly AchFile _file;
}
