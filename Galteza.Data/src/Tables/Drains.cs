/*
 * Holds one drain record that stores its bank and interest accounts as nullable ids. Setting the
 * unmapped resolved GLAccts properties copies their AutoIncrementID into those ids.
 */
using WahooORM;
using CommunityToolkit.Mvvm.ComponentModel;

namespace Galteza.Data.Tables
{
    public partial class Drains : WahooRecord
    {
        [PrimaryKey, AutoGen]
        public int DrainId { get; set; } = -1;
        [ObservableProperty]
        private string _name = string.Empty;
        [ObservableProperty]
        private int? _bankAccountLink;
        [ObservableProperty]
        private int? _interestAccountLink;
        /// <summary>
        /// This is a plain property, so changing it raises no change notification.
        /// </summary>
        public decimal BankAccountBalance { get; set; }

        [ObservableProperty] [property: WahooIgnore]
        private GLAccts? _resolvedBankAccount;

        /// <summary>
        /// The toolkit calls this after the value changes. Assigning null sets the link to null, so
        /// an old id is not left behind.
        /// </summary>
        partial void OnResolvedBankAccountChanged(GLAccts? value)
        {
            BankAccountLink = value?.AutoIncrementID;
        }

        [ObservableProperty] [property: WahooIgnore]
        private GLAccts? _resolvedInterestRevenueAccount;

        partial void OnResolvedInterestRevenueAccountChanged(GLAccts? value)
        {
            InterestAccountLink = value?.AutoIncrementID;
        }
    }
}
