/*
 * Holds one PO header record as an observable object, whose backing fields become change-notifying
 * properties for vendor, dates, approval, notes and ship-to data. Two independent approval flags
 * each fill in or clear their own approver name and date when toggled. Together with the
 * completion flag, they decide whether the header is read-only. Derived properties compute a total
 * from the attached lines table and a display address from the ship-to fields, and attributes on
 * their inputs raise change notices for these derived values.
 */
using System;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using Galteza.Data.Common;
using Galteza.Data.Extensions;
using WahooORM;

namespace Galteza.Data.Tables
{
    public partial class POHeader : WahooRecord
    {

        [PrimaryKey]
        [AutoGen]
        public int POHeaderId { get; set; }
        [ObservableProperty]
        private string vendorCode = string.Empty;
        [ObservableProperty]
        private int pONumber;
        [ObservableProperty]
        private DateTime pODate;
        [ObservableProperty]
        private DateTime? pOPostDate;
        /// <summary>
        /// Changing the completion flag also notifies CompletedFlagSet and IsDataReadOnly, so
        /// anything bound to those values refreshes.
        /// </summary>
        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(CompletedFlagSet), nameof(IsDataReadOnly))]
        private bool? pOCompleteFlag;
        [ObservableProperty]
        private string? referencePONbr;
        [ObservableProperty]
        private string orderedBy;
        /// <summary>
        /// Each approval flag also notifies IsDataReadOnly and IsAllApproved, since both are
        /// computed from these flags.
        /// </summary>
        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(IsDataReadOnly), nameof(IsAllApproved))]
        private bool approvedFlag;
        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(IsDataReadOnly), nameof(IsAllApproved))]
        private bool approvedFlag2;
        [ObservableProperty]
        private string? approvedBy;
        [ObservableProperty]
        private DateTime? approvedDate;
        [ObservableProperty]
        private string? approvedBy2;
        [ObservableProperty]
        private DateTime? approvedDate2;
        [ObservableProperty]
        private string department;
        [ObservableProperty]
        private bool? verbalFlag;
        [ObservableProperty]
        private DateTime? expectedCompleteDate;
        [ObservableProperty]
        private string requisitionNbr;
        [ObservableProperty]
        private string? vendorContact;
        [ObservableProperty]
        private string? notes;
        /// <summary>
        /// A change to either address id notifies FullAddressForDisplay, even though that text is
        /// built from the ship-to text fields.
        /// </summary>
        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(FullAddressForDisplay))]
        private int? shipToAddressId;
        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(FullAddressForDisplay))]
        private int? billToAddressId;
        [ObservableProperty]
        private string shipToName;
        [ObservableProperty]
        private string shipToAddr1;
        [ObservableProperty]
        private string? shipToAddr2;
        [ObservableProperty]
        private string? shipToCity;


        [ObservableProperty]
        private string shipToState;
        [ObservableProperty]
        private string? shipToZip;
        public string InventoryCode { get; set; }

        /// <summary>
        /// A null completion flag counts as not completed.
        /// </summary>
        public bool CompletedFlagSet => POCompleteFlag.GetValueOrDefault();
        /// <summary>
        /// Read-only as soon as any one of the three flags is set. For example, ApprovedFlag true
        /// and ApprovedFlag2 false gives true.
        /// </summary>
        public bool IsDataReadOnly => (CompletedFlagSet || ApprovedFlag || ApprovedFlag2);
        /// <summary>
        /// Null when no lines table or no rows are attached, and 0 for an empty row set.
        /// </summary>
        [WahooIgnore]
        public decimal? TotalAmount => POLine?.Rows?.Sum(sm => sm.Amount);

        /// <summary>
        /// Setting the flag keeps any approver name and date already present, filling a blank name
        /// with the current user's last name and a null date with today. Clearing the flag wipes
        /// both values.
        /// </summary>
        partial void OnApprovedFlagChanged(bool value)
        {
            if (value)
            {
                if (string.IsNullOrEmpty(ApprovedBy))
                {
                    ApprovedBy = StaticData.GaltezaUserLastName;
                }
                ApprovedDate ??= DateTime.Today;
            }
            else
            {
                ApprovedBy = null;
                ApprovedDate = null;
            }
        }
        /// <summary>
        /// Works the same way for the second approval, touching only the second approver's name and
        /// date.
        /// </summary>
        partial void OnApprovedFlag2Changed(bool value)
        {
            if (value)
            {
                if (string.IsNullOrEmpty(ApprovedBy2))
                {
                    ApprovedBy2 = StaticData.GaltezaUserLastName;
                }
                ApprovedDate2 ??= DateTime.Today;
            }
            else
            {
                ApprovedBy2 = null;
                ApprovedDate2 = null;
            }
        }

        public bool IsAllApproved => ApprovedFlag && ApprovedFlag2;

        /// <summary>
        /// Assigning a new lines table notifies TotalAmount so the displayed sum is recomputed.
        /// </summary>
        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(TotalAmount))]
        [WahooIgnore]
        private WahooTable<POLines> pOLine;
        public string FullAddressForDisplay => Galteza.Data.Extensions.StringExtensions.BuildAddressForDisplay(ShipToAddr1, ShipToAddr2, ShipToCity, ShipToState, ShipToZip);

        [WahooIgnore]
        public VendFile VendorRecord { get; set; }
        [WahooIgnore]
        public Address ShipTo { get; set; }
        [WahooIgnore]
        public Address BillTo { get; set; }
    }
}
