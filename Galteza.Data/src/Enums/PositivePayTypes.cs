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
        CentralSavings = 5,

        /// <summary>
        /// Names other code uses for the members above; each has the value of the member it means.
        /// </summary>
        PNCBank = PNC,
        MichiganCash = MiCash,
        ChaseBank = Chase,

        /// <summary>
        /// A bank the positive-pay export names that the list above lacks.
        /// </summary>
        Fifth3rd = 6,
    }
}
