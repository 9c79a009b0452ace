/*
 * Summarizes one employee's healthcare report for a year as a WahooORM record, with lists of
 * dependents and monthly detail rows alongside the plan amounts.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System.Collections.ObjectModel;
using WahooORM;

namespace Galteza.Data.Tables
{
    public partial class HealthcareReportSummary : WahooRecord
    {

        public string EmpNbr { get; set; } = string.Empty;

        public int RptYear { get; set; }

        public bool? SelfInsured { get; set; }

        public decimal? MonthlyShareAmt { get; set; }

        /// <summary>
        /// The property: target places the key attributes on the generated SummaryId property
        /// instead of on the backing field.
        /// </summary>
        [ObservableProperty]
        [property: PrimaryKey]
        [property: AutoGen]
        int _summaryId;

        public string? PlanStartMonth { get; set; }
        /// <summary>
        /// Neither list is initialized here, so both stay null until they are assigned.
        /// </summary>
        [ObservableProperty]
        ObservableCollection<HealthcareReportSummaryDepend> _healthcareReportSummaryDependentsList;
        [ObservableProperty]
        ObservableCollection<HealthcareReportSummaryMonthlyDetail> _healthcareReportSummaryMonthlyDetailList;
    }
}
