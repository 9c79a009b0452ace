// Stand-in for the Samsara.Net maintenance client (DVIRs, defects, defect types). The service
// cannot be reached from this build: each call answers with an empty last page.
using Samsara.Net;

namespace Samsara.Net.Maintenance
{
    public class MaintenanceClient
    {
        public Task<DvirGetDvirsResponseBody> GetDvirsAsync(GetDvirsRequest request)
            => Task.FromResult(new DvirGetDvirsResponseBody());

        public Task<DvirDefectStreamDefectsResponseBody> StreamDefectsAsync(StreamDefectsRequest request)
            => Task.FromResult(new DvirDefectStreamDefectsResponseBody());

        public Task<DvirDefectTypeGetDefectTypesResponseBody> GetDefectTypesAsync(GetDefectTypesRequest request)
            => Task.FromResult(new DvirDefectTypeGetDefectTypesResponseBody());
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
