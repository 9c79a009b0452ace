/*
 * Defines maintenance task records with optional day, hour, mile and usage intervals, plus named
 * task groups and lines that tie a group to a task by id. Each task builds a short interval
 * summary from its positive intervals and appends it to its name for display. Change notifications
 * on the source properties keep both computed strings current in bound views.
 */
using System.Collections.Generic;
using CommunityToolkit.Mvvm.ComponentModel;
using WahooORM;

namespace Galteza.Data.Tables;

public partial class PmTask : WahooRecord
{
    [PrimaryKey]
    [AutoGen]
    public int PmId { get; set; }

    [ObservableProperty, NotifyPropertyChangedFor(nameof(DisplayName))]
    public partial string Name { get; set; } = string.Empty;

    [ObservableProperty]
    public partial string Description { get; set; }

    /// <summary>
    /// DisplayName reads DisplayInterval, so each interval property raises a change notice for
    /// both.
    /// </summary>
    [ObservableProperty, NotifyPropertyChangedFor(nameof(DisplayInterval), nameof(DisplayName))]
    public partial int? DaysInterval { get; set; }

    [ObservableProperty, NotifyPropertyChangedFor(nameof(DisplayInterval), nameof(DisplayName))]
    public partial decimal? HoursInterval { get; set; }

    [ObservableProperty, NotifyPropertyChangedFor(nameof(DisplayInterval), nameof(DisplayName))]
    public partial decimal? MilesInterval { get; set; }

    [ObservableProperty, NotifyPropertyChangedFor(nameof(DisplayInterval), nameof(DisplayName))]
    public partial decimal? UsageInterval { get; set; }

    [WahooIgnore]
    public string DisplayInterval
    {
        get
        {
            // A null interval compares false with 0, so null, zero and negative values all leave
            // no part; with none, the result is an empty string.
            var parts = new List<string>();
            if (DaysInterval > 0) parts.Add($"D:{DaysInterval}");
            // The "0.##" format drops trailing zeros, so 250.50 gives "H:250.5" and 30 with it
            // gives "D:30 H:250.5".
            if (HoursInterval > 0) parts.Add($"H:{HoursInterval.GetValueOrDefault().ToString("0.##")}");
            if (MilesInterval > 0) parts.Add($"M:{MilesInterval.GetValueOrDefault().ToString("0.##")}");
            if (UsageInterval > 0) parts.Add($"U:{UsageInterval.GetValueOrDefault().ToString("0.####")}");
            return string.Join(" ", parts);
        }
    }

    [WahooIgnore]
    public string DisplayName
    {
        get
        {
            var intervalText = DisplayInterval;
            // With no interval text, the bare Name is returned; otherwise "Oil change" with the
            // above gives "Oil change (D:30 H:250.5)".
            if (string.IsNullOrEmpty(intervalText)) return Name;
            return $"{Name} ({intervalText})";
        }
    }
}

public partial class PmTaskGroup : WahooRecord
{
    [PrimaryKey]
    [AutoGen]
    public int GroupId { get; set; }

    [ObservableProperty]
    public partial string Name { get; set; } = string.Empty;
}

public partial class PmTaskGroupLine : WahooRecord
{
    [PrimaryKey]
    [AutoGen]
    public int Id { get; set; }

    [ObservableProperty]
    public partial int GroupId { get; set; }

    [ObservableProperty]
    public partial int TaskId { get; set; }

    [WahooIgnore]
    public PmTaskGroup Group { get; set; }

    [ObservableProperty]
    [WahooIgnore]
    public partial PmTask Task { get; set; }
}
