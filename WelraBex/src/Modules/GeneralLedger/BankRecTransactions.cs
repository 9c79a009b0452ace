/*
 * Holds one bank reconciliation transaction: payee, amount, check number and dates. The stored
 * integer CheckType is also exposed as a typed enum, and a Cleared flag writes CheckCleared.
 */
using System;
using Galteza.Data.Enums;
using WahooORM;
using CommunityToolkit.Mvvm.ComponentModel;

namespace WelraBex.Modules.GeneralLedger
{
    public partial class BankRecTransactions : WahooRecord
    {
        [ObservableProperty] private string _code;
        [ObservableProperty] private string _payTo;
        [ObservableProperty] private decimal _amount;
        [ObservableProperty] private string _checkNumber;
        [ObservableProperty] private DateTime _checkDate;
        [ObservableProperty] private DateTime? _checkCleared;
        /// <summary>
        /// TransactionType is derived from this field, so a change here also raises its change
        /// notification.
        /// </summary>
        [NotifyPropertyChangedFor(nameof(TransactionType))] [ObservableProperty] private int _checkType;

        public BankRecTransactionTypes TransactionType
        {
            get
            {
                var type = (BankRecTransactionTypes)CheckType;
                // An integer outside the enum, such as a stray code read from the table, falls
                // back to Check, so callers always get a defined member.
                return !Enum.IsDefined(typeof(BankRecTransactionTypes), type) ? BankRecTransactionTypes.Check : type;
            }
        }
        [WahooIgnore] [ObservableProperty] private bool _cleared;
        partial void OnClearedChanged(bool value)
        {
            // Checking the box stamps the fixed date 1900-01-01 rather than today; unchecking sets
            // CheckCleared back to null.
            CheckCleared = value ? new DateTime(1900, 01, 01) : null;
        }
    }
}
