using System;

namespace Galteza.Data.Tables
{
    /// <summary>
    /// Deduction calculation types (DedTypes.CalcType) of the withholding taxes that have a W-4.
    /// </summary>
    public static class CalcTypes
    {
        public const int ctFederalTax = 1;
        public const int ctStateTax = 3;
        public const int ctLocalTax = 4;
    }

    /// <summary>
    /// Deduction calculation types (DedTypes.CalcType) as the employee compensation package reads
    /// them: federal, state and local (MANI) withholding, and the dependent care (DIRS) types.
    /// </summary>
    public static class DedCalcTypes
    {
        public const int dedCalcTypeFed = 1;
        public const int dedCalcTypeDirs = 2;
        public const int dedCalcTypeState = 3;
        public const int dedCalcTypeMani = 4;
        public const int dedCalcTypeDirsP = 18;
    }

    /// <summary>
    /// Table names payroll puts in its SQL.
    /// </summary>
    public static class TableNames
    {
        public const string Address = "Address";
        public const string DedHist = "DedHist";
        public const string POHeader = "POHeader";
    }

    /// <summary>
    /// The PayrollInfoCalculation view: payroll information with its calculated state.
    /// </summary>
    public class PayrollInfoCalculation : PayrollInfo
    {
    }

    /// <summary>
    /// A fund's accrued payroll account link with the fund's account code, as the MyWork import
    /// loads them from Funds.
    /// </summary>
    public partial class GlAccrued : GLAccts
    {
        public int? AccrudePayrollLink { get; set; }
    }

    /// <summary>
    /// The per-check liability row of a quarter: who was paid, when, and the taxes on the check.
    /// </summary>
    public partial class DatedAmount
    {
        public DateTime ListKey { get; set; }
        public int PrYear { get; set; }
        public int PrQtr { get; set; }
        public string EmpNbr { get; set; }
        public string LastName { get; set; }
        public string FirstName { get; set; }
        public decimal Month1Amt { get; set; }
        public bool ElectionWorker { get; set; }
        public decimal FicaTax { get; set; }
        public decimal StateWithhold { get; set; }
        public decimal LocalWithhold { get; set; }
        public decimal Amount { get; set; }
        public decimal SSandMed { get; set; }
        public decimal EIC { get; set; }
    }
}

namespace Galteza.Data.Enums
{
    /// <summary>
    /// Which templates a template tree shows (TCTemplates.Status).
    /// </summary>
    public enum TreeFilterStatus
    {
        Active = 1,
        Inactive = 0
    }
}

namespace Galteza.Data.Tables
{
    public partial class BenefitTypes
    {
        /// <summary>
        /// The pay type id under the name the benefits screen uses; it is PrTypesId.
        /// </summary>
        [WahooORM.WahooIgnore]
        public int? PRTypesId
        {
            get => PrTypesId;
            set => PrTypesId = value;
        }
    }
}

namespace Galteza.Data.Tables
{
    public partial class PRTypes
    {
        /// <summary>
        /// The pay type's short name, printed on the pay stub's earnings lines.
        /// </summary>
        [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
        private string _shortName1;
    }
}
