/*
 * Record with one observable string ColumnName, built on WahooRecord; the MVVM toolkit generator
 * adds change notification.
 */
using System.Diagnostics.CodeAnalysis;

using CommunityToolkit.Mvvm.ComponentModel;

using WahooORM;


#pragma warning disable MVVMTK0045, CA1515

namespace WelraBex.Modules.GeneralLedger;

public partial class ColumnNames:WahooRecord
{
	[ObservableProperty]
	public partial string ColumnName  { get; set; }
	
}
