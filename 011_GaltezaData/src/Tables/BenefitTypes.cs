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
/// Starts at -1 so a record that has not yet been given a generated key can be told apart from a
/// stored one.
/// </summary>
[PrimaryKey][AutoGen]
public int BenefitTypesId {get;set;} = -1;
/// <summary>
/// Each field gets a public property from the toolkit with the first letter raised, so this is
/// exposed as BenefitTypesName and setting it raises change notifications.
/// </summary>
[ObservableProperty][property: ExcludeFromCodeCoverage] string benefitTypesName = string.Empty;
[ObservableProperty][property: ExcludeFromCodeCoverage] string description;
/// <summary>
/// These numeric settings are nullable, so null means no value is set, which is not the same as
/// zero.
/// </summary>
[ObservableProperty][property: ExcludeFromCodeCoverage] int? calcType;
[ObservableProperty][property: ExcludeFromCodeCoverage] int? dedTypesId;
[ObservableProperty][property: ExcludeFromCodeCoverage] int? prTypesId;
[ObservableProperty][property: ExcludeFromCodeCoverage] decimal? param1;
[ObservableProperty][property: ExcludeFromCodeCoverage] decimal? param2;
[ObservableProperty][property: ExcludeFromCodeCoverage] decimal? param3;
[ObservableProperty][property: ExcludeFromCodeCoverage] decimal? param4;
[ObservableProperty][property: ExcludeFromCodeCoverage] decimal? param5;
/// <summary>
/// Generated names keep the rest of the casing, so sParam1 becomes SParam1 and pRParam1Title
/// becomes PRParam1Title.
/// </summary>
[ObservableProperty][property: ExcludeFromCodeCoverage] string sParam1;
[ObservableProperty][property: ExcludeFromCodeCoverage] string sParam2;
[ObservableProperty][property: ExcludeFromCodeCoverage] string sParam3;
[ObservableProperty][property: ExcludeFromCodeCoverage] string sParam4;
[ObservableProperty][property: ExcludeFromCodeCoverage] string sParam5;
[ObservableProperty][property: ExcludeFromCodeCoverage] string pRParam1Title;
[ObservableProperty][property: ExcludeFromCodeCoverage] string pRParam2Title;
[ObservableProperty][property: ExcludeFromCodeCoverage] string pRParam3Title;
[ObservableProperty][property: ExcludeFromCodeCoverage] string pRParam4Title;
[ObservableProperty][property: ExcludeFromCodeCoverage] string pRParam5Title;
[ObservableProperty][property: ExcludeFromCodeCoverage] string pRSParam1Title;
[ObservableProperty][property: ExcludeFromCodeCoverage] string pRSParam2Title;
[ObservableProperty][property: ExcludeFromCodeCoverage] string pRSParam3Title;


 }

}
