namespace WelraBex.Modules.HumanResources;

/// <summary>The spreadsheet format asked of ExcelExport's writers (old .xls or .xlsx).</summary>
public enum ExcelFileType
{
    Xls,
    Xlsx
}
