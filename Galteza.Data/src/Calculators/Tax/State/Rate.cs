/*
 * Rate letters A to E are stored as bytes 0 to 4, and each Display name prefixes "Rate".
 */
using System.ComponentModel.DataAnnotations;

namespace Galteza.Data.Calculators.Tax.State
{
    public enum Rate : byte
    {
        [Display(Name = "Rate A")]
        A = 0,

        [Display(Name = "Rate B")]
        B = 1,

        [Display(Name = "Rate C")]
        C = 2,

        [Display(Name = "Rate D")]
        D = 3,

        [Display(Name = "Rate E")]
        E = 4
    }
}
