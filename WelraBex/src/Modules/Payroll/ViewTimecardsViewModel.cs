/*
 * Loads payroll timecards for a chosen date range and shows them in a grid, either as one row per
 * employee per day with a combined status or as rows for employees who have no timecard on a day,
 * and filters that grid by weekday. The date commands check BeginDate and EndDate, show a busy
 * overlay, clear the grid filters and swap in a new EmpTimeCardList, disposing the old one.
 * MissingDaysToShow is the shared weekday state: the checkbox command toggles it, grid filter
 * events rebuild it, and ApplyMissingDayFilter turns it into grid predicates. Opening a row copies
 * its items into TimeCardItems after filling missing extra-rate amounts from a lookup table that
 * OnLoadedAsync configures along with the repository data. OnClosingAsync disposes that repository
 * data only when closing goes ahead.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using CogUiFramework.CogUiBase.WpfMessageBox;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using Galteza.Data.Converters;
using Galteza.Data.Enums;
using Galteza.Data.Tables;
using WelraBex.Common;
using System.Collections.ObjectModel;
using System.Windows;
using WahooORM;

namespace WelraBex.Modules.Payroll
{
    public partial class ViewTimecardsViewModel : GaltezaBaseViewModel
    {
        /// <summary>
        /// Stays null when the parameterless constructor is used, so every log call is
        /// null-conditional and logging then does nothing.
        /// </summary>
        private readonly ILogger<ViewTimecardsViewModel>? _logger;

        public ViewTimecardsViewModel()
        {
        }

        public ViewTimecardsViewModel(ILogger<ViewTimecardsViewModel> logger) : this()
        {
            _logger = logger;
        }

        #region Public Properties
		/// <summary>
		/// Seven flags indexed by (int)DayOfWeek, so index 0 is Sunday and 6 is Saturday; the
		/// initial values select Monday through Friday only.
		/// </summary>
		public ObservableCollection<bool> MissingDaysToShow { get; } = new ObservableCollection<bool>(new[] {false, true, true, true, true, true, false});
		/// <summary>
		/// Detail rows for the opened employee and day; OpenUserTimecardAsync clears and refills it
		/// on each open.
		/// </summary>
		public ObservableCollection<TimeCardItem> TimeCardItems { get; } = new ObservableCollection<TimeCardItem>();

        #endregion
        #region Public Observable Properties

        [ObservableProperty]
        public partial SynchronizedObservableCollection<EmployeeTimeCardList>? EmpTimeCardList { get; set; }

        [ObservableProperty]
        public partial DateTime? BeginDate { get; set; }

        [ObservableProperty]
        public partial DateTime? EndDate { get; set; }

        /// <summary>
        /// Changing the selection also raises change notification for IsViewable, which is derived
        /// from it.
        /// </summary>
        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(IsViewable))]
        public partial EmployeeTimeCardList? SelectedEmpTimeCard { get; set; }

        public bool IsFilterSetFromCheckbox { get; set; }

        [ObservableProperty]
        public partial bool ShowDetail { get; set; }

        public bool IsViewable => SelectedEmpTimeCard?.TimeCardItems != null;

        [ObservableProperty]
        public partial bool ShowMissingDaySelection { get; set; }

        #endregion
        #region commands

        /// <summary>
        /// Handler for checkbox Click event for weekday checkboxes.  Heading of loaded table doesn't have a simple click handler.
        /// </summary>
        /// <returns>void</returns>
        [RelayCommand]
		private void FilterMissingDays(string day)
		{
			// The command parameter is a day index string from 0 to 6, so "1" toggles the Monday
			// flag.
			int index = SafeConverters.SafeConvertStringToInt(day);
			MissingDaysToShow[index] = !MissingDaysToShow[index];
			IsFilterSetFromCheckbox = true;
			// Reapplies the grid filter at once so the rows match the toggled checkbox.
			ApplyMissingDayFilter();
		}

        // get timecards for specified pay period
        [RelayCommand]
        private async Task LoadImportDateAsync()
        {
            // make sure the user entered a date
            if (!BeginDate.HasValue)
            {
                WpfMessageBox.Show(WpfWindow, "No beginning date entered." +
                                              Environment.NewLine + "Please enter a beginning date.",
                    "No Beginning Date", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            if (!EndDate.HasValue)
            {
                WpfMessageBox.Show(WpfWindow, "No ending date entered." +
                                              Environment.NewLine + "Please enter an ending date.",
                    "No Ending Date", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // Hides the weekday checkboxes, which are turned back on only after a missing-timecard
            // load.
            ShowMissingDaySelection = false;
            await LoadDate();
        }

        [RelayCommand]
		private async Task LoadMissingTimecardsAsync()
		{
			if (!BeginDate.HasValue)
			{
				WpfMessageBox.Show(WpfWindow, "No beginning date entered." +
				                              Environment.NewLine + "Please enter a beginning date",
					"No beginning date", MessageBoxButton.OK, MessageBoxImage.Error);

				return;
			}

			if (!EndDate.HasValue)
			{
				WpfMessageBox.Show(WpfWindow, "No ending date entered." +
				                              Environment.NewLine + "Please enter a ending date",
					"No ending date", MessageBoxButton.OK, MessageBoxImage.Error);
				return;
			}

			// Both dates were checked for a value above, so the MinValue fallbacks are not reached
			// here.
			DateTime beginningDate = BeginDate ?? DateTime.MinValue;
			var endingDate = EndDate ?? DateTime.MinValue;
			if (beginningDate == DateTime.MinValue) return;

			// The busy overlay is shown before the date-order check, so that error branch has to
			// hide it again.
			ShowBusy("Loading Timecard Information");

			if (endingDate < beginningDate)
			{
				WpfMessageBox.Show(WpfWindow, "Ending date is less than beginning date." +
				                              Environment.NewLine + "Please enter a ending date that is greater than beginning date",
					"Date Error", MessageBoxButton.OK, MessageBoxImage.Error);
				HideBusy();
				return;
			}

			(WpfWindow as ViewTimecardsWindow)?.TimecardsDataGrid.ClearFilters();

			// Kept so it can be disposed only after the new list is bound.
			SynchronizedObservableCollection<EmployeeTimeCardList>? oldList = EmpTimeCardList;

			try
			{
				// Get the missing timecards for the specified dates excluding terminated employees.  If they are supervisors, managers allowed to enter more than one employee timecard per day for multiple properties but they have a distinct PrFileId.
				var wahooMissingTimes = new WahooTable<EmployeeTimeCardList>();
				WahooTableConfiguration(wahooMissingTimes);

				// Change notifications stay off while the query fills the rows and are turned back
				// on after sorting.
				wahooMissingTimes.Rows.SuppressChangeNotifications = true;

				// The SQL loops @DAYCOUNT from the span in days down to 0; a range six days apart
				// gives 6, so offsets 6 down to 0 cover seven dates. For each date it inserts
				// active employees hired on or before that date whose id is in PrSupervisors and
				// who have no TimeCardItem on that date, tagged 'Missing'. The begin date is
				// embedded as an invariant yyyyMMdd literal.
				string queryString = $"DECLARE @TCTABLE TABLE(EffDate datetime not null, " +
				                                             "EmpNbr char(12), " +
				                                             "[Name] varchar(55), " +
				                                             "TcStatus varchar(10)); " +
				                     "DECLARE @DAYCOUNT INT; " +
				                     "SET NOCOUNT ON; " +
				                     $"SET @DAYCOUNT = {(endingDate - beginningDate).TotalDays.ToString(CultureInfo.InvariantCulture)}; " +
				                     "WHILE @DAYCOUNT >= 0 BEGIN INSERT INTO @TCTABLE " +
				                     $"SELECT DATEADD(DAY, @DAYCOUNT, '{beginningDate.ToString("yyyyMMdd", CultureInfo.InvariantCulture)}') AS EffDate, EmpNbr, CONCAT(TRIM(FirstName), ' ', TRIM(LastName)) AS [Name], 'Missing' AS TcStatus FROM PrFile " +
				                     $"WHERE ActiveStatus = 'A' AND ISNULL(DateOfHire, '01/01/1900') <= DATEADD(DAY, @DAYCOUNT, '{beginningDate.ToString("yyyyMMdd", CultureInfo.InvariantCulture)}') " +
				                     $"AND PrFileId IN (SELECT DISTINCT(EmployeeId) FROM PrSupervisors " +
				                     $"WHERE EmployeeId NOT IN (SELECT EmpId FROM TimeCardItem WHERE EffDate = DATEADD(DAY, @DAYCOUNT, '{beginningDate.ToString("yyyyMMdd", CultureInfo.InvariantCulture)}'))) " +
				                     $"ORDER BY EmpNbr; SET @DAYCOUNT = @DAYCOUNT - 1; END SELECT * FROM @TCTABLE";

				await wahooMissingTimes.PrepareWahooQueryAndReadResults(queryString, 0);

				// Orders the rows by employee number, the same order LoadDate produces.
				wahooMissingTimes.Rows.Sort(st => st, new EmployeeNumberCompare());
				wahooMissingTimes.Rows.SuppressChangeNotifications = false;
				EmpTimeCardList = wahooMissingTimes.Rows;

				// Disposed only after EmpTimeCardList points at the new rows.
				oldList?.Dispose();

				// Filters the new rows down to the weekdays currently checked.
				ApplyMissingDayFilter();

				// Shows the weekday checkboxes that apply only to this missing-timecard view.
				ShowMissingDaySelection = true;
			}
			catch (Exception ex)
			{
				HideBusy(true);

				// ReSharper disable once UseNullPropagation
				_logger?.LogError(ex, "There was an issue with loading missing timecards.");

				WpfMessageBox.Show(WpfWindow, "There was an issue with loading missing timecards. Please try again.", "Error",
					MessageBoxButton.OK, MessageBoxImage.Error, exception: ex);
			}

			HideBusy(true);
		}

		[RelayCommand]
		private async Task OpenUserTimecardAsync()
		{
			// Returns when nothing is selected or the selected row carries no item list.
			if (SelectedEmpTimeCard?.TimeCardItems == null) return;

			try
			{
				TimeCardItems.Clear();

				// Only imported items flagged for an extra rate and still without an amount are
				// queried; amounts found are stored on the item, so reopening the same row does
				// not query them again.
				var needExtraRateAmount = SelectedEmpTimeCard.TimeCardItems.Where(wh =>     // Get any timecard item where the rows extra rate is not null and the extra rate number hasn't been determined yet.
				                                   wh is { ImportedDate: not null, ExtraRate: true } && wh.ExtraRateAmount == null).ToList();

				if (needExtraRateAmount.Count > 0)
				{
					// The item ids become the IN list, so ids 12 and 15 give "IN (12,15)"; the
					// count check above keeps the list from being empty.
					var queryString = $"SELECT Misc2Qty, TimecardTransId FROM GLTrans " +
					                  "WHERE SOE = 'PR' AND TimecardTransId IN (" +
					                  $"{string.Join(',', needExtraRateAmount.Select(t => t.TimeCardItemId))})";

					ShowBusy("Loading Timecards");

					await _extraRateLookupTable.PrepareWahooQueryAndReadResults(queryString, 0);
					await _extraRateLookupTable.PrepareWahooQueryAndReadResults(queryString, 0); // Avoid a timeout the first time, just do it twice.

					// Groups the GL rows by transaction id; an item with no matching row gets null
					// from FirstOrDefault and stays eligible for the next open.
					var lookup = _extraRateLookupTable.Rows.ToLookup(l => l.TimecardTransId);

					foreach (var card in needExtraRateAmount)
					{
						// use first
						card.ExtraRateAmount = lookup[card.TimeCardItemId].FirstOrDefault()?.Misc2Qty;
					}

					HideBusy();
				}

				// Copied after the amounts are set so the detail grid shows the filled values.
				foreach (var item in SelectedEmpTimeCard.TimeCardItems) TimeCardItems.Add(item);

				// Switches the window to the detail view.
				ShowDetail = true;
			}
			catch (Exception ex)
			{
				HideBusy(true);

				// ReSharper disable once UseNullPropagation
				_logger?.LogError(ex, "There was an issue loading timecard details.");

				WpfMessageBox.Show(WpfWindow, "There was an issue loading timecard details. Please try again.",
					"Error", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK, MessageBoxOptions.None,
					exception: ex);
			}
		}

        [RelayCommand]
        private void CloseDetailView(object? param)
        {
            // Returns the window to the list view.
            ShowDetail = false;

            // Attempt to restore the focus to previous item (setting handled arg in DataGrid unselect event gets complicated)
            if (param is UIElement element) element.Focus();
        }

        #endregion

        /// <summary>
        /// Grid filter change handler used to control setting of the semaphor used to set white/dark background when a filter is cleared.
        /// </summary>
        /// <param name="e">GridFilterEventArgs</param>
        public void OnGridFilterChanged(Syncfusion.UI.Xaml.Grid.GridFilterEventArgs e)
        {
            // When no filter is left, every day flag is set so the checkboxes match a grid
            // with no weekday filter.
            if (e.FilterPredicates.Count == 0)
            {
                for (var i = 0; i < MissingDaysToShow.Count; i++)
                {
                    MissingDaysToShow[i] = true;
                }

                return;
            }

            // Only the first predicate's type is checked. An Equals filter is an include list, so
            // every flag is cleared and the listed days are set; any other type is treated as an
            // exclude list, so every flag is set and the listed days are cleared. Equals on
            // "Monday" and "Friday" leaves only indexes 1 and 5 true.
            if (e.FilterPredicates[0].FilterType == Syncfusion.Data.FilterType.Equals)
            {
                //  Set all values to false for individual day header
                for (var i = 0; i < MissingDaysToShow.Count; i++)
                {
                    MissingDaysToShow[i] = false;
                }

                foreach (var predicate in e.FilterPredicates)
                {
                    // Predicate values that do not parse as a DayOfWeek leave the flags unchanged.
                    if (Enum.TryParse(predicate.FilterValue as string, out DayOfWeek day))
                    {
                        MissingDaysToShow[(int)day] = true;
                    }
                }
            }
            else
            {
                for (var i = 0; i < MissingDaysToShow.Count; i++)
                {
                    MissingDaysToShow[i] = true;
                }

                foreach (var predicate in e.FilterPredicates)
                {
                    if (Enum.TryParse(predicate.FilterValue as string, out DayOfWeek day))
                    {
                        MissingDaysToShow[(int)day] = false;
                    }
                }
            }
        }

        /// <summary>
        /// Filters the grid on the row view for days of the week for missing timecards
        /// </summary>
        private void ApplyMissingDayFilter()
        {
            // Does nothing unless this view model's window is a ViewTimecardsWindow, since the
            // grid is reached through that window.
            if (WpfWindow is not ViewTimecardsWindow vtcw) return;

            ((Syncfusion.Data.ISupportInitialize)vtcw.TimecardsDataGrid.View)?.BeginInit(true); 
            // The grid view is between BeginInit above and EndInit at the end, so the predicates
            // added below take effect together.
            var dayColumn = vtcw.TimecardsDataGrid.Columns["DayOfWeek"];
            vtcw.TimecardsDataGrid.ClearFilter(dayColumn);

			// Each checked flag adds an Or-combined Equals predicate on the day name;
			// Enum.GetName(typeof(DayOfWeek), 1) is "Monday".
			for (var i = 0; i < MissingDaysToShow.Count; i++)
			{
				var filterValue = Enum.GetName(typeof(DayOfWeek), i);
				if (!string.IsNullOrEmpty(filterValue) && MissingDaysToShow[i])
				{
					dayColumn.FilterPredicates.Add(new Syncfusion.Data.FilterPredicate
					{
						FilterType = Syncfusion.Data.FilterType.Equals,
						FilterValue = filterValue,
						FilterMode = Syncfusion.Data.ColumnFilter.Value,
						PredicateType = Syncfusion.Data.PredicateType.Or
					});
				}
			}

			// With no day checked, a column with no predicates would show every row, so a single
			// empty-value predicate keeps the column filtered.
			if (dayColumn.FilterPredicates.Count == 0)
			{
				dayColumn.FilterPredicates.Add(new Syncfusion.Data.FilterPredicate
				{
					FilterType = Syncfusion.Data.FilterType.Equals,
					FilterValue = string.Empty,
					FilterMode = Syncfusion.Data.ColumnFilter.Value,
					PredicateType = Syncfusion.Data.PredicateType.Or
				});
			}

			((Syncfusion.Data.ISupportInitialize)vtcw.TimecardsDataGrid.View)?.EndInit();
        }

		/// <summary>
		/// Loads the timecards in the current range. Callers must have checked that both dates have
		/// values; a missing BeginDate makes this return silently.
		/// </summary>
		private async Task LoadDate()
        {
            DateTime beginningDate = BeginDate ?? DateTime.MinValue;
            var endingDate = EndDate ?? DateTime.MinValue;

            if (beginningDate == DateTime.MinValue)
            {
                return;
            }

            ShowBusy("Loading Timecard Information");

            if (endingDate < beginningDate)
            {
                WpfMessageBox.Show(WpfWindow, "Ending date is less than beginning date." +
                                            Environment.NewLine + "Please enter a ending date that is greater than beginning date",
                    "Date Error", MessageBoxButton.OK, MessageBoxImage.Error);
                HideBusy();
                return;
            }

            (WpfWindow as ViewTimecardsWindow)?.TimecardsDataGrid.ClearFilters();

			// Run the query for the dates
			
			var (allWt, tAWt) = await TimecardRepository.GetAllTimecards(beginningDate, endingDate, WahooConnection, _tcRepoData);

			// Only the first table of the returned pair is used, so the second is disposed right
			// away.
			tAWt.Dispose();

			try
			{
                // An empty result clears the current list in place and skips building a new one.
                if (allWt.Rows.Count <= 0)
                {
                    EmpTimeCardList?.Clear();
                    HideBusy();
                    return;
                }

                //  Clear the list by getting a new one
                SynchronizedObservableCollection<EmployeeTimeCardList>? oldList = EmpTimeCardList;
                // The new list is filled with notifications suppressed; the finally block below
                // turns them back on even when grouping fails.
                EmpTimeCardList = new SynchronizedObservableCollection<EmployeeTimeCardList>();
                EmpTimeCardList.SuppressChangeNotifications = true;

                oldList?.Dispose();

                try
                {
                    // Grouping by EffDate and then EmpId yields one EmployeeTimeCardList per
                    // employee per day; the final sort then orders the rows by employee number.
                    foreach (var day in from ob in allWt.Rows
                                        orderby ob.EffDate
                                        group ob by ob.EffDate
                                        into gb
                                        select gb)
                    {
                        foreach (var empData in from ob in day
                                                orderby ob.Employee?.EmpNbr
                                                group ob by ob.EmpId
                                                into gb
                                                select gb)
                        {
                            // Each item is prepared with SetTextBox and ResetAmount as it is
                            // copied into the row's own collection.
                            var emp = new EmployeeTimeCardList { TimeCardItems = new SynchronizedObservableCollection<TimeCardItem>(empData.Select(card =>
                            {
                                card.SetTextBox();
                                card.ResetAmount();
                                return card;
                            })) };

                            // Status takes precedence in order: all Imported gives "Imported", all
                            // Approved or Imported gives "Approved", any Rejected gives
                            // "Rejected", any None gives "Unknown", otherwise "Entered". Approved
                            // plus Imported items yield "Approved"; Approved plus Rejected yield
                            // "Rejected".
                            if (emp.TimeCardItems.All(tci => tci.TimecardStatus == TimecardItemStatusTypes.Imported))
                            {
                                emp.TcStatus = "Imported";
                            }
                            else if (emp.TimeCardItems.All(tci => tci.TimecardStatus is TimecardItemStatusTypes.Approved or TimecardItemStatusTypes.Imported))
                            {
                                emp.TcStatus = "Approved";
                            }
                            else if (emp.TimeCardItems.Any(tci => tci.TimecardStatus == TimecardItemStatusTypes.Rejected))
                            {
                                emp.TcStatus = "Rejected";
                            }
                            else if (emp.TimeCardItems.Any(tci => tci.TimecardStatus == TimecardItemStatusTypes.None))
                            {
                                emp.TcStatus = "Unknown";
                            }
                            else
                            {
                                emp.TcStatus = "Entered";
                            }

                            // Every group has at least one item, so the row's number, name and
                            // date come from its first item.
                            TimeCardItem item = emp.TimeCardItems[0];
                            emp.EmpNbr = item.Employee?.EmpNbr;
                            emp.Name = item.Employee?.FullName;
                            emp.EffDate = item.EffDate;
                            EmpTimeCardList.Add(emp);
                        }
                    }

                    EmpTimeCardList.Sort(st => st, new EmployeeNumberCompare());
                }
                catch (Exception ex)
                {
                    HideBusy(true);

                    // ReSharper disable once UseNullPropagation
                    _logger?.LogError(ex, "There was an issue with loading timecards.");

                    WpfMessageBox.Show(WpfWindow, "There was an issue with loading timecards. Please try again.", "Error",
                        MessageBoxButton.OK, MessageBoxImage.Error, exception: ex);
                }
                finally
                {
                    EmpTimeCardList.SuppressChangeNotifications = false;
                    HideBusy(true);
                }

			}
			finally 
			{
				// The outer finally disposes the result table on every path, including the early
				// return for no rows.
				allWt.Dispose();
			}
        }

		public override async Task OnLoadedAsync(object? passed)
		{
			try
			{
				ShowBusy("Loading Timecards");

				await base.OnLoadedAsync(passed);

				RefreshUserSecurityRights(MenuId.PrTimecardsEdit);

				// Configures the lookup table that OpenUserTimecardAsync queries for extra-rate
				// amounts.
				WahooTableConfiguration(_extraRateLookupTable);

				// Prepares the repository data that LoadDate passes to GetAllTimecards.
				await TimecardRepository.InitializeState(WahooConnection, _tcRepoData);
				// The default range is the 30 days up to today, with BeginDate derived from
				// EndDate.
				EndDate = DateTime.Today;
				BeginDate = EndDate?.AddDays(-30);
			}
			catch (Exception ex)
			{
				// ReSharper disable once UseNullPropagation
				_logger?.LogError(ex, "Unable to load View Timecards.");

				WpfMessageBox.Show(WpfWindow, "Unable to load View Timecards", "Load Error", MessageBoxButton.OK,
					MessageBoxImage.Error, MessageBoxResult.OK, MessageBoxOptions.None, exception: ex);
			}
			finally
			{
				HideBusy(true);
			}
		}

		public override async Task<bool> OnClosingAsync()
		{
			var returnValue = await base.OnClosingAsync();

			// The repository data is disposed only when the base class allows the window to close,
			// so a cancelled close leaves it usable.
			if (returnValue) _tcRepoData.Dispose();

			return returnValue;
		}

		#region Private Fields

		/// <summary>
		/// Repository state shared by InitializeState and GetAllTimecards for the life of the
		/// window.
		/// </summary>
		private readonly TcRepositoryData _tcRepoData = new();

		/// <summary>
		/// Reused for each extra-rate lookup; the rows of the latest query are read through
		/// ToLookup.
		/// </summary>
		private readonly WahooTable<TimeCardExtraRateLookup> _extraRateLookupTable = new();

		#endregion
    }
}
