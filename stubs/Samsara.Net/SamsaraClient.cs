// Stand-in for the Samsara.Net client (SamsaraClient and its Maintenance, VehicleStats and
// Vehicles clients). The fleet telematics service cannot be reached from this build, so the clients
// answer from a local fleet file (FleetFile.cs); with no file every call answers with an empty, last
// page: the program's loaders run, find nothing new, and go on.
using Samsara.Net.Maintenance;
using Samsara.Net.Vehicles;
using Samsara.Net.VehicleStats;

namespace Samsara.Net
{
    public class SamsaraClient
    {
        public SamsaraClient(string? token)
        {
        }

        public MaintenanceClient Maintenance { get; } = new();

        public VehicleStatsClient VehicleStats { get; } = new();

        public VehiclesClient Vehicles { get; } = new();
    }

    /// <summary>The paging part of every list response.</summary>
    public class GoaPaginationResponseResponseBody
    {
        public bool HasNextPage { get; set; }

        public string EndCursor { get; set; } = string.Empty;
    }
}

namespace Samsara.Net.Core
{
    /// <summary>One page of items.</summary>
    public class Page<TItem> : IEnumerable<TItem>
    {
        public Page(IReadOnlyList<TItem> items)
        {
            Items = items;
        }

        public IReadOnlyList<TItem> Items { get; }

        public IEnumerator<TItem> GetEnumerator() => Items.GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>Walks the pages of a list request.</summary>
    public class Pager<TItem>
    {
        private readonly IReadOnlyList<Page<TItem>> _pages;

        public Pager(IReadOnlyList<Page<TItem>> pages)
        {
            _pages = pages;
        }

        /// <summary>True while pages remain after the one last handed out.</summary>
        public bool HasNextPage { get; private set; }

        public async IAsyncEnumerable<Page<TItem>> AsPagesAsync()
        {
            for (var i = 0; i < _pages.Count; i++)
            {
                HasNextPage = i < _pages.Count - 1;
                yield return _pages[i];
                await Task.Yield();
            }

            HasNextPage = false;
        }
    }
}
