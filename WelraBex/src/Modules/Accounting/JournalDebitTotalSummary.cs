/*
 * Supplies a Syncfusion grid summary aggregate that sums amounts of GLTrans rows with account type
 * A or X into DebitTotal. It acts only when the summary column is DebitTotal, and the total is
 * rounded to two places with halves away from zero.
 */
using Galteza.Data.Tables;
using Syncfusion.Data;
using System.Collections;
using System.ComponentModel;

namespace WelraBex.Modules.Accounting;

public class JournalDebitTotalSummary: ISummaryAggregate
{
    public decimal? DebitTotal { get; set; }

    public Action<IEnumerable, string, PropertyDescriptor?>? CalculateAggregateFunc()
    {
        return (items, _, pd) =>
        {
            if (pd!.Name != nameof(DebitTotal)) return;
            if (items is not IEnumerable<GLTrans> gList) return;
            // A null account type excludes the row, and an empty match gives 0.
            DebitTotal = Math.Round(gList.Where(q =>
                                        q.AcctType != null && (q.AcctType.Equals('A'.ToString()) || q.AcctType.Equals('X'.ToString())))
                                    .Select(rr => rr.Amount).Sum().GetValueOrDefault(), 2, MidpointRounding.AwayFromZero);
        };
    }
}
