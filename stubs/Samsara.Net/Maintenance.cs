// Stand-in for the Samsara.Net maintenance client (DVIRs, defects, defect types), answered from the
// fleet file (FleetFile.cs): DVIRs and defects in the request's time window, paged by the After cursor.
using Samsara.Net;

namespace Samsara.Net.Maintenance
{
    public class MaintenanceClient
    {
        public Task<DvirGetDvirsResponseBody> GetDvirsAsync(GetDvirsRequest request)
        {
            // Unlike the Samsara.Net client, which asks the Samsara API, every call here reads the
            // local fleet file again, so an edit to the file shows up on the next request.
            var fleet = FleetFile.Load();
            var response = new DvirGetDvirsResponseBody();
            var dvirs = fleet.Dvirs.Where(d => FleetFile.Within(d.Time, request.StartTime, request.EndTime)).ToList<DvirStreamResponseDataResponseBody>();
            response.Data = fleet.Page(dvirs, request.After, response.Pagination);
            return Task.FromResult(response);
        }

        public Task<DvirDefectStreamDefectsResponseBody> StreamDefectsAsync(StreamDefectsRequest request)
        {
            var fleet = FleetFile.Load();
            var response = new DvirDefectStreamDefectsResponseBody();
            var defects = fleet.Defects.Where(d => FleetFile.Within(d.UpdatedAtTime ?? d.CreatedAtTime, request.StartTime, request.EndTime)).ToList();
            response.Data = fleet.Page(defects, request.After, response.Pagination);
            return Task.FromResult(response);
        }

        public Task<DvirDefectTypeGetDefectTypesResponseBody> GetDefectTypesAsync(GetDefectTypesRequest request)
        {
            var fleet = FleetFile.Load();
            var response = new DvirDefectTypeGetDefectTypesResponseBody();
            response.Data = fleet.Page(fleet.DefectTypes, request.After, response.Pagination);
            return Task.FromResult(response);
        }
    }

    public class GetDvirsRequest
    {
        public string? StartTime { get; set; }
        public string? EndTime { get; set; }
        public string? After { get; set; }
    }

    public class StreamDefectsRequest
    {
        public string? StartTime { get; set; }
        public string? EndTime { get; set; }
        public bool? IncludeExternalIds { get; set; }
        public string? After { get; set; }
    }

    public class GetDefectTypesRequest
    {
        public string? After { get; set; }
    }

    public class DvirGetDvirsResponseBody
    {
        public List<DvirStreamResponseDataResponseBody> Data { get; set; } = [];
        public GoaPaginationResponseResponseBody Pagination { get; set; } = new();
    }

    public class DvirStreamResponseDataResponseBody
    {
        public IEnumerable<string>? DefectIds { get; set; }
        public GoaVehicleTinyResponseResponseBody? Vehicle { get; set; }
    }

    public class GoaVehicleTinyResponseResponseBody
    {
        public string Id { get; set; } = string.Empty;
    }

    public class DvirDefectStreamDefectsResponseBody
    {
        public List<DefectsResponseDataResponseBody> Data { get; set; } = [];
        public GoaPaginationResponseResponseBody Pagination { get; set; } = new();
    }

    public class DefectsResponseDataResponseBody
    {
        public string Id { get; set; } = string.Empty;
        public string? DefectTypeId { get; set; }
        public string Comment { get; set; } = string.Empty;
        public string? CreatedAtTime { get; set; }
        public string? UpdatedAtTime { get; set; }
        public string? ResolvedAtTime { get; set; }
    }

    public class DvirDefectTypeGetDefectTypesResponseBody
    {
        public List<DefectTypesResponseDataResponseBody> Data { get; set; } = [];
        public GoaPaginationResponseResponseBody Pagination { get; set; } = new();
    }

    public class DefectTypesResponseDataResponseBody
    {
        public string Id { get; set; } = string.Empty;
        public string Label { get; set; } = string.Empty;
    }
}
