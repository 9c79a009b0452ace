/*
 * Builds a list of upcoming employee events, such as anniversaries, birthdays, renewals and note
 * dates, from payroll employee rows for a chosen date range. OnLoadedAsync reads the employee rows
 * once into _eventsTable, restores which event kinds are checked from a per-user settings integer,
 * and fills DisplayEmpEvents. ApplyChanges checks the date range and rebuilds the list on request.
 * RefreshEvents is the one method that fills DisplayEmpEvents: it walks every employee row and
 * adds an entry for each checked kind whose date falls in the range. On closing, the checked kinds
 * are packed back into the same integer through EventSettingsFlags and saved, so the bit
 * assignments tie what is saved to what is restored.
 */
using System.Windows;
using CogUiFramework.CogUiBase.WpfMessageBox;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using Galteza.Data;
using Galteza.Data.Common;
using Galteza.Data.Tables;
using WelraBex.Common;
using Syncfusion.Data;
using Syncfusion.Data.Extensions;
using Syncfusion.UI.Xaml.Grid;
using WahooORM;

namespace WelraBex.Modules.Payroll;

public partial class EmployeeEventsViewModel : GaltezaBaseViewModel
{
    /// <summary>
    /// Nullable because the parameterless constructor leaves it unset, which is why every log call
    /// below goes through ?. and logs nothing in that case.
    /// </summary>
    private readonly ILogger<EmployeeEventsViewModel>? _logger;

    /// <summary>
    /// Chains to the parameterless constructor first, so the default date range is set before the
    /// logger is stored.
    /// </summary>
    public EmployeeEventsViewModel(ILogger<EmployeeEventsViewModel> logger) : this()
    {
        _logger = logger;
    }

    #region - fields and properties -

    /// <summary>
    /// Holds the employee rows read once in OnLoadedAsync, sorted by employee number. RefreshEvents
    /// only filters these rows and ApplyChanges never queries again, so a new range or selection
    /// works on the rows loaded when the window opened.
    /// </summary>
    private readonly WahooTable<PrFile> _eventsTable = new WahooTable<PrFile>();

    /// <summary>
    /// Cleared and rebuilt on every RefreshEvents call. An employee gets one entry for each checked
    /// kind that matches, so the same person can appear several times.
    /// </summary>
    public SynchronizedObservableCollection<DisplayEvents> DisplayEmpEvents { get; } = new();

    public EmployeeEventsViewModel()
    {
        // The default range runs from today through 31 days ahead, so RefreshEvents has both dates
        // even on the first load, which skips ApplyChanges' checks.
        this.EndingDate = DateTime.Today.AddDays(31);
        this.BeginDate = DateTime.Today;
    }

    /// <summary>
    /// Each of these flags switches one event kind on in RefreshEvents and matches one bit of
    /// EventSettingsFlags. A new kind needs a property, a bit, a block in RefreshEvents, and a line
    /// in both OnLoadedAsync and OnClosingAsync.
    /// </summary>
    [ObservableProperty] private bool anniversaryDate;


    [ObservableProperty] private bool longevityDate;

    [ObservableProperty] private bool nextRaiseDate;

    [ObservableProperty] private bool upcomingPhysicalDate;

    [ObservableProperty] private bool birthDate;

    [ObservableProperty] private bool performanceReviewDate;

    [ObservableProperty] private bool upcomingRetirementDate;

    [ObservableProperty] private bool insuranceRenewalDate;

    [ObservableProperty] private bool probationEndingDate;

    [ObservableProperty] private bool licenseRenewalDate;

    [ObservableProperty] private bool promotionEligibleDate;

    [ObservableProperty] private bool miscNoteDate1;

    [ObservableProperty] private bool miscNoteDate2;

    [ObservableProperty] private bool miscNoteDate3;

    [ObservableProperty] private bool miscNoteDate4;

    [ObservableProperty] private bool miscNoteDate5;

    [ObservableProperty] private bool licenseExpDate;

    [ObservableProperty] private bool physicalExpDate;

    /// <summary>
    /// Null when the user clears the date field; ApplyChanges refuses to refresh until both dates
    /// are present.
    /// </summary>
    [ObservableProperty] private DateTime? endingDate;

    [ObservableProperty] private DateTime? beginDate;

    #endregion

    #region - Commands -

    #endregion

    #region - Settings flags -

    /// <summary>
    /// These bit values are what gets saved as an int in the user settings, so moving an existing
    /// member to another bit would change what earlier saved values restore. The bit order does not
    /// follow the property order: PhysicalExpDate is bit 3 and LicenseExpDate is bit 10. For
    /// example, Anniversary plus Birth is 1 + 64 = 65.
    /// </summary>
    [Flags]
    private enum EventSettingsFlags
    {
        /// <summary>
        /// Saved when nothing is checked; OnLoadedAsync treats a stored 0 as nothing to restore, so
        /// every kind stays unchecked.
        /// </summary>
        None = 0,
        AnniversaryDate = 1 << 0,
        LongevityDate = 1 << 1,
        NextRaiseDate = 1 << 2,
        PhysicalExpDate = 1 << 3,
        UpcomingPhysicalDate = 1 << 4,
        UpcomingRetirementDate = 1 << 5,
        BirthDate = 1 << 6,
        PerformanceReviewDate = 1 << 7,
        InsuranceRenewalDate = 1 << 8,
        ProbationEndingDate = 1 << 9,
        LicenseExpDate = 1 << 10,
        LicenseRenewalDate = 1 << 11,
        PromotionEligibleDate = 1 << 12,
        MiscNoteDate1 = 1 << 13,
        MiscNoteDate2 = 1 << 14,
        MiscNoteDate3 = 1 << 15,
        MiscNoteDate4 = 1 << 16,
        MiscNoteDate5 = 1 << 17
    }

    #endregion

    /// <summary>
    /// Runs from the window's apply action. Before rebuilding the list it requires both dates and
    /// begin no later than end; equal dates give a one-day range.
    /// </summary>
    [RelayCommand]
    private void ApplyChanges()
    {
        if (!EndingDate.HasValue)
        {
            WpfMessageBox.Show(this.WpfWindow, "Please enter an ending date for the upcoming events to show.", "Invalid Date", MessageBoxButton.OK, MessageBoxImage.Error);
            return;
        }


        if (!BeginDate.HasValue)
        {
            WpfMessageBox.Show(this.WpfWindow, "Please enter a beginning date for the upcoming events to show.", "Invalid Date", MessageBoxButton.OK, MessageBoxImage.Error);
            return;
        }


        if (BeginDate.Value > EndingDate.Value)
        {
            WpfMessageBox.Show(this.WpfWindow, "Begin date is greater than end date.", "Please enter a begin date that is before the end date. ",
                MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None, MessageBoxOptions.None, 0, null);
            return;
        }


        // reload: true lets RefreshEvents warn when the rebuilt list is empty, which the first
        // load on opening does not do.
        this.RefreshEvents(reload: true);
    }

    /// <summary>
    /// Moves date's month and day into the given year and clamps the day to that month's length.
    /// For example, year 2023 with 29 February 2024 gives 28 February 2023, because
    /// DaysInMonth(2023, 2) is 28 and Math.Min picks it. Without the clamp, the DateTime
    /// constructor would throw for a day the month does not have.
    /// </summary>
    private static DateTime DayInYear(int year, DateTime date)
    {
        return new DateTime(year, date.Month, Math.Min(date.Day, DateTime.DaysInMonth(year, date.Month)));
    }

    /// <summary>
    /// Rebuilds DisplayEmpEvents from _eventsTable using the checked kinds and the current range.
    /// Any exception is logged and shown, and leaves the list in whatever partial state it reached.
    /// </summary>
    private void RefreshEvents(bool reload)
    {
        try
        {
            this.ShowBusy("Loading Employee Events");

            // Change notifications stay off while the list is cleared, filled and sorted. Every
            // exit path below turns them back on before returning, except the catch block.
            this.DisplayEmpEvents.SuppressChangeNotifications = true;
            this.DisplayEmpEvents.Clear();

            foreach (var employee in _eventsTable.Rows)
            {
                DateTime theDateBegin;
                DateTime theDateEnd;

                // Anniversaries recur each year, so the range is moved into the hire year and only
                // month and day are compared. A null hire date gives year 1 here, but the
                // comparisons below are then false because they compare against a null DateOfHire.
                theDateBegin = DayInYear(employee.DateOfHire.GetValueOrDefault().Year, BeginDate.GetValueOrDefault());
                theDateEnd = DayInYear(employee.DateOfHire.GetValueOrDefault().Year, EndingDate.GetValueOrDefault());
                if (AnniversaryDate)
                {
                    // If the projected begin falls after the projected end, the range crosses a
                    // year end and either side matches. For example, 15 December to 14 January
                    // projected into 2010 gives 15 Dec 2010 and 14 Jan 2010, so a hire date of 3
                    // January 2010 matches through the second test. For a range of 1 March to 1
                    // April and a hire date of 10 March 2010, the first branch matches. The entry
                    // shows the original hire date, not the coming anniversary.
                    if (theDateBegin <= theDateEnd
                            ? employee.DateOfHire >= theDateBegin && employee.DateOfHire <= theDateEnd
                            : employee.DateOfHire >= theDateBegin || employee.DateOfHire <= theDateEnd)
                    {
                        this.DisplayEmpEvents.Add(new DisplayEvents
                        {
                            EventName = "Anniversary Date",
                            FirstName = employee.FirstName,
                            LastName = employee.LastName,
                            Type = employee.Type,
                            EmpNbr = employee.EmpNbr,
                            EventDate = employee.DateOfHire,
                            ActiveStatus = employee.ActiveStatus
                        });
                    }
                }

                if (LongevityDate)
                {
                    // Non-recurring kinds compare the stored date directly against the nullable
                    // range, bounds included. A null employee date makes both lifted comparisons
                    // false, so it is never listed. The same rule holds for every block below
                    // except Birth Date.
                    if (employee.LongevityDate >= BeginDate && employee.LongevityDate <= EndingDate)
                        this.DisplayEmpEvents.Add(new DisplayEvents
                        {
                            EventName = "Longevity Date",
                            FirstName = employee.FirstName,
                            LastName = employee.LastName,
                            Type = employee.Type,
                            EventDate = employee.LongevityDate,
                            EmpNbr = employee.EmpNbr,
                            ActiveStatus = employee.ActiveStatus
                        });
                }

                if (NextRaiseDate)
                {
                    if (employee.EventNextRaiseDate >= BeginDate && employee.EventNextRaiseDate <= EndingDate)
                        this.DisplayEmpEvents.Add(new DisplayEvents
                        {
                            EventName = "Next Raise",
                            FirstName = employee.FirstName,
                            LastName = employee.LastName,
                            Type = employee.Type,
                            EventDate = employee.EventNextRaiseDate,
                            EmpNbr = employee.EmpNbr,
                            ActiveStatus = employee.ActiveStatus
                        });
                }

                if (PhysicalExpDate)
                {
                    if (employee.PhyExpDate >= BeginDate && employee.PhyExpDate <= EndingDate)
                        this.DisplayEmpEvents.Add(new DisplayEvents
                        {
                            EventName = "Physical Expiration",
                            FirstName = employee.FirstName,
                            LastName = employee.LastName,
                            Type = employee.Type,
                            EventDate = employee.PhyExpDate,
                            EmpNbr = employee.EmpNbr,
                            ActiveStatus = employee.ActiveStatus
                        });
                }

                if (UpcomingPhysicalDate)
                {
                    if (employee.EventUpcomingPhysicalDate >= BeginDate && employee.EventUpcomingPhysicalDate <= EndingDate)
                        this.DisplayEmpEvents.Add(new DisplayEvents
                        {
                            EventName = "Upcoming Physical",
                            FirstName = employee.FirstName,
                            LastName = employee.LastName,
                            Type = employee.Type,
                            EventDate = employee.EventUpcomingPhysicalDate,
                            EmpNbr = employee.EmpNbr,
                            ActiveStatus = employee.ActiveStatus
                        });
                }

                if (UpcomingRetirementDate)
                {
                    if (employee.EventUpcomingRetirementDate >= BeginDate && employee.EventUpcomingRetirementDate <= EndingDate)
                        this.DisplayEmpEvents.Add(new DisplayEvents
                        {
                            EventName = "Upcoming Retirement",
                            FirstName = employee.FirstName,
                            LastName = employee.LastName,
                            Type = employee.Type,
                            EventDate = employee.EventUpcomingRetirementDate,
                            EmpNbr = employee.EmpNbr,
                            ActiveStatus = employee.ActiveStatus
                        });
                }

                // The same two variables are reused, now projected into the birth year, so
                // birthdays match on month and day just as anniversaries do above.
                theDateBegin = DayInYear(employee.DateOfBirth.GetValueOrDefault().Year, BeginDate.GetValueOrDefault());
                theDateEnd = DayInYear(employee.DateOfBirth.GetValueOrDefault().Year, EndingDate.GetValueOrDefault());

                if (BirthDate)
                {
                    // This is the same year-end wrap test used for anniversaries, applied to
                    // DateOfBirth.
                    if (theDateBegin <= theDateEnd
                            ? employee.DateOfBirth >= theDateBegin && employee.DateOfBirth <= theDateEnd
                            : employee.DateOfBirth >= theDateBegin || employee.DateOfBirth <= theDateEnd)
                    {
                        this.DisplayEmpEvents.Add(new DisplayEvents
                        {
                            EventName = "Birth Date",
                            FirstName = employee.FirstName,
                            LastName = employee.LastName,
                            Type = employee.Type,
                            EventDate = employee.DateOfBirth,
                            EmpNbr = employee.EmpNbr,
                            ActiveStatus = employee.ActiveStatus
                        });
                    }
                }

                if (PerformanceReviewDate)
                {
                    if (employee.EventPerformanceReviewDate >= BeginDate && employee.EventPerformanceReviewDate <= EndingDate)
                        this.DisplayEmpEvents.Add(new DisplayEvents
                        {
                            EventName = "Performance Review",
                            FirstName = employee.FirstName,
                            LastName = employee.LastName,
                            Type = employee.Type,
                            EventDate = employee.EventPerformanceReviewDate,
                            EmpNbr = employee.EmpNbr,
                            ActiveStatus = employee.ActiveStatus
                        });
                }

                if (InsuranceRenewalDate)
                {
                    if (employee.EventInsuranceRenewalDate >= BeginDate && employee.EventInsuranceRenewalDate <= EndingDate)
                        this.DisplayEmpEvents.Add(new DisplayEvents
                        {
                            EventName = "Insurance Renewal",
                            FirstName = employee.FirstName,
                            LastName = employee.LastName,
                            Type = employee.Type,
                            EventDate = employee.EventInsuranceRenewalDate,
                            EmpNbr = employee.EmpNbr,
                            ActiveStatus = employee.ActiveStatus
                        });
                }

                if (ProbationEndingDate)
                {
                    if (employee.EventProbationEndingDate >= BeginDate && employee.EventProbationEndingDate <= EndingDate)
                        this.DisplayEmpEvents.Add(new DisplayEvents
                        {
                            EventName = "Probation Ending",
                            FirstName = employee.FirstName,
                            LastName = employee.LastName,
                            Type = employee.Type,
                            EventDate = employee.EventProbationEndingDate,
                            EmpNbr = employee.EmpNbr,
                            ActiveStatus = employee.ActiveStatus
                        });
                }

                if (LicenseExpDate)
                {
                    if (employee.LicExpDate >= BeginDate && employee.LicExpDate <= EndingDate)
                        this.DisplayEmpEvents.Add(new DisplayEvents
                        {
                            EventName = "License Expiration",
                            FirstName = employee.FirstName,
                            LastName = employee.LastName,
                            Type = employee.Type,
                            EventDate = employee.LicExpDate,
                            EmpNbr = employee.EmpNbr,
                            ActiveStatus = employee.ActiveStatus
                        });
                }

                if (LicenseRenewalDate)
                {
                    if (employee.EventLicenseRenewalDate >= BeginDate && employee.EventLicenseRenewalDate <= EndingDate)
                        this.DisplayEmpEvents.Add(new DisplayEvents
                        {
                            EventName = "License Renewal",
                            FirstName = employee.FirstName,
                            LastName = employee.LastName,
                            Type = employee.Type,
                            EventDate = employee.EventLicenseRenewalDate,
                            EmpNbr = employee.EmpNbr,
                            ActiveStatus = employee.ActiveStatus
                        });
                }

                if (PromotionEligibleDate)
                {
                    if (employee.EventPromotionEligableDate >= BeginDate && employee.EventPromotionEligableDate <= EndingDate)
                        this.DisplayEmpEvents.Add(new DisplayEvents
                        {
                            EventName = "Promotion Eligible",
                            FirstName = employee.FirstName,
                            LastName = employee.LastName,
                            Type = employee.Type,
                            EventDate = employee.EventPromotionEligableDate,
                            EmpNbr = employee.EmpNbr,
                            ActiveStatus = employee.ActiveStatus
                        });
                }

                if (MiscNoteDate1)
                {
                    // This note text is used as stored, while notes 2 to 5 are trimmed. A null
                    // note becomes "Missing", so the entry name is never just the prefix.
                    if (employee.EventMiscNoteDate >= BeginDate && employee.EventMiscNoteDate <= EndingDate)
                        this.DisplayEmpEvents.Add(new DisplayEvents
                        {
                            EventName = "M1 - " + (employee.EventMiscNote ?? "Missing"),
                            FirstName = employee.FirstName,
                            LastName = employee.LastName,
                            Type = employee.Type,
                            EventDate = employee.EventMiscNoteDate,
                            EmpNbr = employee.EmpNbr,
                            ActiveStatus = employee.ActiveStatus
                        });
                }

                if (MiscNoteDate2)
                {
                    // Trim runs only when the note is not null; otherwise the ?? supplies
                    // "Missing".
                    if (employee.EventMiscNote2Date >= BeginDate && employee.EventMiscNote2Date <= EndingDate)
                        this.DisplayEmpEvents.Add(new DisplayEvents
                        {
                            EventName = "M2 - " + (employee.EventMiscNote2?.Trim() ?? "Missing"),
                            FirstName = employee.FirstName,
                            LastName = employee.LastName,
                            Type = employee.Type,
                            EventDate = employee.EventMiscNote2Date,
                            EmpNbr = employee.EmpNbr,
                            ActiveStatus = employee.ActiveStatus
                        });
                }

                if (MiscNoteDate3)
                {
                    if (employee.EventMiscNote3Date >= BeginDate && employee.EventMiscNote3Date <= EndingDate)
                        this.DisplayEmpEvents.Add(new DisplayEvents
                        {
                            EventName = "M3 - " + (employee.EventMiscNote3?.Trim() ?? "Missing"),
                            FirstName = employee.FirstName,
                            LastName = employee.LastName,
                            Type = employee.Type,
                            EventDate = employee.EventMiscNote3Date,
                            EmpNbr = employee.EmpNbr,
                            ActiveStatus = employee.ActiveStatus
                        });
                }

                if (MiscNoteDate4)
                {
                    if (employee.EventMiscNote4Date >= BeginDate && employee.EventMiscNote4Date <= EndingDate)
                        this.DisplayEmpEvents.Add(new DisplayEvents
                        {
                            EventName = "M4 - " + (employee.EventMiscNote4?.Trim() ?? "Missing"),
                            FirstName = employee.FirstName,
                            LastName = employee.LastName,
                            Type = employee.Type,
                            EventDate = employee.EventMiscNote4Date,
                            EmpNbr = employee.EmpNbr,
                            ActiveStatus = employee.ActiveStatus
                        });
                }

                if (MiscNoteDate5)
                {
                    if (employee.EventMiscNote5Date >= BeginDate && employee.EventMiscNote5Date <= EndingDate)
                        this.DisplayEmpEvents.Add(new DisplayEvents
                        {
                            EventName = "M5 - " + (employee.EventMiscNote5?.Trim() ?? "Missing"),
                            FirstName = employee.FirstName,
                            LastName = employee.LastName,
                            Type = employee.Type,
                            EventDate = employee.EventMiscNote5Date,
                            EmpNbr = employee.EmpNbr,
                            ActiveStatus = employee.ActiveStatus
                        });
                }
            }

            // Only an explicit apply warns about an empty result, and it returns before sorting
            // and filtering. On the first load an empty list is shown without a message.
            if (reload && this.DisplayEmpEvents.Count == 0)
            {
                this.DisplayEmpEvents.SuppressChangeNotifications = false;
                this.HideBusy();

                WpfMessageBox.Show(this.WpfWindow, "No employee events found with current date range and selection.", "No Events Found", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // The sort groups entries by event name, ignoring case. Entries with the same name
            // keep whatever order the sort gives them.
            this.DisplayEmpEvents.Sort(de => de.EventName, StringComparer.OrdinalIgnoreCase);
            this.DisplayEmpEvents.SuppressChangeNotifications = false;

            // The grid filter is added only when the view model sits in an EmployeeEventsWindow;
            // any other window gets the unfiltered list.
            if (this.WpfWindow is EmployeeEventsWindow eventsWindow)
            {
                var filter = new FilterPredicate
                {
                    FilterType = FilterType.Equals, FilterValue = "A"
                };

                // Limits the grid to rows whose ActiveStatus equals "A". A predicate is added on
                // each successful refresh.
                eventsWindow.dataGrid.Columns["ActiveStatus"].FilterPredicates.Add(filter);
            }

            this.HideBusy();
        }
        catch (Exception ex)
        {
            // Hides the busy indicator before the message box, since the normal HideBusy call in
            // the try block was skipped.
            this.HideBusy();
            _logger?.LogError(ex, "There was an issue with loading employee events.");

            WpfMessageBox.Show(this.WpfWindow, "There was an issue with loading employee events. Please try again.", "Loading Error",
                MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None, MessageBoxOptions.None, 0, ex);
        }
    }


    #region - Event handlers -

    /// <summary>
    /// Runs when the window loads. Order matters here: the employee rows must be read and the saved
    /// selection restored before RefreshEvents, because RefreshEvents reads both. Any failure is
    /// logged and shown, and the finally block always clears the busy state.
    /// </summary>
    public override async Task OnLoadedAsync(object? passed)
    {
        try
        {
            this.ShowBusy("Loading Employee Events");
            await base.OnLoadedAsync(passed);

            RefreshUserSecurityRights(MenuId.Id81EmployeeEvents);

            // Configures the table before the query below reads rows into it.
            WahooTableConfiguration(_eventsTable);

            _eventsTable.Rows.SuppressChangeNotifications = true;

            // Reads only the columns RefreshEvents uses from every PrFile row, with no WHERE
            // clause. Inactive employees are therefore loaded too; the grid filter added in
            // RefreshEvents hides them.
            await _eventsTable.PrepareWahooQueryAndReadResults($@"SELECT EmpNbr,LastName,FirstName,Type,EventNextRaiseDate,EventInsuranceRenewalDate,EventLicenseRenewalDate,EventUpcomingRetirementDate,EventMiscNoteDate,EventMiscNote2Date,EventMiscNote3Date,EventMiscNote4Date,EventMiscNote5Date,EventMiscNote,EventMiscNote2,EventMiscNote3,EventMiscNote4,EventMiscNote5,EventUpcomingPhysicalDate,EventPromotionEligableDate,EventProbationEndingDate,EventPerformanceReviewDate,LongevityDate,DateOfHire,ActiveStatus,DateOfBirth,LicExpDate,PhyExpDate FROM PrFile");
            // Sorts the rows by employee number while notifications are still off, so
            // RefreshEvents visits employees in that order.
            _eventsTable.Rows.Sort(e => e, new EmployeeNumberCompare());
            _eventsTable.Rows.SuppressChangeNotifications = false;

            int resSetting = AppSettings.UsrEmployeeEventsSettings;

            // A stored 0 means no kind was saved as checked, so every property keeps its default
            // of false.
            if (resSetting != 0)
            {
                // Each bit set in the saved int turns on its property. Properties are only ever
                // set to true here, since a new view model starts with all of them false. For
                // example, a stored 65 turns on AnniversaryDate (1) and BirthDate (64).
                var flag = (EventSettingsFlags)resSetting; // reconstruct flags from int

                if (flag.HasFlag(EventSettingsFlags.AnniversaryDate))
                    this.AnniversaryDate = true;
                if (flag.HasFlag(EventSettingsFlags.LongevityDate))
                    this.LongevityDate = true;
                if (flag.HasFlag(EventSettingsFlags.NextRaiseDate))
                    this.NextRaiseDate = true;
                if (flag.HasFlag(EventSettingsFlags.PhysicalExpDate))
                    this.PhysicalExpDate = true;
                if (flag.HasFlag(EventSettingsFlags.UpcomingPhysicalDate))
                    this.UpcomingPhysicalDate = true;
                if (flag.HasFlag(EventSettingsFlags.UpcomingRetirementDate))
                    this.UpcomingRetirementDate = true;
                if (flag.HasFlag(EventSettingsFlags.BirthDate))
                    this.BirthDate = true;
                if (flag.HasFlag(EventSettingsFlags.PerformanceReviewDate))
                    this.PerformanceReviewDate = true;
                if (flag.HasFlag(EventSettingsFlags.InsuranceRenewalDate))
                    this.InsuranceRenewalDate = true;
                if (flag.HasFlag(EventSettingsFlags.ProbationEndingDate))
                    this.ProbationEndingDate = true;
                if (flag.HasFlag(EventSettingsFlags.LicenseExpDate))
                    this.LicenseExpDate = true;
                if (flag.HasFlag(EventSettingsFlags.LicenseRenewalDate))
                    this.LicenseRenewalDate = true;
                if (flag.HasFlag(EventSettingsFlags.PromotionEligibleDate))
                    this.PromotionEligibleDate = true;
                if (flag.HasFlag(EventSettingsFlags.MiscNoteDate1))
                    this.MiscNoteDate1 = true;
                if (flag.HasFlag(EventSettingsFlags.MiscNoteDate2))
                    this.MiscNoteDate2 = true;
                if (flag.HasFlag(EventSettingsFlags.MiscNoteDate3))
                    this.MiscNoteDate3 = true;
                if (flag.HasFlag(EventSettingsFlags.MiscNoteDate4))
                    this.MiscNoteDate4 = true;
                if (flag.HasFlag(EventSettingsFlags.MiscNoteDate5))
                    this.MiscNoteDate5 = true;
            }

            // reload: false suppresses the "no events" warning, so opening the window with nothing
            // matching shows an empty list quietly.
            this.RefreshEvents(reload: false);
        }
        catch (Exception ex)
        {
            _logger?.LogError(ex, "Unable to load Employee Events.");
            WpfMessageBox.Show(this.WpfWindow, "Unable to load Employee Events.", "Load Error", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None,
                MessageBoxOptions.None, 0, ex);
        }
        finally
        {
            this.HideBusy(true);
        }
    }

    /// <summary>
    /// Saves the checked kinds only when the base class allows the window to close, and returns
    /// that same answer unchanged.
    /// </summary>
    public override async Task<bool> OnClosingAsync()
    {
        var canClose = await base.OnClosingAsync();

        if (canClose == true)
        {
            // Builds the inverse of the restore step in OnLoadedAsync: one bit for each checked
            // property, starting from None so unchecked kinds stay clear.
            EventSettingsFlags flags = EventSettingsFlags.None;

            if (AnniversaryDate) flags |= EventSettingsFlags.AnniversaryDate;
            if (LongevityDate) flags |= EventSettingsFlags.LongevityDate;
            if (NextRaiseDate) flags |= EventSettingsFlags.NextRaiseDate;
            if (PhysicalExpDate) flags |= EventSettingsFlags.PhysicalExpDate;
            if (UpcomingPhysicalDate) flags |= EventSettingsFlags.UpcomingPhysicalDate;
            if (UpcomingRetirementDate) flags |= EventSettingsFlags.UpcomingRetirementDate;
            if (BirthDate) flags |= EventSettingsFlags.BirthDate;
            if (PerformanceReviewDate) flags |= EventSettingsFlags.PerformanceReviewDate;
            if (InsuranceRenewalDate) flags |= EventSettingsFlags.InsuranceRenewalDate;
            if (ProbationEndingDate) flags |= EventSettingsFlags.ProbationEndingDate;
            if (LicenseExpDate) flags |= EventSettingsFlags.LicenseExpDate;
            if (LicenseRenewalDate) flags |= EventSettingsFlags.LicenseRenewalDate;
            if (PromotionEligibleDate) flags |= EventSettingsFlags.PromotionEligibleDate;
            if (MiscNoteDate1) flags |= EventSettingsFlags.MiscNoteDate1;
            if (MiscNoteDate2) flags |= EventSettingsFlags.MiscNoteDate2;
            if (MiscNoteDate3) flags |= EventSettingsFlags.MiscNoteDate3;
            if (MiscNoteDate4) flags |= EventSettingsFlags.MiscNoteDate4;
            if (MiscNoteDate5) flags |= EventSettingsFlags.MiscNoteDate5;

            // Stored as a plain int; OnLoadedAsync casts it back to EventSettingsFlags on the next
            // open.
            AppSettings.UsrEmployeeEventsSettings = (int)flags; // save as int

            // Any failure to save is swallowed, so a settings error never blocks closing; the
            // selection is simply not kept.
            try
            {
                await AppSettings.SaveSettings(StaticData.GaltezaUserId, this.WahooConnection);
            }
            catch
            {
            }
        }

        // A false result from the base class skips the save entirely and keeps the window open.
        return canClose;
    }

    #endregion
}
