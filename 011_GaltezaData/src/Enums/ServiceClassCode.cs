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
        AutomatedAccountingAdvices = 280
    }
}
