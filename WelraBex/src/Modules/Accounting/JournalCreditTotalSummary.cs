/*
 * Supplies a Syncfusion grid summary aggregate that totals journal amounts for account types R, L,
 * E and F into CreditTotal. The returned delegate acts only when the summary column is CreditTotal
 * and the items are GLTrans rows. The sum is rounded to two places with halves away from zero.
 */
using Galteza.Data.Tables;
using Syncfusion.Data;
using System.Collections;
using System.ComponentModel;

namespace WelraBex.Modules.Accounting;

public class JournalCreditTotalSummary: ISummaryAggregate
{
	public decimal? CreditTotal { get; set; }

	public Action<IEnumerable, string, PropertyDescriptor?>? CalculateAggregateFunc()
    {
		return (items, _, pd) =>
        {
            if (pd!.Name != nameof(CreditTotal)) return;
            if (items is not IEnumerable<GLTrans> gList) return;
            // Rows with a null account type are left out, and no matching rows gives 0; for
            // example, a sum of 10.005 rounds to 10.01.
            CreditTotal = Math.Round(gList.Where(q =>
                                        q.AcctType != null && (q.AcctType.Equals('R'.ToString())
                                                               || q.AcctType.Equals('L'.ToString()) 
                                                               || q.AcctType.Equals('E'.ToString()) 
                                                               || q.AcctType.Equals('F'.ToString()))
                                        ).Select(rr => rr.Amount).Sum().GetValueOrDefault(), 2, MidpointRounding.AwayFromZero);
        };
    }
}
