/*
 * Represents one time card entry as a WahooRecord with change-notifying properties, most generated
 * by the CommunityToolkit ObservableProperty attribute from the underscored fields. Stored values
 * such as dates, hours, amounts and the entry type feed computed properties that pick the entry
 * kind, sum equipment attachment hours and decide which input box to show. Status is derived
 * rather than set directly: SetStatus may stamp ImportedDate, then UpdateTimecardItemStatus
 * recomputes TimecardStatus from the dates and the Rejected flag. Error, warning and extra-rate
 * messages go into three collections whose matching flags are raised by the New methods, while
 * RemoveError and the ExtraRateAmount setter clear the extra-rate flag once its list is empty.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using WahooORM;
using Galteza.Data.CustomData;
using System.Windows;
using Galteza.Data.Enums;

namespace Galteza.Data.Tables
{
    public partial class TimeCardItem:WahooRecord 
    {
        [AutoGen]
        [PrimaryKey]
        public int TimeCardItemId { get; set; }

        [ObservableProperty]
        private int _entryType;
        [ObservableProperty]
        private int _empId;
        [ObservableProperty]
        private int _payTypeId;

        [ObservableProperty]
        private int? _jobTypeId;
        [ObservableProperty]
        private int? _refData1;
        [ObservableProperty]
        private int? _refData2;

        [ObservableProperty]
        DateTime _effDate;
        [ObservableProperty]
        DateTime? _importedDate;
        [ObservableProperty]
        DateTime? _approvedDate;
        [ObservableProperty]
        private decimal? _hours;
        [ObservableProperty]
        private decimal? _amount;
        [ObservableProperty]
        private decimal? _jobHours;
        [ObservableProperty]
        private string _notes;
        [ObservableProperty]
        private int? _importedBy;
        [ObservableProperty]
        private int? _approvedBy;
        [ObservableProperty]
        string _gpsLocation;
        [ObservableProperty]
        string _clientIpAddress;
        [ObservableProperty]
        string _rejectedReason;
        [ObservableProperty]
        bool _rejected;
        [ObservableProperty]
        bool _compTime;
        [ObservableProperty]
        bool _extraRate;
        [ObservableProperty]
        int? _convertedId;
        /// <summary>
        /// Backing field for the hand-written ExtraRateAmount property, which needs a custom setter
        /// rather than a generated one.
        /// </summary>
        decimal? _extraRateAmount;


        public decimal? ExtraRateAmount
        {
            get => _extraRateAmount;
            // The value is stored and change notification is raised first, so listeners see the
            // new amount even when the extra-rate check below does nothing.
            set
            {
                SetProperty(ref _extraRateAmount, value);
                if (this.NeedExtraRateAmt)
                {
                    // Because value is nullable, null also counts as not equal to 0 here, so only
                    // an explicit zero leaves the ExtraRateNotSpecifiedError message in place.
                    if (value != 0)
                        this.RemoveError(MessageInfo.MessageCode.ExtraRateNotSpecifiedError);
                }
            }
        }


        [ObservableProperty]
        private string _displayName;


        [ObservableProperty]
        [property: WahooIgnore]
        private bool _ischecked=false;

        [ObservableProperty]
        private List<Tci_Attachment> _attachments;



        public Enums.TemplateTypes GetTimecardType
        {
            // Enum.ToObject does not validate, so an EntryType with no matching TemplateTypes
            // member still converts and simply matches none of the named values.
            get { return (TemplateTypes)Enum.ToObject(typeof(TemplateTypes), EntryType); }
        }
        public bool IsRegularPayrollType { get; set; }

        /// <summary>
        /// True whenever the summed equipment hours are non-zero, negative totals included.
        /// </summary>
        public bool ShowEquHours
        {
            get
            {
                if (this.TotalEquipmentHours == 0)
                    return false;
                return true;
            }
        }
        public decimal? TotalEquipmentHours
        {
            // Adds Value from every attachment whose RefType is 1 and skips all others; a null
            // Attachments list returns 0 instead of throwing. For example, attachments of RefType
            // 1 with 2.5 and 1.5 plus one of RefType 2 with 4 give 4.0.
            get
            {
                decimal hrs = 0.0m;
                if (Attachments == null) return hrs;
                foreach (var attachment in Attachments)
                {
                    if (attachment.RefType == 1)
                        hrs += attachment.Value;
                }
                return hrs;
            }
        }

        public bool IsAccountType
        {
            get { return EntryType == (int)TemplateTypes.Account; }
        }
        public bool IsDirectEquipmentType
        {
            get { return EntryType == (int)TemplateTypes.DirectEquipment; }
        }
        public bool IsWorkOrderType
        {
            get { return EntryType == (int)TemplateTypes.WorkOrder; }
        }
        public bool IsPersonalType
        {
            get { return EntryType == (int)TemplateTypes.Personal; }
        }
        public bool IsDirectInventoryType
        {
            get { return EntryType == (int)TemplateTypes.DirectInventory; }
        }
        public bool IsEquipmentCapitalOutlay
        {
            get { return EntryType == (int)TemplateTypes.EquipmentCapitalOutlay; }
        }

        [ObservableProperty]
        private PRTypes _payrollType;

        //Only required when we need two classes in one tc item,
        //forinstance for overtime hours entered under a straight class.
        [ObservableProperty]
        private PRTypes _personalpayrollType;

        [ObservableProperty]
        private JobTypes _jobType;

        [ObservableProperty]
        private Inventor _directInventoryRecord;
        [ObservableProperty]
        private Equipmen _directEquipmentRecord;
        [ObservableProperty]
        private PrFile _employee;

        [ObservableProperty]
        private WorkOrde _selectedWorkOrder;

        [ObservableProperty]
        private WOLines _workOrderLine;



        /// <summary>
        /// Starts as true for every new item.
        /// </summary>
        [ObservableProperty]
        bool _canChangePayrollType = true;


        [ObservableProperty]
        private TimecardItemStatusTypes _timecardStatus;


        [ObservableProperty]
        private string _galtezaLoggedInEmployeeNumber;


        [ObservableProperty]
        private bool _showHours;
        [ObservableProperty]
        private bool _showAmount;

        public bool IsRejected
        {
            get
            {
                return this.TimecardStatus == Enums.TimecardItemStatusTypes.Rejected;
            }
        }
        public bool HasNotes
        {
            get
            { return !string.IsNullOrEmpty(this.Notes); }
        }

        #region Templates
        public TCTemplates SelectedTemplate1 { get; set; }
        public TCTemplates SelectedTemplate2 { get; set; }
        public TCTemplates SelectedTemplate3 { get; set; }
        public TCTemplates SelectedTemplate4 { get; set; }
        public TCTemplates SelectedTemplate5 { get; set; }
        public bool IsTemplateVisible1;
        public bool IsTemplateVisible2;
        public bool IsTemplateVisible3;
        public bool IsTemplateVisible4;
        public bool IsTemplateVisible5;
        [ObservableProperty]
        private GLAccts _displayAccount;


        public void SetSelectedTemplate(TCTemplates currtemplate)
        {
            #region Selected Template
            // Only SelectedTemplate5 is assigned here; the loop that follows changes no state, so
            // the other four template slots keep whatever they held before.
            this.SelectedTemplate5 = currtemplate;
            for (int i = 5; i > 0; i--)
            {
                if (this.SelectedTemplate5.parent == 0)
                {
                    break;
                }
            }
            #endregion
        }
        #endregion




        public void ResetAmount()
        {
            // Clears Amount only when a payroll type is present and it is not amount-based; with
            // no payroll type, any amount is kept.
            if (this.PayrollType != null && this.PayrollType.IsAmount == false)
            {
                if (this.Amount != null)
                {
                    this.Amount = null;
                }
            }
        }

        public void SetTextBox()
        {

             // A null or zero Amount is treated as no amount, so the hours box is shown; any other
             // amount, negatives included, switches the display to the amount box. Exactly one of
             // the two flags ends up true.
             if (this.Amount != null && this.Amount != 0)
            {
                
                this.ShowAmount = true;
                this.ShowHours = false;
            }
            else
            {
                this.ShowAmount = false;
                this.ShowHours = true;
            }
        }


        public void UpdateTimecardItemStatus()
        {
            // Checks run in a fixed priority, Imported, then Approved, then Rejected, then
            // Entered, returning at the first match. An item that has both an ApprovedDate and
            // Rejected set therefore ends up Approved.
            if (this.ImportedDate != null)
            {
                this.TimecardStatus = TimecardItemStatusTypes.Imported;
                return;
            }
            if (this.ApprovedDate != null)
            {
                this.TimecardStatus = TimecardItemStatusTypes.Approved;
                return;
            }
            if (this.Rejected)
            {
                this.TimecardStatus = TimecardItemStatusTypes.Rejected;
                return;
            }
            this.TimecardStatus = TimecardItemStatusTypes.Entered;
        }

        public void SetStatus(TimecardItemStatusTypes newStatus)
        {
            // Once ImportedDate is set the item is frozen: the call does nothing and the status is
            // not recomputed.
            if (this.ImportedDate == null)
            {
                // Only Imported changes data, by stamping today's date; every other requested
                // status is ignored, and the status then follows from the existing dates and the
                // Rejected flag.
                switch (newStatus)
                {
                    case TimecardItemStatusTypes.Imported:
                        this.ImportedDate = DateTime.Today;
                        break;
                    case TimecardItemStatusTypes.Unknown:
                        break;
                    case TimecardItemStatusTypes.Approved:
                        break;
                    case TimecardItemStatusTypes.Entered:
                        break;
                    case TimecardItemStatusTypes.Rejected:
                        break;
                }
                this.UpdateTimecardItemStatus();
            }
        }


















        /// <summary>
        /// These flags and message lists are excluded from persistence by WahooIgnore; the property
        /// attribute target applies it to the generated property rather than the field.
        /// </summary>
        [ObservableProperty]  [property: WahooIgnore]  private bool _hasErrors = false;
        [ObservableProperty]
        [property: WahooIgnore]
        private bool _needExtraRateAmt = false; 
        [ObservableProperty]
        [property: WahooIgnore]
        private bool _hasWarnings = false;
        [ObservableProperty]
        [property: WahooIgnore]
        ObservableCollection<MessageInfo> _errorList = new ObservableCollection<MessageInfo>();

        [ObservableProperty]
        [property: WahooIgnore]
        ObservableCollection<MessageInfo> _warningList = new ObservableCollection<MessageInfo>();

        /// <summary>
        /// Holds extra-rate messages separately from errors; NeedExtraRateAmt stays true until
        /// RemoveError empties this list.
        /// </summary>
        [ObservableProperty]
        [property: WahooIgnore]
        ObservableCollection<MessageInfo> _extraRateList = new ObservableCollection<MessageInfo>();
        public void NewWarning(MessageInfo err)
        {
            // The passed object is changed in place by appending its message number to the text,
            // so adding the same MessageInfo twice appends the number twice.
            err.Message = err.Message + err.MessageNumber;
            this.WarningList.Add(err);
            this.HasWarnings = true;
        }

        public void NewExtraRateMessage(MessageInfo err)
        {
            // Raises NeedExtraRateAmt, which makes the ExtraRateAmount setter start removing this
            // message once a value other than zero is entered.
            err.Message = err.Message + err.MessageNumber;
            this.ExtraRateList.Add(err);
            this.NeedExtraRateAmt = true;
        }
        public void NewError(MessageInfo err)
        {
            // HasErrors is only ever set to true in the code shown, so it stays raised after the
            // first error.
            err.Message = err.Message + err.MessageNumber;
            this.ErrorList.Add(err);
            this.HasErrors = true;
        }
        public void RemoveError(MessageInfo.MessageCode code)
        {
            // Searches only ExtraRateList, never ErrorList or WarningList, and removes just the
            // first message with the given code.
            var existingError = this.ExtraRateList.FirstOrDefault(fd => fd.MessageNumber == code);

            if (existingError != null)
                this.ExtraRateList.Remove(existingError);

            // The flag is cleared even when no message matched, as long as the list is already
            // empty.
            if (this.ExtraRateList.Count == 0)
            {
                this.NeedExtraRateAmt = false;
                this.OnPropertyChanged("NeedExtraRateAmt");
            }
        }


    }
}
