/*
 * Represents one inventory line on a time card entry. Quantity reports Emp_Quantity or
 * Acc_Quantity depending on whether the parent entry is approved. Errors and warnings are prefixed
 * with the inventory code, forwarded to the parent entry, and recorded in local flags.
 */
using System;
using Galteza.Data.CustomData;
using Galteza.Data.Tables;
using Galteza.Data.Extensions;
using WahooORM;

using CommunityToolkit.Mvvm;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.ComponentModel.__Internals;
using CommunityToolkit.Mvvm.Input;

namespace Galteza.Data.Tables
{
    public partial class TCEInventory : WahooRecord
    {
        [PrimaryKey, AutoGen]
        public int TCEInventoryID { get; set; }

        public int TimeCardEntryID { get; set; }


        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(Quantity))]
        private decimal? _acc_Quantity;


        /// <summary>
        /// Quantity is computed, so changes to either source field, or to Parent, raise its change
        /// notification.
        /// </summary>
        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(Quantity))]
        private decimal? _emp_Quantity;

        [ObservableProperty]
        private bool? _empOverrideWarningFlag;

        [ObservableProperty]
        private Inventor _inventory;
        public decimal? Quantity
        {
            get
            {
                // Only an approved parent selects Acc_Quantity; a missing parent falls back to
                // Emp_Quantity.
                if (Parent == null || !Parent.TimecardEntryStatusType.Equals(TimeCardEntry.TimecardEntryStatus.Approved))
                    return Emp_Quantity;
                else
                    return Acc_Quantity;
            }
        }

        public decimal? PriceEach { get; set; }
        [ObservableProperty]
        private bool _hasErrors;
        [ObservableProperty]
        private bool _hasWarnings;
        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(Quantity))]
        TimeCardEntry _parent;

        public string? InvCode { get; set; } = string.Empty;

        public void NewError(MessageInfo err)
        {
            // Unlike the equipment code, InvCode is not trimmed. A null code becomes empty, so
            // "Low" with number 3 gives ":Low3".
            err.Message = (InvCode ?? string.Empty) + ":" + err.Message + err.MessageNumber.ToString();
            Parent?.NewError(err);
            // The flag is set whether or not a parent received the message.
            HasErrors = true;
        }
        public void NewWarning(MessageInfo err)
        {
            err.Message = (InvCode ?? string.Empty) + ":" + err.Message + err.MessageNumber.ToString();
            Parent?.NewWarning(err);
            HasWarnings = true;
        }
    }
}
