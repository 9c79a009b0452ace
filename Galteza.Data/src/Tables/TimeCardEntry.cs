/*
 * Holds one timecard line with two sets of values: what the employee entered (Emp_) and what an
 * approver accepted (Acc_). Until ApprovedDate is set, Hours, Overtime, Comptime and
 * AdditionalRate read the employee values, and afterwards the accepted ones. The ImportedDate,
 * ApprovedDate and Rejected setters move TimecardEntryStatusType. Acc_EntryData is read
 * differently depending on EntryType. Errors and warnings are sent to the parent TimeCard's list,
 * while HasErrors and HasWarnings mark this entry.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Galteza.Data.CustomData;
using Galteza.Data.Enums;
using System;
using System.Linq;
using WahooORM;

namespace Galteza.Data.Tables;

public partial class TimeCardEntry : WahooRecord
{
    /// <summary>
    /// Only the setters below change this. A non-null ImportedDate gives Imported, a non-null
    /// ApprovedDate gives Approved, and Rejected true gives Rejected; clearing a date does not move
    /// the status back.
    /// </summary>
    public enum TimecardEntryStatus
    {
        Unknown,
        Approved,
        Entered,
        Imported,
        Rejected
    }

    /// <summary>
    /// NotifyPropertyChangedFor makes a change here also raise change for the derived property that
    /// may read this field.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor("Hours")]
    decimal? _acc_Hours;

    [NotifyPropertyChangedFor("Comptime")]
    [ObservableProperty]
    bool? _acc_CompTime;

    [NotifyPropertyChangedFor("Overtime")]
    [ObservableProperty]
    bool? _acc_OverTime;

    [ObservableProperty]
    bool? _accepted = false;

    /// <summary>
    /// Has no generated property; the hand-written Acc_ExtraRate below adds its error handling.
    /// </summary>
    bool? _accExtraRate;

    [NotifyPropertyChangedFor("Hours")]
    [ObservableProperty]
    decimal? _emp_Hours;

    [NotifyPropertyChangedFor("Overtime")]
    [ObservableProperty]
    bool? _emp_OverTime;

    [NotifyPropertyChangedFor("Comptime")]
    [ObservableProperty]
    bool? _emp_CompTime;

    [NotifyPropertyChangedFor("AdditionalRate")]
    [ObservableProperty]
    bool? _emp_ExtraRate;

    [ObservableProperty]
    int? _payTypeId;

    [ObservableProperty]
    decimal? _jobHours;

    decimal _extraRate;

    [ObservableProperty]
    WahooTable<TCEEquipment> _timecardEntryEquipmentTable;

    [ObservableProperty]
    WahooTable<TCEInventory> _timecardEntryInventoryTable;

    [ObservableProperty]
    TimeCard _parent;

    [ObservableProperty]
    PRTypes _payrollType;

    [ObservableProperty]
    bool? _useJobCosting;

    [ObservableProperty]
    JobTypes _jobType;

    [ObservableProperty]
    bool _canEdit;

    [ObservableProperty]
    TimecardEntryStatus _timecardEntryStatusType = TimecardEntryStatus.Entered;

    [ObservableProperty]
    bool _hasErrors;

    [ObservableProperty]
    bool _canChangePayrollType = true;

    [ObservableProperty]
    bool _hasWarnings;

    [ObservableProperty]
    string _displayName;

    [ObservableProperty] public string _showOTCheckBox;

    [AutoGen]
    [PrimaryKey]
    public int TimeCardEntryID { get; set; }

    [ObservableProperty]
    int _timeCardID;

    public int? EntryType { get; set; }

    public string Notes { get; set; }
    public string ImportedBy { get; set; }

    DateTime? _importedDate;
    public DateTime? ImportedDate
    {
        get => _importedDate;
        set
        {
            // Status is set after every non-null assignment, even when the value is unchanged.
            SetProperty(ref _importedDate, value);
            OnPropertyChanged(nameof(Imported));

            if (value is not null)
                TimecardEntryStatusType = TimecardEntryStatus.Imported;
        }
    }

    DateTime? _approvedDate;
    public DateTime? ApprovedDate
    {
        get => _approvedDate;
        set
        {
            // All four derived values switch source when ApprovedDate changes between null and
            // set, so each is raised.
            SetProperty(ref _approvedDate, value);
            OnPropertyChanged(nameof(Hours));
            OnPropertyChanged(nameof(Overtime));
            OnPropertyChanged(nameof(Comptime));
            OnPropertyChanged(nameof(AdditionalRate));
            if (ApprovedDate != null)
                TimecardEntryStatusType = TimecardEntryStatus.Approved;
        }
    }

    public string ApprovedBy { get; set; }

    bool? _rejected;
    public bool? Rejected
    {
        get => _rejected;
        set
        {
            SetProperty(ref _rejected, value);
            // Clearing ApprovedDate through its setter makes Hours and the other derived values
            // fall back to the employee entries. The status stays Rejected, because a null date
            // does not set Approved. Setting false or null changes nothing else.
            if (Rejected == true)
            {
                TimecardEntryStatusType = TimecardEntryStatus.Rejected;
                Accepted = false;
                ApprovedDate = null;
                ApprovedBy = GaltezaLoggedInEmployeeNumber;
                return;
            }
        }
    }
    public string Acc_EntryData { get; set; }
    public bool? Acc_ExtraRate
    {
        get => _accExtraRate;
        set
        {
            SetProperty(ref _accExtraRate, value);
            OnPropertyChanged(nameof(AdditionalRate));
            // An accepted extra rate that is not true means no rate is needed, so any
            // ExtraRateNotSpecifiedError for this entry is dropped.
            if (HasErrors && value != true)
                RemoveError(MessageInfo.MessageCode.ExtraRateNotSpecifiedError, TimeCardEntryID);
        }
    }
    public int? Acc_Mileage { get; set; }
    public DateTime? EntryDate { get; set; }
    public DateTime? SubmittedDate { get; set; }
    public int RecordStatus { get; set; }
    public string Emp_EntryData { get; set; }
    public int? Emp_Mileage { get; set; }
    public string ChangeBy { get; set; }
    public decimal ExtraRate
    {
        get => _extraRate;
        set
        {
            SetProperty(ref _extraRate, value);

            // Any nonzero rate counts as specified and clears the same error.
            if (HasErrors && value != 0)
                RemoveError(MessageInfo.MessageCode.ExtraRateNotSpecifiedError, TimeCardEntryID);

        }
    }

    public decimal? Hours => !ApprovedDate.HasValue ? Emp_Hours : Acc_Hours;

    public bool? Overtime => !ApprovedDate.HasValue ? Emp_OverTime : Acc_OverTime;

    public bool? Comptime => !ApprovedDate.HasValue ? Emp_CompTime : Acc_CompTime;

    public bool? AdditionalRate => !ApprovedDate.HasValue ? Emp_ExtraRate : Acc_ExtraRate;

    public bool Imported => ImportedDate.HasValue;

    public string GaltezaLoggedInEmployeeNumber { get; set; }

    /// <summary>
    /// Null hours count as 0, and a missing equipment table gives 0. For example, rows with 2, null
    /// and 1.5 give 3.5.
    /// </summary>
    public decimal TotalEquipmentHours =>
       TimecardEntryEquipmentTable?.Rows.Sum
            (tcequ => tcequ.Acc_Hours ?? 0) ?? 0;

    public bool ShowEquipmentHours => TotalEquipmentHours != 0;

    GLAccts _selectedAccount;

    public GLAccts SelectedAccount
    {
        get => _selectedAccount;
        set
        {
            SetProperty(ref _selectedAccount, value);

            // A null account records AccountNotFoundError and stops. A found account removes that
            // error if one was recorded.
            if (_selectedAccount == null)
            {
                NewError(new MessageInfo
                (
                   "account number not found",
                   TimeCardEntryID,
                   MessageInfo.MessageCode.AccountNotFoundError
                ));
                return;
            }

            if (HasErrors)
                RemoveError(MessageInfo.MessageCode.AccountNotFoundError, TimeCardEntryID);
        }
    }

    public string WorkOrderEquipmentNumber { get; set; }

    public bool IsAccountType =>
        EntryType == (int)TemplateTypes.Account;

    public bool IsDirectEquipmentType =>
        EntryType == (int)TemplateTypes.DirectEquipment;

    public bool IsWorkOrderType =>
        EntryType == (int)TemplateTypes.WorkOrder;
  
    public bool IsPersonalType =>
        EntryType == (int)TemplateTypes.Personal;

    public bool IsDirectInventoryType =>
        EntryType == (int)TemplateTypes.DirectInventory;

    [ObservableProperty]
    Inventor _directInventoryRecord;

    /// <summary>
    /// Trimmed text for Personal entries; every other type gives an empty string.
    /// </summary>
    public string PersonalCode => (EntryType == (int)TemplateTypes.Personal) ?
        (Acc_EntryData?.Trim() ?? string.Empty) :
        string.Empty;

    public int? WorkOrderNbr
    {
        get
        {
            // For work-order entries, Acc_EntryData is hex for a 64-bit value whose high 32 bits
            // are the order number. For example, "0000000500000003" gives 5 here and 3 in
            // WorkOrderLine. A parse failure or any other entry type gives 0, not null.
            try
            {
                return EntryType == (int)TemplateTypes.WorkOrder ?
                 (int)((Convert.ToUInt64(Acc_EntryData, 16) & 0xFFFFFFFF00000000) >> 32) :
                 0;
            }
            catch { return 0; }
        }
    }

    public int? WorkOrderLine
    {
        get
        {
            try
            {
                return EntryType == (int)TemplateTypes.WorkOrder ?
                (int)(Convert.ToUInt64(Acc_EntryData, 16) & 0x00000000FFFFFFFF) :
                0;
            }
            catch { return 0; }
        }
    }

    /// <summary>
    /// Acc_EntryData is read as a decimal integer after trimming; an empty value gives 0.
    /// </summary>
    public int? TemplateId => EntryType == (int)TemplateTypes.Account ?
        (!string.IsNullOrEmpty(Acc_EntryData) ? Convert.ToInt32(Acc_EntryData.Trim()) : 0) :
        0;

    public string EquipmentNbr => (EntryType == (int)TemplateTypes.DirectEquipment) ? (Acc_EntryData?.Trim() ?? string.Empty) : string.Empty;

    public string InventoryCode => (EntryType == (int)TemplateTypes.DirectInventory) ? (Acc_EntryData?.Trim() ?? string.Empty) : string.Empty;
    /// <summary>
    /// Uses the accepted mileage, and only for DirectEquipment and WorkOrder entries; a null
    /// mileage counts as 0.
    /// </summary>
    public int MeterReading => 
        EntryType == (int)TemplateTypes.DirectEquipment || 
        EntryType == (int)TemplateTypes.WorkOrder ? 
        (Acc_Mileage ?? 0) : 
        0;

    /// <summary>
    /// Changes the passed message, prefixing the display name and appending the code number.
    /// HasErrors becomes true even when there is no parent.
    /// </summary>
    public void NewError(MessageInfo err)
    {
        err.Message = (DisplayName ?? string.Empty) + ":" + err.Message + err.MessageNumber;
        Parent?.NewError(err);
        HasErrors = true;
    }

    /// <summary>
    /// With no parent, nothing is removed and HasErrors keeps its value. ToList takes a copy so the
    /// parent's list is not changed while it is being enumerated. HasErrors is cleared only when no
    /// error of any code remains for this entry id.
    /// </summary>
    public void RemoveError(MessageInfo.MessageCode code, int timeCardEntryId)
    {
        if(Parent == null) return;

        foreach (var error in Parent.ErrorList.Where
            (ee => ee.MessageNumber == code && ee.TimeCardEntryId == timeCardEntryId).ToList())
            Parent.RemoveError(error);

        if (!Parent.ErrorList.Any(tt => tt.TimeCardEntryId == timeCardEntryId))
            HasErrors = false;
    }

    /// <summary>
    /// Works like NewError. Nothing here ever sets HasWarnings back to false.
    /// </summary>
    public void NewWarning(MessageInfo err)
    {
        err.Message = DisplayName + ":" + err.Message + err.MessageNumber;
        Parent?.NewWarning(err);
        HasWarnings = true;
    }
}
