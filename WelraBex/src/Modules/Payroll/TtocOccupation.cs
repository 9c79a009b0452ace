namespace WelraBex.Modules.Payroll;

public class TtocOccupation
{
    public int TtocCode { get; set; } // The numerical code
    public string? TtocTitle { get; set; } // The main occupation title
    public string? TtocDescription { get; set; } // Detailed description
    public string? TtocExamples { get; set; } // Examples or included occupations
    public string? RelatedSocCode { get; set; } // Related SOC code
    public string? Category { get; set; } // High level category

    // Helper for display (e.g., "111")
    public string FormattedTtoc => TtocCode.ToString("000");
    public string DisplayName => $"{FormattedTtoc} - {TtocTitle}";
}
