// Stand-ins for the option enums of Syncfusion.UI.Xaml.Grid (Syncfusion.SfGrid.WPF) that the
// callers set on a grid.
namespace Syncfusion.UI.Xaml.Grid;

public enum GridSelectionMode
{
    None,
    Single,
    Multiple,
    Extended
}

public enum GridSelectionUnit
{
    Row,
    FullRow
}

public enum GridLengthUnitType
{
    None,
    AutoWithLastColumnFill,
    AutoWithHeader,
    Star
}

[Flags]
public enum GridCopyOption
{
    None = 0,
    CopyData = 1
}

[Flags]
public enum GridPasteOption
{
    None = 0,
    PasteData = 1,
}

public enum LiveDataUpdateMode
{
    Default,
    AllowChildViewUpdate
}

public enum ScrollMode
{
    None,
    Async
}

public enum UpdateTrigger
{
    OnLostFocus,
    OnTextChanged
}

public enum NumberPattern
{
    Numeric,
    Currency,
    Percent,
    HundredGroupString
}
