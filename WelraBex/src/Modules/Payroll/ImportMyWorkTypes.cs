using Galteza.Data.Common;
using Galteza.Data.Enums;
using Galteza.Data.Tables;
using WahooORM;

namespace WelraBex.Modules.Payroll;

// Members the MyWork timecard import (ImportMyWorkViewModel*) uses that no other part defines.

public partial class ImportMyWorkViewModel
{
	/// <summary>The fiscal year the import posts into; empty until the fiscal year is set up.</summary>
	public FiscalYearTable FiscalTable { get; } = new();

	/// <summary>A changed timecard item is validated again, so its errors and warnings follow the edit.</summary>
	private async Task EmpTimeCards_RowPropertyChanged(TimeCardItem current, TimeCardItem previous, WahooTable<TimeCardItem>? list)
	{
		if (current is null)
			return;

		await ValidateTimecardItem(current);
	}
}

/// <summary>
/// The fiscal year as the MyWork import checks it: one row, the fiscal year's start date, once the
/// system settings hold one.
/// </summary>
public sealed class FiscalYearTable
{
	public List<DateTime> Rows { get; } = new();

	public void ReloadTable()
	{
		Rows.Clear();
		if (StaticData.SysFiscalYearStartDate is DateTime start)
			Rows.Add(start);
	}
}

public partial class EmployeeTimeCardList
{
	/// <summary>The employee's name as shown on the import.</summary>
	public string EmployeeName => Name;

	/// <summary>The department of the employee of the first item.</summary>
	public string? EmpDept => TimeCardItems?.FirstOrDefault()?.Employee?.DeptName;
}

/// <summary>A connection the MyWork import runs its loads through: the view model's own portal connection.</summary>
public sealed class NewWahooConnection : IDisposable
{
	public NewWahooConnection(ISqlInterfaceCalls calls) => Calls = calls;

	public ISqlInterfaceCalls Calls { get; }

	public NewWahooConnection CreateEnclosingConnection() => new(Calls);

	public void Dispose()
	{
	}
}

public static class ImportMyWorkOrmExtensions
{
	extension(ISqlInterfaceCalls calls)
	{
		public NewWahooConnection DefaultConnection => new(calls);
	}

	/// <summary>Re-reads the table or view named through the given connection.</summary>
	public static void ReloadTable<T>(this WahooTable<T> table, NewWahooConnection connection, string tableName) where T : new()
		=> table.ReloadTable(0, tableName);

	/// <summary>
	/// The journal descriptions of one journal type (index "Jrnl_dscr_by_type"): PR for payroll,
	/// INV for inventory/invoice journals.
	/// </summary>
	public static IEnumerable<T> SeekAll<T, TKey>(this ISqlInterfaceCalls calls, string indexName, TKey key) where T : JrnlDscr, new()
	{
		var soe = key is JournalTypes jt && jt == JournalTypes.Payroll ? "PR" : "INV";
		var table = new WahooTable<T>(calls);
		Task.Run(() => table.PrepareWahooQueryAndReadResults("SELECT * FROM JrnlDscr")).GetAwaiter().GetResult();
		return table.Rows.Where(r => string.Equals(r.SOE, soe, StringComparison.OrdinalIgnoreCase)).ToList();
	}
}
