/*
 * Holds the data behind equipment preventive-maintenance (PM) rows: equipment details, task text,
 * last-PM readings, current meter values and four interval values. In EquTask, only the highlight
 * colour and the four interval fields are observable. Changing any interval also raises change
 * notifications for DisplayInterval and DisplayName, so bound views rebuild the computed text.
 * CombinedPmItem carries much of the same data as plain auto-properties, which raise no change
 * events. EquPmPartsWInv adds a cost and an inventory code to the inherited EquPmParts members.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using CommunityToolkit.Mvvm.ComponentModel;
using Galteza.Data.Tables;

namespace WelraBex.Modules.Equipment;

public partial class EquTask : ObservableObject
{
    // Required
    public required string EquCode { get; set; }
    /// <summary>
    /// Both members are required, so any object initializer that creates an EquTask must set
    /// EquCode and EquId or it will not compile.
    /// </summary>
    public required int EquId { get; set; }

    // Equipment metadata
    public string? Make { get; set; }
    public string? Model { get; set; }
    public short? ModelYear { get; set; }
    public string? VehicleName { get; set; }
    public string? Vin { get; set; }
    public string? Category { get; set; }

    // Task
    public string? TaskType { get; set; }
    public string? TaskName { get; set; }
    public string? TaskDescription { get; set; }
    public string? TaskStatus { get; set; }

    // Primary date
    public DateTime? Date { get; set; }
    public int? WoNbr { get; set; }

    // Row highlight color
    [ObservableProperty]
    [SuppressMessage("Design", "MVVMTK0045:Using [ObservableProperty] on fields is not AOT compatible for WPF", Justification = "Acceptable here, as MVVM Toolkit source generators are in use.")]
    private int _highlightColor;

    // ---- Last PM data ----
    public int? EquPmId { get; set; }
    public DateTime? DoneAtDate { get; set; }

    // Specific Usage Info
    /// <summary>Reading at last PM (hours).</summary>
    public decimal? DoneAtHours { get; set; }

    /// <summary>Reading at last PM (miles).</summary>
    public decimal? DoneAtMileage { get; set; }

    // ---- Intervals ----

    // Raises OnPropertyChanged for DisplayInterval (and DisplayName) when any interval value changes,
    // since those computed properties depend on all four interval fields.
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(DisplayInterval))]
    [NotifyPropertyChangedFor(nameof(DisplayName))]
    [SuppressMessage("Design", "MVVMTK0045:Using [ObservableProperty] on fields is not AOT compatible for WPF", Justification = "Acceptable here, as MVVM Toolkit source generators are in use.")]
    private int? _daysInterval;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(DisplayInterval))]
    [NotifyPropertyChangedFor(nameof(DisplayName))]
    [SuppressMessage("Design", "MVVMTK0045:Using [ObservableProperty] on fields is not AOT compatible for WPF", Justification = "Acceptable here, as MVVM Toolkit source generators are in use.")]
    private decimal? _hoursInterval;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(DisplayInterval))]
    [NotifyPropertyChangedFor(nameof(DisplayName))]
    [SuppressMessage("Design", "MVVMTK0045:Using [ObservableProperty] on fields is not AOT compatible for WPF", Justification = "Acceptable here, as MVVM Toolkit source generators are in use.")]
    private decimal? _milesInterval;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(DisplayInterval))]
    [NotifyPropertyChangedFor(nameof(DisplayName))]
    [SuppressMessage("Design", "MVVMTK0045:Using [ObservableProperty] on fields is not AOT compatible for WPF", Justification = "Acceptable here, as MVVM Toolkit source generators are in use.")]
    private decimal? _usageInterval;

    // Meter availability flags
    public bool HasHoursMeter { get; set; }
    public bool HasMilesMeter { get; set; }

    // Current odometer readings
    public decimal? MilesValue { get; set; }
    public decimal? HoursValue { get; set; }

    // Latest usage reading
    public decimal? LatestUsage { get; set; }

    /// <summary>Compact interval string, e.g. "D:30 H:90 M:300".</summary>
    public string DisplayInterval
    {
        get
        {
            List<string> parts = [];
            // A lifted comparison with null is false, so null, zero and negative intervals are all
            // left out. Example: Days 30, Hours 90.5, Miles null, Usage 0 gives "D:30 H:90.5".
            if (DaysInterval > 0) parts.Add($"D:{DaysInterval}");
            // The format "0.##" drops trailing zeros and rounds to two places, so 250.00 shows as
            // "250" and 12.345 shows as "12.35". Usage keeps up to four places.
            if (HoursInterval > 0) parts.Add($"H:{HoursInterval:0.##}");
            if (MilesInterval > 0) parts.Add($"M:{MilesInterval:0.##}");
            if (UsageInterval > 0) parts.Add($"U:{UsageInterval:0.####}");
            // When no interval is positive the list is empty and Join returns an empty string,
            // which DisplayName checks for.
            return string.Join(' ', parts);
        }
    }

    /// <summary>Full display, e.g. "Oil Change (D:90 H:250)".</summary>
    public string? DisplayName
    {
        get
        {
            string interval = DisplayInterval;
            // With no positive interval this returns TaskName alone, which may be null. A null
            // TaskName with intervals set interpolates as empty, giving " (D:90)".
            return string.IsNullOrEmpty(interval) ? TaskName : $"{TaskName} ({interval})";
        }
    }

    /// <summary>
    /// Defaults to empty so readers never see null unless it is assigned explicitly.
    /// </summary>
    public string Reason { get; set; } = string.Empty;
    /// <summary>
    /// DefectId and FaultId are plain fields rather than properties, so setting them raises no
    /// change notification.
    /// </summary>
    public int? DefectId;
    public int? FaultId;
}

/// <summary>
/// Represents a merged hours/miles/both PM schedule row.
/// </summary>
public class CombinedPmItem : ObservableObject
{
    /// <summary>
    /// These are auto-properties, so despite the ObservableObject base, setting any of them raises
    /// no PropertyChanged.
    /// </summary>
    public int EquId { get; set; }
    /// <summary>
    /// EquCode and PmTaskName default to empty strings, while the other text members start null.
    /// </summary>
    public string EquCode { get; set; } = string.Empty;
    public string? EquName { get; set; }
    public string? EquMake { get; set; }
    public string? EquModel { get; set; }
    public short? ModelYear { get; set; }
    public string? VINNumber { get; set; }
    public string? Category { get; set; }
    public string PmTaskName { get; set; } = string.Empty;
    public int EquPmId { get; set; }
    public int? WoNbr { get; set; }
    public DateTime? DoneAtDate { get; set; }
    public decimal? DoneAtHours { get; set; }
    public decimal? DoneAtMileage { get; set; }
    public string? Description { get; set; }
    public int? DaysInterval { get; set; }
    public decimal? HoursInterval { get; set; }
    public decimal? MilesInterval { get; set; }
    public decimal? UsageInterval { get; set; }
    public decimal? MilesValue { get; set; }
    public decimal? HoursValue { get; set; }
    public decimal? LatestUsage { get; set; }
}

/// <summary>
/// Adds per-part Cost and an inventory code to the inherited members; InvCode defaults to an empty
/// string.
/// </summary>
public class EquPmPartsWInv : EquPmParts
{
    public decimal? Cost { get; set; }
    public string InvCode { get; set; } = string.Empty;
}
