using Syncfusion.XlsIO;

namespace WelraBex.Modules.GeneralLedger
{
    public partial class Act51ViewModel
    {
        /// <summary>
        /// Loads the ledger totals of the selected year by account and SOE, then writes every Act 51
        /// line with its mapped level-7 accounts and their totals on the first sheet. Which lines
        /// belong on which page of the state form is not held in the program, so the other sheets
        /// stay as created.
        /// </summary>
        private async Task GenerateAct51DataAsync(IWorkbook workbook)
        {
            // Transactions with no effective date count under 2003, as in the year list.
            await _act51Table.PrepareWahooQueryAndReadResults(
                "SELECT YEAR(ISNULL(EffDate, '2003-01-01')) AS Year, Acct1, Acct2, Acct3, Acct4, Acct5, Acct6, Acct7, SOE, SUM(Amount) AS Amount " +
                "FROM GLTrans GROUP BY YEAR(ISNULL(EffDate, '2003-01-01')), Acct1, Acct2, Acct3, Acct4, Acct5, Acct6, Acct7, SOE");
            foreach (var other in _act51Table.Rows.Where(row => row.Year != SelectedYear).ToList())
            {
                _act51Table.Rows.Remove(other);
            }

            // -1 is the empty choice and 0 marks accounts exempt from the report.
            CreateAct51Lines(workbook.Worksheets[0], 1, 1, Act51LineItem.Act51ItemsArray.Where(line => line.Act51LineItemId > 0));
        }
    }

    public partial class Act51Data
    {
        public int Year { get; set; }
    }
}
