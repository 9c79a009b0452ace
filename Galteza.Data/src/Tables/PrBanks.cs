/*
 * Holds one record's values as private observable fields. CommunityToolkit generates a public
 * property with change notification from each, which is why the class is partial.
 */
using System;
using CommunityToolkit.Mvvm.ComponentModel;
using WahooORM;

namespace Galteza.Data.Tables
{
    public partial class PrBanks : WahooRecord
    {
        #region Properties

        [PrimaryKey]
        [AutoGen]
        public int PrBanksId { get; set; }

        /// <summary>
        /// These two start as empty strings, so they are never null at creation, unlike the
        /// nullable fields below.
        /// </summary>
        [ObservableProperty]
        private string _empNbr = string.Empty;
        [ObservableProperty]
        private string _bankCode = string.Empty;
        [ObservableProperty] private string? _status;
        [ObservableProperty] private DateTime? _startDate;
        [ObservableProperty] private DateTime? _endDate;
        [ObservableProperty] private decimal? _startingBankBal;
        [ObservableProperty] private decimal? _param1;
        [ObservableProperty] private decimal? _param2;
        [ObservableProperty] private decimal? _param3;
        [ObservableProperty] private decimal? _param4;
        [ObservableProperty] private decimal? _param5;
        [ObservableProperty] private string? _sParam1;
        [ObservableProperty] private string? _sParam2;
        [ObservableProperty] private string? _sParam3;
        [ObservableProperty] private DateTime? _dateParam1;
        [ObservableProperty] private DateTime? _dateParam2;
        [ObservableProperty] private DateTime? _dateParam3;

        #endregion Properties

        #region UI Properties

        /// <summary>
        /// Computed on every read from the base IsNewRecord(); it has no setter and raises no
        /// change notification.
        /// </summary>
        [WahooIgnore]
        public bool IsNew => IsNewRecord();

        /// <summary>
        /// The property: target puts WahooIgnore on the generated BankInfo property, not the field;
        /// null! only silences the warning, so BankInfo stays null until assigned.
        /// </summary>
        [property: WahooIgnore] 
        [ObservableProperty] private BnkTypes _bankInfo = null!;

        /// <summary>
        /// Plain auto-properties, so setting them raises no change notification.
        /// </summary>
        [WahooIgnore] public decimal? CurrentBankBalance { get; set; }
        [WahooIgnore] public decimal? TotalBankBalance { get; set; }

        #endregion UI Properties 
    }

}
