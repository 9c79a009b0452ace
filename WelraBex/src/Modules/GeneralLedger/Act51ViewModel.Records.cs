/*
 * Declares the record types behind the Act51 view model: a year row and a ledger data row. The
 * ledger row's DisplayAccount joins its non-empty account segments, Acct1 through Acct8, into one
 * string. It reads the delimiter settings from AppSettings on every get, so a changed setting
 * shows on the next read without touching the record.
 */
using CommunityToolkit.Mvvm;
using WelraBex.Common;
using CommunityToolkit.Mvvm.ComponentModel;
using WahooORM;

using Galteza.Data;
using CommunityToolkit.Mvvm.Input;


using CogUiFramework.CogUiBase.CogWindow;
using System.Windows.Media.Media3D;
using System.Security.AccessControl;
using System.Windows.Controls;
using Syncfusion.UI.Xaml.Spreadsheet;

using Syncfusion.UI.Xaml.Grid;
using Syncfusion.UI.Xaml.Grid.Helpers;

namespace WelraBex.Modules.GeneralLedger
{
    public partial class Act51ViewModel : GaltezaBaseViewModel
    {

    }
    public partial class ValidYears : WahooRecord
    {

        /// <summary>
        /// The toolkit's source generator turns this field into a public Year property that raises
        /// change notification, so reads and writes should go through Year rather than the field.
        /// </summary>
        [ObservableProperty] private int _year;
    }

    public partial class Act51Data : WahooRecord
    {

        /// <summary>
        /// Only Acct1 defaults to empty, and Acct2 to Acct8 start as null; DisplayAccount treats
        /// null and empty alike through IsNullOrEmpty.
        /// </summary>
        public string Acct1 { get; set; } = string.Empty;
        public string Acct2 { get; set; }
        public string Acct3 { get; set; }
        public string Acct4 { get; set; }
        public string Acct5 { get; set; }
        public string Acct6 { get; set; }
        public string Acct7 { get; set; }
        public string Acct8 { get; set; }
        public int GlacctId { get; set; }
        public string SOE { get; set; } = string.Empty;
        public int? Act51LineId { get; set; }
        public decimal? Amount { get; set; }
        public int RowNumber { get; set; }

        public string DisplayAccount
        {
            get
            {
                // Starting from empty means a row with no segments displays as an empty string.
                string display = string.Empty;

                if (!string.IsNullOrEmpty(this.Acct1))
                {
                    // Acct1 is taken as is, with no delimiter in front.
                    display = this.Acct1;
                }

                // Each later segment is prefixed with the delimiter only when the setting is on.
                // For example, Acct1 "10", Acct2 "200", empty Acct3 and Acct4 "5" with delimiter
                // '-' give "10-200-5", or "102005" with the setting off. If Acct1 is empty, the
                // result starts with the delimiter.
                if (!string.IsNullOrEmpty(this.Acct2))
                {
                    display = display + (AppSettings.UsrUseAccountDelimiter ? AppSettings.UsrAccountDelimiterChar + this.Acct2 : this.Acct2);
                }

                if (!string.IsNullOrEmpty(this.Acct3))
                {
                    display = display + (AppSettings.UsrUseAccountDelimiter ? AppSettings.UsrAccountDelimiterChar + this.Acct3 : this.Acct3);
                }

                if (!string.IsNullOrEmpty(this.Acct4))
                {
                    display = display + (AppSettings.UsrUseAccountDelimiter ? AppSettings.UsrAccountDelimiterChar + this.Acct4 : this.Acct4);
                }

                if (!string.IsNullOrEmpty(this.Acct5))
                {
                    display = display + (AppSettings.UsrUseAccountDelimiter ? AppSettings.UsrAccountDelimiterChar + this.Acct5 : this.Acct5);
                }

                if (!string.IsNullOrEmpty(this.Acct6))
                {
                    display = display + (AppSettings.UsrUseAccountDelimiter ? AppSettings.UsrAccountDelimiterChar + this.Acct6 : this.Acct6);
                }
                if (!string.IsNullOrEmpty(this.Acct7))
                {
                    display = display + (AppSettings.UsrUseAccountDelimiter ? AppSettings.UsrAccountDelimiterChar + this.Acct7 : this.Acct7);
                }

                if (!string.IsNullOrEmpty(this.Acct8))
                {
                    display = display + (AppSettings.UsrUseAccountDelimiter ? AppSettings.UsrAccountDelimiterChar + this.Acct8 : this.Acct8);
                }

                return display;


            }

        }



    }




}
