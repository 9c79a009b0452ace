using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Xml.Serialization;
using CogUiFramework.CogUiBase.WpfMessageBox;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Galteza.Data.Common;
using Microsoft.Extensions.Logging;
using WahooORM;
using WelraBex.Common;

namespace WelraBex.Modules.Tools;

/// <summary>
/// Setup of the barcode label printers (menu 128): the list the inventory label windows pick
/// from, kept in BarcodePrinters.xml in the common application data folder, where
/// LookupListRepository.LoadBarcodePrinterInfo reads it (same file, same form).
/// </summary>
public partial class BarcodePrinterViewModel : GaltezaBaseViewModel
{
    private readonly ILogger<BarcodePrinterViewModel>? _logger;

    [ObservableProperty]
    private SynchronizedObservableCollection<CogBarcodePrinterInfo> _printerList = new();

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(RemovePrinterCommand))]
    private CogBarcodePrinterInfo? _selectedPrinter;

    /// <summary>
    /// The label sizes the print windows know: "Large" prints 4x6 labels, anything else 2x4.
    /// </summary>
    public IReadOnlyList<string> LabelSizes { get; } = ["Small", "Large"];

    public IReadOnlyList<BarcodePrinterConnectionTypes> ConnectionTypes { get; } = Enum.GetValues<BarcodePrinterConnectionTypes>();

    public BarcodePrinterViewModel()
    {
    }

    public BarcodePrinterViewModel(ILogger<BarcodePrinterViewModel> logger) : this()
    {
        _logger = logger;
    }

    /// <summary>
    /// The file LookupListRepository reads the printers from.
    /// </summary>
    public static string BarcodePrintersPath => Path.Combine(GaltezaLocalFilePaths.CommonAppDataPath, "BarcodePrinters.xml");

    public override async Task OnLoadedAsync(object passed)
    {
        await base.OnLoadedAsync(passed);
        PrinterList = LookupListRepository.LoadBarcodePrinterInfo();
        SelectedPrinter = PrinterList.FirstOrDefault();
    }

    [RelayCommand]
    private void AddPrinter()
    {
        var printer = new CogBarcodePrinterInfo
        {
            PrinterName = string.Empty,
            LabelSize = "Small",
            ConnectionType = BarcodePrinterConnectionTypes.Network,
            ConnectionString = string.Empty,
            // The first printer becomes the default.
            DefaultPrinter = PrinterList.Count == 0
        };
        PrinterList.Add(printer);
        SelectedPrinter = printer;
    }

    private bool CanRemovePrinter() => SelectedPrinter is not null;

    [RelayCommand(CanExecute = nameof(CanRemovePrinter))]
    private void RemovePrinter()
    {
        if (SelectedPrinter is null)
            return;

        PrinterList.Remove(SelectedPrinter);
        SelectedPrinter = PrinterList.FirstOrDefault();
    }

    [RelayCommand]
    private void Save()
    {
        var missing = PrinterList.FirstOrDefault(p => string.IsNullOrWhiteSpace(p.PrinterName) || string.IsNullOrWhiteSpace(p.ConnectionString));
        if (missing is not null)
        {
            SelectedPrinter = missing;
            WpfMessageBox.Show(WpfWindow, "Each printer needs a name and a connection (address:port of the network printer).",
                "Barcode Printers", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            return;
        }

        try
        {
            SavePrinters(PrinterList, BarcodePrintersPath);
            WpfWindow.Close();
        }
        catch (Exception ex)
        {
            _logger?.LogError(ex, "Unable to save the barcode printers.");
            WpfMessageBox.Show(WpfWindow, "Unable to save the barcode printers.", "Barcode Printers",
                MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK, MessageBoxOptions.None, 0, ex);
        }
    }

    [RelayCommand]
    private void Cancel() => WpfWindow.Close();

    /// <summary>
    /// Writes the printers in the form LookupListRepository.LoadBarcodePrinterInfo reads. Only one
    /// printer stays the default (the first marked one, or the first printer when none is); a
    /// network printer entered as address:port is written as TCP:address:port.
    /// </summary>
    public static void SavePrinters(IEnumerable<CogBarcodePrinterInfo> printers, string path)
    {
        var list = new SynchronizedObservableCollection<CogBarcodePrinterInfo>();
        foreach (var printer in printers)
            list.Add(printer);

        var defaultPrinter = list.FirstOrDefault(p => p.DefaultPrinter) ?? list.FirstOrDefault();
        foreach (var printer in list)
        {
            printer.DefaultPrinter = ReferenceEquals(printer, defaultPrinter);
            // The label windows read a network connection as "TCP:address:port" (address second, port third).
            if (printer.ConnectionString?.Split(':').Length == 2)
                printer.ConnectionString = "TCP:" + printer.ConnectionString;
        }

        Directory.CreateDirectory(Path.GetDirectoryName(path)!);
        var serializer = new XmlSerializer(typeof(SynchronizedObservableCollection<CogBarcodePrinterInfo>));
        using var writer = new StreamWriter(path);
        serializer.Serialize(writer, list);
    }
}
