/*
 * Holds one record linked to a document as observable fields for UI binding, with the
 * CommunityToolkit source generator turning each underscored field into a public property that
 * raises change notifications. Changing Soe, Reference, Amount, RefDate or any Entity field also
 * raises a notification for the matching display string, so bound text refreshes with no extra
 * calls.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace CogDocumentManager.Modules
{
    public partial class AssociatedRecord : ObservableObject
    { 
        /// <summary>
        /// Soe may be null; the concatenation then treats it as empty, giving " - " followed by
        /// Reference.
        /// </summary>
        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(SoeAndReferenceString))]
        string? _soe;

        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(SoeAndReferenceString))]
        string _reference;
          
        [ObservableProperty]
        Byte? _primaryRefType;

        [ObservableProperty]
        int? _primaryRefInt;

        [ObservableProperty]
        byte? _secondaryRefType;

        [ObservableProperty]
        int? _secondaryRefInt;

        // Link actual object
        public object OrigRecord { get; set; }

        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(AmountString))]
        decimal? _amount;

        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(RefDateString))]
        DateTime? _refDate;

        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(EntityString))]
        string _entityType;

        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(EntityString))]
        string _entityCode;

        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(EntityString))]
        string _entityName;

        [ObservableProperty]
        string _identifier;

        // Computed properties for UI Binding
        public string SoeAndReferenceString => Soe + " - " + Reference;
        /// <summary>
        /// The "$" is literal text, so 12.5 gives "Amount: $12.50", and a null Amount gives
        /// "Amount: $".
        /// </summary>
        public string AmountString => $"Amount: ${Amount:0.00}";
        /// <summary>
        /// A null RefDate leaves just "Date: ".
        /// </summary>
        public string RefDateString => "Date: " + RefDate?.ToShortDateString();
        public string EntityString => $"{EntityType}: {EntityCode} - {EntityName}";
    }
}
