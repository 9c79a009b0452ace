using System;
using CommunityToolkit.Mvvm.ComponentModel;
using System.ComponentModel.DataAnnotations;
using WahooORM;

namespace Galteza.Data.Tables
{
    public partial class WOLines : WahooRecord
    {

        /// <summary>
        /// The generator creates WONbr from this field. Set the property rather than the field so
        /// that PropertyChanged fires.
        /// </summary>
        [ObservableProperty]
        private int _WONbr;
        [ObservableProperty]
        private int _WOLineNbr;
        [ObservableProperty]
        private int? _EquipmenId;
        [ObservableProperty]
        private int? _EquPMLineNbr;
        [ObservableProperty]
        private string? _SystemCode;

        [ObservableProperty]
        private decimal? _EstHrs;
        [ObservableProperty]
        private decimal? _EstParts;

        [ObservableProperty]
        private string? _Notes;


        [ObservableProperty]
        private decimal? _MeterReadingForPM;

        [ObservableProperty]
        private int? _EquPmId;


        [ObservableProperty]
        private string? _TaskName;

        [ObservableProperty]
        private string? _Description;

        [ObservableProperty]
        private decimal? _CompletedMiles;

        [ObservableProperty]
        private decimal? _CompletedHours;

        [ObservableProperty]
        private DateTime? _CompletedDate;

        /// <summary>
        /// The property: target places WahooIgnore on the generated property, not on the field.
        /// </summary>
        [ObservableProperty] [property: WahooIgnore]
        private WahooTable<EquWOLineBOM> _EquWOLineBOMTable;

        [ObservableProperty] [property: WahooIgnore]
        private EquPm? _SelectedEquPm;

        /// <summary>
        /// This is a plain auto-property with no change notification, and it stays -1 until a value
        /// is assigned.
        /// </summary>
        [AutoGen, PrimaryKey]
        public int WOLinesId { get; set; } = -1;

    }
}
