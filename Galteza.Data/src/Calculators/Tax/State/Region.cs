/*
 * Tax jurisdictions stored as bytes 0 to 2, with New York State as the default 0.
 */
using System.ComponentModel.DataAnnotations;

namespace Galteza.Data.Calculators.Tax.State
{
    public enum Region : byte
    {
        [Display(Name = "New York State")]
        NewYorkState = 0,
        [Display(Name = "Yonkers")]
        Yonkers = 1,
        [Display(Name = "New York City")]
        NewYorkCity = 2
    }
}
