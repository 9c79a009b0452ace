/*
 * Represents one equipment line on a time card entry. Hours reports Emp_Hours or Acc_Hours
 * depending on whether the parent entry is approved. Errors and warnings are prefixed with the
 * equipment code, forwarded to the parent entry, and recorded in local flags.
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
    public partial class TCEEquipment : WahooRecord
    {
        [PrimaryKey, AutoGen]
        public int TCEEquipmentID { get; set; }

        public int TimeCardEntryID { get; set; }

        public decimal? Emp_Mileage { get; set; }
        public int? Acc_Mileage { get; set; }


        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(Hours))]
        private decimal? _acc_Hours;

        /// <summary>
        /// Hours has no backing field, so changes to either hours field, or to Parent, raise its
        /// notification to keep bound views current.
        /// </summary>
        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(Hours))]
        private decimal? _emp_Hours;

        [ObservableProperty]
        private Equipmen _equipment;

        [ObservableProperty]
        private bool? _empOverrideWarningFlag;

        public decimal? Hours
        {
            get
            {
                // With no parent, or any status other than Approved, Emp_Hours is returned; only
                // an approved parent switches to Acc_Hours.
                if (Parent == null || !Parent.TimecardEntryStatusType.Equals(TimeCardEntry.TimecardEntryStatus.Approved))
                    return Emp_Hours;
                else
                    return Acc_Hours;
            }
        }
        [ObservableProperty]
        private bool _hasErrors;
        [ObservableProperty]
        private bool _hasWarnings;
        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(Hours))]
        TimeCardEntry _parent;

        public string? EquCode { get; set; } = string.Empty;
        public void NewError(MessageInfo err)
        {
            // The passed object is changed in place, so calling twice adds the prefix twice. For
            // example, EquCode " TR1 " with message "Bad" and number 7 gives "TR1:Bad7", and a
            // null EquCode gives ":Bad7".
            err.Message = EquCode?.Trim() + ":" + err.Message + err.MessageNumber.ToString();
            Parent?.NewError(err);
            // The flag is set even when Parent is null and the message goes nowhere.
            HasErrors = true;
        }
        public void NewWarning(MessageInfo err)
        {
            err.Message = EquCode?.Trim() + ":" + err.Message + err.MessageNumber.ToString();
            Parent?.NewWarning(err);
            HasWarnings = true;
        }
    }
}
