/*
 * Records one clock punch with its time, out flag, device, employee number and posting time as
 * plain properties.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System;
using WahooORM;

namespace Galteza.Data.Tables
{
    public partial class ClockDetail : WahooRecord
    {
        [PrimaryKey()]
        [AutoGen()]
        public int ClockDetailId { get; set; }
        public DateTime ClockTime { get; set; }
        public bool OutFlag { get; set; }
        public int DeviceId { get; set; }
        public DateTime PostedTime { get; set; }
        public string EmployeeNbr { get; set; } = string.Empty;
        /// <summary>
        /// Unlike the plain properties above, these three raise change notifications through
        /// generated properties.
        /// </summary>
        [ObservableProperty] string? _deviceName;
        [ObservableProperty] string? _employeeName;
        [ObservableProperty] string? _outDescription;
    }
}
