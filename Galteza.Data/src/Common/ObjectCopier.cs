using System.Reflection;
using WahooORM;

namespace Galteza.Data.Common;

/// <summary>
/// Copies one record's values onto another, e.g. to build a new transaction from an existing one.
/// </summary>
public static class ObjectCopier
{
    /// <summary>
    /// Copies every public property the source can read and the destination can write under the
    /// same name and a compatible type, the key included (callers restore or reset it). The
    /// destination's own WahooRecord tracking (status, original values) is left as it is, so a
    /// row made with NewRow stays a new row.
    /// </summary>
    public static void CopyObject(object source, object destination)
    {
        ArgumentNullException.ThrowIfNull(source);
        ArgumentNullException.ThrowIfNull(destination);

        var destinationType = destination.GetType();
        foreach (var sourceProperty in source.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
        {
            if (!sourceProperty.CanRead || sourceProperty.GetIndexParameters().Length > 0 ||
                sourceProperty.DeclaringType == typeof(WahooRecord))
            {
                continue;
            }

            var destinationProperty = destinationType.GetProperty(sourceProperty.Name, BindingFlags.Public | BindingFlags.Instance);
            if (destinationProperty is not { CanWrite: true } || destinationProperty.SetMethod?.IsPublic != true ||
                destinationProperty.GetIndexParameters().Length > 0 ||
                !destinationProperty.PropertyType.IsAssignableFrom(sourceProperty.PropertyType))
            {
                continue;
            }

            destinationProperty.SetValue(destination, sourceProperty.GetValue(source));
        }
    }
}
