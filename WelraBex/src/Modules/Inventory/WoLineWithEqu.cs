/*
 * Work order line extended with an observable equipment code and a display label.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Galteza.Data.Tables;
using WahooORM;

namespace WelraBex.Modules.Inventory
{

    public partial class WoLineWithEqu : WOLines
    {

        [ObservableProperty]
        private string? _EquCode;


        /// <summary>
        /// The ORM skips this computed label; for example, WONbr 12 and WOLineNbr 3 give "12 - 3".
        /// </summary>
        [WahooIgnore]
        public string DisplayString { get => WONbr.ToString() + " - " + WOLineNbr.ToString(); }
    }

}
