using System.Collections.ObjectModel;
using WelraBex.Modules.Equipment.Code;
using Xunit;

namespace Program.Tests.EquipmentTools;

/// <summary>
/// Assign Vehicles' fleet list (AssignVehiclesViewModel.RefreshDataAsync loads it through
/// SamsaraHelpers.LoadSamsaraVehicleList): every page of the fleet service's vehicles is read, and only
/// vehicles with a gateway are offered, with the plate, VIN, make, model and year the window shows.
/// The fleet comes from the Samsara stand-in's file, written here; a file already there is put back.
/// </summary>
[Collection("AppSettings")]
public class FleetVehicleListTests
{
    private static readonly string FleetPath = Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Samsara stand-in", "fleet.json");

    [Fact]
    public async Task VehiclesOnEveryPageWithAGatewayAreListed()
    {
        var kept = File.Exists(FleetPath) ? await File.ReadAllBytesAsync(FleetPath) : null;
        var folder = Path.GetDirectoryName(FleetPath)!;
        var madeFolder = !Directory.Exists(folder);
        Directory.CreateDirectory(folder);
        try
        {
            // Two vehicles a page: the third, on the second page, is listed too; the one without a gateway is not.
            await File.WriteAllTextAsync(FleetPath, """
                {
                  "pageSize": 2,
                  "vehicles": [
                    { "id": "101", "name": "Truck 1", "vin": "1FTFW1E50MFA00001", "licensePlate": "ABC123", "make": "Ford", "model": "F-150", "year": "2021", "gateway": { "serial": "GA1" } },
                    { "id": "102", "name": "Trailer", "vin": "1UYVS2532AU000002" },
                    { "id": "103", "name": "Plow 3", "vin": "3HSDJAPR5CN000003", "licensePlate": "PLW3", "make": "International", "model": "7400", "year": "2012", "gateway": { "serial": "GA3" } }
                  ]
                }
                """);
            var vehicles = new ObservableCollection<SamsaraVehicles>();

            await SamsaraHelpers.LoadSamsaraVehicleList(vehicles);

            Assert.Equal(
                [("101", "Truck 1", "ABC123", "1FTFW1E50MFA00001", "Ford", "F-150", "2021"),
                 ("103", "Plow 3", "PLW3", "3HSDJAPR5CN000003", "International", "7400", "2012")],
                vehicles.Select(v => (v.Id, v.Name, v.LicensePlate, v.Vin, v.Make, v.Model, v.Year)));
        }
        finally
        {
            if (kept is not null)
                await File.WriteAllBytesAsync(FleetPath, kept);
            else if (madeFolder)
                Directory.Delete(folder, true);
            else
                File.Delete(FleetPath);
        }
    }
}
