/*
 * Extends WOLines with an observable EquNbr and a DisplayCode joining WONbr and WOLineNbr.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Galteza.Data.Tables;

namespace WelraBex.Modules.Payables
{
    public partial class WoLinesForPayablesPost : WOLines
    {
        [ObservableProperty] private string equNbr;

        public string DisplayCode => $"{WONbr} {WOLineNbr}";
    }
}
