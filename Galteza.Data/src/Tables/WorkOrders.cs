/*
 * Maps a work-order record to a table through WahooORM attributes, with the MVVM toolkit
 * generating an observable property for each column and for child tables that the ORM mapping
 * skips. CompletedHours and CompletedMiles read the first row of WOLine. Change notices for them
 * are raised both when WOLine is replaced and when its rows change, by moving a collection handler
 * from the old table to the new one.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System;
using System.Collections.Specialized;
using System.Linq;
using WahooORM;
namespace Galteza.Data.Tables
{
	[WahooTable("WO")]
	public partial class WorkOrde : WahooRecord
	{
        [ObservableProperty]
		[property: PrimaryKey]
		private int wONbr = -1;
        [ObservableProperty]
		private DateTime? wODate;
        [ObservableProperty]
		private bool? closedFlag;
        [ObservableProperty]
		private string? equNbr;
        [ObservableProperty]
		private int? equId;
        [ObservableProperty]
		private int? priority;
        [ObservableProperty]
		private int? vendorId;
        [ObservableProperty]
		private string? vendorRefNbr;
        [ObservableProperty]
		private string? cause;
        [ObservableProperty]
		private string? descriptionOfWork;
        [ObservableProperty]
		private string? reasonCode;
        [ObservableProperty]
		private string? garage;
        [ObservableProperty]
		private DateTime? inDate;
        [ObservableProperty]
		private DateTime? actualComplDate;
        [ObservableProperty]
		private decimal? estVendorAmt;
        [ObservableProperty]
		private string? mechanicNotes;
        [ObservableProperty]
		private int? assignedEmpId;
        [ObservableProperty]
		private int? postBy;

		// Children
		[ObservableProperty]
		[WahooOrmTable]
		[WahooIgnore]
		private SynchronizedObservableCollection<WOLines> linesList;

        [ObservableProperty]
        [WahooOrmTable]
        [WahooIgnore]
        [NotifyPropertyChangedFor(nameof(CompletedHours), nameof(CompletedMiles))]
        private WahooTable<WOLines> wOLine;

        [ObservableProperty]
        [WahooOrmTable]
        [WahooIgnore]
        private WahooTable<EquWOLineBOM> woLineBomTable; //All the BOM for all the lines for the WO

        [WahooIgnore]
        public decimal? CompletedHours => WOLine?.Rows.FirstOrDefault()?.CompletedHours;

        [WahooIgnore]
        public decimal? CompletedMiles => WOLine?.Rows.FirstOrDefault()?.CompletedMiles;

		private void RefreshCompletedDataOnWoLinesChanged(object? sender, NotifyCollectionChangedEventArgs e)
		{
			// Any add, remove, replace or reset can change which row is first, so every change
			// raises both notices.
			OnPropertyChanged(nameof(CompletedHours));
            OnPropertyChanged(nameof(CompletedMiles));
		}

        partial void OnWOLineChanged(WahooTable<WOLines> oldValue, WahooTable<WOLines> newValue)
        {
            // Unhook the replaced table so its row changes stop raising notices on this record.
            if (oldValue != null)
                oldValue.Rows.CollectionChanged -= RefreshCompletedDataOnWoLinesChanged;
            if (newValue == null)
                return;
            // Removing before adding leaves one subscription even if the same table is assigned
            // again, so each change notifies once.
            newValue.Rows.CollectionChanged -= RefreshCompletedDataOnWoLinesChanged;
            newValue.Rows.CollectionChanged += RefreshCompletedDataOnWoLinesChanged;
        }
	}
}
