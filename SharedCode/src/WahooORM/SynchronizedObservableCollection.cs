using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace WahooORM;

/// <summary>
/// The non-generic face of a SynchronizedObservableCollection, for code that holds grid sources of any row type.
/// </summary>
public interface ISynchronizedObservableCollection : IList, INotifyCollectionChanged, INotifyPropertyChanged, IDisposable
{
    /// <summary>While true no change notifications are raised; setting it back to false raises one Reset.</summary>
    bool SuppressChangeNotifications { get; set; }
}

/// <summary>
/// An ObservableCollection that may be filled from worker threads: changes are made under a lock and
/// notifications are raised on the thread (synchronization context) that created the collection.
/// Notifications can be switched off around bulk loads (SuppressChangeNotifications).
/// </summary>
public class SynchronizedObservableCollection<T> : ObservableCollection<T>, ISynchronizedObservableCollection
{
    private readonly object _sync = new();
    private SynchronizationContext _context;
    private bool _suppressChangeNotifications;

    /// <summary>Told of every item put in or taken out, notifications suppressed or not (WahooTable follows its rows with it).</summary>
    internal Action<T> ItemAdded;
    internal Action<T> ItemRemoved;

    /// <summary>
    /// Enumerates a copy taken under the lock, so a loop over the rows may delete or add rows as it
    /// goes (callers delete rows inside foreach) and a worker thread filling the collection can't
    /// break a loop on the UI thread.
    /// </summary>
    public new IEnumerator<T> GetEnumerator()
    {
        lock (_sync)
        {
            return Items.ToList().GetEnumerator();
        }
    }

    public SynchronizedObservableCollection()
    {
        _context = UiContext.Find();
    }

    public SynchronizedObservableCollection(IEnumerable<T> collection) : base(collection ?? Array.Empty<T>())
    {
        _context = UiContext.Find();
    }

    public bool SuppressChangeNotifications
    {
        get => _suppressChangeNotifications;
        set
        {
            if (_suppressChangeNotifications == value)
            {
                return;
            }

            _suppressChangeNotifications = value;
            if (!value)
            {
                RaiseReset();
            }
        }
    }

    public void AddRange(IEnumerable<T> items) => ApplyQuietly(items, Add);

    public void RemoveRange(IEnumerable<T> items) => ApplyQuietly(items, item => Remove(item));

    /// <summary>
    /// Applies the change to each item with notifications held back, then raises one reset
    /// (unless notifications were already suppressed or there was nothing to change).
    /// </summary>
    private void ApplyQuietly(IEnumerable<T> items, Action<T> change)
    {
        if (items is null)
        {
            return;
        }

        var list = items.ToList();
        var wasSuppressed = _suppressChangeNotifications;
        _suppressChangeNotifications = true;
        try
        {
            foreach (var item in list)
            {
                change(item);
            }
        }
        finally
        {
            _suppressChangeNotifications = wasSuppressed;
        }

        if (!wasSuppressed && list.Count > 0)
        {
            RaiseReset();
        }
    }

    /// <summary>Sorts the items in place (stable) by the key.</summary>
    public void Sort<TKey>(Func<T, TKey> keySelector, IComparer<TKey> comparer = null)
        => Reorder(this.OrderBy(keySelector, comparer ?? Comparer<TKey>.Default).ToList());

    /// <summary>Sorts the items in place (stable), highest key first.</summary>
    public void SortDescending<TKey>(Func<T, TKey> keySelector, IComparer<TKey> comparer = null)
        => Reorder(this.OrderByDescending(keySelector, comparer ?? Comparer<TKey>.Default).ToList());

    /// <summary>Sorts the items in place with the comparison.</summary>
    public void Sort(Comparison<T> comparison)
    {
        var list = this.ToList();
        list.Sort(comparison);
        Reorder(list);
    }

    private void Reorder(List<T> sorted)
    {
        lock (_sync)
        {
            for (var i = 0; i < sorted.Count; i++)
            {
                Items[i] = sorted[i];
            }
        }

        RaiseReset();
    }

    protected override void InsertItem(int index, T item)
    {
        lock (_sync)
        {
            base.InsertItem(Math.Min(index, Items.Count), item);
        }

        ItemAdded?.Invoke(item);
    }

    protected override void RemoveItem(int index)
    {
        T item;
        lock (_sync)
        {
            item = Items[index];
            base.RemoveItem(index);
        }

        ItemRemoved?.Invoke(item);
    }

    protected override void SetItem(int index, T item)
    {
        T old;
        lock (_sync)
        {
            old = Items[index];
            base.SetItem(index, item);
        }

        ItemRemoved?.Invoke(old);
        ItemAdded?.Invoke(item);
    }

    protected override void MoveItem(int oldIndex, int newIndex)
    {
        lock (_sync)
        {
            base.MoveItem(oldIndex, newIndex);
        }
    }

    protected override void ClearItems()
    {
        List<T> old;
        lock (_sync)
        {
            old = Items.ToList();
            base.ClearItems();
        }

        if (ItemRemoved is not null)
        {
            foreach (var item in old)
            {
                ItemRemoved(item);
            }
        }
    }

    protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
    {
        if (_suppressChangeNotifications)
        {
            return;
        }

        OnContext(() => base.OnCollectionChanged(e));
    }

    protected override void OnPropertyChanged(PropertyChangedEventArgs e)
    {
        if (_suppressChangeNotifications)
        {
            return;
        }

        OnContext(() => base.OnPropertyChanged(e));
    }

    private void RaiseReset()
    {
        OnPropertyChanged(new PropertyChangedEventArgs(nameof(Count)));
        OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
        OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
    }

    private void OnContext(Action raise)
    {
        var context = _context;
        if (context is null || SynchronizationContext.Current == context)
        {
            raise();
            return;
        }

        context.Send(_ => raise(), null);
    }

    public void Dispose()
    {
        _context = null;
        ItemAdded = null;
        ItemRemoved = null;
        GC.SuppressFinalize(this);
    }
}

/// <summary>
/// The context change notifications go to: the creating thread's, or (for a collection made on a worker
/// thread) the WPF application's dispatcher when there is one.
/// </summary>
internal static class UiContext
{
    private static bool _noWpf;

    public static SynchronizationContext Find()
    {
        var current = SynchronizationContext.Current;
        if (current is not null || _noWpf)
        {
            return current;
        }

        try
        {
            return FromDispatcher();
        }
        catch (Exception ex) when (ex is FileNotFoundException or FileLoadException or TypeLoadException)
        {
            // no WPF here (tests, services)
            _noWpf = true;
            return null;
        }
        catch (InvalidOperationException)
        {
            return null;
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private static SynchronizationContext FromDispatcher()
    {
        var dispatcher = System.Windows.Application.Current?.Dispatcher;
        return dispatcher is null ? null : new System.Windows.Threading.DispatcherSynchronizationContext(dispatcher);
    }
}

public static class SynchronizedObservableCollectionExtensions
{
    /// <summary>Copies the sequence into a new SynchronizedObservableCollection.</summary>
    public static SynchronizedObservableCollection<T> ToWahooObservableCollection<T>(this IEnumerable<T> source)
        => new(source ?? Array.Empty<T>());
}
