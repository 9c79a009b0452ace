using System.ComponentModel;

namespace WelraBex.Common;

/// <summary>
/// The tax forms the program fills. A member's name is also its template's file name in the
/// forms folder: "{name}-{year}.pdf".
/// </summary>
public enum PdfFormType
{
    [Description("None")] None = 0,
    [Description("Form 941")] F941,
    [Description("Form 941 Schedule B")] F941ScheduleB,
    [Description("Form W-2 Copy A")] Fw2CopyA,
    [Description("Form W-2 Copy 1")] Fw2Copy1,
    [Description("Form W-2 4-Up")] Fw24Up,
    [Description("Form W-2 4-Up Instructions")] Fw24UpIns,
    [Description("Form W-3")] Fw3,
    [Description("Form 1094-C")] F1094C,
    [Description("Form 1095-B")] F1095B,
    [Description("Form 1095-C")] F1095C,
    [Description("ACA PDF")] AcaPdf,
    [Description("ACA E-File")] AcaEFile
}
