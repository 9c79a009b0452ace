/*
 * Holds one correspondence entry carrying a call ID in CorCallID. The property: targets place
 * PrimaryKey and AutoGen on the generated CorID property, whose field starts at -1.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System;
using WahooORM;

namespace Galteza.Data.Tables
{
    public partial class CallLogCorrespondence : WahooRecord
    {
        [property: PrimaryKey()][property: AutoGen()]
        [ObservableProperty] int _corID=-1;
        [ObservableProperty] int _corCallID;
        [ObservableProperty] string _corSource = string.Empty;
        [ObservableProperty] string _corDescription = string.Empty;
        [ObservableProperty] string _corEnteredBy = string.Empty;
        [ObservableProperty] DateTime _corDateTime;
    }
}
