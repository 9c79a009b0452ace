using System.Collections.ObjectModel;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Galteza.Data.Tables;
using Microsoft.Extensions.Logging.Abstractions;
using WelraBex.Common;
using WelraBex.Modules.Inventory;
using WelraBex.Modules.Tools;
using Xunit;

namespace Program.Tests.EquipmentTools;

/// <summary>
/// The barcode printer setup saves the list the label windows read back, with one default
/// printer listed first; a network printer saved there is one the label window prints to. The
/// setup's file (BarcodePrinters.xml under the common application data folder) is kept and put
/// back around each test.
/// </summary>
[Collection("AppSettings")]
public class BarcodePrinterSetupTests
{
    private static void WithPrintersFileKept(Action test)
    {
        var path = BarcodePrinterViewModel.BarcodePrintersPath;
        var kept = File.Exists(path) ? File.ReadAllBytes(path) : null;
        var folder = Path.GetDirectoryName(path)!;
        var folderExisted = Directory.Exists(folder);
        try
        {
            test();
        }
        finally
        {
            if (kept is null)
                File.Delete(path);
            else
                File.WriteAllBytes(path, kept);
            if (!folderExisted && !Directory.EnumerateFileSystemEntries(folder).Any())
                Directory.Delete(folder);
        }
    }

    [Fact]
    public void SavedPrintersReadBackWithOneDefaultFirst() => WithPrintersFileKept(() =>
    {
        // The setup writes the file the label windows read through LookupListRepository.
        BarcodePrinterViewModel.SavePrinters(
        [
            new CogBarcodePrinterInfo { PrinterName = "Shop", LabelSize = "Small", ConnectionString = "10.0.0.5:9100" },
            new CogBarcodePrinterInfo { PrinterName = "Yard", LabelSize = "Large", DefaultPrinter = true, ConnectionString = "10.0.0.6:9100" },
            new CogBarcodePrinterInfo { PrinterName = "Office", DefaultPrinter = true, ConnectionString = "10.0.0.7:9100" },
        ], BarcodePrinterViewModel.BarcodePrintersPath);

        var printers = LookupListRepository.LoadBarcodePrinterInfo();

        Assert.Equal(["Yard", "Shop", "Office"], printers.Select(p => p.PrinterName));
        Assert.Single(printers, p => p.DefaultPrinter);
        Assert.Equal("Large", printers[0].LabelSize);
    });

    [Fact]
    public void A_network_printer_saved_by_setup_receives_the_label_window_s_labels() => WithPrintersFileKept(() =>
    {
        // The Zebra printer: a TCP listener on this machine.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        try
        {
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            var received = Task.Run(() =>
            {
                using var client = listener.AcceptTcpClient();
                using var reader = new StreamReader(client.GetStream(), Encoding.UTF8);
                return reader.ReadToEnd();
            });

            // Entered in setup as address:port.
            BarcodePrinterViewModel.SavePrinters(
                [new CogBarcodePrinterInfo { PrinterName = "Shop", LabelSize = "Large", ConnectionString = $"127.0.0.1:{port}" }],
                BarcodePrinterViewModel.BarcodePrintersPath);

            // The label window's load picks the first printer of this list; the user picks an item and 2 labels each.
            var vm = new PrintBarcodeLabelsViewModel(NullLogger<PrintBarcodeLabelsViewModel>.Instance)
            {
                BarcodePrinterList = LookupListRepository.LoadBarcodePrinterInfo(),
            };
            vm.SelectedPrinter = vm.BarcodePrinterList.First();
            vm.SelectedRecords = new ObservableCollection<object> { new Inventor { Code = "BOLT-12", Description = "Hex bolt", Type = "P", Bin = "A3" } };
            vm.MaxQuantityForIndividualLabels = 2;

            vm.PrintBarcodeLabelCommand.Execute(null);

            Assert.True(received.Wait(TimeSpan.FromSeconds(10)));
            var zpl = received.Result;
            Assert.StartsWith("^XA", zpl);
            Assert.Contains("BOLT-12", zpl);
            Assert.EndsWith("^PQ2,0,1,Y^XZ", zpl);
        }
        finally
        {
            listener.Stop();
        }
    });
}
