namespace WelraBex.Common;

/// <summary>
/// Wrapper providing <see cref="ToString"/> override
/// to better format ComboBox display and selection output.
/// </summary>
public class JournalRecord
{
    public int JrnlNbr { get; set; }
    public string? DisplayJournalNbr { get; set; }

    public string? JrnlDescription { get; set; }

    public bool IsNextJournal { get; set; }

    public DateTime? EffDate { get; set; }

    /// <summary>
    /// The ComboBox shows DisplayJournalNbr when it is set and otherwise the number, e.g. 42
    /// displays as "42".
    /// </summary>
    public override string ToString() => DisplayJournalNbr ?? JrnlNbr.ToString();
}
