/*
 * Defines a table record whose integer id is marked with the AutoGen and PrimaryKey attributes and
 * whose other values are private fields. The class is partial so the CommunityToolkit source
 * generator can add a public property with change notification for each field marked
 * ObservableProperty.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using WahooORM;
namespace Galteza.Data.Tables
{
    public partial class TLMBgt : WahooRecord
    { 
        /// <summary>
        /// The id holds -1 until something assigns it.
        /// </summary>
        [AutoGen]
        [PrimaryKey]
        public int TLMBgtId { get; set; } = -1;

        /// <summary>
        /// Only this string gets a non-null default. The other strings and all the decimals start
        /// as null, so code reading them must handle missing values.
        /// </summary>
        [ObservableProperty]
        string _activity = string.Empty;
        [ObservableProperty]
        string _description;
        [ObservableProperty]
        string _maintenanceCode;
        [ObservableProperty]
        string _districtNumber;
        [ObservableProperty]
        decimal? _localBudget;
        [ObservableProperty]
        decimal? _stateBudget;
        [ObservableProperty]
        decimal? _currLocal;
        [ObservableProperty]
        decimal? _currState;
        /// <summary>
        /// The generator drops the leading underscore and uppercases the first letter, so _yTDLocal
        /// becomes a property named YTDLocal.
        /// </summary>
        [ObservableProperty]
        decimal? _yTDLocal;
        [ObservableProperty]
        decimal? _yTDState;
        [ObservableProperty]
        decimal? _payroll;
        [ObservableProperty]
        decimal? _equipment;
        [ObservableProperty]
        decimal? _materials;
        [ObservableProperty]
        decimal? _fuelAndHandling;
        [ObservableProperty]
        decimal? _benefits;
        [ObservableProperty]
        decimal? _overhead;
        [ObservableProperty]
        decimal? _stateMaterials;
    }
}
