// Stand-in for Stimulsoft.Report.Events: report and component events hold a script text the
// engine runs at that point. The stand-in engine keeps the text with the report.
namespace Stimulsoft.Report.Events;

public abstract class StiEvent
{
    public string Script { get; set; } = string.Empty;
}

public class StiBeginRenderEvent : StiEvent
{
}

public class StiEndRenderEvent : StiEvent
{
}

public class StiDoubleClickEvent : StiEvent
{
}
