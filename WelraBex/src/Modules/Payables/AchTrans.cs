/*
 * Adds vendor name, routing number and account number to a GL transaction, plus a nullable grouped
 * amount, each as a toolkit-generated observable property.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Galteza.Data.Tables;
using WahooORM;

namespace WelraBex.Modules.Payables
{
    public partial class AchTrans : GLTrans
    {
        [ObservableProperty]
        string vndName;

        [ObservableProperty]
        string vndRoutingNbr;

        [ObservableProperty]
        string vndAccountNbr;

        /// <summary>
        /// The property: target puts WahooIgnore on the generated property, not on the backing
        /// field.
        /// </summary>
        [ObservableProperty]
        [property: WahooIgnore]
        decimal? groupedAmount;
    }
}
