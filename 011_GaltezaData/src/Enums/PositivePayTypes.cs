namespace Galteza.Data.Enums
{
    /// <summary>
    /// Zero means no positive pay file format is chosen.
    /// </summary>
    public enum PositivePayTypes
    {
        None = 0,
        Huntington = 1,
        PNC = 2,
        MiCash = 3,
        Chase = 4,
        CentralSavings = 5
    }
}
