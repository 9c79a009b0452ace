// Stand-in for Stimulsoft.Report.StiExpression: a text value held by the report.
namespace Stimulsoft.Report;

public class StiExpression
{
    public StiExpression()
    {
    }

    public StiExpression(string? value)
    {
        Value = value ?? string.Empty;
    }

    public virtual string Value { get; set; } = string.Empty;

    public static explicit operator string(StiExpression? expression) => expression?.Value ?? string.Empty;

    public override string ToString() => Value;
}
