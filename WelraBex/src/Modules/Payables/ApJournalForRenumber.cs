/*
 * Record pairing a nullable journal number with its GLTrans rows and a MaxJrnlLine value starting
 * at 1.
 */
using Galteza.Data.Tables;

using WahooORM;

namespace WelraBex.Modules.Payables;

public class ApJournalForRenumber : WahooRecord
{
    #region Properties

    public int? JrnlNbr { get; set; }

    public WahooTable<GLTrans> JournalTransactions { get; set; } = new();

    public int MaxJrnlLine { get; set; } = 1;

    #endregion
}
