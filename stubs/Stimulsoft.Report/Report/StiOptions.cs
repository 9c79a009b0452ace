// Stand-in for Stimulsoft.Report.StiOptions: engine-wide settings and events.
namespace Stimulsoft.Report;

public static class StiOptions
{
    public static class Engine
    {
        public static class GlobalEvents
        {
            /// <summary>Raised before any report is printed (the stand-in viewer does not print).</summary>
#pragma warning disable CS0067
            public static event EventHandler? ReportPrinting;
#pragma warning restore CS0067
        }
    }

    public static class Dictionary
    {
        /// <summary>Whether registered data keeps each column's AllowDBNull setting.</summary>
        public static bool UseAllowDBNullProperty { get; set; }
    }
}
