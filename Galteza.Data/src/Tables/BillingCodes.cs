/*
 * Holds one billing code record: its quantity and price figures, eight debit and eight credit
 * account slots, and a status, tax flag and linked accounts. Because the class is partial, the
 * toolkit generates a public property from each marked field that raises change notifications,
 * such as BillCode from _billCode.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using WahooORM;

namespace Galteza.Data.Tables
{
    public partial class BillingCodes : WahooRecord
    {

        /// <summary>
        /// A plain auto-property, so unlike the generated ones it raises no change notification; it
        /// starts at -1.
        /// </summary>
        [PrimaryKey, AutoGen]
        public int BillingCodesId { get; set; } = -1;
        /// <summary>
        /// Fields without an initializer, such as _billCodeType, start as null.
        /// </summary>
        [ObservableProperty] private string _billCode = string.Empty;
        [ObservableProperty] private string _billCodeType;
        [ObservableProperty] private string _description;
        [ObservableProperty] private decimal? _qty;
        [ObservableProperty] private decimal? _priceEach;
        [ObservableProperty] private decimal? _amount;

        [ObservableProperty] private string _dRAcct1;
        [ObservableProperty] private string _dRAcct2;
        [ObservableProperty] private string _dRAcct3;
        [ObservableProperty] private string _dRAcct4;
        [ObservableProperty] private string _dRAcct5;
        [ObservableProperty] private string _dRAcct6;
        [ObservableProperty] private string _dRAcct7;
        [ObservableProperty] private string _dRAcct8;

        [ObservableProperty] private string _cRAcct1;
        [ObservableProperty] private string _cRAcct2;
        [ObservableProperty] private string _cRAcct3;
        [ObservableProperty] private string _cRAcct4;
        [ObservableProperty] private string _cRAcct5;
        [ObservableProperty] private string _cRAcct6;
        [ObservableProperty] private string _cRAcct7;
        [ObservableProperty] private string _cRAcct8;
        [ObservableProperty] private string _activeStatus = string.Empty;
        [ObservableProperty] private bool? _taxable;
        /// <summary>
        /// Nothing in this class keeps these ids in step with the account objects below.
        /// </summary>
        [ObservableProperty] private int? _creditAccountId;
        [ObservableProperty] private int? _debitAccountId;
        /// <summary>
        /// The property: target puts WahooIgnore on the generated property rather than on the
        /// field.
        /// </summary>
        [ObservableProperty][property: WahooIgnore] private GLAccts? _creditAccount;
        [ObservableProperty][property: WahooIgnore] private GLAccts? _debitAccount;
    }
}
