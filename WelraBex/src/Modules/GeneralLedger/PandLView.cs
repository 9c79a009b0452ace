/*
 * Defines row shapes for general ledger reports: a profit-and-loss row whose fields raise change
 * notifications, a balance sheet line that builds a display account number from up to seven
 * segments, and a plain record tying an account number to a row number. PandLView and
 * BalanceSheetLineItem derive from WahooRecord, while AccountRows does not.
 */
using System;
using WahooORM;
using CommunityToolkit.Mvvm.ComponentModel;
using MimeKit;
using System.Windows.Media.Media3D;
using Galteza.Data;

namespace WelraBex.Modules.GeneralLedger
{
    public partial class PandLView : WahooRecord
	{
        /// <summary>
        /// Each [ObservableProperty] field makes the MVVM toolkit generate a public property, such
        /// as Acct1 from _acct1, that raises change notifications; only _acct1 starts as an empty
        /// string, and the rest start null or zero.
        /// </summary>
        [ObservableProperty] private string? _acct1 = string.Empty;
        [ObservableProperty] private string? _acct2;
        [ObservableProperty] private string? _acct3;
        [ObservableProperty] private string? _acct4;
        [ObservableProperty] private string? _acct5;
        [ObservableProperty] private string? _acct6;
        [ObservableProperty] private string? _acct7;
        [ObservableProperty] private string? _acct8;
        [ObservableProperty] private decimal? _qty;
        [ObservableProperty] private decimal? _amount;
        [ObservableProperty] private string? _name;
        [ObservableProperty] private string? _type;
        [ObservableProperty] private int _glAcctId;
    }

    public class BalanceSheetLineItem : WahooRecord
    {
        public string Acct1 { get; set; } = string.Empty;
        public int GlAcctId { get; set; }
        public string? Acct2 { get; set; }
        public string? Acct3 { get; set; }
        public string? Acct4 { get; set; }
        public string? Acct5 { get; set; }
        public string? Acct6 { get; set; }
        public string? Acct7 { get; set; }
        public string? Name { get; set; }
        public string? Type { get; set; }
        public decimal? Amount { get; set; }
        public bool IsUsed { get; set; }

        /// <summary>
        /// Appends the segments Acct1 through Acct7 in order, skipping null or empty ones. Acct1 is
        /// never prefixed, but each later segment gets UsrAccountDelimiterChar in front when
        /// UsrUseAccountDelimiter is on. For example, with Acct1 "1000", Acct2 "20", an empty Acct3
        /// and delimiter "-", the result is "1000-20", or "100020" with the delimiter off. If Acct1
        /// is empty, the result starts with the delimiter.
        /// </summary>
        public string DisplayAccount
        {
            get
            {
                string ret = String.Empty;
                if (!String.IsNullOrEmpty(Acct1))
                {
                    ret = Acct1;
                }

                if (!String.IsNullOrEmpty(Acct2))
                {
                    ret = ret + (AppSettings.UsrUseAccountDelimiter ? AppSettings.UsrAccountDelimiterChar + Acct2 : Acct2);
                }

                if (!String.IsNullOrEmpty(Acct3))
                {
                    ret = ret + (AppSettings.UsrUseAccountDelimiter ? AppSettings.UsrAccountDelimiterChar + Acct3 : Acct3);
                }


                if (!String.IsNullOrEmpty(Acct4))
                {
                    ret = ret + (AppSettings.UsrUseAccountDelimiter ? AppSettings.UsrAccountDelimiterChar + Acct4 : Acct4);
                }


                if (!String.IsNullOrEmpty(Acct5))
                {
                    ret = ret + (AppSettings.UsrUseAccountDelimiter ? AppSettings.UsrAccountDelimiterChar + Acct5 : Acct5);
                }

                if (!String.IsNullOrEmpty(Acct6))
                {
                    ret = ret + (AppSettings.UsrUseAccountDelimiter ? AppSettings.UsrAccountDelimiterChar + Acct6 : Acct6);
                }

                if (!String.IsNullOrEmpty(Acct7))
                {
                    ret = ret + (AppSettings.UsrUseAccountDelimiter ? AppSettings.UsrAccountDelimiterChar + Acct7 : Acct7);
                }

                return ret;
            }
        }
    }

    /// <summary>
    /// Pairs an account number and GL account id with a row number and an expense flag, and holds
    /// no logic of its own.
    /// </summary>
    public class AccountRows
    {
        public string? AccountNumber { get; set; }
        public int RowNumber { get; set; }
        public bool IsExpense { get; set; }
        public int GlAcctId { get; set; }
    }
}
