/*
 * Holds one employer's payroll tax figures for one year and quarter as a database record, with
 * each private field turned into a public change-notifying property by the CommunityToolkit
 * generator. Deposits and daily liabilities appear both as strings and as DatedAmount collections
 * whose generated properties carry WahooIgnore.
 */
using WahooORM;
using CommunityToolkit.Mvvm.ComponentModel;
using System;

namespace Galteza.Data.Tables
{
    public partial class QuarterlyTax : WahooRecord
    {
        /// <summary>
        /// A plain property, so unlike the fields below it raises no change notification.
        /// </summary>
        [PrimaryKey]
        [AutoGen]
        public int QtId { get; set; }

        /// <summary>
        /// Each field yields a property with the underscore dropped and the first letter
        /// capitalized, e.g. _prYear becomes PrYear, so the class must stay partial.
        /// </summary>
        [ObservableProperty]
        private int _prYear;
        [ObservableProperty]
        private int _prQtr;
        [ObservableProperty]
        private string _employerId = string.Empty;
        [ObservableProperty]
        private string _employerName = string.Empty;
        [ObservableProperty]
        private string _employerAddr1 = string.Empty;
        [ObservableProperty]
        private string _employerCity = string.Empty;
        [ObservableProperty]
        private string _employerState = string.Empty;
        [ObservableProperty]
        private string _employerZip = string.Empty;
        [ObservableProperty]
        private int _numberofEmployees;
        [ObservableProperty]
        private decimal _wagesTipsOther;
        [ObservableProperty]
        private decimal _federalIncomeTax;
        [ObservableProperty]
        private decimal _socSecWages;
        [ObservableProperty]
        private decimal _socSecTips;
        [ObservableProperty]
        private decimal _medicareWages;
        [ObservableProperty]
        private decimal _additionalMedicareWages;
        [ObservableProperty]
        private decimal _fractionOfCents;
        [ObservableProperty]
        private decimal _thirdPartySickPay;
        [ObservableProperty]
        private decimal _socSecTipsAdjustment;
        [ObservableProperty]
        private bool _monthlyDepositor;
        /// <summary>
        /// This field and _irsDeposits have no initializer, so they start as null while the other
        /// strings start empty.
        /// </summary>
        [ObservableProperty]
        private string _byDayLiabilities;
        [ObservableProperty]
        private string _irsDeposits;
        /// <summary>
        /// The property: target puts WahooIgnore on the generated IrsDepositsList, not on the
        /// field, and [] starts the collection empty rather than null.
        /// </summary>
        [ObservableProperty]
        [property: WahooIgnore]
        private SynchronizedObservableCollection<DatedAmount> _irsDepositsList = [];
        [ObservableProperty]
        [property: WahooIgnore]
        private SynchronizedObservableCollection<DatedAmount> _liabilityByDayList = [];
        [ObservableProperty]
        private string _employerAddr2 = string.Empty;
        [ObservableProperty]
        private decimal _balance;
        [ObservableProperty]
        private bool _sendRefund;
    }
    public partial class DatedAmount : ObservableObject
    {
        /// <summary>
        /// Date and amount are nullable, so an entry can exist before either is entered, and
        /// Description starts as null.
        /// </summary>
        [ObservableProperty]
        private DateTime? _daDate;
        [ObservableProperty]
        private decimal? _daAmount;
        [ObservableProperty]
        private string _description;
    }
}
