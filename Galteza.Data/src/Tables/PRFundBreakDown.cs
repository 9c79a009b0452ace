/*
 * Holds one payroll amount per fund, employee and breakdown type as a WahooORM record.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using WahooORM;

namespace Galteza.Data.Tables
{
    public partial class PRFundBreakDown:WahooRecord
    {
        [PrimaryKey]
        [AutoGen]
        public int PRFundBreakDownID { get; set; }

        /// <summary>
        /// The toolkit generates a change-notifying public property for each field, such as
        /// PayrollID from _payrollID, which is why the class is partial.
        /// </summary>
        [ObservableProperty]
        int _payrollID;
        [ObservableProperty]
        DateTime _pRPayDate;
        [ObservableProperty]
        string _fund=string.Empty;
        [ObservableProperty]
        string _empNbr = string.Empty;
        [ObservableProperty]
        string _breakdownType = string.Empty;
        [ObservableProperty]
        decimal _amount;
    }
}
