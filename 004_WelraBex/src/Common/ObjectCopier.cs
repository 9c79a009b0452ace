using System.Reflection;

namespace WelraBex.Common;

/// <summary>
/// Copies one record's values onto another of the same type, so a new transaction can start as
/// a copy of an existing one (reversals, voids, deposits).
/// </summary>
public static class ObjectCopier
{
    /// <summary>
    /// Copies every public property that can be read and written (indexers excepted) from source
    /// to destination. Callers then reset what must differ (ids, record state).
    /// </summary>
    public static void CopyObject<T>(T source, T destination)
    {
        if (source is null || destination is null)
            return;

        foreach (PropertyInfo property in source.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
        {
            if (!property.CanRead || !property.CanWrite || property.GetIndexParameters().Length > 0 ||
                property.SetMethod is not { IsPublic: true })
                continue;

            property.SetValue(destination, property.GetValue(source));
        }
    }
}
