namespace WelraBex.Modules.Inventory;

/// <summary>
/// The Zebra label a barcode printer takes; the value is BarcodeLabelHelpers.CreateLabel's label
/// size: 4 a 4×6 label, any other value a 2×4 label.
/// </summary>
public enum ZebraLabelSize
{
    Small = 3,
    Large = 4,
}
