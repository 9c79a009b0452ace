/*
 * Maps row classes to their columns by reflection and converts values between the database and
 * those columns. GetColumns builds a type's list once through BuildColumns and caches it, so
 * IsColumn and Find reuse it. WahooColumn.SetValue passes incoming values through ConvertTo, and
 * SameValue compares through the same conversion. ToParameter shapes values going out, and
 * WahooRecord calls IsColumn on each property change to decide whether the row becomes Modified.
 */
using System.Collections.Concurrent;
using System.Globalization;
using System.Reflection;
using CommunityToolkit.Mvvm.ComponentModel;

namespace WahooORM;

/// <summary>One column property of a row class.</summary>
internal sealed class WahooColumn
{
    public string Name { get; init; }
    public PropertyInfo Property { get; init; }
    public bool IsKey { get; init; }
    public bool IsAutoGen { get; init; }

    public object GetValue(object row) => Property.GetValue(row);

    /// <summary>
    /// The value is converted first, so a long from the portal can land in an int property.
    /// </summary>
    public void SetValue(object row, object value) => Property.SetValue(row, WahooMapper.ConvertTo(value, Property.PropertyType));
}

/// <summary>
/// Finds the column properties of row classes (cached per type) and converts database values to them.
/// A column is a public read/write property of a plain value type, string or byte[] that is not marked
/// [WahooIgnore]/[WahooOrmTable]. Attributes count on the property or, for [ObservableProperty] members,
/// on the backing field (x, _x or m_x).
/// </summary>
internal static class WahooMapper
{
    /// <summary>
    /// GetOrAdd may run BuildColumns more than once for a type under a race, but only one array is
    /// kept per type.
    /// </summary>
    private static readonly ConcurrentDictionary<Type, WahooColumn[]> Columns = new();

    public static WahooColumn[] GetColumns(Type type) => Columns.GetOrAdd(type, BuildColumns);

    /// <summary>
    /// IsColumn matches names case-sensitively; Find ignores case, so "CustId" finds a column named
    /// CustID.
    /// </summary>
    public static bool IsColumn(Type type, string propertyName) =>
        GetColumns(type).Any(c => string.Equals(c.Name, propertyName, StringComparison.Ordinal));

    public static WahooColumn Find(Type type, string name) =>
        GetColumns(type).FirstOrDefault(c => string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase));

    /// <summary>
    /// The attribute is searched through base classes, so a subclass of a mapped record keeps its
    /// table name.
    /// </summary>
    public static string TableNameOf(Type type) =>
        type.GetCustomAttribute<WahooTableAttribute>(true)?.TableName ?? type.Name;

    private static WahooColumn[] BuildColumns(Type type)
    {
        var result = new List<WahooColumn>();
        // a property hidden with 'new' (GLTrans.TransactionId over TransData's) shows up twice: keep the most derived
        var properties = type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
            .GroupBy(p => p.Name)
            .Select(g => g.OrderBy(p => Depth(p.DeclaringType)).Last());
        foreach (var p in properties)
        {
            // Indexers, and properties lacking a public getter or a public setter, are skipped, so
            // a property with a private set is never a column.
            if (p.GetIndexParameters().Length > 0 || !p.CanRead || p.GetSetMethod() is null || p.GetGetMethod() is null)
            {
                continue;
            }

            var declaring = p.DeclaringType;
            if (declaring == typeof(WahooRecord) || declaring == typeof(ObservableWahooRecord) || declaring == typeof(ObservableObject))
            {
                continue;
            }

            if (!IsSimple(p.PropertyType))
            {
                continue;
            }

            // Looked up by name so that attributes placed on an [ObservableProperty] field count
            // for its generated property.
            var field = BackingField(type, p.Name);
            if (Has<WahooIgnoreAttribute>(p, field) || Has<WahooOrmTableAttribute>(p, field))
            {
                continue;
            }

            result.Add(new WahooColumn
            {
                Name = p.Name,
                Property = p,
                IsKey = Has<PrimaryKeyAttribute>(p, field),
                IsAutoGen = Has<AutoGenAttribute>(p, field)
            });
        }

        return result.ToArray();
    }

    private static int Depth(Type t)
    {
        // Counts the type and each of its bases: object gives 1 and a class deriving straight from
        // object gives 2, so a higher number means more derived.
        var depth = 0;
        for (; t is not null; t = t.BaseType)
        {
            depth++;
        }

        return depth;
    }

    private static bool Has<TAttr>(PropertyInfo p, FieldInfo f) where TAttr : Attribute =>
        p.GetCustomAttribute<TAttr>(true) is not null || f?.GetCustomAttribute<TAttr>(true) is not null;

    private static FieldInfo BackingField(Type type, string propertyName)
    {
        // Walks from the type up to, but not including, object, so the first match is the most
        // derived field of that name.
        for (var t = type; t is not null && t != typeof(object); t = t.BaseType)
        {
            foreach (var f in t.GetFields(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
            {
                // Strips a leading m_ or any leading underscores before comparing, so m_Amount and
                // _amount both match property Amount.
                var n = f.Name.StartsWith("m_", StringComparison.Ordinal) ? f.Name[2..] : f.Name.TrimStart('_');
                if (string.Equals(n, propertyName, StringComparison.OrdinalIgnoreCase))
                {
                    return f;
                }
            }
        }

        return null;
    }

    private static bool IsSimple(Type t)
    {
        t = Nullable.GetUnderlyingType(t) ?? t;
        return t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal) || t == typeof(DateTime) ||
               t == typeof(DateTimeOffset) || t == typeof(TimeSpan) || t == typeof(Guid) || t == typeof(byte[]) ||
               t == typeof(DateOnly) || t == typeof(TimeOnly);
    }

    /// <summary>
    /// Converts a value read from the database (any provider: SQL Server types, or the long/double/string
    /// a SQLite portal returns) to the property type. Null goes to the type's default.
    /// </summary>
    public static object ConvertTo(object value, Type target)
    {
        if (value is null || value is DBNull)
        {
            // A non-nullable value type gets its default, such as 0 for int, while int?, string
            // and byte[] get null.
            return target.IsValueType && Nullable.GetUnderlyingType(target) is null ? Activator.CreateInstance(target) : null;
        }

        var t = Nullable.GetUnderlyingType(target) ?? target;
        // A value already of the target type, or of its underlying type for a nullable target, is
        // returned unchanged.
        if (t.IsInstanceOfType(value))
        {
            return value;
        }

        var inv = CultureInfo.InvariantCulture;
        if (t.IsEnum)
        {
            // Strings parse by name ignoring case; numbers go through the enum's underlying type,
            // so a long 3 becomes the member whose value is 3.
            return value is string es
                ? Enum.Parse(t, es, true)
                : Enum.ToObject(t, Convert.ChangeType(value, Enum.GetUnderlyingType(t), inv));
        }

        if (t == typeof(bool))
        {
            // "True" and "false" parse directly; otherwise "1", Y or T in either case count as
            // true and other strings as false. Numbers are true when non-zero, so 2L gives true.
            return value switch
            {
                string s when bool.TryParse(s, out var b) => b,
                string s => s.Trim() is "1" or "Y" or "y" or "T" or "t",
                _ => Convert.ToInt64(value, inv) != 0
            };
        }

        if (t == typeof(Guid))
        {
            // A byte[] is taken as the Guid's raw 16 bytes; anything else is parsed from its text.
            return value is byte[] gb ? new Guid(gb) : Guid.Parse(value.ToString()!);
        }

        if (t == typeof(DateTime))
        {
            return value switch
            {
                string s => DateTime.Parse(s, inv, DateTimeStyles.AllowWhiteSpaces),
                DateTimeOffset dto => dto.DateTime,
                DateOnly d => d.ToDateTime(TimeOnly.MinValue),
                _ => Convert.ToDateTime(value, inv)
            };
        }

        if (t == typeof(DateTimeOffset))
        {
            return value is string s ? DateTimeOffset.Parse(s, inv) : new DateTimeOffset(Convert.ToDateTime(value, inv));
        }

        if (t == typeof(DateOnly))
        {
            return DateOnly.FromDateTime((DateTime)ConvertTo(value, typeof(DateTime)));
        }

        if (t == typeof(TimeSpan))
        {
            // A number is read as ticks, so 10000000 becomes one second.
            return value is string s ? TimeSpan.Parse(s, inv) : TimeSpan.FromTicks(Convert.ToInt64(value, inv));
        }

        if (t == typeof(TimeOnly))
        {
            return value is string s ? TimeOnly.Parse(s, inv) : TimeOnly.FromTimeSpan((TimeSpan)ConvertTo(value, typeof(TimeSpan)));
        }

        if (t == typeof(string))
        {
            // A DateTime is written in a fixed invariant pattern that drops trailing zero
            // fractions. Other formattable values use the invariant culture, so 1.5 becomes "1.5"
            // whatever the thread culture is.
            return value switch
            {
                DateTime d => d.ToString("yyyy-MM-dd HH:mm:ss.FFFFFFF", inv),
                IFormattable f => f.ToString(null, inv),
                _ => value.ToString()
            };
        }

        if (t == typeof(byte[]))
        {
            return value is string bs ? System.Text.Encoding.UTF8.GetBytes(bs) : value;
        }

        if (t == typeof(char))
        {
            return value is string cs && cs.Length > 0 ? cs[0] : Convert.ToChar(value, inv);
        }

        // The remaining types, mostly numerics, go through Convert.ChangeType with the invariant
        // culture, so a double 2.0 into an int gives 2.
        return Convert.ChangeType(value, t, inv);
    }

    /// <summary>The value as it goes to the database as a parameter (enums as their number).</summary>
    public static object ToParameter(object value) => value switch
    {
        null => null,
        Enum e => Convert.ChangeType(e, Enum.GetUnderlyingType(e.GetType()), CultureInfo.InvariantCulture),
        DateOnly d => d.ToDateTime(TimeOnly.MinValue),
        TimeOnly t => t.ToTimeSpan(),
        _ => value
    };

    /// <summary>Equality of a current property value and an original database value.</summary>
    public static bool SameValue(object current, object original, Type propertyType)
    {
        object orig;
        try
        {
            // An original value that can't be converted to the property type counts as different
            // instead of throwing.
            orig = ConvertTo(original, propertyType);
        }
        catch
        {
            return false;
        }

        if (current is byte[] a && orig is byte[] b)
        {
            // Arrays are compared by content, since Equals would compare only references.
            return a.AsSpan().SequenceEqual(b);
        }

        return Equals(current, orig);
    }
}
