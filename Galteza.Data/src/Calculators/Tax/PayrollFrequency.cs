/*
 * Pay periods stored as one byte and numbered from 1, so default(PayrollFrequency), which is 0,
 * names no member.
 */
using System.ComponentModel.DataAnnotations;

namespace Galteza.Data.Calculators.Tax
{
    public enum PayrollFrequency : byte
    {
        Daily = 1,
        Weekly = 2,
        [Display(Name = "Bi-Weekly")]
        BiWeekly = 3,
        [Display(Name = "Semi-Monthly")]
        SemiMonthly = 4,
        Monthly = 5,
        Quarterly = 6,
        Annually = 7,
    }
}
