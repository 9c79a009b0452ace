/*
 * Defines a fixed-asset record class for the WahooORM layer, whose fields become observable
 * properties through the CommunityToolkit.Mvvm source generator. Each [ObservableProperty] field
 * gets a generated public property whose setter raises change notifications. GroupName, Serial and
 * Addition also notify DisplayGroup, a label built from those three values. FixedAssId and the
 * properties in the NonDatabase region are ordinary auto-properties, so they raise no
 * notifications.
 */
using System;
using WahooORM;
using CommunityToolkit.Mvvm.ComponentModel;

namespace Galteza.Data.Tables
{
    public partial class FixedAss : WahooRecord
    {
        /// <summary>
        /// The generated GroupName setter also raises a change notification for DisplayGroup, so
        /// anything bound to the composed label refreshes when this part changes; Serial and
        /// Addition below do the same.
        /// </summary>
        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(DisplayGroup))]
        private string _groupName;

        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(DisplayGroup))]
        private string _serial;

        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(DisplayGroup))]
        private string _addition;

        [ObservableProperty]
        private string _name1;

        [ObservableProperty]
        private string _name2;

        [ObservableProperty]
        private string _debitAcct1;

        [ObservableProperty]
        private string _debitAcct2;

        [ObservableProperty]
        private string _debitAcct3;

        [ObservableProperty]
        private string _debitAcct4;

        [ObservableProperty]
        private string _debitAcct5;

        [ObservableProperty]
        private string _debitAcct6;

        [ObservableProperty]
        private string _debitAcct7;

        [ObservableProperty]
        private string _debitAcct8;

        [ObservableProperty]
        private string? _creditAcct1;

        [ObservableProperty]
        private string? _creditAcct2;

        [ObservableProperty]
        private string? _creditAcct3;

        [ObservableProperty]
        private string? _creditAcct4;

        [ObservableProperty]
        private string? _creditAcct5;

        [ObservableProperty]
        private string? _creditAcct6;

        [ObservableProperty]
        private string? _creditAcct7;

        [ObservableProperty]
        private string? _creditAcct8;

        /// <summary>
        /// Code starts as the empty string, so a new instance never has a null Code. The other
        /// non-nullable string fields have no initializer and stay null until they are set.
        /// </summary>
        [ObservableProperty]
        private string _code = string.Empty;

        [ObservableProperty]
        private string? _modelYear;

        [ObservableProperty]
        private decimal? _capitalAmount;

        [ObservableProperty]
        private decimal? _salvValue;

        [ObservableProperty]
        private string? _soldTo;

        [ObservableProperty]
        private DateTime? _purchaseDate;

        [ObservableProperty]
        private DateTime? _serviceDate;

        [ObservableProperty]
        private DateTime? _dispDate;

        [ObservableProperty]
        private decimal? _dispValue;

        [ObservableProperty]
        private string? _dispReceipt;

        [ObservableProperty]
        private int? _lifeYears;

        [ObservableProperty]
        private bool? _newUsed;

        [ObservableProperty]
        private string? _location;

        [ObservableProperty]
        private int? _deprCounter;

        [ObservableProperty]
        private int? _deprType;

        [ObservableProperty]
        private string? _description;

        [ObservableProperty]
        private string? _vendorName;

        [ObservableProperty]
        private decimal? _downTo;

        [ObservableProperty]
        private int? _straightLine;

        [ObservableProperty]
        private decimal? _startDepr;

        [ObservableProperty]
        private int? _imageID;

        [ObservableProperty]
        private int? _creditAccountId;

        [ObservableProperty]
        private int? _debitAccountId;

        /// <summary>
        /// This key is a plain auto-property rather than a generated one, so assigning it raises no
        /// change notification.
        /// </summary>
        [PrimaryKey]
        [AutoGen]
        public int FixedAssId { get; set; }

        #region NonDatabase

        /// <summary>
        /// These values carry WahooIgnore and, as plain auto-properties, notify nothing on change,
        /// so any bound view must refresh them some other way.
        /// </summary>
        [WahooIgnore]
        public decimal? DepAmount { get; set; }

        [WahooIgnore]
        public DateTime? LastDepDate { get; set; }

        [WahooIgnore]
        public int TotalMonthsDep { get; set; }

        [WahooIgnore]
        public bool CheckServiceDateOnSave { get; set; }

        /// <summary>
        /// The label is recomputed on every read. With GroupName "A", Serial "12" and Addition "3"
        /// it gives "(A) 12-3"; null parts interpolate as empty text, so a null GroupName and
        /// Addition with Serial "12" give "() 12-".
        /// </summary>
        [WahooIgnore]
        public string DisplayGroup => $"({GroupName}) {Serial}-{Addition}";

        #endregion
    }
}
