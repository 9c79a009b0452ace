/*
 * Links equipment to a PM task and lets each record override the task's day, hour, mile and usage
 * intervals. The effective intervals fall back to the task's values, and the display strings are
 * built from those effective values. Notifications chain so that changing an override, or swapping
 * the task, refreshes the dependent display properties. The attached task's own DisplayName
 * notification is forwarded as well.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WahooORM;
using CommunityToolkit.Mvvm.ComponentModel;

namespace Galteza.Data.Tables
{
    public partial class EquPm : WahooRecord
    {
        [PrimaryKey, AutoGen] public int EquPmId { get; set; }
        [ObservableProperty] int equId;
        [ObservableProperty] int pmId;

        [ObservableProperty] string description;
        [ObservableProperty] DateTime? doneAtDate;
        [ObservableProperty] decimal? doneAtHours;
        [ObservableProperty] decimal? doneAtMileage;

        /// <summary>
        /// Each override raises notifications for its effective value and for both display strings.
        /// </summary>
        [ObservableProperty, NotifyPropertyChangedFor(nameof(EffDaysInterval), nameof(DisplayInterval), nameof(DisplayName))] int? daysInterval;
        [ObservableProperty, NotifyPropertyChangedFor(nameof(EffHoursInterval), nameof(DisplayInterval), nameof(DisplayName))] decimal? hoursInterval;
        [ObservableProperty, NotifyPropertyChangedFor(nameof(EffMilesInterval), nameof(DisplayInterval), nameof(DisplayName))] decimal? milesInterval;
        [ObservableProperty, NotifyPropertyChangedFor(nameof(EffUsageInterval), nameof(DisplayInterval), nameof(DisplayName))] decimal? usageInterval;

        [ObservableProperty] [property: WahooIgnore] [NotifyPropertyChangedFor(nameof(DisplayInterval), nameof(DisplayName))] PmTask equPmTask;

        [WahooIgnore] public Equipmen Equipment { get; set; }

        [WahooIgnore]
        public int? EffDaysInterval
        {
            // The override wins even when it is zero and falls back only when it is null. For
            // example, null here with a task value of 30 gives 30.
            get { return DaysInterval ?? EquPmTask?.DaysInterval; }
        }

        [WahooIgnore]
        public decimal? EffHoursInterval
        {
            get { return HoursInterval ?? EquPmTask?.HoursInterval; }
        }

        [WahooIgnore]
        public decimal? EffMilesInterval
        {
            get { return MilesInterval ?? EquPmTask?.MilesInterval; }
        }

        [WahooIgnore]
        public decimal? EffUsageInterval
        {
            get { return UsageInterval ?? EquPmTask?.UsageInterval; }
        }

        [WahooIgnore]
        public string DisplayInterval
        {
            get
            {
                var intervals = new List<string>();

                var effDays = EffDaysInterval;
                // A lifted comparison, so a null or non-positive value is left out of the text.
                if (effDays > 0)
                    intervals.Add($"D:{effDays}");

                var effHours = EffHoursInterval;
                // For example, 250.50 is shown as "H:250.5".
                if (effHours > 0)
                    intervals.Add($"H:{effHours:0.##}");

                var effMiles = EffMilesInterval;
                if (effMiles > 0)
                    intervals.Add($"M:{effMiles:0.##}");

                var effUsage = EffUsageInterval;
                if (effUsage > 0)
                    intervals.Add($"U:{effUsage:0.####}");

                // For example, "D:30 H:250.5"; the result is an empty string when no interval is
                // positive.
                return string.Join(' ', intervals);
            }
        }

        [WahooIgnore]
        public string DisplayName
        {
            get
            {
                var intervalText = DisplayInterval;
                // With no task, Name interpolates as empty, giving " (D:30)" when interval text
                // exists and null otherwise.
                return string.IsNullOrEmpty(intervalText) ? EquPmTask?.Name : $"{EquPmTask?.Name} ({intervalText})";
            }
        }

        partial void OnEquPmTaskChanged(PmTask oldValue, PmTask newValue)
        {
            // Detach the old task so that it stops refreshing this record.
            if (oldValue != null)
                oldValue.PropertyChanged -= UpdateDisplayName;

            if (newValue == null)
                return;

            // Removing the handler before adding it keeps it from being attached twice to the same
            // task.
            newValue.PropertyChanged -= UpdateDisplayName;

            newValue.PropertyChanged += UpdateDisplayName;
        }

        private void UpdateDisplayName(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only the task's "DisplayName" change is forwarded; changes to the task's interval
            // values are not.
            if (e.PropertyName != "DisplayName")
                return;

            OnPropertyChanged(nameof(DisplayInterval));
            OnPropertyChanged(nameof(DisplayName));
        }
    }
}
