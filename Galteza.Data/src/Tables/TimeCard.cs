/*
 * Holds one time card record stored through WahooORM, together with in-memory state marked
 * WahooIgnore: its entries table, totals, a checkbox flag and error and warning lists.
 * IsAllImported and IsAllApproved summarize the entries. NewError, NewWarning and RemoveError keep
 * the lists in step with the HasErrors and HasWarnings flags.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Galteza.Data.CustomData;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using WahooORM;

namespace Galteza.Data.Tables
{
    public partial class TimeCard : WahooRecord
    {
        [ObservableProperty]
        [property: WahooIgnore]
        private WahooTable<TimeCardEntry> _timecardEntryTable;
        [ObservableProperty]
        [property: WahooIgnore]
        private bool _isChecked;
        [ObservableProperty]
        [property: WahooIgnore]
        [NotifyPropertyChangedFor(nameof(EmployeeName))]
        private PrFile _prRecord;

        [AutoGen]
        [PrimaryKey]
        public int TimeCardID { get; set; } // Primary Key
        
        public DateTime EffDate { get; set; }
        public int RecordStatus { get; set; }
        public string ChangeBy { get; set; } // May be null
        public int TcVersion { get; set; }

        /// <summary>
        /// False for a missing table or no rows; otherwise true only when every row is flagged. For
        /// example, 3 rows with 2 imported gives false. In IsAllApproved, a null Accepted counts as
        /// not approved.
        /// </summary>
        public bool IsAllImported => TimecardEntryTable == null ? false : TimecardEntryTable.Rows.Any() == false ? false : TimecardEntryTable.Rows.Count.Equals(TimecardEntryTable.Rows.Count(tce => tce.Imported == true));
        public bool IsAllApproved => TimecardEntryTable == null ? false : TimecardEntryTable.Rows.Any() == false ? false : TimecardEntryTable.Rows.Count.Equals(TimecardEntryTable.Rows.Count(tce => tce.Accepted.GetValueOrDefault() == true));

        // no payroll db members
        [ObservableProperty]
        [property: WahooIgnore]
        private decimal _totalHours;
        [ObservableProperty]
        [property: WahooIgnore]
        private decimal _totalEquHours;
        [ObservableProperty]
        [property: WahooIgnore]
        private ObservableCollection<MessageInfo> _errorList = new ObservableCollection<MessageInfo>();
        [ObservableProperty]
        [property: WahooIgnore]
        private ObservableCollection<MessageInfo> _warningList = new ObservableCollection<MessageInfo>();

        public string EmpNbr { get; set; } = string.Empty;
        public string EmpName { get; set; } = string.Empty;
        public string TcStatus { get; set; } = string.Empty;
        /// <summary>
        /// With no PrRecord this yields just ",".
        /// </summary>
        public string EmployeeName => PrRecord?.LastName + "," + PrRecord?.FirstName;

        [ObservableProperty]
        [property: WahooIgnore]
        private bool _hasErrors;
        [ObservableProperty]
        [property: WahooIgnore]
        private bool _hasWarnings;

        public void NewWarning(MessageInfo err)
        {
            // Changes the caller's MessageInfo in place: the employee number goes in front and the
            // message number is appended, so adding the same object twice prefixes it twice.
            err.Message = this.EmpNbr + ":" + err.Message + err.MessageNumber.ToString();
            WarningList.Add(err);
            HasWarnings = true;
        }

        public void NewError(MessageInfo err)
        {
            err.Message = EmpNbr + ":" + err.Message + err.MessageNumber.ToString();
            ErrorList.Add(err);
            HasErrors = true;
        }

        public void RemoveError(MessageInfo err)
        {
            int index = ErrorList.IndexOf(err);
            if (index != -1) ErrorList.RemoveAt(index);
            // HasErrors is cleared only once the list is empty, so it stays true while any error
            // remains.
            if (!this.ErrorList.Any()) HasErrors = false;
        }
    }
}
