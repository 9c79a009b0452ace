/*
 * Change detection for WahooORM data. A record counts as changed when any of three modified flags
 * is set, and a table counts as changed when it has deleted rows or any such record.
 */
using WahooORM;

namespace Galteza.Data.Extensions;

public static class WahooTableExtensions
{
    public static bool IsNewOrModified(this WahooRecord row) =>
	((ModifiedFlags.ddRowsChanged | ModifiedFlags.ddAndDdlChanged | ModifiedFlags.ddlChanged) & row.WahooModified) != 0;

    public static bool HasChanges<TY>(this WahooTable<TY> table) where TY : WahooRecord, new() =>
	table.DelRows.Count > 0 || table.Rows.Any(row => row.IsNewOrModified());
}
