// Stand-in for the Samsara.Net vehicles client. The service cannot be reached from this build:
// the vehicle list has one empty page.
using System.Text.Json;
using Samsara.Net.Core;

namespace Samsara.Net.Vehicles
{
    public class VehiclesClient
    {
        public Task<Pager<VehicleResponse>> ListAsync(ListVehiclesRequest request)
            => Task.FromResult(new Pager<VehicleResponse>([new Page<VehicleResponse>([])]));
    }

    public class ListVehiclesRequest
    {
        public string? After { get; set; }
        public int? Limit { get; set; }
    }

    public class VehicleResponse
    {
        public string Id { get; set; } = string.Empty;
        public string? Name { get; set; }
        public string? Vin { get; set; }
        public object? Gateway { get; set; }

        /// <summary>The vehicle as JSON.</summary>
        public override string ToString() => JsonSerializer.Serialize(this);
    }
}
