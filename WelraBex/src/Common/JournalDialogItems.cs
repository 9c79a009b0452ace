/*
 * Data types for journal dialogs: a journal merge choice, and a selectable journal date read from
 * query rows.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using WahooORM;

namespace WelraBex.Common;

public class MergeJournal
{
    public int JrnlNbr { get; set; }
    public bool ShowJrnlNbr { get; set; }
    public string? JrnlDescription { get; set; }
}

public partial class JournalDates : WahooRecord
{
    public DateTime JournalDate { get; set; }
    [ObservableProperty] bool _isSelected;
}
