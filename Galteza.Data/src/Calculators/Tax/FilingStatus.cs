/*
 * Filing statuses stored as one byte each. Single is 0, so it is also the default value and
 * matches the default argument the federal calculators take. Values run from 0 to 11, with Exempt
 * alone at 255.
 */
using System.ComponentModel.DataAnnotations;

namespace Galteza.Data.Calculators.Tax
{
    public enum FilingStatus : byte
    {
        [Display(Name = "Single")]
        Single = 0,

        [Display(Name = "Married")]
        Married = 1,

        [Display(Name = "Head of Household")]
        HeadOfHousehold = 2,

        [Display(Name = "Single, head of household or married with nonemployed spouse")]
        SingleEarning = 3,

        [Display(Name = "Married filing jointly, both working/individual earning wages from two jobs")]
        TwoEarnings = 4,

        [Display(Name = "Married With One Income")]
        MarriedWithOneIncome = 5,

        [Display(Name = "Married With Two Incomes")]
        MarriedWithTwoIncomes = 6,

        [Display(Name = "Head of Family")]
        HeadOfFamily = 7,

        /// <summary>
        /// This member, MarriedFilingJoint, WidowerWithDependentChild and Exempt carry no Display
        /// name.
        /// </summary>
        MarriedFilingSeperate = 8,

        MarriedFilingJoint = 9,

        [Display(Name = "E - No Exemptions")]
        NoExemptions = 10,

        WidowerWithDependentChild = 11,

        Exempt = 255
    }
}
