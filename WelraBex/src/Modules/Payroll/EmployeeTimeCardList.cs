/*
 * Holds one employee's time card items for a single date and derives display values from them:
 * warning, error and extra-rate flags, hour and amount totals, equipment hours from attachments,
 * and a combined message list. Every derived property reads TimeCardItems again on each access, so
 * nothing is cached and a null collection yields false, null or empty results.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Galteza.Data.CustomData;
using Galteza.Data.Tables;
using WelraBex.Common;
using WahooORM;

namespace WelraBex.Modules.Payroll;

public partial class EmployeeTimeCardList : ObservableObject
{
    [ObservableProperty] private SynchronizedObservableCollection<TimeCardItem> _timeCardItems;

    private bool _hasWarnings;

    private bool _hasErrors;

    private bool _hasExtraRate;

    public bool IsSelected { get; set; }

    public string EmpNbr { get; set; }

    public int EmpId { get; set; }

    public string Name { get; set; }

    public DateTime EffDate { get; set; }

    public string TcStatus { get; set; }

    public decimal HoursperDay { get; set; }

    public bool SkipImporting { get; set; }

    public bool HasWarningsEmp
    {
        get => TimeCardItems?.Any(a => a.HasWarnings) == true;
        set
        {
            // Storing the opposite value first makes SetProperty always see a change, so any
            // assignment raises PropertyChanged; the getter ignores the field and reads the items.
            _hasWarnings = !value;
            SetProperty(ref _hasWarnings, value);
        }
    }

    public bool HasErrorsEmp
    {
        get => TimeCardItems?.Any(a => a.HasErrors) == true;
        set
        {
            _hasErrors = !value;
            SetProperty(ref _hasErrors, value);
        }
    }

    public bool HasExtraRateEmp
    {
        get => TimeCardItems?.Any(a => a.NeedExtraRateAmt) == true;
        set
        {
            _hasExtraRate = !value;
            SetProperty(ref _hasExtraRate, value);
        }
    }

    /// <summary>
    /// Only items without an Amount count as hours. For example, items (8h, no amount) and (2h,
    /// amount 50) give TotalHours 8 and TotalAmount 50.
    /// </summary>
    public decimal? TotalHours => TimeCardItems?.Where(wh => wh.Amount == null).Sum(sm => sm.Hours);

    public decimal? TotalEquHours
    {
        get
        {
            // Adds up the Value of equipment-type attachments across all items. Items with null
            // Attachments add 0, so the result is 0 rather than null.
            decimal sum = 0;
            if (TimeCardItems != null)
                foreach (var t in TimeCardItems)
                    sum += t.Attachments?.Where(wh => wh.RefType == (int)TciAttachRef.Equipment).Sum(sm => sm.Value) ?? 0;
            return sum;
        }
    }

    public decimal? TotalAmount => TimeCardItems?.Where(wh => wh.Amount != null).Sum(sm => sm.Amount);

    /// <summary>
    /// True when the equipment attachment values add up to something other than zero.
    /// </summary>
    public bool EQu => TotalEquHours != 0;

    public string DayOfWeek => EffDate.DayOfWeek.ToString();

    public SynchronizedObservableCollection<MessageInfo> ErrorList
    {
        get
        {
            // A new collection is built on each read, holding each item's errors, then its
            // warnings, then its extra-rate messages, item by item.
            SynchronizedObservableCollection<MessageInfo> errorListColl = [];
            if (TimeCardItems != null)
                foreach (var timecard in TimeCardItems)
                {
                    errorListColl.AddRange(timecard.ErrorList);
                    errorListColl.AddRange(timecard.WarningList);
                    errorListColl.AddRange(timecard.ExtraRateList);
                }

            return errorListColl;
        }
    }
}
