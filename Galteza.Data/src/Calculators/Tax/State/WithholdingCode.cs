/*
 * Withholding codes A to F are stored as bytes 0 to 5, and their Display names repeat the letters.
 */
using System.ComponentModel.DataAnnotations;

namespace Galteza.Data.Calculators.Tax.State
{
    public enum WithholdingCode : byte
    {
        [Display(Name = "A")]
        A = 0,
        [Display(Name = "B")]
        B = 1,
        [Display(Name = "C")]
        C = 2,
        [Display(Name = "D")]
        D = 3,
        [Display(Name = "E")]
        E = 4,
        [Display(Name = "F")]
        F = 5
    }
}
