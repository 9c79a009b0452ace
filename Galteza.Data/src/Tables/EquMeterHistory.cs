/*
 * Holds a snapshot of a meter reading together with when it changed and the optional user id.
 * Members marked WahooIgnore are display helpers that are derived or filled in apart from the
 * stored columns.
 */
using System;
using WahooORM;

namespace Galteza.Data.Tables
{
    public class EquMeterHistory : WahooRecord
    {
        [PrimaryKey, AutoGen] public int MeterHistoryId { get; set; }
        public int EquId { get; set; }
        public byte MeterType { get; set; }
        public DateTime Date { get; set; }
        public decimal Value { get; set; }
        public byte SourceType { get; set; }
        public DateTime ChangeDate { get; set; }
        public int? UserId { get; set; }

        [WahooIgnore] public string UserName { get; set; }

        /// <summary>
        /// A plain cast, so a stored byte with no matching enum member gives an unnamed enum value
        /// rather than an error.
        /// </summary>
        [WahooIgnore]
        public MeterTypes DisplayMeterType { get { return (MeterTypes)MeterType; } }
        [WahooIgnore]
        public MeterSources DisplaySourceType { get { return (MeterSources)SourceType; } }

        /// <summary>
        /// If ChangeDate has Kind Unspecified, ToLocalTime treats it as UTC.
        /// </summary>
        [WahooIgnore]
        public DateTime ChangeDateLocal { get { return ChangeDate.ToLocalTime(); } }
        [WahooIgnore]
        public string EquCode { get; set; } = string.Empty;
    }
}
