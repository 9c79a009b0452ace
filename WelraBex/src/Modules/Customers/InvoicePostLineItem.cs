/*
 * Represents one editable invoice line whose values follow the chosen billing code. Picking a code
 * copies its unit price, quantity, description and debit and credit accounts into the line.
 * Changing quantity or unit price recalculates the amount. CanChangeAmount allows typing an amount
 * by hand only when there is no unit price, the user may edit and the invoice has no payments.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Galteza.Data.Tables;
using System;

namespace WelraBex.Modules.Customers
{
    public partial class InvoicePostLineItem : ObservableObject
    {
        /// <summary>
        /// Id of the billing code last applied to this line; a code with the same id is not
        /// re-applied.
        /// </summary>
        public int? OrigBillCodeId;
        public string InvoiceNbr { get; set; }
        public int? SoeControlNbr { get; set; }

        [ObservableProperty]
        BillingCodes billCode;

        partial void OnBillCodeChanged(BillingCodes value)
        {
            int ratePerHundred = 100; // Sales tax is typically stored as 8.75 (percentage) and must be divided by 100
            if (value != null)
            {
                // Re-selecting the same code keeps the user's edited price, quantity and
                // description; only the accounts below are refreshed.
                if (value.BillingCodesId != OrigBillCodeId)
                {
                    // For example, a rate of 8.75 becomes 0.0875, so a quantity of 200 gives an
                    // amount of 17.50.
                    if (string.Equals(value.BillCodeType, "Sales Tax", StringComparison.OrdinalIgnoreCase))
                        PriceEach = value.PriceEach / ratePerHundred;
                    else
                        PriceEach = value.PriceEach;
                    // Setting PriceEach first already recalculated Amount with the old quantity;
                    // this assignment recalculates it again with the code's quantity.
                    Quantity = value.Qty;
                    Description = value.Description;
                    // A code without a unit price supplies a fixed amount instead, because
                    // UpdateAmount leaves Amount alone when the price is null.
                    if (PriceEach == null)
                        Amount = value.Amount;
                    OrigBillCodeId = value.BillingCodesId;
                }
            }

            // Always update accounts based on the selected code or lack thereof (null clears them).
            DrAcct = value?.DebitAccount;
            CrAcct = value?.CreditAccount;
        }

        [ObservableProperty]
        Galteza.Data.Tables.GLAccts? drAcct;

        [ObservableProperty]
        Galteza.Data.Tables.GLAccts? crAcct;

        [ObservableProperty]
        string description;

        [ObservableProperty]
        decimal? quantity;

        partial void OnQuantityChanged(decimal? value)
        {
            UpdateAmount(value, PriceEach);
        }

        [ObservableProperty, NotifyPropertyChangedFor(nameof(CanChangeAmount))]
        decimal? priceEach;

        partial void OnPriceEachChanged(decimal? value)
        {
            UpdateAmount(Quantity, value);
        }

        [ObservableProperty]
        decimal? amount;

        public Post? ArTransaction { get; set; } // Need this to reference the ar transaction amount.

        public Post? RevTransaction { get; set; } // Need this to reference the rev account amount.

        [ObservableProperty, NotifyPropertyChangedFor(nameof(CanChangeAmount))]
        bool userCanEdit;

        [ObservableProperty, NotifyPropertyChangedFor(nameof(CanChangeAmount))]
        bool invoiceHasPayments;

        /// <summary>
        /// With a unit price present, UpdateAmount would overwrite any amount typed by hand.
        /// </summary>
        public bool CanChangeAmount => UserCanEdit && !InvoiceHasPayments && PriceEach == null;

        /// <summary>
        /// Both values present: the product is rounded to cents, half away from zero, so 3 × 1.255
        /// = 3.765 becomes 3.77. A price without a quantity clears Amount. A null price leaves
        /// Amount unchanged.
        /// </summary>
        public void UpdateAmount(decimal? qty, decimal? priceEach)
        {
            if (qty != null && priceEach != null)
            {
                Amount = Math.Round((decimal)qty * (decimal)priceEach, 2, MidpointRounding.AwayFromZero);
            }
            else if (priceEach != null)
            {
                Amount = null;
            }
        }
    }
}
