/*
 * Extends the fixed-asset record with cumulative depreciation, optional adjustments and months
 * already depreciated, plus a fund id and a list of dated transaction amounts for the asset.
 */
using Galteza.Data.Tables;
using System;
using System.Collections.Generic;
using WahooORM;

namespace WelraBex.Modules.FixedAssets
{
    public class FixedAssWDeprSum : FixedAss
    {
        public decimal CumulativeDepreciation { get; set; }
        /// <summary>
        /// Nullable, so a missing adjustment or month count stays distinct from zero.
        /// </summary>
        public decimal? Adjustments { get; set; }
        public int? MonthsAlreadyDepr { get; set; }

        // fund id (not stored in DB)
        [WahooIgnore]
        public int FundId { get; set; }

        // all transactions for this asset
        public List<FixedAssetTrans> Transactions { get; } = new();
    }

    public class FixedAssetTrans
    {
        public decimal Amount;
        public DateTime Effdate;
    }


}
