namespace WelraBex.Modules.HumanResources;

/// <summary>
/// Names for the SelectedForm numbers of the ACA print and e-file screen (HealthCareReportViewModel):
/// 0 no form chosen, 1 the printed 1095-B, 3 the printed 1094-C, 4 the 1095-B e-file, 5 the 1094-C e-file.
/// </summary>
public static class ReportingFormType
{
    public const int NotSelected = 0;
    public const int Report1095B = 1;
    public const int Report1094C = 3;
    public const int Form1095B = 4;
    public const int Form1094C_FormatEcoveredIndividuals = 5;
}
