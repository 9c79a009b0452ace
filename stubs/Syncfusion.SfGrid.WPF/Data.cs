// Stand-ins for Syncfusion.Data (RecordEntry, VirtualGroup, FilterPredicate, FilterType,
// SortColumnDescription, GroupColumnDescription) and the grid's view (ICollectionViewAdv,
// Syncfusion.SfGrid.WPF). The grid's view wraps WPF's collection view of the items source and adds
// the record list with each record's expanded state.
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Data;

namespace Syncfusion.Data
{
    /// <summary>One record of the grid's view: the data item and whether its details are open.</summary>
    public class RecordEntry
    {
        public RecordEntry(object data)
        {
            Data = data;
        }

        public object Data { get; }
        public bool IsExpanded { get; set; }
    }

    /// <summary>A group of the grid's view, by key, and whether it is shown open.</summary>
    public class VirtualGroup
    {
        public VirtualGroup(CollectionViewGroup group)
        {
            Group = group;
        }

        public CollectionViewGroup Group { get; }
        public object Key => Group?.Name;
        public ReadOnlyObservableCollection<object> Items => Group?.Items;
        public bool IsExpanded { get; set; } = true;
    }

    public enum FilterType
    {
        Equals
    }

    public enum ColumnFilter
    {
        Value,
        DisplayText
    }

    /// <summary>Batches changes to a view: refreshing waits until EndInit.</summary>
    public interface ISupportInitialize
    {
        void BeginInit(bool notify);
        void EndInit();
    }

    public enum PredicateType
    {
        And,
        Or
    }

    /// <summary>One condition of a column filter.</summary>
    public class FilterPredicate
    {
        public FilterType FilterType { get; set; }
        public object FilterValue { get; set; }
        public PredicateType PredicateType { get; set; }
        public ColumnFilter FilterMode { get; set; }

        /// <summary>Whether a cell value meets this condition.</summary>
        public bool Matches(object value) => FilterType == FilterType.Equals && CompareValues(value, FilterValue) == 0;

        private static int CompareValues(object a, object b)
        {
            if (a == null || b == null)
                return a == null && b == null ? 0 : a == null ? -1 : 1;
            if (a is IComparable comparable)
            {
                try
                {
                    return comparable.CompareTo(a.GetType() == b.GetType() ? b : Convert.ChangeType(b, a.GetType(), CultureInfo.CurrentCulture));
                }
                catch (Exception e) when (e is InvalidCastException or FormatException or ArgumentException)
                {
                }
            }
            return Equals(a, b) ? 0 : string.CompareOrdinal(a.ToString(), b.ToString());
        }
    }

    /// <summary>A custom summary: the function that totals a column over the items.</summary>
    public interface ISummaryAggregate
    {
        Action<IEnumerable, string, PropertyDescriptor> CalculateAggregateFunc();
    }

    /// <summary>The grid's view: a collection view with the record list and filter refresh, batched by BeginInit/EndInit.</summary>
    public interface ICollectionViewAdv : ICollectionView, ISupportInitialize
    {
        /// <summary>The records in view order, each carrying its details' expanded state.</summary>
        IList<RecordEntry> Records { get; }

        /// <summary>Whether an item is being edited in the grid.</summary>
        bool IsEditingItem { get; }

        void RefreshFilter();
    }

    public class SortColumnDescription
    {
        public string ColumnName { get; set; }
        public ListSortDirection SortDirection { get; set; }
    }

    public class GroupColumnDescription
    {
        public string ColumnName { get; set; }
    }
}

namespace Syncfusion.UI.Xaml.Grid
{
    using Syncfusion.Data;

    /// <summary>
    /// Wraps WPF's view of the items source. Records keeps one RecordEntry per data item for as long
    /// as the item is in the source, so the expanded state survives sorting and filtering.
    /// </summary>
    public class GridCollectionView : ICollectionViewAdv, ISupportInitialize
    {
        private IDisposable _deferred;

        public bool IsEditingItem => Inner is IEditableCollectionView editable && editable.IsEditingItem;

        public void BeginInit(bool notify) => _deferred ??= Inner.DeferRefresh();

        public void EndInit()
        {
            var deferred = _deferred;
            _deferred = null;
            deferred?.Dispose();
        }

        private readonly Dictionary<object, RecordEntry> _entries = new(ReferenceEqualityComparer.Instance);
        private readonly ObservableCollection<object> _groups = new();

        public GridCollectionView(ICollectionView inner)
        {
            Inner = inner;
            Groups = new ReadOnlyObservableCollection<object>(_groups);
            inner.CollectionChanged += (_, e) =>
            {
                RebuildGroups();
                CollectionChanged?.Invoke(this, e);
            };
            RebuildGroups();
        }

        /// <summary>The WPF collection view the grid shows.</summary>
        public ICollectionView Inner { get; }

        public IList<RecordEntry> Records
        {
            get
            {
                var records = new List<RecordEntry>();
                var seen = new HashSet<object>(ReferenceEqualityComparer.Instance);
                foreach (var item in Inner)
                {
                    if (item == null || item == CollectionView.NewItemPlaceholder)
                        continue;
                    seen.Add(item);
                    if (!_entries.TryGetValue(item, out var entry))
                        _entries[item] = entry = new RecordEntry(item);
                    records.Add(entry);
                }
                foreach (var gone in _entries.Keys.Where(k => !seen.Contains(k)).ToList())
                    _entries.Remove(gone);
                return records;
            }
        }

        /// <summary>The record of a data item, created on first use.</summary>
        public RecordEntry GetRecord(object item)
        {
            if (item == null)
                return null;
            if (!_entries.TryGetValue(item, out var entry))
                _entries[item] = entry = new RecordEntry(item);
            return entry;
        }

        private void RebuildGroups()
        {
            var old = _groups.OfType<VirtualGroup>().ToDictionary(g => g.Key ?? string.Empty, g => g.IsExpanded);
            _groups.Clear();
            if (Inner.Groups == null)
                return;
            foreach (var group in Inner.Groups.OfType<CollectionViewGroup>())
                _groups.Add(new VirtualGroup(group) { IsExpanded = !old.TryGetValue(group.Name ?? string.Empty, out var open) || open });
        }

        public void RefreshFilter() => Inner.Refresh();

        public bool CanFilter => Inner.CanFilter;
        public bool CanGroup => Inner.CanGroup;
        public bool CanSort => Inner.CanSort;
        public CultureInfo Culture { get => Inner.Culture; set => Inner.Culture = value; }
        public object CurrentItem => Inner.CurrentItem;
        public int CurrentPosition => Inner.CurrentPosition;
        public Predicate<object> Filter { get => Inner.Filter; set => Inner.Filter = value; }
        public ObservableCollection<GroupDescription> GroupDescriptions => Inner.GroupDescriptions;

        /// <summary>The groups as VirtualGroup entries.</summary>
        public ReadOnlyObservableCollection<object> Groups { get; }

        public bool IsCurrentAfterLast => Inner.IsCurrentAfterLast;
        public bool IsCurrentBeforeFirst => Inner.IsCurrentBeforeFirst;
        public bool IsEmpty => Inner.IsEmpty;
        public SortDescriptionCollection SortDescriptions => Inner.SortDescriptions;
        public IEnumerable SourceCollection => Inner.SourceCollection;

        public event EventHandler CurrentChanged { add => Inner.CurrentChanged += value; remove => Inner.CurrentChanged -= value; }
        public event CurrentChangingEventHandler CurrentChanging { add => Inner.CurrentChanging += value; remove => Inner.CurrentChanging -= value; }
        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public bool Contains(object item) => Inner.Contains(item);
        public IDisposable DeferRefresh() => Inner.DeferRefresh();
        public IEnumerator GetEnumerator() => Inner.GetEnumerator();
        public bool MoveCurrentTo(object item) => Inner.MoveCurrentTo(item);
        public bool MoveCurrentToFirst() => Inner.MoveCurrentToFirst();
        public bool MoveCurrentToLast() => Inner.MoveCurrentToLast();
        public bool MoveCurrentToNext() => Inner.MoveCurrentToNext();
        public bool MoveCurrentToPosition(int position) => Inner.MoveCurrentToPosition(position);
        public bool MoveCurrentToPrevious() => Inner.MoveCurrentToPrevious();
        public void Refresh() => Inner.Refresh();
    }
}
