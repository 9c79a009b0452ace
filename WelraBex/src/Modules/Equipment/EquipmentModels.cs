/*
 * Extends the equipment record with hour and mile readings, each paired with its own date, plus
 * related tables and an image. The toolkit generates public change-notifying properties from the
 * private fields, which is why the class must be partial.
 */
#nullable enable

using CommunityToolkit.Mvvm.ComponentModel;
using Galteza.Data.Tables;
using System;
using WahooORM;

namespace WelraBex.Modules.Equipment
{
    public partial class EquipmentWMeters : Equipmen
    {
        [ObservableProperty]
        private DateTime? hoursDate;

        [ObservableProperty]
        private decimal? hours;

        [ObservableProperty]
        private DateTime? milesDate;

        [ObservableProperty]
        private decimal? miles;

        [WahooIgnore]
        [ObservableProperty]
        private WahooTable<EquTires>? equTiresTable;

        [WahooIgnore]
        [ObservableProperty]
        private WahooTable<EquSpecs>? equSpecsTable;

        [WahooIgnore]
        [ObservableProperty]
        private WahooTable<EquNotes>? equNotesTable;

        [WahooIgnore]
        [ObservableProperty]
        private WahooTable<FixedAss>? faTable;

        [WahooIgnore]
        [ObservableProperty]
        private byte[]? image;

    }

    /// <summary>
    /// Adds a nullable date alongside each work-order line; nothing shown here sets it.
    /// </summary>
    public class WoLinesExt : WOLines 
        {
        public DateTime? WODate { get; set; }
        }

}
