/*
 * Lists U.S. states, the District of Columbia and U.S. territories as one-byte codes. Each member
 * is the two-letter abbreviation, with its full name in a Display attribute. The numbers 1 to 59
 * follow the alphabetical order of those full names, not of the abbreviations, which is why MP
 * sits at 40 between ND and OH.
 */
using System.ComponentModel.DataAnnotations;

namespace Galteza.Data.Calculators.Tax
{
    public enum StateOrProvince : byte
    {
        /// <summary>
        /// 0 is the type's default, marks no known place and has no Display name, so an unset field
        /// reads as Unknown.
        /// </summary>
        Unknown = 0,
        [Display(Name = "Alabama")]
        AL = 1,
        [Display(Name = "Alaska")]
        AK = 2,
        [Display(Name = "American Samoa")]
        AS = 3,
        [Display(Name = "Arizona")]
        AZ = 4,
        [Display(Name = "Arkansas")]
        AR = 5,
        [Display(Name = "California")]
        CA = 6,
        [Display(Name = "Colorado")]
        CO = 7,
        [Display(Name = "Conneticut")]
        CT = 8,
        [Display(Name = "Delaware")]
        DE = 9,
        /// <summary>
        /// The District and the territories are numbered in among the states by full name, so no
        /// range of numbers holds only states.
        /// </summary>
        [Display(Name = "District of Columbia")]
        DC = 10,
        [Display(Name = "Federated States of Micronesia")]
        FM = 11,
        [Display(Name = "Florida")]
        FL = 12,
        [Display(Name = "Georgia")]
        GA = 13,
        [Display(Name = "Guam")]
        GU = 14,
        [Display(Name = "Hawaii")]
        HI = 15,
        [Display(Name = "Idaho")]
        ID = 16,
        [Display(Name = "Illinois")]
        IL = 17,
        [Display(Name = "Indiana")]
        IN = 18,
        [Display(Name = "Iowa")]
        IA = 19,
        [Display(Name = "Kansas")]
        KS = 20,
        [Display(Name = "Kentucky")]
        KY = 21,
        [Display(Name = "Louisiana")]
        LA = 22,
        [Display(Name = "Maine")]
        ME = 23,
        [Display(Name = "Marshall Islands")]
        MH = 24,
        [Display(Name = "Maryland")]
        MD = 25,
        [Display(Name = "Massachusetts")]
        MA = 26,
        [Display(Name = "Michigan")]
        MI = 27,
        [Display(Name = "Minnesota")]
        MN = 28,
        [Display(Name = "Mississippi")]
        MS = 29,
        [Display(Name = "Missouri")]
        MO = 30,
        [Display(Name = "Montana")]
        MT = 31,
        [Display(Name = "Nebraska")]
        NE = 32,
        [Display(Name = "Nevada")]
        NV = 33,
        [Display(Name = "New Hampshire")]
        NH = 34,
        [Display(Name = "New Jersey")]
        NJ = 35,
        [Display(Name = "New Mexico")]
        NM = 36,
        [Display(Name = "New York")]
        NY = 37,
        [Display(Name = "North Carolina")]
        NC = 38,
        [Display(Name = "North Dakota")]
        ND = 39,
        [Display(Name = "Northern Mariana Islands")]
        MP = 40,
        [Display(Name = "Ohio")]
        OH = 41,
        [Display(Name = "Oklahoma")]
        OK = 42,
        [Display(Name = "Oregon")]
        OR = 43,
        [Display(Name = "Palau")]
        PW = 44,
        [Display(Name = "Pennsylvania")]
        PA = 45,
        [Display(Name = "Puerto Rico")]
        PR = 46,
        [Display(Name = "Rhode Island")]
        RI = 47,
        [Display(Name = "South Carolina")]
        SC = 48,
        [Display(Name = "South Dakota")]
        SD = 49,
        [Display(Name = "Tennesse")]
        TN = 50,
        [Display(Name = "Texas")]
        TX = 51,
        [Display(Name = "Utah")]
        UT = 52,
        [Display(Name = "Vermont")]
        VT = 53,
        [Display(Name = "Virgin Islands")]
        VI = 54,
        /// <summary>
        /// Virgin Islands comes before Virginia because its full name sorts first.
        /// </summary>
        [Display(Name = "Virginia")]
        VA = 55,
        [Display(Name = "Washington")]
        WA = 56,
        [Display(Name = "West Virginia")]
        WV = 57,
        [Display(Name = "Wisconsin")]
        WI = 58,
        /// <summary>
        /// The numbers are explicit, so a new entry can take 60 or above, up to 255, without
        /// shifting the others. Renumbering would change what any value already saved as a number
        /// means.
        /// </summary>
        [Display(Name = "Wyoming")]
        WY = 59
    }
}
