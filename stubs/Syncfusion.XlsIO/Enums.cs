// Part of the stand-in for Syncfusion.XlsIO: the option enums the callers use.
namespace Syncfusion.XlsIO;

public enum ExcelVersion
{
    Excel97to2003,
    Excel2007
}

public enum ExcelHAlign
{
    HAlignGeneral,
    HAlignLeft,
    HAlignRight,
    HAlignCenterAcrossSelection
}

public enum ExcelVAlign
{
    VAlignTop,
    VAlignCenter,
    VAlignBottom
}

public enum ExcelLineStyle
{
    None,
    Medium,
    Dotted,
    Double
}

public enum ExcelBordersIndex
{
    DiagonalDown,
    EdgeTop,
    EdgeBottom,
    EdgeRight
}

public enum ExcelGroupBy
{
    ByRows,
}
