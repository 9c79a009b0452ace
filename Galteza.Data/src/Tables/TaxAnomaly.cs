namespace Galteza.Data.Tables;

/// <summary>
/// One finding of the W-2 checks: what is wrong, the amount on the W-2 and the amount expected.
/// </summary>
public class TaxAnomaly
{
    public TaxAnomaly(string message, decimal actual, decimal? expected)
    {
        Message = message;
        Actual = actual;
        Expected = expected;
    }

    public string Message { get; }
    public decimal Actual { get; }
    public decimal? Expected { get; }

    public override string ToString() => $"{Message} ({Actual:N2} / {Expected:N2})";
}
