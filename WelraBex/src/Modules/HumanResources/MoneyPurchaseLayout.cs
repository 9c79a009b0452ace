/*
 * Row shape holding one employee's identity, dates, hours, pay amounts and address, with the
 * display name built once from name parts passed to the constructor.
 */
using System;
using WahooORM;

namespace WelraBex.Modules.HumanResources
{
    public class MoneyPurchaseLayout
    {
        public MoneyPurchaseLayout (string firstName, string lastName, string middleInitial)
        {
            // Builds "Last, First M". For example, Ruiz, Ana and M give "Ruiz, Ana M". A null or
            // empty middle initial leaves a trailing space, because null concatenates as an empty
            // string.
            EmployeeName = lastName + ", " + firstName + " " + middleInitial;
        }

        [WahooIgnore]
        public string EmpNbr { get; set; }

        public int SocialSecurityNumber { get; set; }

        public string EmployeeName { get;}
        public DateTime? DateOfBirth { get; set; }
        public DateTime? DateOfHire { get; set; }
        public DateTime? DateOfTermination { get; set; }

        public decimal? Hours { get; set; }

        public decimal? TotalComp { get; set; }

        public decimal? NonRegularPay { get; set; }

        public decimal? MoneyPurchaseContributions { get; set; }

        public int  ExcludedEmployees { get; set; }

        public string DivisionCode { get; set; }
        public string StreetAddress1 { get; set; }
        public string StreetAddress2 { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string ZipCode { get; set; }
    }
}
