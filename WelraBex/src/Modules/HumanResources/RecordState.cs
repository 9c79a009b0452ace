namespace WelraBex.Modules.HumanResources;

/// <summary>
/// The states of a 1095 record in ACA corrections (Form1095Record.RecordState, shown by its
/// Status): 0 as loaded, 1 rejected with an error, 2 corrected, 3 removed.
/// </summary>
public static class RecordState
{
    public const byte Unmodified = 0;
    public const byte InitialError = 1;
    public const byte Modified = 2;
    public const byte Deleted = 3;
}
