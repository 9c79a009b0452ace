/*
 * Maps a job-type record with observable fields and a status label derived from a one-letter code.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using WahooORM;

namespace Galteza.Data.Tables;

public partial class JobTypes : WahooRecord
    {

        /// <summary>
        /// Defaults to -1, not 0, until a key is set.
        /// </summary>
        [PrimaryKey, AutoGen] public int JobTypesId { get; set; } = -1;
        [ObservableProperty] private string _jobTypeCode = string.Empty;
        [ObservableProperty] private string _name;
        [ObservableProperty] private string _units;
        [ObservableProperty] private string _activityCode;
        /// <summary>
        /// A change to ActiveStatus also raises a change notification for DisplayStatus.
        /// </summary>
        [ObservableProperty, NotifyPropertyChangedFor(nameof(DisplayStatus))] private string _activeStatus;

        /// <summary>
        /// "A" gives Active and "I" gives Completed; any other code, including null, gives an empty
        /// string.
        /// </summary>
        public string DisplayStatus => ActiveStatus switch
        {
            "A" => "Active",
            "I" => "Completed",
            _ => string.Empty
        };

    }
