/*
 * Holds a bool-to-Visibility converter for WPF bindings and extension and helper methods for
 * sequences, ListView hit testing, nullable ints and mapping DataTable rows onto objects by
 * reflection. The converter reads its options from a comma-separated binding parameter. The
 * DataTable helpers share one path: each row becomes a new T in CreateItemFromRow, which fills its
 * properties through SetItemFromRow.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Data;

namespace DravelorReportViewer.Helpers
{

    public partial class BoolToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var invert = false;
            var collapse = true;
            if (parameter != null)
            {
                // Options are upper-cased but not trimmed, so "invert,hide" sets both options,
                // while "invert, hide" yields " HIDE" and keeps Collapsed.
                var parameters = parameter.ToString().ToUpperInvariant().Split(',');
                // Changes the boolean behaviour
                invert = Array.Exists(parameters, part => part == "INVERT");
                // False target visibility will be Hidden instead of Collapsed
                collapse = Array.TrueForAll(parameters, part => part != "HIDE");
            }

            // XOR applies the inversion: value true with INVERT gives false, so the result is
            // Collapsed, or Hidden if HIDE was also given; a null value converts to false.
            return (System.Convert.ToBoolean(value) ^ invert) ? Visibility.Visible : (collapse ? Visibility.Collapsed : Visibility.Hidden);
        }
    }

    public static class CollectionExtensions
    {
        /// <summary>
        /// Reuses the source when it is already an IList and otherwise materializes it once, so
        /// each action runs one time per item.
        /// </summary>
        public static System.Collections.Generic.IEnumerable<T> ApplyMutateFilter<T>(this System.Collections.Generic.IEnumerable<T> source,
            Func<T, bool> predicate, Action<T> posAction, Action<T> negAction)
        {
            if (source == null)
            {
                return source.Where(predicate);
            }
            System.Collections.Generic.IList<T> list = source as System.Collections.Generic.IList<T> ?? source.ToList();
            foreach (T item in list)
            {
                if (predicate(item))
                {
                    posAction(item);
                }
                else
                {
                    negAction(item);
                }
            }
            // The returned sequence is lazy and calls predicate again when enumerated, so it
            // reflects the items as the actions left them.
            return list.Where(predicate);
        }

        public static System.Collections.ObjectModel.ObservableCollection<T> ToObservableCollection<T>(this System.Collections.Generic.IEnumerable<T> coll)
        {
            var c = new System.Collections.ObjectModel.ObservableCollection<T>();
            foreach (var e in coll) c.Add(e);
            return c;
        }

        /// <summary>
        /// Returns null when the point hits nothing or when no ancestor of the hit element is a
        /// ListViewItem.
        /// </summary>
        public static System.Windows.Controls.ListViewItem GetItemAt(this System.Windows.Controls.ListView listView, System.Windows.Point clientRelativePosition)
        {
            System.Windows.Media.HitTestResult hit = System.Windows.Media.VisualTreeHelper.HitTest(listView, clientRelativePosition);
            System.Windows.DependencyObject obj = hit?.VisualHit;
            // Walks up the visual tree from the hit element until it reaches the containing
            // ListViewItem.
            while (obj != null)
            {
                if (obj is System.Windows.Controls.ListViewItem)
                {
                    break;
                }
                obj = System.Windows.Media.VisualTreeHelper.GetParent(obj);
            }
            return (System.Windows.Controls.ListViewItem)obj;
        }

        /// <summary>
        /// Returns every member of each group whose key occurs at least twice, the first occurrence
        /// included: keys a, b, a yield both a items.
        /// </summary>
        public static IEnumerable<TSource> Duplicates<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> selector)
        {
            return source.GroupBy(selector).Where(i => i.IsMultiple()).SelectMany(i => i);
        }

        public static bool HasDuplicates<T>(this IEnumerable<T> subjects)
        {
            return subjects.HasDuplicates(EqualityComparer<T>.Default);
        }

        public static bool HasDuplicates<T>(this IEnumerable<T> subjects, IEqualityComparer<T> comparer)
        {
            if (subjects == null) throw new ArgumentNullException(nameof(subjects));
            if (comparer == null) throw new ArgumentNullException(nameof(comparer));

            // HashSet.Add returns false for an element already seen, and Any stops at that first
            // repeat, so 1, 2, 1, 3 stops at the second 1.
            var found = new HashSet<T>(comparer);
            return subjects.Any(s => !found.Add(s));
        }

        public static bool IsMultiple<T>(this IEnumerable<T> source)
        {
            // Microsoft's Single() actually check for at least one and only contain once.
            // or what IsSingle() should suppose to do. So this IsMultiple() should be about
            // atleast contain two entry.
            using (IEnumerator<T> enumerator = source.GetEnumerator())
            {
                // Reads at most two elements, so the check stays cheap on long or lazy sequences.
                return enumerator.MoveNext() && enumerator.MoveNext();
            }
        }

        /// <summary>
        /// Wraps one value as a lazily produced one-element sequence; a null item yields one null
        /// element.
        /// </summary>
        public static IEnumerable<T> ToIEnumarable<T>(this T item)
        {
            yield return item;
        }

        public static bool IsNullOrZero(this int? source)
        {
            if (source == null)
                return true;

            return source == 0;
        }

        /// <summary>
        /// Produces one new T per row, in row order; an empty table gives an empty list.
        /// </summary>
        public static List<T> CreateListFromTable<T>(DataTable tbl) where T : new()
        {
            var lst = new List<T>();
            foreach (DataRow r in tbl.Rows)
                lst.Add(CreateItemFromRow<T>(r));
            return lst;
        }

        public static ObservableCollection<T> CreateObservableCollectionFromTable<T>(this DataTable tbl) where T : new()
        {
            var lst = new ObservableCollection<T>();
            foreach (DataRow r in tbl.Rows)
                lst.Add(CreateItemFromRow<T>(r));
            return lst;
        }

        public static T CreateItemFromRow<T>(DataRow row) where T : new()
        {

            // create a new object
            T item = new T();

            // set the item
            SetItemFromRow(item, row);

            // return 
            return item;
        }

        /// <summary>
        /// Properties are found by exact, case-sensitive column name on the item's runtime type;
        /// columns without a matching property, or holding DBNull, are skipped and leave the
        /// property's current value, and values are assigned without conversion.
        /// </summary>
        public static void SetItemFromRow<T>(T item, DataRow row) where T : new()
        {
            // go through each column
            foreach (DataColumn c in row.Table.Columns)
            {
                // find the property for the column
                PropertyInfo p = item.GetType().GetProperty(c.ColumnName);

                // if exists, set the value
                if (p != null && row[c] != DBNull.Value)
                    p.SetValue(item, row[c], null);
            }
        }

    }
}
