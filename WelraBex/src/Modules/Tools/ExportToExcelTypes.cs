namespace WelraBex.Modules.Tools;

/// <summary>
/// How an Excel export parameter is entered: one value, or a low and high value.
/// </summary>
public enum EntryType
{
    Single,
    Range
}

/// <summary>
/// The kind of value an Excel export parameter takes.
/// </summary>
public enum DataTypeKind
{
    StringParameter,
    IntegerParameter,
    NumberParameter,
    CurrencyParameter,
    DateParameter
}

/// <summary>
/// The tabs of the Excel export ribbon, in the order the window's ribbon lists them.
/// </summary>
public enum RibbonTabs
{
    Selection = 0,
    Execute = 1,
    Home = 2,
    Data = 3,
    View = 4,
    Design = 5
}
