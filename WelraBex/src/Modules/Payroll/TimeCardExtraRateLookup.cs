/*
 * Record holding a nullable quantity and a nullable timecard transaction id.
 */
using WahooORM;

namespace WelraBex.Modules.Payroll
{
    internal class TimeCardExtraRateLookup : WahooRecord
    {
        public decimal? Misc2Qty { get; set; }
        public int? TimecardTransId { get; set; }
    }
}
