// Part of the stand-in for Samsara.Net: the fleet the clients answer from. The service cannot be
// reached from this build, so the data is read from a local JSON file, fleet.json in the user's local
// application data folder ("Samsara stand-in"); with no file there is no data and every call answers
// with an empty last page. Lists are paged as the service pages them (pageSize items a page, 512
// unless the file says otherwise; the cursor is the position of the next item) and filtered by the
// times the callers pass (RFC 3339, both ends included). The file, every part optional:
// {
//   "pageSize": 512,
//   "vehicles": [ { "id": "281474", "name": "Truck 12", "vin": "1FTFW1E50MFA00001", "licensePlate": "ABC123",
//                   "make": "Ford", "model": "F-150", "year": "2021", "gateway": { "serial": "GA1" } } ],
//   "dvirs": [ { "time": "2026-03-01T08:00:00Z", "vehicle": { "id": "281474" }, "defectIds": [ "d1" ] } ],
//   "defects": [ { "id": "d1", "defectTypeId": "t1", "comment": "Brake light out", "createdAtTime": "2026-03-01T08:00:00Z",
//                  "updatedAtTime": null, "resolvedAtTime": null } ],
//   "defectTypes": [ { "id": "t1", "label": "Lights" } ],
//   "faultCodes": [ { "id": "281474", "faultCodes": [ { "time": "2026-03-01T08:00:00Z",
//                     "obdii": { "diagnosticTroubleCodes": [ { "confirmedDtcs": [ { "dtcShortCode": "P0300", "dtcDescription": "Misfire" } ] } ] },
//                     "j1939": { "diagnosticTroubleCodes": [ { "sourceAddressName": "Engine", "spnDescription": "Oil", "fmiDescription": "Low" } ] } } ] } ],
//   "vehicleStats": [ { "id": "281474", "obdOdometerMeters": { "time": "2026-03-01T08:00:00Z", "value": 160934 },
//                       "obdEngineSeconds": { "time": "2026-03-01T08:00:00Z", "value": 36000 } } ]
// }
// A DVIR is taken by its time, a defect by its updated (else created) time, a fault-code reading by its
// time; "vehicleStats" holds each vehicle's latest odometer and engine-seconds readings.
using System.Globalization;
using System.Text.Json;
using Samsara.Net.Maintenance;
using Samsara.Net.Vehicles;
using Samsara.Net.VehicleStats;

namespace Samsara.Net
{
    internal sealed class FleetFile
    {
        public static string FilePath => Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Samsara stand-in", "fleet.json");

        public int PageSize { get; set; } = 512;
        public List<VehicleResponse> Vehicles { get; set; } = [];
        public List<FleetDvir> Dvirs { get; set; } = [];
        public List<DefectsResponseDataResponseBody> Defects { get; set; } = [];
        public List<DefectTypesResponseDataResponseBody> DefectTypes { get; set; } = [];
        public List<VehicleStatsListResponseData> FaultCodes { get; set; } = [];
        public List<VehicleStatsResponseData> VehicleStats { get; set; } = [];

        /// <summary>The fleet in the file, or an empty fleet when there is no file.</summary>
        public static FleetFile Load()
        {
            if (!File.Exists(FilePath))
                return new FleetFile();
            var fleet = JsonSerializer.Deserialize<FleetFile>(File.ReadAllText(FilePath), new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
            return fleet ?? new FleetFile();
        }

        /// <summary>The page of items starting at the after cursor, and the cursor of the next page.</summary>
        public List<T> Page<T>(IReadOnlyList<T> items, string? after, GoaPaginationResponseResponseBody pagination)
        {
            var start = int.TryParse(after, out var position) ? position : 0;
            var size = Math.Max(1, PageSize);
            pagination.HasNextPage = start + size < items.Count;
            pagination.EndCursor = pagination.HasNextPage ? (start + size).ToString(CultureInfo.InvariantCulture) : string.Empty;
            return items.Skip(start).Take(size).ToList();
        }

        /// <summary>True when the time lies between start and end (a missing bound does not limit).</summary>
        public static bool Within(string? time, string? start, string? end)
        {
            if (!TryParse(time, out var at))
                return false;
            return (!TryParse(start, out var from) || at >= from) && (!TryParse(end, out var to) || at <= to);
        }

        private static bool TryParse(string? text, out DateTimeOffset value)
            => DateTimeOffset.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out value);
    }

    /// <summary>A DVIR in the file: the response's vehicle and defect ids, and when it was made.</summary>
    internal sealed class FleetDvir : DvirStreamResponseDataResponseBody
    {
        public string? Time { get; set; }
    }
}
