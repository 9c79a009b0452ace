/*
 * Checks that adds from many threads at once raise no CollectionChanged events while notifications
 * are suppressed, and that re-enabling notifications raises exactly one Reset and keeps every
 * item.
 */
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using WahooORM;
using Xunit;

namespace Program.Tests.SharedCode;

public class SynchronizedObservableCollectionTests
{
    [Fact]
    public void SuppressedChanges_RaiseOneResetWhenNotificationsReturn()
    {
        var items = new SynchronizedObservableCollection<int>();
        var events = new System.Collections.Generic.List<NotifyCollectionChangedAction>();
        items.CollectionChanged += (_, e) => events.Add(e.Action);

        items.SuppressChangeNotifications = true;
        // The adds run concurrently in no fixed order, so the final check sorts the items before
        // comparing.
        Parallel.For(0, 500, i => items.Add(i));
        Assert.Empty(events);

        items.SuppressChangeNotifications = false;
        Assert.Equal(new[] { NotifyCollectionChangedAction.Reset }, events);
        Assert.Equal(Enumerable.Range(0, 500), items.OrderBy(i => i));
    }

}
