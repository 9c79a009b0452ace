/*
 * Defines a bank history row, one per journal line, for the WahooORM layer. It uses plain
 * auto-properties, so changes raise no notifications.
 */
using System;
using WahooORM;

namespace Galteza.Data.Tables;

public class BankHist : WahooRecord
{
    /// <summary>
    /// This key has no initializer, so an unsaved row holds 0, not -1 as in BankAccountInfo.
    /// </summary>
    [PrimaryKey, AutoGen]
    public int BankHistId { get; set; }

    /// <summary>
    /// EmpNbr, BankCode and Source start as empty strings, while the other strings here start as
    /// null.
    /// </summary>
    public string EmpNbr { get; set; } = string.Empty;
    public string BankCode { get; set; } = string.Empty;
    public string Source { get; set; } = string.Empty;

    /// <summary>
    /// EffDate, JrnlNbr and JrnlLine are non-nullable, so a new row holds DateTime.MinValue and 0
    /// until they are set.
    /// </summary>
    public DateTime EffDate { get; set; }
    public int JrnlNbr { get; set; }
    public int JrnlLine { get; set; }
    public DateTime? PostDate { get; set; }
    public string PostBy { get; set; }

    public decimal? Amount { get; set; }
    public int? CalcType { get; set; }
    public DateTime? PRYearStartDate { get; set; }
    public DateTime? LowCalcForDate { get; set; }
    public DateTime? HighCalcForDate { get; set; }
    public decimal? AdditionalAmount { get; set; }
    public decimal? Param1 { get; set; }
    public decimal? Param2 { get; set; }
    public decimal? Param3 { get; set; }
    public decimal? Param4 { get; set; }
    public decimal? Param5 { get; set; }
    public string SParam1 { get; set; }
    public string SParam2 { get; set; }
    public string SParam3 { get; set; }
    public DateTime? BetaConvertDate { get; set; }
    public int? Flag1 { get; set; }
    public int? Flag2 { get; set; }
    public string Notes { get; set; }
    public int? HoursFactorPayrollID { get; set; }
    public DateTime? HoursFactorLowEarningsDate { get; set; }
    public DateTime? HoursFactorHighEarningsDate { get; set; }
    public decimal? HoursFactorEmpHours { get; set; }
}
