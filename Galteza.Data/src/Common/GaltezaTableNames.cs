namespace Galteza.Data.Common;

/// <summary>
/// Table names for SQL the payroll forms build themselves (the mapped record class names).
/// </summary>
public static class GaltezaTableNames
{
    public const string QuarterlyTax = nameof(Tables.QuarterlyTax);
}
