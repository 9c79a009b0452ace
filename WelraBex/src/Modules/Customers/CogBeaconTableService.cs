using Galteza.Data.Tables;
using WahooORM;

namespace WelraBex.Modules.Customers;

/// <summary>
/// Gives a journal table its new posting row, as the invoice posting screen does for a new invoice:
/// the row the screen's Add has just put in the table (the last one not yet saved or typed) takes the SOE and
/// SOE type, so one Add makes one row; only a table without such a row gets one added, with the
/// journal number (0: the journal of the rows already in the table) and the next journal line.
/// </summary>
public static class CogBeaconTableService
{
    public static T AddNewRecordInTable<T>(WahooTable<T> table, int jrnlNbr, string soe, string soeType) where T : TransData, new()
    {
        var row = table.Rows.LastOrDefault(r => r.IsNewRecord() && r.SOEType is null);
        if (row is null)
        {
            var lastLine = table.Rows.Count > 0 ? table.Rows.Max(m => m.JrnlLine) : 0;
            var rowJrnlNbr = jrnlNbr != 0 ? jrnlNbr : table.Rows.FirstOrDefault()?.JrnlNbr ?? 0;
            row = table.NewRow(true);
            row.JrnlNbr = rowJrnlNbr;
            row.JrnlLine = lastLine + 1;
        }

        row.SOE = soe;
        row.SOEType = soeType;
        return row;
    }
}
