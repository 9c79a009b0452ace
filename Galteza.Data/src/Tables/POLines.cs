/*
 * Holds one purchase-order line whose observable properties keep derived values in step as they
 * are edited. A change to Quantity or PriceEach recomputes Amount. Clearing InventoryCode resets
 * the line's other details, and changing the line number keeps the previous positive number in
 * OldLine. IsReturn depends on OriginalPoId, and CanChangeQty depends on both InventoryCode and
 * IsReturn.
 */
using System;
using System.Collections.Generic;

using WahooORM;
using System.ComponentModel.DataAnnotations;
using CommunityToolkit.Mvvm.ComponentModel;


namespace Galteza.Data.Tables
{
    public partial class POLines : WahooRecord
    {
        [WahooORM.PrimaryKey]
        [WahooORM.AutoGen]
        public int POLineID
        { get; set; } = 1;

        [ObservableProperty]
        int pOHeaderId;

        [ObservableProperty]
        int pONumber;

        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(CanChangeQty))]
        string inventoryCode;

        /// <summary>
        /// True only when no inventory code is set and the line is not a return.
        /// </summary>
        public bool CanChangeQty => string.IsNullOrEmpty(InventoryCode) && !IsReturn;

        [ObservableProperty]
        int pOLineNumber;

        public string OldCode { get; set; }

        public int OldLine { get; set; }

        partial void OnPOLineNumberChanged(int oldValue, int newValue)
        {
            // A previous value of 0 is not kept, so renumbering from 3 to 5 sets OldLine to 3, but
            // a first assignment from 0 leaves OldLine unchanged.
            if (oldValue > 0)
            {
                OldLine = oldValue;
            }
        }

        [ObservableProperty]
        string description;

        [ObservableProperty]
        decimal? quantity;

        partial void OnQuantityChanged(decimal? value)
        {
            // A null or zero quantity gives Amount 0. Otherwise, a PriceEach of 3 and a quantity
            // of 4 give 12, and a null PriceEach gives a null Amount.
            if (value.GetValueOrDefault() == 0)
            { Amount = 0; }
            else
            {
                Amount = PriceEach * value;
            }
        }

        [ObservableProperty]
        decimal? priceEach;

        partial void OnPriceEachChanged(decimal? value)
        {
            // A null price leaves Amount as it was.
            if (value == null)
            {
                return;
            }
            // The price keeps its sign, as when the quantity is edited. For example, -2.50 times 4
            // gives Amount -10.00.
            Amount = value * Quantity;
        }

        [ObservableProperty]
        decimal? amount;

        [ObservableProperty]
        DateTime? expectedDate;

        [ObservableProperty]
        decimal? qtyReceived;

        [ObservableProperty]
        DateTime? dateReceived;

        [ObservableProperty]
        bool? lineCompleteFlag;

        [ObservableProperty]
        string memoText;

        [ObservableProperty]
        string manufactureNbr;

        partial void OnInventoryCodeChanged(string oldValue, string newValue)
        {

            if (string.IsNullOrEmpty(newValue))
            {
                // Order matters here: setting PriceEach to 0 recomputes Amount from the current
                // Quantity. Setting Quantity to null afterwards sets Amount to 0 if Quantity held
                // a value.
                Description = null;
                PriceEach = 0;
                ManufactureNbr = null;
                QtyReceived = 0;
                ExpectedDate = null;
                DateReceived = null;
                MemoText = null;
                Quantity = null;
            }
        }

        /// <summary>
        /// for return flag, and is return original PO ID
        /// </summary>
        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(IsReturn))]
        int? originalPoId;

        /// <summary>
        /// A line is a return exactly when OriginalPoId has a value.
        /// </summary>
        [WahooIgnore]
        public bool IsReturn => OriginalPoId.HasValue;
    }

}
