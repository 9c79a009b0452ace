using System.IO;
using WelraBex.Common;
using WelraBex.Modules.Tools;
using Xunit;

namespace Program.Tests.EquipmentTools;

/// <summary>
/// The barcode printer setup saves the list the label windows read back, with one default
/// printer listed first.
/// </summary>
public class BarcodePrinterSetupTests
{
    [Fact]
    public void SavedPrintersReadBackWithOneDefaultFirst()
    {
        // The setup writes the file the label windows read through LookupListRepository.
        var path = BarcodePrinterViewModel.BarcodePrintersPath;
        try
        {
            BarcodePrinterViewModel.SavePrinters(
            [
                new CogBarcodePrinterInfo { PrinterName = "Shop", LabelSize = "Small", ConnectionString = "10.0.0.5:9100" },
                new CogBarcodePrinterInfo { PrinterName = "Yard", LabelSize = "Large", DefaultPrinter = true, ConnectionString = "10.0.0.6:9100" },
                new CogBarcodePrinterInfo { PrinterName = "Office", DefaultPrinter = true, ConnectionType = BarcodePrinterConnectionTypes.WindowsPrinter, ConnectionString = "Zebra" },
            ], path);

            var printers = LookupListRepository.LoadBarcodePrinterInfo();

            Assert.Equal(["Yard", "Shop", "Office"], printers.Select(p => p.PrinterName));
            Assert.Single(printers, p => p.DefaultPrinter);
            Assert.Equal("Large", printers[0].LabelSize);
            Assert.Equal(BarcodePrinterConnectionTypes.WindowsPrinter, printers[2].ConnectionType);
        }
        finally
        {
            File.Delete(path);
        }
    }
}
