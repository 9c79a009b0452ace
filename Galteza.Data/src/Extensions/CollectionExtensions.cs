/*
 * Sequence helpers: wrapping a sequence in an ObservableCollection, detecting duplicates, and
 * filling new objects from DataTable rows by matching column names to property names.
 */
using System.Collections.ObjectModel;
using System.Data;
using System.Reflection;

namespace Galteza.Data.Extensions;

public static class CollectionExtensions
{
    public static ObservableCollection<T> ToObservableCollection<T>(this IEnumerable<T> coll) => new(coll);
    
    /// <summary>
    /// All stops at the first element that HashSet.Add rejects, so enumeration ends at the first
    /// duplicate. An empty sequence returns false, and a null comparer means default equality.
    /// </summary>
    public static bool HasDuplicates<T>(this IEnumerable<T> coll, IEqualityComparer<T>? comparer = null)
    {
        var hashSet = new HashSet<T>(comparer);
        return !coll.All(hashSet.Add);
    }

    /// <summary>
    /// Rows are read lazily as the result is enumerated. Columns with no same-named public property
    /// are ignored, a DBNull value leaves the property at its default, and SetValue throws when the
    /// column value's type does not fit the property.
    /// </summary>
    public static IEnumerable<T> EnumerateRows<T>(DataTable tbl) where T : new()
    {
        var tType = typeof(T);

        // map columns to properties beforehand
        var columnMapping = new List<(DataColumn Column, PropertyInfo Property)>(tbl.Columns.Count);

        foreach (DataColumn col in tbl.Columns) {
            var prop = tType.GetProperty(col.ColumnName);
            if (prop != null) {
                columnMapping.Add((col, prop));
            }
        }
            
        foreach (DataRow row in tbl.Rows) {
            var obj = new T();
            foreach (var map in columnMapping) {
                var value = row[map.Column];
                if (value != DBNull.Value) {
                    map.Property.SetValue(obj, value);
                }
            }

            yield return obj;
        }
    }
}
