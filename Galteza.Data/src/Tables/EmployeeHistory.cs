using CommunityToolkit.Mvvm.ComponentModel;
using System;
using WahooORM;

namespace Galteza.Data.Tables;

public partial class EmployeeHistory : WahooRecord
{
	[PrimaryKey]
	[AutoGen]
	public int EmpHistId { get; set; }

	[ObservableProperty]
	private int _prFileId;

	[ObservableProperty]
	private DateTime _effDate;

	/// <summary>
	/// EntryDate defaults to local time at construction, while EffDate has no default and stays
	/// DateTime.MinValue until set.
	/// </summary>
	[ObservableProperty]
	private DateTime _entryDate = DateTime.Now;

	[ObservableProperty]
	private decimal? _rate;

	[ObservableProperty]
	private decimal? _billRate;

	[ObservableProperty]
	private string? _jobDesc;

	[ObservableProperty]
	private DateTime? _dateOfHire;

	[ObservableProperty]
	private DateTime? _terminationDate;

	[ObservableProperty]
	private DateTime? _dateOfLastRaise;

	[ObservableProperty]
	private short? _deptNbr;

	[ObservableProperty]
	private string? _laborGrade;

	[ObservableProperty]
	private string? _jobClass;

	[ObservableProperty]
	private string? _bargUnit;

	[ObservableProperty]
	private string? _notes;
}
