// Stand-in for the Samsara.Net vehicle statistics client (fault codes history, odometer and
// engine seconds), answered from the fleet file (FleetFile.cs): fault-code readings in the request's
// time window, and each vehicle's latest readings of the types asked for, paged by the After cursor.
using Samsara.Net;

namespace Samsara.Net.VehicleStats
{
    public class VehicleStatsClient
    {
        public Task<VehicleStatsListResponse> GetVehicleStatsHistoryAsync(GetVehicleStatsHistoryRequest request)
        {
            // Unlike the Samsara.Net client, which asks the Samsara API, each call here reloads
            // the local fleet file, so readings change only when the file does.
            var fleet = FleetFile.Load();
            var response = new VehicleStatsListResponse();
            var wanted = request.Types?.Contains(GetVehicleStatsHistoryRequestTypesItem.FaultCodes) ?? false;
            var history = fleet.FaultCodes.Select(v => new VehicleStatsListResponseData
            {
                Id = v.Id,
                FaultCodes = wanted ? v.FaultCodes?.Where(f => FleetFile.Within(f.Time, request.StartTime, request.EndTime)).ToList() : null
            }).ToList();
            response.Data = fleet.Page(history, request.After, response.Pagination);
            return Task.FromResult(response);
        }

        public Task<VehicleStatsResponse> GetVehicleStatsAsync(GetVehicleStatsRequest request)
        {
            var fleet = FleetFile.Load();
            var response = new VehicleStatsResponse();
            var types = request.Types?.ToList() ?? [];
            var stats = fleet.VehicleStats.Select(v => new VehicleStatsResponseData
            {
                Id = v.Id,
                ObdOdometerMeters = types.Contains(GetVehicleStatsRequestTypesItem.ObdOdometerMeters) ? v.ObdOdometerMeters : null,
                ObdEngineSeconds = types.Contains(GetVehicleStatsRequestTypesItem.ObdEngineSeconds) ? v.ObdEngineSeconds : null
            }).ToList();
            response.Data = fleet.Page(stats, request.After, response.Pagination);
            return Task.FromResult(response);
        }
    }

    public enum GetVehicleStatsHistoryRequestTypesItem
    {
        FaultCodes
    }

    public enum GetVehicleStatsRequestTypesItem
    {
        ObdOdometerMeters,
        ObdEngineSeconds
    }

    public class GetVehicleStatsHistoryRequest
    {
        public string? StartTime { get; set; }
        public string? EndTime { get; set; }
        public IEnumerable<GetVehicleStatsHistoryRequestTypesItem>? Types { get; set; }
        public string? After { get; set; }
    }

    public class GetVehicleStatsRequest
    {
        public IEnumerable<GetVehicleStatsRequestTypesItem>? Types { get; set; }
        public string? After { get; set; }
    }

    public class VehicleStatsListResponse
    {
        public List<VehicleStatsListResponseData> Data { get; set; } = [];
        public GoaPaginationResponseResponseBody Pagination { get; set; } = new();
    }

    public class VehicleStatsListResponseData
    {
        public string Id { get; set; } = string.Empty;
        public List<VehicleStatsFaultCodes>? FaultCodes { get; set; }
    }

    public class VehicleStatsFaultCodes
    {
        public string Time { get; set; } = string.Empty;
        public VehicleStatsFaultCodesObdii? Obdii { get; set; }
        public VehicleStatsFaultCodesJ1939? J1939 { get; set; }
    }

    public class VehicleStatsFaultCodesObdii
    {
        public List<VehicleStatsFaultCodesObdiiDtc>? DiagnosticTroubleCodes { get; set; }
    }

    public class VehicleStatsFaultCodesObdiiDtc
    {
        public List<VehicleStatsFaultCodesValue>? ConfirmedDtcs { get; set; }
        public List<VehicleStatsFaultCodesValue>? PendingDtcs { get; set; }
        public List<VehicleStatsFaultCodesValue>? PermanentDtcs { get; set; }
    }

    public class VehicleStatsFaultCodesValue
    {
        public string? DtcShortCode { get; set; }
        public string? DtcDescription { get; set; }
    }

    public class VehicleStatsFaultCodesJ1939
    {
        public List<VehicleStatsFaultCodesJ1939Dtc>? DiagnosticTroubleCodes { get; set; }
    }

    public class VehicleStatsFaultCodesJ1939Dtc
    {
        public string? SourceAddressName { get; set; }
        public string? SpnDescription { get; set; }
        public string? FmiDescription { get; set; }
    }

    public class VehicleStatsResponse
    {
        public List<VehicleStatsResponseData> Data { get; set; } = [];
        public GoaPaginationResponseResponseBody Pagination { get; set; } = new();
    }

    public class VehicleStatsResponseData
    {
        public string Id { get; set; } = string.Empty;
        public VehicleStatsValue? ObdOdometerMeters { get; set; }
        public VehicleStatsValue? ObdEngineSeconds { get; set; }
    }

    /// <summary>A reading and when it was taken (RFC 3339 text).</summary>
    public class VehicleStatsValue
    {
        public string Time { get; set; } = string.Empty;
        public long Value { get; set; }
    }
}
