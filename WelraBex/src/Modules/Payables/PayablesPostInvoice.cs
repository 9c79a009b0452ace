/*
 * Holds one payables invoice being entered for posting. Picking a vendor fills the vendor fields,
 * narrows the purchase-order list to that vendor and recomputes term dates, discount and net
 * amount, while picking an invoice date or purchase order copies it onto the record. ReloadInvoice
 * rebuilds the invoice from its per-fund transaction lines, and its order of assignments matters
 * because each selection setter runs these change handlers.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Galteza.Data.Tables;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using WahooORM;

namespace WelraBex.Modules.Payables
{
    public partial class PayablesPostInvoice : Post
    {
        /// <summary>
        /// Source of purchase orders for the vendor filter and for ReloadInvoice; when null, the
        /// filtered list is left as it is and no purchase order is found on reload.
        /// </summary>
        private readonly WahooTable<POHeader>? _poTable;

        public PayablesPostInvoice(WahooTable<POHeader>? poTable)
        {
            _poTable = poTable;
        }

        [ObservableProperty]
        [property: WahooIgnore]
        private decimal? netAmount;

        [ObservableProperty]
        private DateTime? selectedInvoiceDate;

        [ObservableProperty]
        private VendFile? selectedVendor;

        [ObservableProperty]
        private POHeader? selectedPurchaseOrder;

        public int? BaseSoeControlNbr { get; set; }

        public ObservableCollection<PayablesPostDistribution> Distributions { get; set; } = [];

        public ObservableCollection<Post> ApTransByFund { get; set; } = [];

        public void UpdateNetAmount()
        {
            // Missing values count as zero, so an Amount of 1000 with a DiscAmount of 20 gives
            // 980, and no discount gives the full amount.
            NetAmount = Amount.GetValueOrDefault() - DiscAmount.GetValueOrDefault();
        }

        public void UpdateDiscountAmount()
        {
            // The vendor's percentage is a whole number, so 2 on an Amount of 1000 gives 20; with
            // no vendor or no percentage the discount is 0.
            DiscAmount = Amount.GetValueOrDefault() * (SelectedVendor?.VndDiscPct / 100).GetValueOrDefault();
        }

        public void UpdateTermDates()
        {
            // With no invoice date both dates become null; with no vendor the day counts are 0, so
            // both dates equal the invoice date, and ten discount days puts DiscountDate ten days
            // after it.
            DiscountDate = InvoiceDate?.AddDays(SelectedVendor?.VndDiscDays ?? 0);
            NetDate = InvoiceDate?.AddDays(SelectedVendor?.VndNetDays ?? 0);
        }

        [ObservableProperty]
        private SynchronizedObservableCollection<POHeader> filteredPurchaseOrders = [];

        partial void OnSelectedInvoiceDateChanged(DateTime? value)
        {
            // The date picked is the invoice's date, so the term dates are figured from it.
            InvoiceDate = value;
            UpdateTermDates();
        }

        partial void OnSelectedVendorChanged(VendFile? oldValue, VendFile? value)
        {
            VendorCode = value?.VndCode;
            VendorId = value?.VendFileId;

            // Filter POs for the selected vendor
            if (_poTable != null)
            {
                // Vendor codes match regardless of case; when the vendor is cleared, only orders
                // whose VendorCode is null match.
                FilteredPurchaseOrders = _poTable.Rows
                    .Where(wh => string.Equals(wh.VendorCode, value?.VndCode, StringComparison.OrdinalIgnoreCase))
                    .ToWahooObservableCollection();
            }

            // Keeps the current purchase order only if it is in the new list; otherwise it becomes
            // null, and its change handler then clears POId and PONbr.
            SelectedPurchaseOrder = FilteredPurchaseOrders.FirstOrDefault(fd => fd.POHeaderId == SelectedPurchaseOrder?.POHeaderId);

            // Term dates and amounts are recomputed only when the vendor id actually changes, so
            // reassigning the same vendor keeps any edited values.
            if (oldValue?.VendFileId != value?.VendFileId)
            {
                UpdateTermDates();
                UpdateDiscountAmount();
                UpdateNetAmount();
            }
        }

        partial void OnSelectedPurchaseOrderChanged(POHeader? value)
        {
            POId = value?.POHeaderId;
            PONbr = value?.PONumber.ToString();
        }

        public void ReloadInvoice(WahooTable<VendFile> vendors)
        {
            // The invoice amount is the negated total of the fund lines, so lines of -600 and -400
            // give 1000.
            Amount = ApTransByFund.Sum(s => s.Amount.GetValueOrDefault()) * -1;

            // The first fund line supplies the header fields; with no lines, only the amount,
            // discount and status are reset.
            var offset = ApTransByFund.FirstOrDefault();
            if (offset != null)
            {
                // Matches by id first and falls back to vendor code. Setting the vendor runs its
                // handler, which refilters purchase orders and may recompute term dates and
                // discount; those results are replaced below.
                SelectedVendor = vendors.Rows.FirstOrDefault(fd => fd.VendFileId == offset.VendorId) ?? vendors.Rows.FirstOrDefault(fd => string.Equals(fd.VndCode, offset.VendorCode, StringComparison.OrdinalIgnoreCase));

                InvoiceNbr = offset.InvoiceNbr;
                InvoiceDate = offset.InvoiceDate;
                // Setting the picked date also recomputes term dates, which the stored
                // DiscountDate and NetDate below then overwrite.
                SelectedInvoiceDate = offset.InvoiceDate;
                JrnlNbr = offset.JrnlNbr;
                EffDate = offset.EffDate;
                PostDate = offset.PostDate;
                PostBy = offset.PostBy;
                Description = offset.Description;
                Memo = offset.Memo;
                VendorCode = SelectedVendor?.VndCode;
                VendorId = SelectedVendor?.VendFileId;
                DiscountDate = offset.DiscountDate;
                NetDate = offset.NetDate;
                AcctId = offset.AcctId;
                PONbr = offset.PONbr;
                POId = offset.POId;
                DocumentLink = offset.DocumentLink;
                // Looks up by id, then by number. Its handler overwrites POId and PONbr from the
                // found order, or sets both to null when none is found.
                SelectedPurchaseOrder = _poTable?.Rows.FirstOrDefault(fd => fd.POHeaderId == offset.POId) ?? _poTable?.Rows.FirstOrDefault(fd => string.Equals(fd.PONumber.ToString(), offset.PONbr, StringComparison.OrdinalIgnoreCase));
            }
            // The plain, not negated, sum of fund-line discounts, set after the vendor handler so
            // it replaces any computed discount.
            DiscAmount = ApTransByFund.Sum(s => s.DiscAmount.GetValueOrDefault());
            // Reset after every assignment above so the reloaded invoice starts with an unmodified
            // status.
            WahooModified = WahooRecordStatus.Unmodified;
        }
    }
}
