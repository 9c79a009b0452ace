/*
 * Record holding one journal number per row; the squeeze view model reads distinct gltrans journal
 * numbers into it.
 */
using System.Diagnostics.CodeAnalysis;

using CommunityToolkit.Mvvm.ComponentModel;

using WahooORM;


#pragma warning disable MVVMTK0045, CA1515

namespace WelraBex.Modules.GeneralLedger;

public partial class JrnlList:WahooRecord
{
	[ObservableProperty]
	public partial int JrnlNbr { get;  set; }
}
