using Galteza.Data;
using Galteza.Data.Common;
using Galteza.Data.Controllers;
using Galteza.Data.Tables;
using WahooORM;

namespace WelraBex.Common;

public class GlTransJournal : IDisposable
{
    private bool _disposed;

    private string _soe;
    private JrnlDscr _jrnlDesc;

    public string Description { get; set; }

    public int? Payrollid { get; set; }

    public int _jrnlnbr { get; set; }
    public readonly WahooTable<GLTrans> _journalTable;

    public readonly WahooTable<JrnlDscr> _jrnldescriptable;

    /// <param name="soe">Journal SOE code</param>
    /// <exception cref="ArgumentNullException"></exception>
    public GlTransJournal(string soe, ISqlInterfaceCalls wahooConnection, int userId)
    {
        if (string.IsNullOrEmpty(soe))
        {
            throw new ArgumentNullException(nameof(soe));
        }

        _jrnlnbr = -1;
        _soe = soe;

        _journalTable = new WahooTable<GLTrans>(wahooConnection)
        {
            UserId = userId,
            SuppressChangeNotificationsForRowsCollection = true
        };
        _jrnldescriptable = new WahooTable<JrnlDscr>(wahooConnection) { UserId = userId };
    }


    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
        if (!_disposed)
        {
            if (disposing)
            {
                Description = string.Empty;
                Description = null;
                _soe = string.Empty;
                _jrnlDesc =null;
                _journalTable.Dispose();
                _jrnldescriptable.Dispose();
            }

            _disposed = true;
        }
    }

    /// <summary>
    /// Creates a new journal transaction.
    /// </summary>
    /// <returns>A new GLTrans row.</returns>
    public GLTrans NewTransaction()
    {
        return _journalTable.NewRow(executeEvents: true);
    }

    public void DeleteTransaction(GLTrans glt)
    {
        _journalTable.DeleteRow(glt);
    }

    /// <summary>
    /// Loads all GLTrans records for an SOE, used for opening existing journals.
    /// </summary>
    public async Task LoadAsync(int jrnlNbr, string soe, int transactionId = 0)
    {
        _jrnlnbr = jrnlNbr;
        _soe = soe.Trim();
        await _jrnldescriptable.PrepareWahooQueryAndReadResults($"select * from JrnlDscr where JrnlNbr = {jrnlNbr} and SOE ='{_soe.Replace("'", "''")}'", transactionId);
        _jrnlDesc = _jrnldescriptable.Rows.FirstOrDefault();
        Description = _jrnlDesc?.JrnlDescription;
        await _journalTable.PrepareWahooQueryAndReadResults($"select * from gltrans where JrnlNbr = {jrnlNbr} and SOE = '{_soe.Replace("'", "''")}'", transactionId);
    }

    /// <summary>
    /// Saves an existing or new journal. If this is a new journal, the next number is used or set to a user entered number. 
    /// A new instance should be created for each new journal.
    /// </summary>
    /// <returns>-1 once the journal has been saved.</returns>
    /// <exception cref="Exception"></exception>
    public async Task<int> Save(int transactionId = 0)
    {
        switch (VerifyJournalBalance())
        {
            case 0:
                if (_jrnlnbr <= 0)
                {
                    _jrnlnbr = await CogMsdbHelpers.GetNextJrnlNbrUpdateLocked(_journalTable.PortalInterfaceCalls, _soe, transactionId);
                }

                int line = 1;
                foreach (GLTrans trans in _journalTable.Rows)
                {
                    trans.JrnlLine = line++;
                    trans.SOE = _soe;
                    trans.JrnlNbr = _jrnlnbr;
                }

                await _journalTable.UpdateAsync(transactionId);
                if (_jrnlDesc == null)
                {
                    JrnlDscr jrnlDesc = _jrnldescriptable.NewRow(true);
                    jrnlDesc.SOE = _soe;
                    jrnlDesc.JrnlDescription = Description;
                    jrnlDesc.PayrollID = Payrollid;
                    jrnlDesc.JrnlNbr = _jrnlnbr;
                }
                else
                {
                    _jrnlDesc.JrnlDescription = Description;
                    _jrnlDesc.PayrollID = Payrollid;
                    if (_journalTable.Rows.Count == 0)
                    {
                        _jrnldescriptable.DeleteRow(0);
                    }
                }

                await _jrnldescriptable.UpdateAsync(transactionId);
                break;
            case 1:
                throw new Exception("Out of balance");
            default:
                throw new Exception("Fund out of balance");
        }

        return -1; // The current journal number is no longer valid, either the journal is allocated with the saved data or the number is released.
    }

    /// <summary>
    /// Checks the entire journal and each individual journal amount to verify that the journal is balanced.
    /// </summary>
    /// <returns>0 if the journal is balanced, 1 for journal out-of-balance, or 2 for individual fund out-of-balance.</returns>
    public int VerifyJournalBalance()
    {
        decimal total = _journalTable.Rows.Sum(trans => trans.Amount.GetValueOrDefault());
        if (total != 0.0m)
            return 1; // Out of Balance, returning failure to validate journal.
        var fundGroups = _journalTable.Rows.GroupBy(gb => gb.Acct1, StringComparer.OrdinalIgnoreCase);
        foreach (var grouping in fundGroups)
        {
            total = grouping.Sum(trans => trans.Amount.GetValueOrDefault());
            if (total != 0.0m)
                return 2; // Sub group out of balance, returning failure to validate journal.
        }

        return 0;
    }
}
