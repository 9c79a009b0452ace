// Part of the stand-in for Syncfusion.XlsIO: the option enums the callers use.
namespace Syncfusion.XlsIO;

public enum ExcelVersion
{
    Excel97to2003,
    Excel2007,
    Xlsx
}

public enum ExcelHAlign
{
    HAlignGeneral,
    HAlignLeft,
    HAlignCenter,
    HAlignRight,
    HAlignFill,
    HAlignJustify,
    HAlignCenterAcrossSelection,
    HAlignDistributed
}

public enum ExcelVAlign
{
    VAlignTop,
    VAlignCenter,
    VAlignBottom,
    VAlignJustify,
    VAlignDistributed
}

public enum ExcelLineStyle
{
    None,
    Thin,
    Medium,
    Dashed,
    Dotted,
    Thick,
    Double,
    Hair,
    Medium_dashed,
    Dash_dot,
    Medium_dash_dot,
    Dash_dot_dot,
    Medium_dash_dot_dot,
    Slanted_dash_dot
}

public enum ExcelBordersIndex
{
    DiagonalDown,
    DiagonalUp,
    EdgeLeft,
    EdgeTop,
    EdgeBottom,
    EdgeRight,
    InsideVertical,
    InsideHorizontal
}

public enum ExcelGroupBy
{
    ByRows,
}

/// <summary>The file kinds an export is asked for.</summary>
public enum ExcelFileType
{
    Xls,
    Xlsx
}
