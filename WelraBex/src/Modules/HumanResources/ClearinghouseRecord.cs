/*
 * One exported Clearinghouse row, built from a PrFile row.
 */
using System.ComponentModel;

namespace WelraBex.Modules.HumanResources
{
    public class ClearinghouseRecord
    {
        public string LastName { get; set; }
        public string FirstName { get; set; }
        public DateOnly? DOB { get; set; }
        public string CDL { get; set; }
        public string Country { get; set; }
        public string State { get; set; }
        public int QueryType { get; set; }
        /// <summary>
        /// Marked not bindable, so binding-aware UI can leave this column out.
        /// </summary>
        [Bindable(false)]
        public string LicenseType { get; set; }
    }
}
