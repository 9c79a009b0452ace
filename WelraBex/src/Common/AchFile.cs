using System.Linq;
using Galteza.Data;
using System.Text;
using Galteza.Data.Extensions;

namespace WelraBex.Common;

/// <summary>
/// Provides functionality for generating a valid NACHA ACH file
/// </summary>
public sealed class AchFile {
    #region Constructors

    /// <summary>
    /// A new file has an empty header and no batches, and it still writes a header and a control
    /// record.
    /// </summary>
    public AchFile() {
        Header  = new();
        Batches = new List<Batch>();
    }

    #endregion Constructors

    #region Public Properties

    /// <summary>
    /// Gets or sets the file header <see cref="FileHeader"/>
    /// </summary>
    public FileHeader Header { get; set; }

    /// <summary>
    /// Gets or sets the file batches <see cref="Batches"/>
    /// </summary>
    public ICollection<Batch> Batches { get; set; }

    /// <summary>
    /// Gets the file control <see cref="FileControl"/>
    /// </summary>
    public FileControl Control => new(this);

    /// <summary>
    /// When true, fill lines with 9's to complete the 10-row required block for the last ach. Default true.
    /// </summary>
    public bool FillAchBlock { get; set; } = true;
    #endregion Public Properties

    #region Public Methods

    /// <summary>
    /// Build the ACH file
    /// </summary>
    /// <returns></returns>
    public string Generate() {
        var sb                        = new StringBuilder();

        sb.Append(Header);

        for (var i = 1; i <= Batches.Count; i++) {
            var batch = Batches.ElementAt(i - 1);
            // Batch numbers come from enumeration position starting at 1, replacing any value
            // already set, and are assigned before the batch writes its records.
            batch.Header.BatchNumber     = i;

            sb.Append(batch);
        }

        // Final Control record
        sb.Append(Control);

        // Manually do not include the filler (last carriage return)
        if (FillAchBlock == false) return sb.ToString();

        // Insert filler records after the Control record - to complete the required line block
        var numberOfFillerLines = (10 - GetNumberOfLines(this) % 10) % 10;
        var filler              = GetFillerRecord(); // record with all 9's
        // Runs once per missing row: a file of 13 lines gets (10 - 3) % 10 = 7 filler rows, and a
        // file of 20 lines gets 0.
        foreach (var _ in Enumerable.Range(1, numberOfFillerLines)) {
            sb.AppendLine(filler);
        }

        return sb.ToString();
    }

    /// <summary>
    /// Get's the total number of lines in the file
    /// </summary>
    /// <param name="file"></param>
    /// <returns></returns>
    public static int GetNumberOfLines(AchFile file) {
        // Starts at 1 for the file header; filler rows are not counted.
        var lines = 1;
        foreach (var batch in file.Batches) {
            lines += 2; //Batch Header and Batch Control
            lines += batch.Entries.Count;
        }
        lines++; //File Control
        return lines;
    }

    /// <summary>
    /// The filler / padding records
    /// </summary>
    /// <returns></returns>
    public static string GetFillerRecord() {
        return new string('9', CharactersPerLine);
    }

    #endregion Public Methods
    /// <summary>
    /// The fixed record width, shared by the filler rows and the file control record.
    /// </summary>
    internal const int CharactersPerLine = 94;
}
