/*
 * Holds one benefit-type row as a WahooRecord, with an integer key and nullable numeric
 * parameters, string parameters and title strings. The CommunityToolkit source generator turns
 * each [ObservableProperty] field into a public property that raises change notifications, so the
 * class must stay partial.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using WahooORM;
using System.Diagnostics.CodeAnalysis;
using System.Text.Json.Serialization;
using System.Collections.Generic;using System.Linq;

namespace Galteza.Data.Tables
{
 public partial class BenefitTypes : WahooRecord
 {




/// <summary>
/// Starts at -1 rather than 0. As a plain auto-property, it raises no change notification.
/// </summary>
[PrimaryKey][AutoGen]
public int BenefitTypesId {get;set;} = -1;
/// <summary>
/// Only the name is initialised, so the other string fields start as null.
/// </summary>
[ObservableProperty] string benefitTypesName = string.Empty;
[ObservableProperty] string description;
[ObservableProperty] int? calcType;
[ObservableProperty] int? dedTypesId;
[ObservableProperty] int? prTypesId;
/// <summary>
/// These are nullable, so an unset parameter stays null instead of reading as zero.
/// </summary>
[ObservableProperty] decimal? param1;
[ObservableProperty] decimal? param2;
[ObservableProperty] decimal? param3;
[ObservableProperty] decimal? param4;
[ObservableProperty] decimal? param5;
[ObservableProperty] string sParam1;
[ObservableProperty] string sParam2;
[ObservableProperty] string sParam3;
[ObservableProperty] string sParam4;
[ObservableProperty] string sParam5;
[ObservableProperty] string pRParam1Title;
[ObservableProperty] string pRParam2Title;
[ObservableProperty] string pRParam3Title;
[ObservableProperty] string pRParam4Title;
[ObservableProperty] string pRParam5Title;
[ObservableProperty] string pRSParam1Title;
[ObservableProperty] string pRSParam2Title;
[ObservableProperty] string pRSParam3Title;


 }

}
