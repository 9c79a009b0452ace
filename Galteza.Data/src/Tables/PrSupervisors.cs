/*
 * Links an employee id to a supervisor id and type as a WahooORM record.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using WahooORM;

namespace Galteza.Data.Tables
{
    public partial class PrSupervisors:WahooRecord
    {
        [PrimaryKey]
        [AutoGen]
        public int SupId { get; set; }
        [ObservableProperty]
        int _employeeId;
        [ObservableProperty]
        int _supervisorId;
        [ObservableProperty]
        int _supervisorType;
        /// <summary>
        /// Unlike the generated properties, FullName raises no change notification.
        /// </summary>
        public string FullName { get; set; }
    }
}
