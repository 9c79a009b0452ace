// Stand-in for the Samsara.Net vehicles client, answered from the fleet file (FleetFile.cs): the
// vehicles in pages of the file's page size.
using System.Text.Json;
using Samsara.Net.Core;

namespace Samsara.Net.Vehicles
{
    public class VehiclesClient
    {
        public Task<Pager<VehicleResponse>> ListAsync(ListVehiclesRequest request)
        {
            var fleet = FleetFile.Load();
            var pages = fleet.Vehicles.Chunk(Math.Max(1, fleet.PageSize)).Select(c => new Page<VehicleResponse>(c)).ToList();
            return Task.FromResult(new Pager<VehicleResponse>(pages.Count == 0 ? [new Page<VehicleResponse>([])] : pages));
        }
    }

    public class ListVehiclesRequest
    {
    }

    public class VehicleResponse
    {
        public string Id { get; set; } = string.Empty;
        public string? Name { get; set; }
        public string? Vin { get; set; }
        public string? LicensePlate { get; set; }
        public string? Make { get; set; }
        public string? Model { get; set; }
        public string? Year { get; set; }
        public object? Gateway { get; set; }

        /// <summary>The vehicle as JSON.</summary>
        public override string ToString() => JsonSerializer.Serialize(this);
    }
}
