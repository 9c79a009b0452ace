namespace WelraBex.Common;

/// <summary>
/// How a barcode printer is reached: over the network (raw TCP, CogZebraController) or as a
/// Windows printer by name.
/// </summary>
public enum BarcodePrinterConnectionTypes
{
    Network,
    WindowsPrinter
}
