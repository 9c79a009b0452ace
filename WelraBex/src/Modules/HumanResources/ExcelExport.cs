using WelraBex.Common;
using Syncfusion.XlsIO;

namespace WelraBex.Modules.HumanResources;

public static class ExcelExport
{
    /// <summary>
    /// Writes the rows to a single-sheet workbook at filePath. Nothing is written when dt is null
    /// or filePath is null or empty; excelType is not read. Column numbers in the style calls are
    /// 1-based and must track the property order of Pr457GLayout, since ImportData lays the
    /// properties out left to right.
    /// </summary>
    public static void Write457GExcelFile(IEnumerable<Pr457GLayout> dt, ExcelFileType excelType, string filePath)
    {
        if (dt == null || string.IsNullOrEmpty(filePath))
        {
            return;
        }
        // Create an instance of ExcelEngine.
        var engine = new ExcelEngine();

        // Get the Excel application instance to which all other applications and Excel objects belong.
        var app = engine.Excel;

        // Set the default application version as Excel 2007.
        app.DefaultVersion = ExcelVersion.Excel2007;

        // A new workbook is created.[Equivalent to creating a new workbook in MS Excel]
        // The new workbook will have 1 worksheets
        var workbook = app.Workbooks.Create(1);

        // The first worksheet object in the worksheets collection is accessed.
        var worksheet = workbook.Worksheets[0];

        //Add and Create a default style for Date Format
        AddDefaultWorkbookStyles(workbook);
        //Set the stylename to the specific range of cells
        worksheet.SetDefaultColumnStyle(4, 6, workbook.Styles["DateFormatStyle"]);
        // Columns 7 to 9 get two decimals; 10 and 11 are whole-number percents. Moving a field in
        // Pr457GLayout shifts which column receives which format.
        worksheet.SetDefaultColumnStyle(7, 9, workbook.Styles["DoubleFormatStyle"]);
        worksheet.SetDefaultColumnStyle(3, 3, workbook.Styles["TextFormatStyle"]);
        worksheet.SetDefaultColumnStyle(12, 17, workbook.Styles["TextFormatStyle"]);
        worksheet.SetDefaultColumnStyle(10, 11, workbook.Styles["PercentFormatStyle"]);
        // The true argument writes property names as headers in row 1, so data starts in row 2
        // under the styled columns.
        worksheet.ImportData(dt, 1, 1, true);
        // The file is saved and closed before the engine is disposed. If SaveAs throws, Close and
        // Dispose are skipped, because no try/finally is used.
        workbook.SaveAs(filePath);
        workbook.Close();
        engine.Dispose();
    }

    /// <summary>
    /// Same layout as the 457 export, except that column 10 is a decimal column here and only
    /// column 11 is a percent. These ranges are bound to the property order of MoneyPurchaseLayout.
    /// </summary>
    public static void WriteMoneyPurchaseExcelFile(IEnumerable<MoneyPurchaseLayout> dt, ExcelFileType excelType, string filePath)
    {
        if (dt == null || string.IsNullOrEmpty(filePath))
        {
            return;
        }
        // Create an instance of ExcelEngine.
        var engine = new ExcelEngine();

        // Get the Excel application instance to which all other applications and Excel objects belong.
        var app = engine.Excel;

        // Set the default application version as Excel 2007.
        app.DefaultVersion = ExcelVersion.Excel2007;

        // A new workbook is created.[Equivalent to creating a new workbook in MS Excel]
        // The new workbook will have 1 worksheets
        var workbook = app.Workbooks.Create(1);

        // The first worksheet object in the worksheets collection is accessed.
        var worksheet = workbook.Worksheets[0];

        //Add and Create a default style for Date Format
        AddDefaultWorkbookStyles(workbook);
        //Set the stylename to the specific range of cells
        worksheet.SetDefaultColumnStyle(4, 6, workbook.Styles["DateFormatStyle"]);
        worksheet.SetDefaultColumnStyle(7, 10, workbook.Styles["DoubleFormatStyle"]);
        worksheet.SetDefaultColumnStyle(3, 3, workbook.Styles["TextFormatStyle"]);
        worksheet.SetDefaultColumnStyle(12, 17, workbook.Styles["TextFormatStyle"]);
        worksheet.SetDefaultColumnStyle(11, 11, workbook.Styles["PercentFormatStyle"]);
        worksheet.ImportData(dt, 1, 1, true);
        workbook.SaveAs(filePath);
        workbook.Close();
        engine.Dispose();
    }

    /// <summary>
    /// The rows are dynamic, so the column styles assume the query yields text in columns 1 to 2
    /// and 4 to 7 and a date in column 3. A change to the shape of the query must be matched here.
    /// </summary>
    public static void WriteClearinghouseExcelFile(IEnumerable<dynamic> dt, ExcelFileType excelType, string filePath)
    {
        if (dt == null || string.IsNullOrEmpty(filePath))
        {
            return;
        }
        // Create an instance of ExcelEngine.
        var engine = new ExcelEngine();

        // Get the Excel application instance to which all other applications and Excel objects belong.
        var app = engine.Excel;

        // Set the default application version as Excel 2007.
        app.DefaultVersion = ExcelVersion.Excel2007;

        // A new workbook is created.[Equivalent to creating a new workbook in MS Excel]
        // The new workbook will have 1 worksheets
        var workbook = app.Workbooks.Create(1);

        // The first worksheet object in the worksheets collection is accessed.
        var worksheet = workbook.Worksheets[0];

        //Add and Create a default style for Date Format
        AddDefaultWorkbookStyles(workbook);
        
        //Set the stylename to the specific range of cells
        worksheet.SetDefaultColumnStyle(1, 2, workbook.Styles["TextFormatStyle"]);
        worksheet.SetDefaultColumnStyle(3, 3, workbook.Styles["DateFormatStyle"]);
        worksheet.SetDefaultColumnStyle(4, 7, workbook.Styles["TextFormatStyle"]);

        // Headers come from the member names of the first row's object when the true argument is
        // passed.
        worksheet.ImportData(dt, 1, 1, true);

        workbook.SaveAs(filePath);
        workbook.Close();
        engine.Dispose();
    }

    /// <summary>
    /// Writes a fixed 63-column sheet (A through BK) with headers written by hand, then imports the
    /// data from row 2 with no generated header. Each row object must therefore supply its members
    /// in exactly this column order, or values land under the wrong header.
    /// </summary>
    public static void WriteAbsenceProExcelFile(IEnumerable<dynamic> dt, ExcelFileType excelType, string filePath)
    {
        if (dt == null || string.IsNullOrEmpty(filePath))
        {
            return;
        }
        // Create an instance of ExcelEngine.
        var engine = new ExcelEngine();

        // Get the Excel application instance to which all other applications and Excel objects belong.
        var app = engine.Excel;

        // Set the default application version as Excel 2007.
        app.DefaultVersion = ExcelVersion.Excel2007;

        // A new workbook is created.[Equivalent to creating a new workbook in MS Excel]
        // The new workbook will have 1 worksheets
        var workbook = app.Workbooks.Create(1);

        // The first worksheet object in the worksheets collection is accessed.
        var worksheet = workbook.Worksheets[0];

        //Add and Create a default style for Date Format
        AddDefaultWorkbookStyles(workbook);
        
        // Put headers in first row.
        worksheet.Range["A1"].Text = "Account Number";
        // Each header string must stay aligned with its column letter. Column number n in the
        // style calls below is letter n, so for example P is 16, AL is 38 and BK is 63.
        worksheet.Range["B1"].Text = "Account Name";
        worksheet.Range["C1"].Text = "Employee Number";
        worksheet.Range["D1"].Text = "Employee Social Security Number";
        worksheet.Range["E1"].Text = "First Name";
        worksheet.Range["F1"].Text = "Middle Initial";
        worksheet.Range["G1"].Text = "Last Name";
        worksheet.Range["H1"].Text = "Home Address 1";
        worksheet.Range["I1"].Text = "Home Address 2";
        worksheet.Range["J1"].Text = "Home City";
        worksheet.Range["K1"].Text = "Home State / Province";
        worksheet.Range["L1"].Text = "Home Zip / Postal Code";
        worksheet.Range["M1"].Text = "Home Country";
        worksheet.Range["N1"].Text = "Home Phone Number";
        worksheet.Range["O1"].Text = "Gender";
        worksheet.Range["P1"].Text = "Date of Birth";
        worksheet.Range["Q1"].Text = "Primary Language";
        worksheet.Range["R1"].Text = "Work Address ID";
        worksheet.Range["S1"].Text = "Work Address 1";
        worksheet.Range["T1"].Text = "Work Address 2";
        worksheet.Range["U1"].Text = "Work City";
        worksheet.Range["V1"].Text = "Work State / Province";
        worksheet.Range["W1"].Text = "Work Zip / Postal Code";
        worksheet.Range["X1"].Text = "Work Country";
        worksheet.Range["Y1"].Text = "Work Phone Number";
        worksheet.Range["Z1"].Text = "Work Phone Extension";
        worksheet.Range["AA1"].Text = "Business Unit";
        worksheet.Range["AB1"].Text = "Organization";
        worksheet.Range["AC1"].Text = "FLSA: Exempt vs. Nonexempt";
        worksheet.Range["AD1"].Text = "Salary vs. Hourly";
        worksheet.Range["AE1"].Text = "Union vs. Nonunion";
        worksheet.Range["AF1"].Text = "Employee Group 4";
        worksheet.Range["AG1"].Text = "Employee Group 5";
        worksheet.Range["AH1"].Text = "Employee Group 6";
        worksheet.Range["AI1"].Text = "Employee Group 7";
        worksheet.Range["AJ1"].Text = "Employee Group 8";
        worksheet.Range["AK1"].Text = "Full Time / Part-Time Status";
        worksheet.Range["AL1"].Text = "Hire Date";
        worksheet.Range["AM1"].Text = "Adjusted Employment Date";
        worksheet.Range["AN1"].Text = "Anniversary Date";
        worksheet.Range["AO1"].Text = "Termination Date";
        worksheet.Range["AP1"].Text = "Hours Worked Previous 12 Months";
        worksheet.Range["AQ1"].Text = "Key Employee";
        worksheet.Range["AR1"].Text = "Job Title";
        worksheet.Range["AS1"].Text = "Work E-mail Address";
        worksheet.Range["AT1"].Text = "Scheduled Hours per Week";
        worksheet.Range["AU1"].Text = "Scheduled Number of Days per Week";
        worksheet.Range["AV1"].Text = "Additional Letter Recipient E-mail Addresses";
        worksheet.Range["AW1"].Text = "Spouse Employed at the Employee's Account";
        worksheet.Range["AX1"].Text = "Spouse Employee Number";
        worksheet.Range["AY1"].Text = "Employer Contact 1 IDS";
        worksheet.Range["AZ1"].Text = "Weekly STD Earnings";
        worksheet.Range["BA1"].Text = "STD Eligibility Date";
        worksheet.Range["BB1"].Text = "LTD Eligibility Date";
        worksheet.Range["BC1"].Text = "Employer Contact 2 IDS";
        worksheet.Range["BD1"].Text = "Employer Contact 3 IDS";
        worksheet.Range["BE1"].Text = "Employer Contact 4 IDS";
        worksheet.Range["BF1"].Text = "Employer Contact 5 IDS";
        worksheet.Range["BG1"].Text = "Employer Contact 6 IDS";
        worksheet.Range["BH1"].Text = "Employer Contact 7 IDS";
        worksheet.Range["BI1"].Text = "Employer Contact 8 IDS";
        worksheet.Range["BJ1"].Text = "Employer Contact 9 IDS";
        worksheet.Range["BK1"].Text = "Employer Contact 10 IDS";

        // Autofit runs while only the header row has content, so column widths follow header text
        // rather than the data that comes later.
        worksheet.UsedRange.AutofitColumns();

        //Set each column's own data type to force to worksheet to use the set formatting
        worksheet.SetDefaultColumnStyle(1, 15, workbook.Styles["TextFormatStyle"]);
        // Column 16 is P, the date of birth.
        worksheet.SetDefaultColumnStyle(16, 16, workbook.Styles["DateFormatStyle"]);
        worksheet.SetDefaultColumnStyle(17, 37, workbook.Styles["TextFormatStyle"]);
        // Columns 38 to 41 (AL to AO) hold the hire, adjusted, anniversary and termination dates.
        worksheet.SetDefaultColumnStyle(38, 41, workbook.Styles["DateFormatStyle"]);
        // Column 42 (AP) holds the hours worked in the previous 12 months, shown with two
        // decimals.
        worksheet.SetDefaultColumnStyle(42, 42, workbook.Styles["DoubleFormatStyle"]);
        worksheet.SetDefaultColumnStyle(43, 45, workbook.Styles["TextFormatStyle"]);
        // Column 46 (AT) holds the scheduled hours per week, and column 52 (AZ) holds the weekly
        // STD earnings.
        worksheet.SetDefaultColumnStyle(46, 46, workbook.Styles["DoubleFormatStyle"]);
        worksheet.SetDefaultColumnStyle(47, 51, workbook.Styles["TextFormatStyle"]);
        worksheet.SetDefaultColumnStyle(52, 52, workbook.Styles["DoubleFormatStyle"]);
        // Columns 53 and 54 (BA and BB) hold the STD and LTD eligibility dates.
        worksheet.SetDefaultColumnStyle(53, 54, workbook.Styles["DateFormatStyle"]);
        worksheet.SetDefaultColumnStyle(55, 63, workbook.Styles["TextFormatStyle"]);

        // The false argument suppresses a generated header, which would otherwise overwrite the
        // hand-written row 1.
        worksheet.ImportData(dt, 2, 1, false);

        workbook.SaveAs(filePath);
        workbook.Close();
        engine.Dispose();
    }

    /// <summary>
    /// Registers the named styles that the export methods look up by name. It must run once per
    /// workbook before any Styles["..."] lookup, because those names do not exist until it is
    /// called.
    /// </summary>
    private static void AddDefaultWorkbookStyles(IWorkbook workbook)
    {
        //Add the DateFormatStyle to the workbook
        var dateStyle = workbook.Styles.Add("DateFormatStyle");
        //Specify the date format to be used in the excel cell
        dateStyle.NumberFormat = "MM/dd/yyyy";
        //Set the horizontal alignment of the cell's content
        dateStyle.HorizontalAlignment = ExcelHAlign.HAlignRight;

        //Add DoubleFormatStyle to the workbook.
        var doubleStyle = workbook.Styles.Add("DoubleFormatStyle");
        //Here we use the decimal format to set the cell value. 
        doubleStyle.NumberFormat = "##0.00";
        //Set the horizontal alignment of the cell's content via HAlign property
        doubleStyle.HorizontalAlignment = ExcelHAlign.HAlignRight;

        // The "#0" format shows whole numbers with no percent sign and no scaling. A stored value
        // of 5 displays as 5, and 5.6 displays as 6.
        var percentStyle = workbook.Styles.Add("PercentFormatStyle");
        percentStyle.NumberFormat = "#0";

        // This style only sets left alignment and adds no "@" text format, so numeric-looking
        // values are still stored and shown as numbers.
        var textStyle = workbook.Styles.Add("TextFormatStyle");
        textStyle.HorizontalAlignment = ExcelHAlign.HAlignLeft;
    }
}
