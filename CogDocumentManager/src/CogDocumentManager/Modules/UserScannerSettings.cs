/*
 * Holds a user's NAPS2 scanner choices; each member except UseNativeUi is nullable and starts as
 * null.
 */
using NAPS2.Images;
using NAPS2.Scan;

namespace CogDocumentManager.Modules;

public class UserScannerSettings
{
    public ScanDevice? Device { get; set; }
    public PaperSource? Source { get; set; }
    public string? Size { get; set; }
    public int? Resolution { get; set; }
    public BitDepth? ColorMode { get; set; }
    public bool UseNativeUi { get; set; }
}
