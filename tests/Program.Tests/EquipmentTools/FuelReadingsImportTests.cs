using System.IO;
using System.Reflection;
using System.Text;
using WelraBex.Modules.Equipment;
using Xunit;

namespace Program.Tests.EquipmentTools;

/// <summary>
/// Reading a fuel system's data file, as the fuel readings import does before it matches trucks
/// and inventory: the file is read through the view model's own reader, and each value is taken
/// from a row by the layout's (position, length) pairs.
/// </summary>
public class FuelReadingsImportTests
{
    private static List<FuelDataRow> Read(string text, FuelSystem layout)
    {
        var reader = typeof(ImportFuelReadingsViewModel).GetMethod("ReadFuelDataFile", BindingFlags.NonPublic | BindingFlags.Static)!;
        using var stream = new MemoryStream(Encoding.UTF8.GetBytes(text));
        return ((IEnumerable<FuelDataRow>)reader.Invoke(null, [stream, layout])!).ToList();
    }

    [Fact]
    public void CsvRowsSkipTheHeaderDropIgnoredCharactersAndGiveFieldsByIndex()
    {
        var layout = new FuelSystem
        {
            Delimiter = ",",
            IgnoreChars = "$",
            SkipRowCount = 1,
            EffDateFormat = "MM/dd/yyyy",
            EffDateStart = 0,
            EquCode = (1, 0),
            Qty = (2, 0),
            Price = (3, 0),
        };
        const string csv = "Date,Truck,Gallons,Price\n" +
                           "03/02/2026,T12,25.5,$3.10\n" +
                           "03/03/2026,\"T 7\",10,$3.25\n";

        var rows = Read(csv, layout);

        Assert.Equal(2, rows.Count);
        Assert.Equal([2, 3], rows.Select(r => r.RowNumber));
        Assert.Equal("03/02/2026", rows[0].GetAtPosition(layout.EffDateStart, layout.EffDateFormat.Length));
        Assert.Equal("T12", rows[0].GetFixedField(layout.EquCode));
        Assert.Equal("25.5", rows[0].GetFixedField(layout.Qty));
        Assert.Equal("3.10", rows[0].GetFixedField(layout.Price!.Value));
        Assert.Equal("T 7", rows[1].GetFixedField(layout.EquCode));
    }

    [Fact]
    public void FixedLengthRowsAreCutByCharacterPosition()
    {
        var layout = new FuelSystem { Length = 20, SkipRowCount = 0, EquCode = (6, 4), Qty = (11, 6) };

        var rows = Read("260302T012 025.50\n", layout);

        Assert.Single(rows);
        Assert.Equal("T012", rows[0].GetFixedField(layout.EquCode));
        Assert.Equal("025.50", rows[0].GetFixedField(layout.Qty));
    }
}
