namespace IntelliReports.Model
{
    /// <summary>
    /// One entered or saved parameter value: a single value in StartText, or a range from
    /// StartText to EndText with the open-ended flags, and the text shown in the value lists.
    /// Same shape as the Crystal viewer's CrystalRangeParameterItem (DravelorReportViewer).
    /// </summary>
    public class RangeParameterItem
    {
        public string StartText { get; set; }
        public string EndText { get; set; }
        public bool NoStartCheck { get; set; }
        public bool NoEndCheck { get; set; }
        public string DisplayText { get; set; }
    }
}
