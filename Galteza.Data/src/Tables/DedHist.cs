/*
 * Declares the DedHist record for WahooORM as a partial WahooRecord made of settable properties,
 * most of them nullable, plus five private fields whose public properties are produced by the
 * CommunityToolkit source generator, which is why the class must stay partial.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System;
using System.Data.Common;
using WahooORM;

namespace Galteza.Data.Tables
{
    public partial class DedHist : WahooRecord
    {
        [PrimaryKey]
        [AutoGen]
        public int DedHistID { get; set; }

        /// <summary>
        /// EmpNbr and DedCode start as empty strings rather than null, unlike the nullable columns
        /// below.
        /// </summary>
        public string EmpNbr { get; set; } = string.Empty;
        public DateTime EffDate { get; set; }
        public string DedCode { get; set; } = string.Empty;
        public int? JrnlNbr { get; set; }
        public int? JrnlLine { get; set; }
        public DateTime? PostDate { get; set; }
        public string? PostBy { get; set; }
        public decimal? Amount { get; set; }
        public int? CalcType { get; set; }
        public bool? DeferredCompFlag { get; set; }
        public bool? ExemptFlag { get; set; }
        public DateTime? PRYearStartDate { get; set; }
        public DateTime? LowCalcForDate { get; set; }
        public DateTime? HighCalcForDate { get; set; }
        public decimal? Param1 { get; set; }
        public decimal? Param2 { get; set; }
        public decimal? Param3 { get; set; }
        public decimal? Param4 { get; set; }
        public decimal? Param5 { get; set; }
        public string? SParam1 { get; set; }
        public string? SParam2 { get; set; }
        public string? Sparam3 { get; set; }

        /// <summary>
        /// The generator turns this field into a public CheckNbr property; set it through that
        /// property, because writing the field directly skips the generated change notification.
        /// </summary>
        [ObservableProperty]
        private string _checkNbr;

        public string? BankAddressCode { get; set; }
        public DateTime? BetaConvertDate { get; set; }
        public int? Flag1 { get; set; }
        public int? Flag2 { get; set; }
        public DateTime? CheckCleared { get; set; }

        /// <summary>
        /// Generates DedCheckNbr in the same way as CheckNbr.
        /// </summary>
        [ObservableProperty]
        private string _dedCheckNbr;

        /// <summary>
        /// Generates a nullable PostCalcAdjustment property, so null stays distinct from a zero
        /// adjustment.
        /// </summary>
        [ObservableProperty]
        private decimal? _postCalcAdjustment;

        public int? PayrollID { get; set; }
        public DateTime? DedCheckCleared { get; set; }
        public string? DDRoutingNbr { get; set; }
        public string? DDAccountNbr { get; set; }
        public string? Name { get; set; }
        public decimal? DedAmount { get; set; }

        /// <summary>
        /// Generates MersLoanPaymentFlag, whose null is distinct from false.
        /// </summary>
        [ObservableProperty]
        private bool? _mersLoanPaymentFlag;

        [ObservableProperty]
        private int? _contributionSource;
    }
}
