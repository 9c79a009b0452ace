/*
 * Builds one fixed-width export text from a header record and three lists of count rows. The
 * records are joined with no separators between them. Header fields are written first,
 * space-padded. Then come each bracket of every job-type section, a totals row summed across those
 * brackets, the other-than-full-time rows and finally the new-hire rows. One counter numbers rows
 * across all four groups, and each call writes that number back into the row objects, recomputes
 * each row's ColumnO and may overwrite Skipped rows, so the lists are changed by every export.
 */
using System;
using System.Linq;
using System.Text;
using Galteza.Data.Enums;
using WahooORM;

namespace WelraBex.Modules.HumanResources;

/// <summary>
/// Holds the header values and the three row lists that GetFormattedExportFileContents turns into
/// export text; the class itself does no validation of any value.
/// </summary>
public class Eeo4Header
{
    /// <summary>
    /// The header strings carry no length checks of their own; their widths are fixed only when
    /// written out, where a null value becomes all spaces.
    /// </summary>
    public string? ControlNumber { get; set; }
    public string? FunctionCode { get; set; }
    public string? JurisdictionName { get; set; }
    public string? Title { get; set; }
    public string? Street { get; set; }
    public string? CityName { get; set; }
    public string? CountyName { get; set; }
    public string? StateAbbreviation { get; set; }
    public string? ZipCode { get; set; }

    /// <summary>
    /// A new builder is made on every call and returned as is, so the caller must call ToString;
    /// the layout is the 147-character header followed by rows of 77 characters each.
    /// </summary>
    public StringBuilder GetFormattedExportFileContents()
    {
        var localeexportfile = new StringBuilder();

        // Each header field is padded with spaces to its width, e.g. a ControlNumber of "123"
        // becomes "123" and five spaces. PadRight never shortens, so a longer value pushes every
        // later field to the right.
        localeexportfile.Append((ControlNumber ?? string.Empty).PadRight(8));
        localeexportfile.Append((FunctionCode ?? string.Empty).PadRight(2));
        localeexportfile.Append((JurisdictionName ?? string.Empty).PadRight(30));
        localeexportfile.Append((Title ?? string.Empty).PadRight(30));
        localeexportfile.Append((Street ?? string.Empty).PadRight(30));
        localeexportfile.Append((CityName ?? string.Empty).PadRight(20));
        localeexportfile.Append((CountyName ?? string.Empty).PadRight(20));
        localeexportfile.Append((StateAbbreviation ?? string.Empty).PadRight(2));
        // The header widths add up to 8+2+30+30+30+20+20+2+5 = 147 characters when every value
        // fits.
        localeexportfile.Append((ZipCode ?? string.Empty).PadRight(5));

        // The counter starts at 1 and is never reset between the four row groups, so the numbering
        // runs on through the totals row and both later lists.
        int examplerownumber = 1;


        // Sections and their brackets are written in list order. With no sections, no detail rows
        // appear and the totals row is numbered 1.
        foreach (var jobtypecategorysection in JobTypeCategoryList)
        {

            foreach (var employmentdetailbracket in jobtypecategorysection.EmploymentDetailBrackets)
            {
                // The assignment inside Append both stores the row number on the object and writes
                // it. The number is zero-padded to two characters, so row 7 becomes "07", but row
                // 100 and later take three characters.
                localeexportfile.Append((employmentdetailbracket.RowNumber = examplerownumber).ToString().PadLeft(2, '0'));
                // Each count is zero-padded to five characters, e.g. 42 becomes "00042". A value
                // of six or more digits is written in full and shifts the fields after it. A row
                // is 2 + 15 × 5 = 77 characters.
                localeexportfile.Append(employmentdetailbracket.ColumnA.ToString().PadLeft(5, '0'));
                localeexportfile.Append(employmentdetailbracket.ColumnB.ToString().PadLeft(5, '0'));
                localeexportfile.Append(employmentdetailbracket.ColumnC.ToString().PadLeft(5, '0'));
                localeexportfile.Append(employmentdetailbracket.ColumnD.ToString().PadLeft(5, '0'));
                localeexportfile.Append(employmentdetailbracket.ColumnE.ToString().PadLeft(5, '0'));
                localeexportfile.Append(employmentdetailbracket.ColumnF.ToString().PadLeft(5, '0'));
                localeexportfile.Append(employmentdetailbracket.ColumnG.ToString().PadLeft(5, '0'));
                localeexportfile.Append(employmentdetailbracket.ColumnH.ToString().PadLeft(5, '0'));
                localeexportfile.Append(employmentdetailbracket.ColumnI.ToString().PadLeft(5, '0'));
                localeexportfile.Append(employmentdetailbracket.ColumnJ.ToString().PadLeft(5, '0'));
                localeexportfile.Append(employmentdetailbracket.ColumnK.ToString().PadLeft(5, '0'));
                localeexportfile.Append(employmentdetailbracket.ColumnL.ToString().PadLeft(5, '0'));
                // Column N is written before column M here and in every row group below; changing
                // that order moves both fields in the output.
                localeexportfile.Append(employmentdetailbracket.ColumnN.ToString().PadLeft(5, '0'));
                localeexportfile.Append(employmentdetailbracket.ColumnM.ToString().PadLeft(5, '0'));
                // ColumnO is recomputed from the fourteen other columns before it is written, so
                // any value it held before is discarded; e.g. 1 in A and 2 in M with the rest zero
                // gives 3.
                employmentdetailbracket.ColumnO = employmentdetailbracket.ColumnA + employmentdetailbracket.ColumnB + employmentdetailbracket.ColumnC + employmentdetailbracket.ColumnD + employmentdetailbracket.ColumnE + employmentdetailbracket.ColumnF + employmentdetailbracket.ColumnG + employmentdetailbracket.ColumnH + employmentdetailbracket.ColumnI + employmentdetailbracket.ColumnJ + employmentdetailbracket.ColumnK + employmentdetailbracket.ColumnL + employmentdetailbracket.ColumnM + employmentdetailbracket.ColumnN;
                localeexportfile.Append(employmentdetailbracket.ColumnO.ToString().PadLeft(5, '0'));
                examplerownumber++;
            }

        }

        #region Job Type Category Total line
        // These totals must come after the loop above, because the ColumnO total reads the values
        // that loop just recomputed. Each column is a nested sum over every bracket of every
        // section, giving 0 for empty lists; e.g. brackets with ColumnA of 2, 3 and 5 across two
        // sections total 10.
        _jobTypeCategoryListTotals.ColumnA = JobTypeCategoryList.Sum(colsum => colsum.EmploymentDetailBrackets.Sum(coldetailsum => coldetailsum.ColumnA));
        _jobTypeCategoryListTotals.ColumnB = JobTypeCategoryList.Sum(colsum => colsum.EmploymentDetailBrackets.Sum(coldetailsum => coldetailsum.ColumnB));
        _jobTypeCategoryListTotals.ColumnC = JobTypeCategoryList.Sum(colsum => colsum.EmploymentDetailBrackets.Sum(coldetailsum => coldetailsum.ColumnC));
        _jobTypeCategoryListTotals.ColumnD = JobTypeCategoryList.Sum(colsum => colsum.EmploymentDetailBrackets.Sum(coldetailsum => coldetailsum.ColumnD));
        _jobTypeCategoryListTotals.ColumnE = JobTypeCategoryList.Sum(colsum => colsum.EmploymentDetailBrackets.Sum(coldetailsum => coldetailsum.ColumnE));
        _jobTypeCategoryListTotals.ColumnF = JobTypeCategoryList.Sum(colsum => colsum.EmploymentDetailBrackets.Sum(coldetailsum => coldetailsum.ColumnF));
        _jobTypeCategoryListTotals.ColumnG = JobTypeCategoryList.Sum(colsum => colsum.EmploymentDetailBrackets.Sum(coldetailsum => coldetailsum.ColumnG));
        _jobTypeCategoryListTotals.ColumnH = JobTypeCategoryList.Sum(colsum => colsum.EmploymentDetailBrackets.Sum(coldetailsum => coldetailsum.ColumnH));
        _jobTypeCategoryListTotals.ColumnI = JobTypeCategoryList.Sum(colsum => colsum.EmploymentDetailBrackets.Sum(coldetailsum => coldetailsum.ColumnI));
        _jobTypeCategoryListTotals.ColumnJ = JobTypeCategoryList.Sum(colsum => colsum.EmploymentDetailBrackets.Sum(coldetailsum => coldetailsum.ColumnJ));
        _jobTypeCategoryListTotals.ColumnK = JobTypeCategoryList.Sum(colsum => colsum.EmploymentDetailBrackets.Sum(coldetailsum => coldetailsum.ColumnK));
        _jobTypeCategoryListTotals.ColumnL = JobTypeCategoryList.Sum(colsum => colsum.EmploymentDetailBrackets.Sum(coldetailsum => coldetailsum.ColumnL));
        _jobTypeCategoryListTotals.ColumnM = JobTypeCategoryList.Sum(colsum => colsum.EmploymentDetailBrackets.Sum(coldetailsum => coldetailsum.ColumnM));
        _jobTypeCategoryListTotals.ColumnN = JobTypeCategoryList.Sum(colsum => colsum.EmploymentDetailBrackets.Sum(coldetailsum => coldetailsum.ColumnN));
        // Since every bracket's ColumnO was just set to its own row sum, this total equals the sum
        // of the A to N totals above.
        _jobTypeCategoryListTotals.ColumnO = JobTypeCategoryList.Sum(colsum => colsum.EmploymentDetailBrackets.Sum(coldetailsum => coldetailsum.ColumnO));

        // The totals row takes the next number after the last bracket, e.g. row 6 when there are
        // five brackets, and is written in the same 77-character layout.
        localeexportfile.Append((_jobTypeCategoryListTotals.RowNumber = examplerownumber).ToString().PadLeft(2, '0'));
        localeexportfile.Append(_jobTypeCategoryListTotals.ColumnA.ToString().PadLeft(5, '0'));
        localeexportfile.Append(_jobTypeCategoryListTotals.ColumnB.ToString().PadLeft(5, '0'));
        localeexportfile.Append(_jobTypeCategoryListTotals.ColumnC.ToString().PadLeft(5, '0'));
        localeexportfile.Append(_jobTypeCategoryListTotals.ColumnD.ToString().PadLeft(5, '0'));
        localeexportfile.Append(_jobTypeCategoryListTotals.ColumnE.ToString().PadLeft(5, '0'));
        localeexportfile.Append(_jobTypeCategoryListTotals.ColumnF.ToString().PadLeft(5, '0'));
        localeexportfile.Append(_jobTypeCategoryListTotals.ColumnG.ToString().PadLeft(5, '0'));
        localeexportfile.Append(_jobTypeCategoryListTotals.ColumnH.ToString().PadLeft(5, '0'));
        localeexportfile.Append(_jobTypeCategoryListTotals.ColumnI.ToString().PadLeft(5, '0'));
        localeexportfile.Append(_jobTypeCategoryListTotals.ColumnJ.ToString().PadLeft(5, '0'));
        localeexportfile.Append(_jobTypeCategoryListTotals.ColumnK.ToString().PadLeft(5, '0'));
        localeexportfile.Append(_jobTypeCategoryListTotals.ColumnL.ToString().PadLeft(5, '0'));
        localeexportfile.Append(_jobTypeCategoryListTotals.ColumnN.ToString().PadLeft(5, '0'));
        localeexportfile.Append(_jobTypeCategoryListTotals.ColumnM.ToString().PadLeft(5, '0'));
        localeexportfile.Append(_jobTypeCategoryListTotals.ColumnO.ToString().PadLeft(5, '0'));
        // Advancing here makes the first other-than-full-time row follow the totals row, e.g. as
        // row 7.
        examplerownumber++;
        #endregion

        // These rows are written in list order and stay numbered on from the totals row.
        foreach (var otherthanfulltimeline in OtherThanFullTimeList)
        {
            // A line marked Skipped is overwritten with the column sums of the other lines in the
            // list as they stand when it is reached, so its own earlier counts are not added in
            // again. Lines later in the list have not yet had their ColumnO recomputed at that point.
            if (otherthanfulltimeline.EeoJobCategory.Equals(EeoJobCategoryEnum.Skipped))
            {
                otherthanfulltimeline.ColumnA = OtherThanFullTimeList.Sum(colsum => colsum.ColumnA) - otherthanfulltimeline.ColumnA;
                otherthanfulltimeline.ColumnB = OtherThanFullTimeList.Sum(colsum => colsum.ColumnB) - otherthanfulltimeline.ColumnB;
                otherthanfulltimeline.ColumnC = OtherThanFullTimeList.Sum(colsum => colsum.ColumnC) - otherthanfulltimeline.ColumnC;
                otherthanfulltimeline.ColumnD = OtherThanFullTimeList.Sum(colsum => colsum.ColumnD) - otherthanfulltimeline.ColumnD;
                otherthanfulltimeline.ColumnE = OtherThanFullTimeList.Sum(colsum => colsum.ColumnE) - otherthanfulltimeline.ColumnE;
                otherthanfulltimeline.ColumnF = OtherThanFullTimeList.Sum(colsum => colsum.ColumnF) - otherthanfulltimeline.ColumnF;
                otherthanfulltimeline.ColumnG = OtherThanFullTimeList.Sum(colsum => colsum.ColumnG) - otherthanfulltimeline.ColumnG;
                otherthanfulltimeline.ColumnH = OtherThanFullTimeList.Sum(colsum => colsum.ColumnH) - otherthanfulltimeline.ColumnH;
                otherthanfulltimeline.ColumnI = OtherThanFullTimeList.Sum(colsum => colsum.ColumnI) - otherthanfulltimeline.ColumnI;
                otherthanfulltimeline.ColumnJ = OtherThanFullTimeList.Sum(colsum => colsum.ColumnJ) - otherthanfulltimeline.ColumnJ;
                otherthanfulltimeline.ColumnK = OtherThanFullTimeList.Sum(colsum => colsum.ColumnK) - otherthanfulltimeline.ColumnK;
                otherthanfulltimeline.ColumnL = OtherThanFullTimeList.Sum(colsum => colsum.ColumnL) - otherthanfulltimeline.ColumnL;
                otherthanfulltimeline.ColumnM = OtherThanFullTimeList.Sum(colsum => colsum.ColumnM) - otherthanfulltimeline.ColumnM;
                otherthanfulltimeline.ColumnN = OtherThanFullTimeList.Sum(colsum => colsum.ColumnN) - otherthanfulltimeline.ColumnN;
                otherthanfulltimeline.ColumnO = OtherThanFullTimeList.Sum(colsum => colsum.ColumnO);
            }

            // A Skipped line is written in the same layout as every other line once its columns
            // have been replaced.
            localeexportfile.Append((otherthanfulltimeline.RowNumber = examplerownumber).ToString().PadLeft(2, '0'));
            localeexportfile.Append(otherthanfulltimeline.ColumnA.ToString().PadLeft(5, '0'));
            localeexportfile.Append(otherthanfulltimeline.ColumnB.ToString().PadLeft(5, '0'));
            localeexportfile.Append(otherthanfulltimeline.ColumnC.ToString().PadLeft(5, '0'));
            localeexportfile.Append(otherthanfulltimeline.ColumnD.ToString().PadLeft(5, '0'));
            localeexportfile.Append(otherthanfulltimeline.ColumnE.ToString().PadLeft(5, '0'));
            localeexportfile.Append(otherthanfulltimeline.ColumnF.ToString().PadLeft(5, '0'));
            localeexportfile.Append(otherthanfulltimeline.ColumnG.ToString().PadLeft(5, '0'));
            localeexportfile.Append(otherthanfulltimeline.ColumnH.ToString().PadLeft(5, '0'));
            localeexportfile.Append(otherthanfulltimeline.ColumnI.ToString().PadLeft(5, '0'));
            localeexportfile.Append(otherthanfulltimeline.ColumnJ.ToString().PadLeft(5, '0'));
            localeexportfile.Append(otherthanfulltimeline.ColumnK.ToString().PadLeft(5, '0'));
            localeexportfile.Append(otherthanfulltimeline.ColumnL.ToString().PadLeft(5, '0'));
            localeexportfile.Append(otherthanfulltimeline.ColumnN.ToString().PadLeft(5, '0'));
            localeexportfile.Append(otherthanfulltimeline.ColumnM.ToString().PadLeft(5, '0'));
            // For every line, a Skipped one included, the ColumnO written out is the sum of its
            // fourteen columns as they stand after any replacement above.
            otherthanfulltimeline.ColumnO = otherthanfulltimeline.ColumnA + otherthanfulltimeline.ColumnB + otherthanfulltimeline.ColumnC + otherthanfulltimeline.ColumnD + otherthanfulltimeline.ColumnE + otherthanfulltimeline.ColumnF + otherthanfulltimeline.ColumnG + otherthanfulltimeline.ColumnH + otherthanfulltimeline.ColumnI + otherthanfulltimeline.ColumnJ + otherthanfulltimeline.ColumnK + otherthanfulltimeline.ColumnL + otherthanfulltimeline.ColumnM + otherthanfulltimeline.ColumnN;
            localeexportfile.Append(otherthanfulltimeline.ColumnO.ToString().PadLeft(5, '0'));
            // The counter is left on the number the first new-hire row will take.
            examplerownumber++;
        }

        // New-hire rows continue the numbering, e.g. five brackets, a totals row 6 and three
        // other-than-full-time rows 7 to 9 put the first new hire at 10.
        foreach (var newhiresline in NewHiresList)
        {
            // A Skipped line here is likewise filled with the column sums of the other lines at the
            // moment it is reached.
            if (newhiresline.EeoJobCategory.Equals(EeoJobCategoryEnum.Skipped))
            {
                // The same take-off arithmetic as above, limited to NewHiresList, so counts from
                // the other two groups never enter a Skipped new-hire line.
                newhiresline.ColumnA = NewHiresList.Sum(colsum => colsum.ColumnA) - newhiresline.ColumnA;
                newhiresline.ColumnB = NewHiresList.Sum(colsum => colsum.ColumnB) - newhiresline.ColumnB;
                newhiresline.ColumnC = NewHiresList.Sum(colsum => colsum.ColumnC) - newhiresline.ColumnC;
                newhiresline.ColumnD = NewHiresList.Sum(colsum => colsum.ColumnD) - newhiresline.ColumnD;
                newhiresline.ColumnE = NewHiresList.Sum(colsum => colsum.ColumnE) - newhiresline.ColumnE;
                newhiresline.ColumnF = NewHiresList.Sum(colsum => colsum.ColumnF) - newhiresline.ColumnF;
                newhiresline.ColumnG = NewHiresList.Sum(colsum => colsum.ColumnG) - newhiresline.ColumnG;
                newhiresline.ColumnH = NewHiresList.Sum(colsum => colsum.ColumnH) - newhiresline.ColumnH;
                newhiresline.ColumnI = NewHiresList.Sum(colsum => colsum.ColumnI) - newhiresline.ColumnI;
                newhiresline.ColumnJ = NewHiresList.Sum(colsum => colsum.ColumnJ) - newhiresline.ColumnJ;
                newhiresline.ColumnK = NewHiresList.Sum(colsum => colsum.ColumnK) - newhiresline.ColumnK;
                newhiresline.ColumnL = NewHiresList.Sum(colsum => colsum.ColumnL) - newhiresline.ColumnL;
                newhiresline.ColumnM = NewHiresList.Sum(colsum => colsum.ColumnM) - newhiresline.ColumnM;
                newhiresline.ColumnN = NewHiresList.Sum(colsum => colsum.ColumnN) - newhiresline.ColumnN;
                newhiresline.ColumnO = NewHiresList.Sum(colsum => colsum.ColumnO);
            }

            // The row number is stored on the object and written, as in the earlier groups.
            localeexportfile.Append((newhiresline.RowNumber = examplerownumber).ToString().PadLeft(2, '0'));
            localeexportfile.Append(newhiresline.ColumnA.ToString().PadLeft(5, '0'));
            localeexportfile.Append(newhiresline.ColumnB.ToString().PadLeft(5, '0'));
            localeexportfile.Append(newhiresline.ColumnC.ToString().PadLeft(5, '0'));
            localeexportfile.Append(newhiresline.ColumnD.ToString().PadLeft(5, '0'));
            localeexportfile.Append(newhiresline.ColumnE.ToString().PadLeft(5, '0'));
            localeexportfile.Append(newhiresline.ColumnF.ToString().PadLeft(5, '0'));
            localeexportfile.Append(newhiresline.ColumnG.ToString().PadLeft(5, '0'));
            localeexportfile.Append(newhiresline.ColumnH.ToString().PadLeft(5, '0'));
            localeexportfile.Append(newhiresline.ColumnI.ToString().PadLeft(5, '0'));
            localeexportfile.Append(newhiresline.ColumnJ.ToString().PadLeft(5, '0'));
            localeexportfile.Append(newhiresline.ColumnK.ToString().PadLeft(5, '0'));
            localeexportfile.Append(newhiresline.ColumnL.ToString().PadLeft(5, '0'));
            localeexportfile.Append(newhiresline.ColumnN.ToString().PadLeft(5, '0'));
            localeexportfile.Append(newhiresline.ColumnM.ToString().PadLeft(5, '0'));
            // As above, ColumnO is rebuilt from the fourteen columns, so the value written for a
            // Skipped line is the sum of its replaced columns.
            newhiresline.ColumnO = newhiresline.ColumnA + newhiresline.ColumnB + newhiresline.ColumnC + newhiresline.ColumnD + newhiresline.ColumnE + newhiresline.ColumnF + newhiresline.ColumnG + newhiresline.ColumnH + newhiresline.ColumnI + newhiresline.ColumnJ + newhiresline.ColumnK + newhiresline.ColumnL + newhiresline.ColumnM + newhiresline.ColumnN;
            localeexportfile.Append(newhiresline.ColumnO.ToString().PadLeft(5, '0'));
            examplerownumber++;
        }



        // The returned text holds the header and all rows back to back with no line breaks. The
        // row objects keep their new row numbers, ColumnO values and any Skipped replacements
        // after the call.
        return localeexportfile;
    }

    /// <summary>
    /// Starts as an empty collection; each section's EmploymentDetailBrackets supply the detail
    /// rows and feed the totals row.
    /// </summary>
    public SynchronizedObservableCollection<EeoJobTypeReportingSection> JobTypeCategoryList { get; set; } = [];

    /// <summary>
    /// One totals object per header, refilled on every call; its values and row number come only
    /// from the current lists.
    /// </summary>
    private readonly Eeo4EmploymentDetail _jobTypeCategoryListTotals = new();

    /// <summary>
    /// Rows written after the totals row; a line whose EeoJobCategory is Skipped is filled from the
    /// other lines of this list.
    /// </summary>
    public SynchronizedObservableCollection<Eeo4EmploymentDetail> OtherThanFullTimeList { get; set; } = [];

    /// <summary>
    /// Rows written last, handled the same way as OtherThanFullTimeList but summed only within this
    /// list.
    /// </summary>
    public SynchronizedObservableCollection<Eeo4EmploymentDetail> NewHiresList { get; set; } = [];
}
