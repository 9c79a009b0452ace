/*
 * A WahooRecord row for one payroll check: check number, payroll ID, effective date, employee
 * number and name, total deductions and a group string.
 */
using System;
using System.Reflection.Metadata.Ecma335;
using System.Security.Cryptography;
using WahooORM;

namespace WelraBex.Modules.GeneralLedger
{
    public class OutsidePrQuery : WahooRecord
    {
        public string? CheckNbr { get; set; }
        public int PayrollID { get; set; }
        public DateTime EffDate { get; set; }
        public string? EmpNbr { get; set; }
        public string? LastName { get; set; }
        public string? FirstName { get; set; }
        public string? MI { get; set; }
        public decimal TotDed { get; set; }
        /// <summary>
        /// Unlike the other members, this is a public field rather than a property.
        /// </summary>
        public string? groupstuff;

        /// <summary>
        /// Turns each null string member, including the groupstuff field, into an empty string so
        /// later string handling needs no null checks; the value-typed members are untouched.
        /// </summary>
        public void ResolveNulls()
        {
            if (groupstuff == null)
            {
                groupstuff = string.Empty;
            }
            if (CheckNbr == null)
            {
                CheckNbr = string.Empty;
            }
            if (EmpNbr == null) 
            { 
                EmpNbr = string.Empty;
            }
            if (LastName == null) { 
                LastName = string.Empty;
            }
            if (MI == null) { MI = string.Empty; }
            if (FirstName == null) { FirstName = string.Empty;}
        }

    }
}
