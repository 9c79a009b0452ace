using Galteza.Data.Tables;
using WahooORM;

namespace WelraBex.Modules.Customers;

/// <summary>
/// Adds a posting row to a journal table, as the invoice posting screen does for a new invoice:
/// the row is added, and takes its SOE and SOE type, the journal number (0: the journal of the
/// rows already in the table) and the next journal line.
/// </summary>
public static class CogBeaconTableService
{
    public static T AddNewRecordInTable<T>(WahooTable<T> table, int jrnlNbr, string soe, string soeType) where T : TransData, new()
    {
        var lastLine = table.Rows.Count > 0 ? table.Rows.Max(m => m.JrnlLine) : 0;
        var journal = jrnlNbr != 0 ? jrnlNbr : table.Rows.FirstOrDefault()?.JrnlNbr ?? 0;
        var row = table.NewRow(true);
        row.SOE = soe;
        row.SOEType = soeType;
        row.JrnlNbr = journal;
        row.JrnlLine = lastLine + 1;
        return row;
    }
}
