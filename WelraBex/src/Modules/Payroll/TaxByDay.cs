/*
 * Declares two WahooRecord row shapes: one holding a single Year, and one holding nullable
 * per-effective-date payroll amounts for earnings, withholdings, deductions and FICA match.
 */
using WahooORM;

namespace WelraBex.Modules.Payroll;

public class YearList : WahooRecord
{
    public int Year { get; set; }
}

public class TaxByDay : WahooRecord
{
    public DateTime? EffDate { get; set; }
    public decimal? TaxableEarnings { get; set; }
    public decimal? FedWithholding { get; set; }
    public decimal? MedWithholding { get; set; }
    public decimal? FicaWitholding { get; set; }
    public decimal? DeferredDed { get; set; }
    public decimal? ExemptDed { get; set; }
    public decimal? FicaFedMatch { get; set; }
}
