/*
 * Holds one monthly detail row with a generated Id, optional codes, a share amount and a nullable
 * HRSSummaryId. Unlike the other tables, it declares only plain auto-properties.
 */
using WahooORM;

namespace Galteza.Data.Tables
{
    public class HealthcareReportSummaryMonthlyDetail : WahooRecord
    {
        [PrimaryKey]
        [AutoGen]
        public int Id { get; set; }
        public string? Code { get; set; }
        public string? MonthCode { get; set; }
        public int? HRSSummaryId { get; set; }
        public string? SHCode { get; set; }
        public decimal? MonthlyShareAmt { get; set; }
    }
}
