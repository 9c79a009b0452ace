/*
 * Keeps process-wide run settings in static mutable properties that any code can set or read;
 * values hold until overwritten, and only ProduceJPG and ShowGroupTree have explicit initializers.
 */
namespace IntelliReports.Helpers
{
    public static class IntelliReportsParameters
    {
        public static int ReportId { get; set; }

        public static bool ImmediatelyRunReport { get; set; }

        public static bool PrintOnly { get; set; }

        public static bool UseSpecialPrint { get; set; }
        
        public static bool PrintInColor { get; set; }

        public static string? PassedParameters { get; set; }

        public static bool ProduceJPG { get; set; } = false;
        
        public static bool ShowGroupTree { get; set; } = false;

    }
}
