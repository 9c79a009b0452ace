namespace IntelliReports.Helpers;

public static class ObjectExtensions
{
    /// <summary>
    /// The run-time type of a value read from the database; null for a null value, so a type
    /// check on a missing value is simply false.
    /// </summary>
    public static Type? GetRealType(this object? value)
    {
        return value?.GetType();
    }
}
