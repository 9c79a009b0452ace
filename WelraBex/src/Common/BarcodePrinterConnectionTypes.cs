namespace WelraBex.Common;

/// <summary>
/// How a barcode printer is reached: over the network (raw TCP, CogZebraController), the only
/// connection the label print paths read (TCP:address:port).
/// </summary>
public enum BarcodePrinterConnectionTypes
{
    Network
}
