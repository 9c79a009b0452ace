/*
 * Defines a WahooRecord for one EquPMList row, keyed by EquPMListId. The CommunityToolkit source
 * generator turns each [ObservableProperty] field into a public property that raises change
 * notifications, which is why the class must be partial. The last five members carry the
 * WahooIgnore attribute and hold equipment info, a PM BOM table and last-done values next to the
 * other fields.
 */
using System;

using CommunityToolkit.Mvvm.ComponentModel;

using WahooORM;

namespace Galteza.Data.Tables
{
    public partial class EquPMList : WahooRecord
    {
        /// <summary>
        /// This plain auto-property is the only member without [ObservableProperty], so setting it
        /// raises no PropertyChanged.
        /// </summary>
        [PrimaryKey]
        [AutoGen]
        public int EquPMListId { get; set; }

        /// <summary>
        /// Only EquNbr starts as an empty string. The other string fields start null, and the
        /// nullable numeric and date fields start without a value.
        /// </summary>
        [ObservableProperty]
        private string _equNbr = string.Empty;

        [ObservableProperty]
        private int _pMLineNbr;

        [ObservableProperty]
        private string _description;

        [ObservableProperty]
        private string _pMCategory;

        [ObservableProperty]
        private string _system;

        [ObservableProperty]
        private string _meterType;

        [ObservableProperty]
        private string _mechanicClass;

        [ObservableProperty]
        private string _notes;

        [ObservableProperty]
        private decimal? _everyXMeter;

        [ObservableProperty]
        private int? _everyXDays;

        [ObservableProperty]
        private decimal? _stdHrs;

        [ObservableProperty]
        private decimal? _stdParts;

        [ObservableProperty]
        private int? _excludeMoStart;

        [ObservableProperty]
        private int? _excludeMoEnd;

        [ObservableProperty]
        private DateTime? _startDate;

        [ObservableProperty]
        private DateTime? _stopDate;

        [ObservableProperty]
        private string _inclCode1;
        [ObservableProperty]
        private string _inclCode2;
        [ObservableProperty]
        private string _inclCode3;
        [ObservableProperty]
        private string _inclCode4;
        [ObservableProperty]
        private string _inclCode5;

        [ObservableProperty]
        private DateTime? _initialLastPMDate;

        [ObservableProperty]
        private decimal? _initialLastPMMeter;

        /// <summary>
        /// The property: target puts WahooIgnore on the generated EquInfo property, not on the
        /// backing field. The four members below do the same.
        /// </summary>
        [ObservableProperty]
        [property: WahooIgnore]
        private Equipmen _equInfo;

        [ObservableProperty]
        [property: WahooIgnore]
        private WahooTable<EquPMBOM> _pmBOM;

        [ObservableProperty]
        [property: WahooIgnore]
        private int? _lastDoneWoNbr;

        [ObservableProperty]
        [property: WahooIgnore]
        private DateTime? _lastDoneDate;

        [ObservableProperty]
        [property: WahooIgnore]
        private decimal? _lastDoneMeter;
    }
}
