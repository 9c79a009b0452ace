using CommunityToolkit.Mvvm.ComponentModel;
using WahooORM;

namespace Galteza.Data.Tables
{
    public partial class HealthcarePlans : WahooRecord
    {
        [ObservableProperty]
        private string _planName = string.Empty;

        [PrimaryKey]
        [AutoGen]
        public int PlanId { get; set; }

        [ObservableProperty]
        string? _providerName;

        [ObservableProperty]
        string? _planStartMonth;

        /// <summary>
        /// Free-text code with no format check here; it is stored exactly as entered.
        /// </summary>
        [ObservableProperty]
        string? _irsOfferCode;

        /// <summary>
        /// Null means no share amount has been recorded, which differs from a zero share.
        /// </summary>
        [ObservableProperty]
        decimal? _empMonthlyShare;

        [ObservableProperty]
        bool? _selfInsured;

        [ObservableProperty]
        string? _healthCoverageOrigin;

    }
}
