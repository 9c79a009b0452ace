// Stand-in for NAPS2.Sdk (namespace NAPS2.Scan): scanner listing, capabilities and scanning.
// No scanner driver is reached: the stand-in lists one virtual flatbed device that "scans"
// blank white pages of the requested size, so the calling code runs end to end.
using NAPS2.Images;
using NAPS2.Images.Wpf;
using NAPS2.Scan.Exceptions;

namespace NAPS2.Scan;

public enum Driver
{
    Default,
    Wia,
    Twain,
}

public enum PaperSource
{
    Auto,
    Flatbed,
    Feeder,
    Duplex
}

public enum BitDepth
{
    Color,
    Grayscale,
    BlackAndWhite
}

/// <summary>A scanner as listed by GetDeviceList; compared by value so a saved one matches a listed one.</summary>
public class ScanDevice : IEquatable<ScanDevice>
{
    public ScanDevice()
    {
    }

    public ScanDevice(Driver driver, string id, string name)
    {
        Driver = driver;
        ID = id;
        Name = name;
    }

    public Driver Driver { get; set; }
    public string ID { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;

    public bool Equals(ScanDevice? other) =>
        other is not null && Driver == other.Driver && ID == other.ID && Name == other.Name;

    public override bool Equals(object? obj) => Equals(obj as ScanDevice);

    public override int GetHashCode() => HashCode.Combine(Driver, ID, Name);

    public override string ToString() => Name;
}

public class PageSize : IEquatable<PageSize>
{
    public static readonly PageSize Letter = new(215.9m, 279.4m);
    public static readonly PageSize Legal = new(215.9m, 355.6m);
    public static readonly PageSize A3 = new(297m, 420m);
    public static readonly PageSize A4 = new(210m, 297m);
    public static readonly PageSize A5 = new(148m, 210m);
    public static readonly PageSize B4 = new(250m, 353m);
    public static readonly PageSize B5 = new(176m, 250m);

    public PageSize(decimal widthInMm, decimal heightInMm)
    {
        WidthInMm = widthInMm;
        HeightInMm = heightInMm;
    }

    public decimal WidthInMm { get; }
    public decimal HeightInMm { get; }

    /// <summary>Reads a page size by its name (Letter, Legal, A3-A5, B4, B5); null for anything else.</summary>
    public static PageSize? Parse(string? value) => value?.Trim().ToUpperInvariant() switch
    {
        "LETTER" => Letter,
        "LEGAL" => Legal,
        "A3" => A3,
        "A4" => A4,
        "A5" => A5,
        "B4" => B4,
        "B5" => B5,
        _ => null
    };

    public bool Equals(PageSize? other) =>
        other is not null && WidthInMm == other.WidthInMm && HeightInMm == other.HeightInMm;

    public override bool Equals(object? obj) => Equals(obj as PageSize);

    public override int GetHashCode() => HashCode.Combine(WidthInMm, HeightInMm);
}

public class ScanOptions
{
    public ScanDevice? Device { get; set; }
    public PaperSource PaperSource { get; set; }
    public PageSize? PageSize { get; set; }
    public int Dpi { get; set; } = 300;
    public BitDepth BitDepth { get; set; }
    public bool AutoDeskew { get; set; }
    public bool UseNativeUI { get; set; }
}

public class PaperSourceCaps
{
    public bool SupportsFlatbed { get; init; }
    public bool SupportsFeeder { get; init; }
    public bool SupportsDuplex { get; init; }
}

public class BitDepthCaps
{
    public bool SupportsColor { get; init; }
    public bool SupportsGrayscale { get; init; }
    public bool SupportsBlackAndWhite { get; init; }
}

public class DpiCaps
{
    public IReadOnlyList<int>? CommonValues { get; init; }
}

public class PageSizeCaps
{
    public PageSize? ScanArea { get; init; }
}

public class PerSourceCaps
{
    public BitDepthCaps? BitDepthCaps { get; init; }
    public DpiCaps? DpiCaps { get; init; }
    public PageSizeCaps? PageSizeCaps { get; init; }
}

public class ScanCaps
{
    public PaperSourceCaps? PaperSourceCaps { get; init; }
    public PerSourceCaps? FlatbedCaps { get; init; }
    public PerSourceCaps? FeederCaps { get; init; }
    public PerSourceCaps? DuplexCaps { get; init; }
}

public class PageProgressEventArgs : EventArgs
{
    public PageProgressEventArgs(int pageNumber, double progress)
    {
        PageNumber = pageNumber;
        Progress = progress;
    }

    public int PageNumber { get; }

    /// <summary>From 0 to 1.</summary>
    public double Progress { get; }
}

public class ScanningContext : IDisposable
{
    /// <summary>
    /// The image context is ignored here, while NAPS2 keeps it to build the images it scans.
    /// </summary>
    public ScanningContext(ImageContext imageContext)
    {
    }

    /// <summary>TWAIN runs through a 32-bit worker in the real SDK; the stand-in has none to start.</summary>
    public void SetUpWin32Worker()
    {
    }

    public void Dispose()
    {
    }
}

public class ScanController
{
    private static readonly ScanDevice StandInDevice = new(Driver.Default, "stand-in", "Stand-in scanner");

    private readonly ScanningContext _scanningContext;

    public ScanController(ScanningContext scanningContext)
    {
        _scanningContext = scanningContext;
    }

    public event EventHandler<PageProgressEventArgs>? PageProgress;

    public Task<List<ScanDevice>> GetDeviceList() => GetDeviceList(Driver.Default);

    public Task<List<ScanDevice>> GetDeviceList(Driver driver)
    {
        var devices = new List<ScanDevice>();
        // NAPS2 asks the chosen driver for the attached scanners; this stub lists one fixed device
        // for Driver.Default and none for WIA or TWAIN.
        if (driver == Driver.Default)
        {
            devices.Add(StandInDevice);
        }
        return Task.FromResult(devices);
    }

    public Task<ScanCaps> GetCaps(ScanDevice device)
    {
        // NAPS2 reads capabilities from the device itself; this stub gives the same flatbed-only
        // set every time, and throws DeviceNotFoundException for any device but its own.
        if (!StandInDevice.Equals(device))
        {
            throw new DeviceNotFoundException();
        }

        var flatbed = new PerSourceCaps
        {
            BitDepthCaps = new BitDepthCaps { SupportsColor = true, SupportsGrayscale = true, SupportsBlackAndWhite = true },
            DpiCaps = new DpiCaps { CommonValues = [100, 150, 200, 300, 600] },
            PageSizeCaps = new PageSizeCaps { ScanArea = PageSize.Legal }
        };
        return Task.FromResult(new ScanCaps
        {
            PaperSourceCaps = new PaperSourceCaps { SupportsFlatbed = true },
            FlatbedCaps = flatbed
        });
    }

    /// <summary>Yields one blank page of the requested size and resolution from the stand-in device.</summary>
    public async IAsyncEnumerable<ProcessedImage> Scan(ScanOptions options,
        [System.Runtime.CompilerServices.EnumeratorCancellation] CancellationToken cancelToken = default)
    {
        if (options.Device == null || !StandInDevice.Equals(options.Device))
        {
            throw new DeviceNotFoundException();
        }
        // Feeder and duplex scans always fail here, because the stub device reports no feeder.
        if (options.PaperSource is PaperSource.Feeder or PaperSource.Duplex)
        {
            throw new DeviceFeederEmptyException();
        }

        cancelToken.ThrowIfCancellationRequested();
        PageProgress?.Invoke(this, new PageProgressEventArgs(1, 0));
        await Task.Yield();
        var size = options.PageSize ?? PageSize.Letter;
        int dpi = options.Dpi > 0 ? options.Dpi : 300;
        // Where NAPS2 returns the pages the scanner delivers, this stub makes one white page sized
        // from the options: Letter at 300 dpi gives 215.9 / 25.4 * 300 = 2550 by 279.4 / 25.4 *
        // 300 = 3300 pixels.
        int width = (int)Math.Round(size.WidthInMm / 25.4m * dpi);
        int height = (int)Math.Round(size.HeightInMm / 25.4m * dpi);
        var image = WpfImage.CreateBlank(width, height, dpi);
        PageProgress?.Invoke(this, new PageProgressEventArgs(1, 1));
        yield return new ProcessedImage(image);
    }
}
