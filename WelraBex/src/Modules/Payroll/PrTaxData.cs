using Galteza.Data.Tables;

namespace WelraBex.Modules.Payroll
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Threading.Tasks;
    using Galteza.Data.Common;
    using Galteza.Data.Tables;
    using WahooORM;

    /// <summary>
    /// Holds tax data for W-2 generation, 1099 generation, Forms 941
    /// </summary>
    public partial class PrTaxData
    {
        /// <summary>
        /// Gets or sets all employee taxable earnings in the tax period
        /// </summary>
        public List<TaxEmployee> EmployeeTaxableEarnings { get; set; } = [];

        /// <summary>
        /// Gets or sets all employee nontaxable earnings in the tax period
        /// </summary>
        public List<TaxEmployee> EmployeeNonTaxableEarnings { get; set; } = [];

        /// <summary>
        /// Gets or sets all earnings by pay period
        /// </summary>
        public List<TaxEmpPayTypeTotalsInPayroll> AllTaxableEarnings { get; set; } = [];

        /// <summary>
        /// Gets or sets all earnings that are not taxable by pay period
        /// </summary>
        public List<TaxEmpPayTypeTotalsInPayroll> AllNonTaxableEarnings { get; set; } = [];

        /// <summary>
        /// Gets or sets table holding all PRThirdparty sick pay last year.
        /// </summary>
        public WahooTable<PRThirdPartyPay> ThirdPartyPayTable { get; set; } = new WahooTable<PRThirdPartyPay>();

        /// <summary>
        /// Gets or sets the deductions table (DedHist rows) with amount and post calc adjustments
        /// </summary>
        public WahooTable<DedHist> DeductionsTable { get; set; } = new WahooTable<DedHist>();

        /// <summary>
        /// Gets or sets the deductions Totals for each employee
        /// </summary>
        public List<TaxPrDeductions> DeductionTotals { get; set; } = [];

        /// <summary>
        /// Loading main data for the tax forms
        /// </summary>
        /// <param name="wahooConnection">Database link</param>
        /// <param name="beginDate">Start Date</param>
        /// <param name="endDate">End Date</param>
        /// <returns>Awaitable task</returns>
        public async Task LoadTaxData(ISqlInterfaceCalls wahooConnection, DateTime beginDate, DateTime endDate)
        {
            // Clearing first lets the same instance be reloaded for a new period without carrying
            // over totals from the last one.
            EmployeeTaxableEarnings.Clear();
            EmployeeNonTaxableEarnings.Clear();
            AllTaxableEarnings.Clear();
            AllNonTaxableEarnings.Clear();
            ThirdPartyPayTable.Rows.Clear();
            DeductionsTable.Rows.Clear();
            DeductionTotals.Clear();

            // The taxable pass runs first and the non-taxable pass second, and each fills only its
            // own lists.
            await this.GetToDateEarnings(wahooConnection, beginDate, endDate, true);
            await this.GetToDateEarnings(wahooConnection, beginDate, endDate, false);
            await this.GetToDateThirdPartySickPay(wahooConnection, beginDate, endDate);
            await this.GetToDateDeductions(wahooConnection, beginDate, endDate);
            this.FillPayrollCheckTaxData();
        }

        /// <summary>
        /// Finds all information related to amounts paid to an employee
        /// an index is set for each PayrollId paid to an employee
        /// </summary>
        /// <param name="wahooConnection">database connection</param>
        /// <param name="beginDate">Begin date to look for data from GL Trans</param>
        /// <param name="endDate">End Date to look for data from GL Trans</param>
        /// <param name="taxable">is the earnings taxable, true or false</param>
        /// <returns>an awaitable task</returns>
        public async Task GetToDateEarnings(ISqlInterfaceCalls wahooConnection, DateTime beginDate, DateTime endDate, bool taxable)
        {
            var allEarnings = new WahooTable<TaxEmpPayTypeTotalsInPayroll>(wahooConnection) { UserId = StaticData.GaltezaUserId };
            var prTypeTable = new WahooTable<PRTypes>(wahooConnection) { UserId = StaticData.GaltezaUserId };
            // The flag is sent to SQL as 1 or 0, so one call reads only taxable GLTrans rows and
            // the other only non-taxable ones.
            int convertToInt = Convert.ToInt32(taxable);

            // Rows are chosen by payroll, not by GLTrans date: a payroll counts when any of its
            // DedHist rows has an EffDate in the range, and Flag4 holds that payroll's id. The
            // LEFT JOIN keeps earnings whose payroll has no PayrollInfo row, leaving PayDate null.
            await allEarnings.PrepareWahooQueryAndReadResults($"SELECT Earnings.*, PayDate, LowEarningsEffDate, HighEarningsEffDate FROM (SELECT SUM([Amount]) AS TotPr,[EmpNbr], Flag4 AS PrId, HrsType, ReferenceId FROM [GLTrans] WHERE SOE = 'pr' AND SOEType = 'pr' AND taxable={convertToInt} AND Flag4 IN " +
                    $"(SELECT DISTINCT PayrollID FROM dbo.DedHist WHERE EffDate >= '{beginDate.Date.ToString("yyyyMMdd", CultureInfo.InvariantCulture)}' AND EffDate <= '{endDate.Date.ToString("yyyyMMdd", CultureInfo.InvariantCulture)}') GROUP BY EmpNbr, Flag4, HrsType, ReferenceId) AS Earnings LEFT JOIN PayrollInfo ON Earnings.PrId = PayrollInfo.PayrollID");

            // Each call replaces only the list for its own taxable flag, so LoadTaxData needs both
            // calls to fill both lists.
            if (taxable)
            {
                this.AllTaxableEarnings = allEarnings.Rows.ToList();
            }
            else
            {
                this.AllNonTaxableEarnings = allEarnings.Rows.ToList();
            }

            // get pr types for W2 box information
            await prTypeTable.PrepareWahooQueryAndReadResults("SELECT * FROM PRTypes");

            // for each employee we have to add them to a list of employees or lookup an employee
            foreach (var group in allEarnings.Rows.GroupBy(gb => gb.EmpNbr))
            {
                // Rows with no employee number are left out of the per-employee totals but still
                // sit in the flat list above.
                if (group.Key != null)
                {
                    var empEarning = new TaxEmployee() { EmpNbr = group.Key, EarningsByPayroll = [] };
                    foreach (var payrollGroup in group.GroupBy(gb => gb.PrId))
                    {
                        // A null payroll id is stored as 0, so every earning with no payroll id
                        // lands in a single entry. The pay date comes from the first row, which
                        // assumes all rows of one payroll share a date.
                        var eachPr = new TaxEmpPayrollEarnings() { EmpNbr = empEarning.EmpNbr, PayDate = payrollGroup.FirstOrDefault()?.PayDate, PayrollId = payrollGroup.Key ?? 0 };
                        foreach (var earning in payrollGroup)
                        {
                            // The pay type is matched to PRTypes ignoring case. A pay type with no
                            // match is skipped entirely and adds nothing to any box or to
                            // TotEarnings.
                            var taxCode = prTypeTable.Rows.FirstOrDefault(fd => string.Equals(fd.PRCode, earning.HrsType, StringComparison.OrdinalIgnoreCase));
                            if (taxCode != null)
                            {
                                // Only W-2 line ids 1 to 4 fill a box. Any other id still counts
                                // toward TotEarnings and, with a ReferenceId, toward Benefits.
                                switch (taxCode.W2LineId)
                                {
                                    case 1:
                                        eachPr.Wages += earning.TotPr ?? 0;
                                        break;
                                    case 2:
                                        eachPr.SocSecTips += earning.TotPr ?? 0;
                                        break;
                                    case 3:
                                        eachPr.AllocTips += earning.TotPr ?? 0;
                                        break;
                                    case 4:
                                        eachPr.DepCare += earning.TotPr ?? 0;
                                        break;
                                }

                                // An earning tied to a deduction is also counted as a benefit. The
                                // same amount can therefore appear in a W-2 box and in Benefits.
                                if (earning.ReferenceId is not null)
                                {
                                    eachPr.Benefits += earning.TotPr ?? 0;
                                }

                                 // TotEarnings counts only rows with a known pay type, so it can
                                 // be less than the raw GLTrans sum for the employee.
                                 empEarning.TotEarnings += earning.TotPr ?? 0;
                            }
                        }

                        empEarning.EarningsByPayroll.Add(eachPr);
                    }

                    if (taxable)
                    {
                        this.EmployeeTaxableEarnings.Add(empEarning);
                    }
                    else
                    {
                        EmployeeNonTaxableEarnings.Add(empEarning);
                    }
                }
            }
        }

        /// <summary>
        /// Loads all 3rd party data for the pay period from PRThirdPartyPay
        /// </summary>
        /// <param name="wahooConnection">a valid wahoo database connection</param>
        /// <param name="beginDate">Period start date</param>
        /// <param name="endDate">Pay Period end date</param>
        /// <returns>returns an awaitable result</returns>
        public async Task GetToDateThirdPartySickPay(ISqlInterfaceCalls wahooConnection, DateTime beginDate, DateTime endDate)
        {
            this.ThirdPartyPayTable.PortalInterfaceCalls = wahooConnection;
            this.ThirdPartyPayTable.UserId = StaticData.GaltezaUserId;
            // The dates go into SQL in the invariant sortable (s) form, which the server reads
            // under any language. The end date keeps its time of day, so with a midnight end
            // date, rows later on that day are left out.
            string selectSql = $"SELECT * FROM {nameof(PRThirdPartyPay)} Where EffDate >='{beginDate:s}' and EffDate <='{endDate:s}'";
            await this.ThirdPartyPayTable.PrepareWahooQueryAndReadResults(selectSql);
        }

        /// <summary>
        /// This gets the Deductions from DedHist, the amount could be postcalcadjustment if the record is there
        /// this is for W-2 and 941 preparation
        /// </summary>
        /// <param name="wahooConnection">a valid wahoo database connection</param>
        /// <param name="beginDate">Period start date</param>
        /// <param name="endDate">Period end date</param>
        /// <returns>an awaitable task</returns>
        public async Task GetToDateDeductions(ISqlInterfaceCalls wahooConnection, DateTime beginDate, DateTime endDate)
        {
            // The table gets a new instance on every load, so a reference to the old table held
            // elsewhere keeps the old rows. Rows are limited by their own EffDate, not by payroll.
            this.DeductionsTable = new WahooTable<DedHist>(wahooConnection) { UserId = StaticData.GaltezaUserId };
            var selectSql = $"SELECT * FROM DedHist WHERE EffDate >= '{beginDate:s}' AND EffDate <= '{endDate:s}'";
            await this.DeductionsTable.PrepareWahooQueryAndReadResults(selectSql);
            this.DeductionTotals = [];

            // group all by emp nbr
            foreach (var empNbr in this.DeductionsTable.Rows.GroupBy(grp => grp.EmpNbr))
            {
                var calcDedTotal = new TaxPrDeductions() { EmpNbr = empNbr.Key };
                foreach (var eachDed in empNbr)
                {
                    // Calc type codes: 1 federal, 2 FICA, 3 state, 4 local, 18 Medicare, 39
                    // dependent care. Any other code adds only to Deferred or Exempt, and only
                    // when those flags are set.
                    switch (eachDed.CalcType)
                    {
                        case DeductionTypes.Fit:
                            // A post-calc adjustment replaces the calculated amount and is not
                            // added to it. For example, Amount 100 with adjustment 95 counts as
                            // 95, and an adjustment of 0 counts as 0.
                            calcDedTotal.FedWithhold += eachDed.PostCalcAdjustment ?? eachDed.Amount ?? 0;
                            break;
                        case DeductionTypes.Ss:
                            calcDedTotal.Fica += eachDed.PostCalcAdjustment ?? eachDed.Amount ?? 0;
                            break;
                        case CalcTypes.ctStateTax:
                            calcDedTotal.StateWithhold += eachDed.PostCalcAdjustment ?? eachDed.Amount ?? 0;
                            break;
                        case CalcTypes.ctLocalTax:
                            calcDedTotal.LocalWithhold += eachDed.PostCalcAdjustment ?? eachDed.Amount ?? 0;
                            break;
                        case DeductionTypes.Med:
                            calcDedTotal.Medicare += eachDed.PostCalcAdjustment ?? eachDed.Amount ?? 0;
                            break;
                        case 39:
                            // Dependent care is totalled from Param2, not from the amount or the
                            // adjustment.
                            calcDedTotal.DependentCare += eachDed.Param2 ?? 0;
                            break;
                    }

                    if (eachDed.DeferredCompFlag is true)
                    {
                        // set DeferredCompFlag to false if ExemptFlag is true
                        if (eachDed.ExemptFlag is true)
                        {
                            // Exempt takes priority over deferred, so one deduction is never
                            // counted in both totals. This changes the loaded DedHist row itself,
                            // and GetCleanDeductionTotals later sees the changed flag.
                            eachDed.DeferredCompFlag = false;
                        }
                    }

                    // if the deduction was deferred
                    if (eachDed.DeferredCompFlag is true)
                    {
                        calcDedTotal.Deferred += eachDed.PostCalcAdjustment ?? eachDed.Amount ?? 0;
                    }

                    // if the deduction is exempt from social security and fica
                    if (eachDed.ExemptFlag is true)
                    {
                        calcDedTotal.Exempt += eachDed.PostCalcAdjustment ?? eachDed.Amount ?? 0;
                    }
                }

                this.DeductionTotals.Add(calcDedTotal);
            }
        }

        /// <summary>
        /// Totals each employee's deductions by deduction code for the W-2. It reads
        /// DeductionsTable, so GetToDateDeductions must run first. The deferred and exempt flags
        /// come from the first row of each code.
        /// </summary>
        public List<W2EmployeeDeductionTotals> GetCleanDeductionTotals(WahooTable<DedTypes> deductionTypes)
        {
            var groupByEmployee = this.DeductionsTable.Rows.GroupBy(grp => grp.EmpNbr);
            var allDeductionTotals = new List<W2EmployeeDeductionTotals>();
            foreach (var empGroup in groupByEmployee)
            {
                // A row whose Amount and adjustment are both null adds nothing, because Sum skips
                // nulls. Param5 is totalled only when the code's deduction type has no MERS plan
                // id, or a plan id of 0. Otherwise it is 0, and it is also 0 when the code has no
                // deduction type.
                allDeductionTotals.AddRange(empGroup.GroupBy(gb => gb.DedCode).Select(sel => new W2EmployeeDeductionTotals
                {
                    TotAmount = sel.Sum(s => s.PostCalcAdjustment ?? s.Amount),
                    EmpNbr = sel.First().EmpNbr,
                    DedCode = sel.First().DedCode,
                    CalcType = sel.First().CalcType ?? 0,
                    DeferredCompFlag = sel.First().DeferredCompFlag,
                    ExemptFlag = sel.First().ExemptFlag,
                    Param5Total = deductionTypes.Rows.Any(an => an.DedCode.Equals(sel.First().DedCode, StringComparison.OrdinalIgnoreCase) && (an.MersPlanID is null || an.MersPlanID == 0)) ? sel.Sum(s => s.Param5) : 0,
                }));
            }

            // Repeats the exempt-over-deferred rule for totals built from rows that may not have
            // passed through the loading loop.
            foreach (var dedCode in allDeductionTotals)
            {
                // DeferredCompFlag is cleared when ExemptFlag is set
                if (dedCode.DeferredCompFlag is true)
                {
                    if (dedCode.ExemptFlag is true)
                    {
                        dedCode.DeferredCompFlag = false;
                    }
                }

                var ded = deductionTypes.Rows.FirstOrDefault(ded => ded.DedCode.Equals(dedCode.DedCode, StringComparison.OrdinalIgnoreCase));
                // A code with no matching DedTypes row keeps its default box, tax id and state
                // flag.
                if (ded != null)
                {
                    dedCode.W2Box = ded.W2BoxLocation;
                    dedCode.StateTaxFlag = dedCode.CalcType is CalcTypes.ctStateTax or CalcTypes.ctLocalTax;
                    // Local deductions (calc type 4) take their tax id from PRSParam1Title, and
                    // all other types from ShortName2.
                    dedCode.TaxId = dedCode.CalcType == CalcTypes.ctLocalTax ? ded.PRSParam1Title : ded.ShortName2;
                    dedCode.W2TaxId = ded.W2TaxID;
                }
            }

            return allDeductionTotals;
        }
    }

    /// <summary>
    /// Holds total employee earnings for a tax period
    /// </summary>
    public class TaxEmployee
    {
        /// <summary>
        /// Gets or sets employee number
        /// </summary>
        public string EmpNbr { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets total amount this employee has received
        /// </summary>
        public decimal TotEarnings { get; set; }

        /// <summary>
        /// Gets or sets a list of individually found payrolls and heir details within for indexes
        /// </summary>
        public List<TaxEmpPayrollEarnings> EarningsByPayroll { get; set; }
    }

    /// <summary>
    /// Holds total earnings for an employee per payroll
    /// </summary>
    public partial class TaxEmpPayrollEarnings
    {
        /// <summary>
        /// Gets or sets employee number
        /// </summary>
        public string EmpNbr { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the payroll Id which is linked back to the DedHist
        /// </summary>
        public int PayrollId { get; set; }

        /// <summary>
        /// Gets or sets the pay date of the payroll
        /// </summary>
        public DateTime? PayDate { get; set; }

        /// <summary>
        /// Gets or sets the wages earned in the payroll
        /// </summary>
        public decimal Wages { get; set; }

        /// <summary>
        /// Gets or sets the SocSecTips earned in the payroll
        /// </summary>
        public decimal SocSecTips { get; set; }

        /// <summary>
        /// Gets or sets the AllocatedTips earned in the payroll
        /// </summary>
        public decimal AllocTips { get; set; }

        /// <summary>
        /// Gets or sets the DepCare earned in the payroll
        /// </summary>
        public decimal DepCare { get; set; }

        /// <summary>
        /// Gets or sets the Benefits earned in the payroll
        /// </summary>
        public decimal Benefits { get; set; }
    }

    /// <summary>
    /// Holds total pay type totals for the period
    /// There should only be one record per employee number per pay type per pay date
    /// You will have to deal with overlapping payrolls if this is a problem, payrolls should not overlap
    /// </summary>
    public class TaxEmpPayTypeTotalsInPayroll : WahooRecord
    {
        /// <summary>
        /// Gets or sets earnings amount
        /// </summary>
        public decimal? TotPr { get; set; }

        /// <summary>
        /// Gets or sets employee number
        /// </summary>
        public string EmpNbr { get; set; }

        /// <summary>
        /// Gets or sets payroll ID
        /// </summary>
        public int? PrId { get; set; }

        /// <summary>
        /// Gets or sets pr type
        /// </summary>
        public string HrsType { get; set; }

        /// <summary>
        /// Gets or sets reference id that is linked to a deduction
        /// </summary>
        public int? ReferenceId { get; set; }

        /// <summary>
        /// Gets or sets the pay date
        /// </summary>
        public DateTime? PayDate { get; set; }
    }

    /// <summary>
    /// Holds deduction totals (not by the pay period), holds totals of deductions paid in pay preiods that were in the date range of the W2
    /// </summary>
    public class TaxPrDeductions
    {
        /// <summary>
        /// Gets or sets employee number
        /// </summary>
        public string EmpNbr { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets federal withholding total
        /// </summary>
        public decimal FedWithhold { get; set; }

        /// <summary>
        /// Gets or sets state withholding total
        /// </summary>
        public decimal StateWithhold { get; set; }

        /// <summary>
        /// Gets or sets local withholding total
        /// </summary>
        public decimal LocalWithhold { get; set; }

        /// <summary>
        /// Gets or sets fica withholding
        /// </summary>
        public decimal Fica { get; set; }

        /// <summary>
        /// Gets or sets medicare withholding
        /// </summary>
        public decimal Medicare { get; set; }

        /// <summary>
        /// Gets or sets dependent care withholding
        /// </summary>
        public decimal DependentCare { get; set; }

        /// <summary>
        /// Gets or sets deferred withications
        /// </summary>
        public decimal Deferred { get; set; }

        /// <summary>
        /// Gets or sets Exempt withications
        /// </summary>
        public decimal Exempt { get; set; }
    }
}
