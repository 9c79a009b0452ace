namespace Galteza.Data.Enums
{
    /// <summary>
    /// Numeric values are the stored codes, so existing members must keep their numbers.
    /// </summary>
    public enum EthnicityEnum
    {
        Declined = 0, 
        White = 1,
        Black = 2,
        Asian = 3,
        PacificIslander = 4,
        AmericanIndian = 5,
        Hispanic = 6,
        Mixed = 7,

        /// <summary>
        /// Names other code uses for the members above; each has the value of the member it means.
        /// </summary>
        IndigenousNative = AmericanIndian,
        NativeHawaiianPacificIslander = PacificIslander,
        TwoOrMoreRaces = Mixed,
    }
}
