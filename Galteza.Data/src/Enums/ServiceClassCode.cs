namespace Galteza.Data.Enums
{
    /// <summary>
    /// Members carry the three-digit ACH service class codes, so they must not be renumbered.
    /// </summary>
    public enum ServiceClassCode
    {
        MixedDebitsAndCredits = 200,
        CreditsOnly = 220,
        DebitsOnly = 225,
        AutomatedAccountingAdvices = 280,

        /// <summary>
        /// Names other code uses for the members above; each has the value of the member it means.
        /// </summary>
        MixedCreditsDebits = MixedDebitsAndCredits,
    }
}
